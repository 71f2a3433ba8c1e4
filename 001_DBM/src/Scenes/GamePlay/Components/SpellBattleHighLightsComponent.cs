/*
 * Highlights the spell cards that a hovered card will affect, and provides the IHighLight
 * operations that set or clear borders on the card manager's cards. Hover events from
 * SimpleHoverBehavior drive it. Hovering a card gives it a red border, collects the command
 * targets of each ability unit of its logic card, and asks the gameplay scene to highlight them in
 * red. Leaving the card clears its border and the scene's red highlights. HighLightCards and
 * CleanHighLightCards act only on the manager's cards, matching spells by UniqueID.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System.Collections.Generic;
    using System.Linq;

    using DBM.Common;
    using DBM.Common.Components;
    using DBM.Common.Entities;

    using DBMGameModel.Logic;
    using DBMGameModel.Logic.Abilities;

    using WaveEngine.Framework;

    /// <summary>
    /// Highligth carousel separd cards (spell list)
    /// </summary>
    public class SpellBattleHighLightsComponent : Component, IHighLight
    {
        [RequiredComponent(false)]
        private SimpleHoverBehavior simpleHoverBehavior;

        [RequiredComponent]
        private CardManagerComponent cardManagerComponent;

        /// <summary>
        /// Null when the owner's scene is not a GamePlayBaseScene; hovering then changes only the
        /// hovered card's own border.
        /// </summary>
        private GamePlayBaseScene gamePlayBaseScene;

        protected override void Initialize()
        {
            base.Initialize();
            this.gamePlayBaseScene = this.Owner.Scene as GamePlayBaseScene;
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // avoid double attach (for last hover card is necesarry to reattach all events 
            this.simpleHoverBehavior.HoverIn -= this.HighLightAffectedTargets;
            // Removing a handler that is not attached has no effect in C#, so this is harmless on
            // the first call.
            this.simpleHoverBehavior.HoverOut -= this.UndoHighLightAffectedTargets;
            this.simpleHoverBehavior.HoverOut += this.UndoHighLightAffectedTargets;
            this.simpleHoverBehavior.HoverIn += this.HighLightAffectedTargets;
        }

        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();

            this.simpleHoverBehavior.HoverOut -= this.UndoHighLightAffectedTargets;
            this.simpleHoverBehavior.HoverIn -= this.HighLightAffectedTargets;
        }

        private void HighLightAffectedTargets(object sender, CardEntity card)
        {
            card.Attributes.BorderStyle = BorderStyles.Red;

            if (this.gamePlayBaseScene != null)
            {
                var affectedCards = new List<ILogicCard>();
                ILogicCard logicCard = card.Attributes.LogicCard;
                // Only logic cards deriving from LogicCardBase expose abilities here; any other
                // card contributes no targets.
                var logicLogicCardBase = logicCard as LogicCardBase;

                if (logicLogicCardBase != null)
                {
                    foreach (var abilityUnit in logicLogicCardBase.Ability.AbilityUnits)
                    {
                        affectedCards.AddRange(abilityUnit.GetCommandTargets());
                    }
                }

                if (affectedCards.Any())
                {
                    // avoid null in list (for plain card is null value)
                    affectedCards = affectedCards.Where(t => t != null).ToList();

                    var spells = affectedCards.Cast<LogicCardBase>(); // Card Spell
                    // The highlighting of targets goes through the scene rather than directly
                    // through this component.
                    this.gamePlayBaseScene.HighLightCards(spells, BorderStyles.Red);
                }
            }
        }

        private void UndoHighLightAffectedTargets(object sender, CardEntity card)
        {
            // The scene-wide red cleanup below still runs even when the hovered card's entity is
            // disposed.
            if (!card.Entity.IsDisposed)
            {
                // this avoid one call when destroy last cards
                card.Attributes.BorderStyle = BorderStyles.None;
            }

            if (this.gamePlayBaseScene != null)
            {
                // Only red borders are cleared, so borders of other styles stay as they are.
                this.gamePlayBaseScene.CleanHighLightCards(BorderStyles.Red);
            }
        }

        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            // Maps each matched spell to its entity so callers can act on the highlighted
            // entities.
            var highlightedCards = new Dictionary<LogicCardBase, Entity>();

            // iterate all cards from battle
            foreach (var card in this.cardManagerComponent.Cards)
            {
                // Cards whose logic card is not a Spell are never highlighted here, even if their
                // ID is in the list.
                var spellCard = card.Attributes.LogicCard as Spell;
                if (spellCard != null)
                {
                    // check if our is into list of cards to be highlight
                    if (cards.Any(c => c.UniqueID == spellCard.UniqueID))
                    {
                        card.Attributes.BorderStyle = borderStyle;
                        highlightedCards.Add(spellCard, card.Entity);
                    }
                }
            }

            return highlightedCards;
        }

        /// <summary>
        /// Example: passing BorderStyles.Red resets only cards that currently have a red border,
        /// and a card with any other style keeps it.
        /// </summary>
        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            foreach (var card in this.cardManagerComponent.Cards)
            {
                // if borderStyle is null, all border style are restored
                if (borderStyle == null || card.Attributes.BorderStyle == borderStyle.Value)
                {
                    card.Attributes.BorderStyle = BorderStyles.None;
                }
            }
        }
    }
}
