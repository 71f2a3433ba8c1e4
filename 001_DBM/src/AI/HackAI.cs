/*
 * Steers play toward a caller-supplied set of card numbers and otherwise defers to a FixedAI.
 * Cards whose number is in InterestCards are kept out of discards, are built first when buildable,
 * and have their abilities preferred when usable. Every other decision, and every case where the
 * interest list gives no answer, goes to the backup brain. The list is read on each call, so
 * changes to it apply from the next decision.
 */
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBM.AI
{
    public class HackAI : AIBrain
    {
        private AIBrain backupBrain;
        /// <summary>
        /// Card numbers to favour, matched against CardNumber by string equality; the constructor
        /// starts it empty for the caller to fill.
        /// </summary>
        public List<string> InterestCards;

        public HackAI()
        {
            this.backupBrain = new FixedAI();
            this.InterestCards = new List<string>();
        }

        public DeckType SelectWhereToDrawFrom(GameBoard gameState, Boss player)
        {
            return backupBrain.SelectWhereToDrawFrom(gameState, player);
        }


        public IEnumerable<ILogicCard> DiscardCards(GameBoard gameState, Boss player, IEnumerable<ILogicCard> cards, int amount)
        {
            // Collects the offered cards whose number is not in InterestCards, which are the ones
            // free to discard.
            var interestCards = cards.Where((c1) => { return !this.InterestCards.Contains(c1.CardNumber); }).ToList();

            // The first `amount` unprotected cards are discarded in hand order only when there are
            // enough of them; e.g. 5 cards with 2 protected and amount 3 discard the other 3, but
            // amount 4 falls back to the FixedAI ranking, which may then drop protected cards.
            if (interestCards.Count >= amount)
            {
                return interestCards.Take(amount);
            }
            else
            {
                return backupBrain.DiscardCards(gameState, player, cards, amount);
            }
        }

        public Room SelectRoomToBuild(GameBoard gameState, Boss player)
        {
            // Takes the first buildable room that is an interest card, in the helper's order, with
            // no scoring.
            Room createRoom = AIHelper.Instance.GetBuildableRooms(gameState, player).FirstOrDefault((r) => { return this.InterestCards.Contains(r.CardNumber); });
            if (createRoom != null)
            {
                return createRoom;
            }
            else
            {
                return backupBrain.SelectRoomToBuild(gameState, player);
            }
        }

        public DungeonSlot SelectPositionToBuild(GameBoard gameState, Boss player, Room selectedRoom)
        {
            return this.backupBrain.SelectPositionToBuild(gameState, player, selectedRoom);
        }

        public AbilitySelectedInformation SelectAbilityToUse(GameBoard gameState, Boss player)
        {
            AbilitySelectedInformation resultAbility = null;
            var abilitiesCard = AIHelper.Instance.GetUsableAbilities(gameState, player)
                .Where((a) =>
                {
                    // Null entries are skipped before the owner's card number is read.
                    return(a != null) && (this.InterestCards.Contains(a.AbilityOwner.CardNumber));
                });

            if (abilitiesCard.Count() != 0)
            {
                var statistics = Statistics.StatisticsCalculator.CalculateAbilityStatistics(gameState, player, abilitiesCard);

                if (statistics != null)
                {
                    // Takes the first statistics entry in the calculator's order, not the one with
                    // the highest score.
                    resultAbility = statistics.FirstOrDefault().Item2;
                }
            }
            // Reached when no interest ability is usable or when the calculator gives no
            // statistics.
            if (resultAbility == null)
            {
                resultAbility = backupBrain.SelectAbilityToUse(gameState, player);
            }

            return resultAbility;
        }

        public IEnumerable<ILogicCard> SelectTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider target)
        {
            return backupBrain.SelectTriggerTargets(gameState, player, target);
        }

        public IEnumerable<ILogicCard> SelectCommandTargets(GameBoard gameState, BaseTargetProvider target)
        {
            return this.backupBrain.SelectCommandTargets(gameState, target);
        }
    }
}
