/*
 * Draws several expanding, fading copies of a sprite at the owner's center, one after another like
 * ripples. Initialize creates the copies as child entities and leaves the behavior inactive.
 * PlayTask switches it on for one pulse and completes when ResetAndClean switches it off again,
 * and Play chains several such pulses. While active, Update advances a shared clock from a
 * negative start, so each copy begins its grow-and-fade one Separation after the previous one.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Animation;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;

    using ITasks = WaveEngine.Extensions.ITasks;

    public class PulseBehavior : Behavior
    {
        [RequiredComponent]
        protected Transform2D transform2D;

        [RequiredComponent(false)]
        protected Drawable2D drawable2D;

        /// <summary>
        /// Cached in ResolveDependencies; PlayTask and Play build their tasks on it, so the
        /// component must be attached before they are used.
        /// </summary>
        private BaseScene scene;
        private int number;
        private TimeSpan currentTime;

        private EasingFunctionBase easing;
        private List<Transform2D> itemsTransform;

        public Enum Texture
        {
            get;
            set;
        }

        public TimeSpan Duration { get; set; }

        public Vector2 MinScale { get; set; }

        public Vector2 MaxScale { get; set; }

        public TimeSpan Separation { get; set; }

        public PulseBehavior(Enum texture, int number)
        {
            this.Texture = texture;
            this.number = number;
            this.Duration = TimeSpan.FromSeconds(2.0f);
            this.MaxScale = new Vector2(1.3f);
            this.MinScale = new Vector2(0.9f);
            this.Separation = TimeSpan.FromSeconds(0.3f);
            this.easing = new CubicEase();
        }

        private EasingFunctionBase Easing
        {
            get
            {
                return this.easing;
            }

            set
            {
                this.easing = value;
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Once the clock passes Duration the pulse ends and everything is reset, which also
            // ends the wait inside PlayTask.
            if (this.currentTime > this.Duration)
            {
                this.ResetAndClean();
            }
            else
            {
                int count = 0;

                foreach (var item in this.itemsTransform)
                {
                    // A copy with a higher count is shifted forward by count * Separation, so it
                    // starts earlier. With Separation 0.3 s, the copy with count 2 is 0.6 s ahead
                    // of the copy with count 0.
                    TimeSpan time = this.currentTime + TimeSpan.FromMilliseconds(count * this.Separation.TotalMilliseconds);
                    float value = (float)(time.TotalMilliseconds / this.Duration.TotalMilliseconds);

                    value = (float)this.easing.Ease(value);

                    // Clamping at 1 holds a finished copy at MaxScale and opacity 0 while
                    // lower-count copies are still running.
                    value = Math.Min(value, 1);

                    if (value >= 0)
                    {
                        item.LocalScale = Vector2.Lerp(this.MinScale, this.MaxScale, value);
                        // Opacity falls as scale grows: an eased value of 0.5 gives opacity 0.5
                        // and a scale halfway between MinScale and MaxScale.
                        item.Opacity = 1 - value;
                    }
                    else
                    {
                        // A copy whose eased value is still negative has not started and stays
                        // hidden.
                        item.Opacity = 0;
                    }

                    count++;
                }
            }

            this.currentTime += gameTime;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The copies are created only when the component is not already marked initialized, so
            // they are not added twice.
            if (!this.isInitialized)
            {
                this.IsActive = false;
                Vector2 origin = Vector2.Center;
                Vector2 size = new Vector2(this.transform2D.Rectangle.Width, this.transform2D.Rectangle.Height);

                // Puts the copies at the center of the owner's rectangle in local space. Size 200
                // by 100 with Origin (0, 0) gives (100, 50); with Origin at the center it gives
                // (0, 0).
                Vector2 centerPosition = (size * origin) + (-size * this.transform2D.Origin);

                this.itemsTransform = new List<Transform2D>();

                for (int i = 0; i < this.number; i++)
                {
                    // Each copy reuses the configured atlas texture and draws on the layer of the
                    // owner's Drawable2D.
                    Entity item = new Entity()
                        .AddComponent(new Transform2D() { LocalPosition = centerPosition, Origin = origin, LocalDrawOrder = 0.0000001f })
                        .AddComponent(new SpriteAtlasEnum(this.Texture))
                        .AddComponent(new SpriteAtlasRenderer(this.drawable2D.LayerType, AddressMode.LinearClamp));

                    this.itemsTransform.Add(item.FindComponent<Transform2D>());

                    this.Owner.AddChild(item);
                }

                this.ResetAndClean();
            }
        }

        public ITasks.ITask PlayTask()
        {
            return ITasks.TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                // The inner task sets IsActive to true and then polls until it is false again,
                // which ResetAndClean does once the clock passes Duration.
                return ITasks.TaskFactory.AndWaitConditionActively(ITasks.TaskFactory.CreateActionTask(this.scene, () => { this.IsActive = true; })
                , () => { return !this.IsActive; });
            });
        }

        /// <summary>
        /// Each loop appends one more pulse after the previous one, so the pulses play back to
        /// back; the default of 6 gives six pulses.
        /// </summary>
        public void Play(int times = 6)
        {
            ITasks.ITask startTask = ITasks.TaskFactory.CreateEmptyTask(this.scene);
            for (int i = 0; i < times; i++)
            {
                startTask = ITasks.TaskFactory.ContinueWith(startTask, this.PlayTask());
            }

            startTask.Run();
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            this.scene = (BaseScene)this.Owner.Scene;
        }

        public void ResetAndClean()
        {
            this.IsActive = false;
            // The clock starts at -number * Separation. With 3 copies and Separation 0.3 s it
            // starts at -0.9 s: the copy with count 2 begins after 0.3 s and the copy with count 0
            // after 0.9 s.
            this.currentTime = TimeSpan.FromMilliseconds(-1 * this.number * this.Separation.TotalMilliseconds);
            foreach (var item in this.itemsTransform)
            {
                item.Opacity = 0;
                item.Scale = this.MinScale;
            }
        }
    }
}
