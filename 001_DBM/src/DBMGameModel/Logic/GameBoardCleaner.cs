/*
 * Works on the one GameBoard given at construction. It removes a card from the decks, discard
 * piles and every player's holdings, and cancels pending ability transactions that had resolved a
 * given card as a target. Decks are Queues, which cannot drop a middle element, so they are
 * rebuilt without the card. Lists use Remove, which drops only the first match.
 */
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// Takes cards out of every place of the gameboard, so that an ability can put them somewhere else.
    /// </summary>
    public class GameBoardCleaner
    {
        private GameBoard gameboard;

        public GameBoardCleaner(GameBoard gameboard)
        {
            this.gameboard = gameboard;
        }

        /// <summary>
        /// Only Room and Spell are handled; any other card type falls through and nothing changes.
        /// </summary>
        public void RemoveRoomOrSpellFromGame(ILogicCard card)
        {
            if (card is Room)
            {
                var room = card as Room;
                this.gameboard.DeckRooms = Without(this.gameboard.DeckRooms, room);
                this.gameboard.DiscardPileRooms.Remove(room);
                foreach (var player in this.gameboard.Players)
                {
                    player.RoomsInHand.Remove(room);
                }
            }
            else if (card is Spell)
            {
                var spell = card as Spell;
                this.gameboard.DeckSpells = Without(this.gameboard.DeckSpells, spell);
                this.gameboard.DiscardPileSpells.Remove(spell);
                foreach (var player in this.gameboard.Players)
                {
                    player.SpellsInHand.Remove(spell);
                    player.UntilEndOfGameSpells.Remove(spell);
                }
            }
        }

        /// <summary>
        /// With restoreHero false the hero object keeps its active flag, dungeon slot, passed slots
        /// and current health; it is only taken out of the board's collections.
        /// </summary>
        public void RemoveHeroFromGame(Hero hero, bool restoreHero)
        {
            this.gameboard.DeckHeroes = Without(this.gameboard.DeckHeroes, hero);
            this.gameboard.HeroesInTownQueue.Remove(hero);
            foreach (var player in this.gameboard.Players)
            {
                player.EntranceQueue = Without(player.EntranceQueue, hero);
                player.RemoveSouls(hero);
                player.RemoveWound(hero);
            }

            if (restoreHero)
            {
                hero.IsActiveHero = false;
                hero.InsideDungeonSlot = null;
                hero.SlotsPassed.Clear();
                hero.RestoreHealth();
            }
        }

        public void RemovePendingTransactionsByTarget(ILogicCard target)
        {
            // ToList takes a snapshot first, so removing from PendingAbilityTransactions inside
            // the loop does not disturb the Where enumeration over that same collection.
            foreach (var transaction in this.gameboard.PendingAbilityTransactions.Where(t => t.ContainsResolvedTarget(target)).ToList())
            {
                transaction.Cancel();
                this.gameboard.PendingAbilityTransactions.Remove(transaction);
            }
        }

        /// <summary>
        /// Keeps the order of the remaining cards and drops every element that object.Equals
        /// matches, not only the first.
        /// </summary>
        private static Queue<T> Without<T>(Queue<T> queue, T card)
        {
            return new Queue<T>(queue.Where(c => !Equals(c, card)));
        }
    }
}
