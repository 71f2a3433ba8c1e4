/*
 * Animates a row of loading icons that light up one by one and then go dark one by one, in a loop.
 * The constructor builds a lit and an unlit sprite for each position and stores them as adjacent
 * pairs in one list. ResolveDependencies then attaches all of them as children of the owner.
 * Update steps through the pairs at a fixed interval, cross-fading each pair, and switches between
 * filling and emptying after the last pair.
 */
using System;

namespace DBM.Scenes.GamePlay.Components
{
    using System.Collections.Generic;

    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;

    using DBM.Common.Layers;
    using static DBM.Resources.Atlas;

    public class RupisLoadingBehavior : Behavior
    {
        /// <summary>
        /// Even indices hold a lit sprite, and the next odd index holds the unlit sprite at the
        /// same position.
        /// </summary>
        private List<Entity> rupiesList;
        private TimeSpan timeBetweenRupies;
        private TimeSpan currentTime;
        private bool fillRupies;
        /// <summary>
        /// Always even; it points at the lit sprite of the pair to toggle next.
        /// </summary>
        private int rupiesIndex;

        public RupisLoadingBehavior(int rupiesNumber, TimeSpan timeBetweenRupies)
        {
            this.rupiesList = new List<Entity>();
            this.currentTime = TimeSpan.Zero;
            this.timeBetweenRupies = timeBetweenRupies;
            this.fillRupies = true;
            this.rupiesIndex = 0;

            const float Duration = 0.2f;
            // Pairs are spaced 40 units apart along X, so the third pair sits at LocalX 80.
            const float RupiWith = 40;
            for (int i = 0; i < rupiesNumber; i++)
            {
                var onElement = new Entity()
                    .AddComponent(new Transform2D { Origin = Vector2.Center, LocalX = (RupiWith * i), Opacity = 0 })
                    .AddComponent(new SpriteAtlasEnum(Loading.rupia_on))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp))
                    .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(Duration)));

                this.rupiesList.Add(onElement);

                var offElement = new Entity()
                    .AddComponent(new Transform2D { Origin = Vector2.Center, LocalX = (RupiWith * i) })
                    .AddComponent(new SpriteAtlasEnum(Loading.rupia_off))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp))
                    .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(Duration)));

                this.rupiesList.Add(offElement);
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // On a step frame the clock restarts at zero without adding gameTime, so steps are at
            // least timeBetweenRupies apart.
            if (this.currentTime > this.timeBetweenRupies)
            {
                this.currentTime = TimeSpan.Zero;
                var onRupi = this.rupiesList[this.rupiesIndex];
                var offRupi = this.rupiesList[this.rupiesIndex + 1];

                if (this.fillRupies)
                {
                    offRupi.FindComponent<FadeBehavior>().CreateFadeOutTask().Run();
                    onRupi.FindComponent<FadeBehavior>().CreateFadeInTask().Run();
                }
                else
                {
                    onRupi.FindComponent<FadeBehavior>().CreateFadeOutTask().Run();
                    offRupi.FindComponent<FadeBehavior>().CreateFadeInTask().Run();
                }

                // Moves two entries to the next pair. With 3 icons the list has 6 entries, so
                // after the pair at 4 the index reaches 6, the phase flips and the index wraps to
                // 0.
                this.rupiesIndex += 2;

                if (this.rupiesIndex == this.rupiesList.Count)
                {
                    this.fillRupies = !this.fillRupies;
                    this.rupiesIndex = 0;
                }
            }
            else
            {
                this.currentTime += gameTime;
            }
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // The sprites are built in the constructor, before the behavior has an owner, so they
            // can only be added as children here.
            foreach (var item in this.rupiesList)
            {
                this.Owner.AddChild(item);
            }
        }
    }
}
