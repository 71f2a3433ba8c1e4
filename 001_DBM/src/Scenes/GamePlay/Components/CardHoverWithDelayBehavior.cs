/*
 * Selects the card under the pointer only after input has been enabled for TimeBeforeHover, which
 * is 0.3 seconds by default. The accumulated time never resets while input stays enabled, so once
 * past the threshold the selection is refreshed every frame. Disabling input resets the timer and
 * clears the selection.
 */
using DBM.Common;
using DBM.Common.Entities;
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardHoverWithDelayBehavior : CardHoverBehavior
    {
        public TimeSpan TimeBeforeHover { get; set; }

        private TimeSpan timerAccum = TimeSpan.FromSeconds(0);

        public CardHoverWithDelayBehavior(): base()
        {
            this.TimeBeforeHover = TimeSpan.FromSeconds(0.3);
        }

        protected override void Update(TimeSpan gameTime)
        {
            var scene = this.Owner.Scene as DBMBaseScene;
            if ((scene != null) && scene.InputEnable())
            {
                this.timerAccum += gameTime;

                var mousePosition = scene.GetPosition();

                if (timerAccum >= TimeBeforeHover)
                {
                    SelectedCard = GetSelectedCard(mousePosition, CollisionDetection.Default);
                }
            }
            else
            {
                this.timerAccum = TimeSpan.Zero;
                SelectedCard = null;
            }
        }
    }
}
