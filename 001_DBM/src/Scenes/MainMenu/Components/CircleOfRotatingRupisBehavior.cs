/*
 * Places numberOfRupies icon entities evenly on a circle around the owner and moves them round it
 * in a loop. The constructor works out the circle points and builds the entities, and
 * ResolveDependencies attaches them as children of the owner. Each Update moves every icon in a
 * straight line from its own point toward the next one, by the fraction of Duration that has
 * elapsed. When the timer passes Duration it restarts at zero; each icon has by then reached the
 * next point, so every point stays occupied and the loop looks continuous.
 */
using DBM.Common.Layers;
using DBM.Resources;
using System;
using System.Collections.Generic;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.MainMenu.Components
{
    public class CircleOfRotatingRupisBehavior : Behavior
    {
        /// <summary>
        /// Holds one point per icon plus a copy of the first point at the end, so the last icon can
        /// lerp toward index i + 1.
        /// </summary>
        private List<Vector2> rupiesLocations;
        private List<Entity> rupies;
        private TimeSpan Duration;
        private TimeSpan timer;
        private CubicEase easing;

        public CircleOfRotatingRupisBehavior(int numberOfRupies, float radius, TimeSpan duration)
        {
            this.Duration = duration;
            this.timer = TimeSpan.Zero;

            this.easing = new CubicEase();

            this.rupies = new List<Entity>();
            this.rupiesLocations = new List<Vector2>();
            Vector2 rupyLocation = Vector2.Zero;
            for (int i = 0; i < numberOfRupies; i++)
            {
                // The angle starts at 0, with sin for X and cos for Y, so the first point is (0,
                // radius); with 4 icons the points are (0, r), (r, 0), (0, -r), (-r, 0), up to
                // rounding.
                double angle = (2 * Math.PI / numberOfRupies) * i;

                float x = (float)Math.Sin(angle) * radius;
                float y = (float)Math.Cos(angle) * radius;
                rupyLocation = new Vector2(x, y);
                this.rupiesLocations.Add(rupyLocation);

                Entity rupy = this.CreateRupy(rupyLocation.X, rupyLocation.Y * -1);
                this.rupies.Add(rupy);
            }

            // With zero icons the list is empty, and this indexing throws
            // ArgumentOutOfRangeException.
            this.rupiesLocations.Add(this.rupiesLocations[0]);
        }

        protected override void ResolveDependencies()
        {
            foreach (var rupy in this.rupies)
            {
                // The entities are made in the constructor; here, once Owner is set, they are
                // attached as its children.
                this.Owner.AddChild(rupy);
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Checked before percent is computed, so percent never exceeds 1 for a positive
            // Duration.
            if (timer > Duration)
            {
                this.timer = TimeSpan.Zero;
            }
            
            // Example: Duration 2 s and timer 0.5 s give 0.25, a quarter of the way along each
            // chord between neighbouring points.
            float percent = (float)(timer.TotalSeconds / Duration.TotalSeconds);

            for (int i = 0; i < rupies.Count; i++)
            {
                Vector2 newLocation = Vector2.Lerp(rupiesLocations[i], rupiesLocations[i + 1], percent);
                Transform2D transform = rupies[i].FindComponent<Transform2D>();
                transform.LocalX = newLocation.X;
                transform.LocalY = newLocation.Y;
            }

            // Added after positioning, so the first frame draws every icon at its own point.
            timer += gameTime;
        }

        private Entity CreateRupy(float x, float y)
        {
            // The soul icon is drawn at 1.1 scale and gets a shine child at 0.35 scale with its
            // own 0.1 local draw order; the method returns the result of AddChild.
            var rupyBack = new Entity()
            .AddComponent(new Transform2D()
            {
                Origin = Vector2.Center,
                LocalX = x,
                LocalY = y,
                LocalXScale = 1.1f,
                LocalYScale = 1.1f,
                LocalDrawOrder = -1f,
            })
            .AddComponent(new SpriteAtlasEnum(Atlas.InGameGUI.souls_icon))
            .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));


            return rupyBack.AddChild(new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalDrawOrder = 0.1f,
                    LocalXScale = 0.35f,
                    LocalYScale = 0.35f,
                })
            .AddComponent(new SpriteAtlasEnum(Atlas.Gradients.winner_soul_shine))
            .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp)));
        }
    }
}
