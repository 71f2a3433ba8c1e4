/*
 * Spins the boss carrousel to a random card. On its first update it records the starting index and
 * picks a target two full turns plus a random offset ahead. It then eases SelectedIndex toward
 * that target over five seconds on a cubic in-out curve. It starts inactive and turns itself off
 * once the duration has passed.
 */
using DBM.Common.Entities;
using System;
using System.Runtime.CompilerServices;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.SceneBehaviors
{
    public class RandomBossSelectionSceneBehavior : SceneBehavior
    {
        private const int CARROUSEL_TURNS = 2;

        private CubicEase ease;

        private int cardsToDrag;

        private int initialOffset;

        private bool firstTime;

        private TimeSpan duration;

        private TimeSpan currentDuration;

        private CardCarrouselEntity carrousel;

        private RandomBossSelectionScene bossScene;

        public RandomBossSelectionSceneBehavior()
        {
            this.currentDuration = TimeSpan.Zero;
            this.duration = TimeSpan.FromSeconds(5);
            base.IsActive = false;
            this.ease = new CubicEase() { EasingMode = EasingMode.EaseInOut };
        }

        protected override void ResolveDependencies()
        {
            this.bossScene = base.Scene as RandomBossSelectionScene;
            this.carrousel = this.bossScene.Carrousel;
        }

        protected override void Update(TimeSpan gameTime)
        {
            if (!this.firstTime)
            {
                this.initialOffset = (int)this.carrousel.SelectedIndex;
                int randomOffset = WaveServices.Random.Next(this.carrousel.ItemCount);
                // For example, 6 items, a starting index of 1 and a random offset of 4 give 16
                // steps; at 2.5 seconds the ease is 0.5, so the index is 9, and it ends at 17.
                this.cardsToDrag = this.carrousel.ItemCount * 2 + randomOffset;
                this.firstTime = true;
            }
            if (this.currentDuration > this.duration)
            {
                base.IsActive = false;
            }
            // Progress is elapsed time over total time; time is added only after it is used, so
            // the first frame shows the starting index exactly.
            double progress = this.currentDuration.TotalSeconds / this.duration.TotalSeconds;
            this.carrousel.SelectedIndex = (float)this.ease.Ease(progress) * (float)this.cardsToDrag + (float)this.initialOffset;
            this.currentDuration = this.currentDuration + gameTime;
        }
    }
}
