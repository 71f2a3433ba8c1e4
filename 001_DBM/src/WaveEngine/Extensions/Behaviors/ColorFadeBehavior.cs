/*
 * Fades the Amount of the owner's material through a single tween that Update advances each frame.
 * Both public tasks share one duration and differ only in their target value.
 */
using System;
using System.Reflection;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Fades the colour of its entity's material (its Amount: 1 full colour, 0 grey): fade-in to 1, fade-out to 0, over a duration.
    /// </summary>
    public class ColorFadeBehavior : Behavior
    {
        private readonly Tween tween = new Tween();
        private readonly TimeSpan duration;

        public ColorFadeBehavior(TimeSpan duration)
        {
            this.duration = duration;
        }

        public ITask CreateFadeInTask()
        {
            return this.CreateFadeTask(1, "ColorFadeIn");
        }

        public ITask CreateFadeOutTask()
        {
            return this.CreateFadeTask(0, "ColorFadeOut");
        }

        protected override void Update(TimeSpan gameTime)
        {
            this.tween.Update(gameTime);
        }

        private ITask CreateFadeTask(float to, string taskName)
        {
            return this.tween.CreateTask(this, taskName, this.duration, null, () =>
            {
                var materialMap = this.Owner.FindComponent<Material2D>();
                object material = materialMap != null ? materialMap.Material : null;
                // The material is reached by reflection, so any material with a float Amount
                // property works. Without a Material2D, a material or that property, the task
                // still runs for its full time but changes nothing.
                PropertyInfo amount = material != null ? material.GetType().GetProperty("Amount", typeof(float)) : null;
                if (amount == null)
                {
                    return t => { };
                }

                // Read when the tween builds the setter, so the fade starts from the current
                // value: starting from 0.4 and fading out, t = 0.5 gives 0.2.
                float from = (float)amount.GetValue(material);
                return t => amount.SetValue(material, from + ((to - from) * t));
            });
        }
    }
}
