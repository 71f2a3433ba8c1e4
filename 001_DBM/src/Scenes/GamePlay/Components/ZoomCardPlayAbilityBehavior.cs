/*
 * Shows an ability border on a card while its boss owner may play that card's ability, and plays
 * the ability when the border is pressed. Update recomputes visibility every frame and subscribes
 * to the border's TouchPressed the first time it appears. DeleteDependencies and Dispose drop that
 * subscription.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using DBM.Common.Components;
    using DBMGameModel.Logic;
    using DBMGameModel.Logic.OnlineModels;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Framework;

    public class ZoomCardPlayAbilityBehavior : Behavior, IDisposable
    {
        [RequiredComponent]
        private CardAttributesComponent cardAttributes;

        private TouchGestures borderTouchGestures;
        private GameBoard gameboard;
        private Boss bossOwner;
        private IOnlineFlowSender onlineFlowManager;
        /// <summary>
        /// Invoked after each press that plays an ability; Dispose clears it.
        /// </summary>
        public Action AbilityPlayedAction;

        public ZoomCardPlayAbilityBehavior(GameBoard gameboard, Boss bossOwner)
        {
            this.gameboard = gameboard;
            this.bossOwner = bossOwner;
        }

        /// <summary>
        /// Adds an online flow sender; without one, IsSyncPointUnlocked always returns true.
        /// </summary>
        public ZoomCardPlayAbilityBehavior(GameBoard gameboard, Boss boss, IOnlineFlowSender onlineFlowManager) : this(gameboard, boss)
        {
            this.onlineFlowManager = onlineFlowManager;
        }

        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();
            this.UnsubscribeBorderTouchGestures();
        }

        public void Dispose()
        {
            this.AbilityPlayedAction = null;
            this.UnsubscribeBorderTouchGestures();
        }

        private void UnsubscribeBorderTouchGestures()
        {
            if (this.borderTouchGestures != null)
            {
                this.borderTouchGestures.TouchPressed -= this.BorderTouchGestures_TouchTap;
                // Nulling the reference lets Update subscribe again the next time the border
                // shows.
                this.borderTouchGestures = null;
            }
        }

        private void BorderTouchGestures_TouchTap(object sender, GestureEventArgs e)
        {
            // Visibility is checked again on press, because the subscription stays in place while
            // the border is hidden.
            if (this.cardAttributes.IsAbilityBorderVisible)
            {
                var card = this.cardAttributes.LogicCard;
                // Room cards play their room ability and boss cards a level-up; any other card
                // plays nothing but still triggers AbilityPlayedAction.
                if (card is Room)
                {
                    this.bossOwner.PlayerInteraction.PlayRoomAbility(card as Room);
                }
                else if (card is Boss)
                {
                    this.bossOwner.PlayerInteraction.PlayBossLevelUpAbility(card as Boss);
                }

                if (this.AbilityPlayedAction != null)
                {
                    this.AbilityPlayedAction();
                }
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Visible only during an adventure interaction turn, this boss's build turn or an
            // active spell battle, and then only if the boss can play this card's ability and the
            // sync point is unlocked.
            var showAbilityIndicator = (gameboard.IsAdventureInteractionTurn(false) || gameboard.IsPlayerBuildTurn(bossOwner) || gameboard.IsSpellBattleActive)
                                       && bossOwner.CanPlayAbility(gameboard, cardAttributes.LogicCard as LogicCardBase)
                                       && this.IsSyncPointUnlocked();
            this.cardAttributes.IsAbilityBorderVisible = showAbilityIndicator;

            if (showAbilityIndicator && this.borderTouchGestures == null)
            {
                // Expects a child named CardAbilityBorder carrying TouchGestures once the border
                // first shows.
                var borderEntity = this.Owner.FindChild("CardAbilityBorder");
                this.borderTouchGestures = borderEntity.FindComponent<TouchGestures>();
                this.borderTouchGestures.TouchPressed += this.BorderTouchGestures_TouchTap;
            }
        }

        private bool IsSyncPointUnlocked()
        {
            if (this.onlineFlowManager == null)
            {
                return true;
            }
            return this.onlineFlowManager.IsSyncPointUnlocked(this.bossOwner);
        }
    }
}
