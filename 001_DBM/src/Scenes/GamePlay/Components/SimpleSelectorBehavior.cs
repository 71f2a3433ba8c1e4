/*
 * Turns touches on the card manager's cards into tap and long-touch events. While a touch is held
 * still on a card, time adds up and LongTouchDetected fires once at LongTouchTime. Releasing over
 * a card without a long touch fires TouchDetected. eventLaunch limits each press to one event and
 * is cleared only on the frame after release.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using WaveEngine.Framework;
    using DBM.Common.Entities;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework.Services;
    using DBM.Common.Layers;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.UI;

    public class SimpleSelectorBehavior : Behavior
    {
        [RequiredComponent(false)]
        protected CardManagerComponent cardManagerComponent;

        public TimeSpan LongTouchTime { get; set; }
        /// <summary>
        /// How long the touch has stayed still on a card. It resets when the touch leaves every
        /// card or moves, so the first frame of a new press restarts it unless the touch is within
        /// 10 units of the origin.
        /// </summary>
        private TimeSpan timerAccum = TimeSpan.FromSeconds(0);

        private Vector2 previousPosition;

        private CardEntity currentSelectedEntity;

        public SimpleSelectorBehavior()
        {
            this.LongTouchTime = TimeSpan.FromSeconds(0.3f);
            this.previousPosition = Vector2.Zero;
        }

        private bool eventLaunch;
        public EventHandler<CardEntity> LongTouchDetected;
        public EventHandler<CardEntity> TouchDetected;
        protected override void Update(TimeSpan gameTime)
        {
            if (WaveServices.Input.TouchPanelState.Count > 0)
            {
                Vector2 position = WaveServices.Input.TouchPanelState[0].Position;
                WaveServices.ViewportManager.RecoverPosition(ref position);

                this.currentSelectedEntity = this.CheckAllColliders(position);

                // A move of 10 or more units since the last frame, or no card under the touch,
                // restarts the timer.
                if (this.currentSelectedEntity != null && Vector2.Distance(this.previousPosition, position) < 10)
                {
                    this.timerAccum += gameTime;
                    if (!this.eventLaunch)
                    {
                        // With the default 0.3 s and 16 ms frames, the event fires on the 19th
                        // qualifying frame (19 × 16 = 304 ms).
                        if (this.timerAccum.TotalMilliseconds >= this.LongTouchTime.TotalMilliseconds)
                        {
                            this.eventLaunch = true;
                            this.LongTouchDetected(this, this.currentSelectedEntity);
                        }
                    }
                }
                else
                {
                    this.timerAccum = TimeSpan.Zero;
                }
                
                this.previousPosition = position;
            }
            else
            {
                // The card found on the last frame of the touch counts as the tapped card. After a
                // long touch, eventLaunch is already set, so no tap follows.
                if (this.currentSelectedEntity != null)
                {
                    if (!this.eventLaunch)
                    {
                        this.eventLaunch = true;
                        this.TouchDetected(this, this.currentSelectedEntity);
                    }

                    this.currentSelectedEntity = null;
                }
                else
                {
                    // The flag and the previous position are reset only on a frame with no touch
                    // and no pending card, ready for the next press.
                    this.eventLaunch = false;
                    this.currentSelectedEntity = null;
                    this.previousPosition = Vector2.Zero;
                }
            }
        }

        private CardEntity CheckAllColliders(Vector2 touchPosition)
        {
            CardEntity selectedEntity = null;

            
            foreach (CardEntity card in this.cardManagerComponent.Cards)
            {
                // Cards are tested in collection order and the first hit wins; each card must
                // carry a RectangleCollider2D.
                bool collided = card.Entity.FindComponent<RectangleCollider2D>().Contain(touchPosition); ;
                if (collided)
                {
                    selectedEntity = card;
                    break;
                }
            }


            return selectedEntity;
        }
    }
}
