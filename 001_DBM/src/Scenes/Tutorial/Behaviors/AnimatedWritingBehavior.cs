using System;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;

namespace DBM.Scenes.Tutorial.Behaviors
{
    /// <summary>
    /// Writes a text into a text block letter by letter. The letters before the start index show at once,
    /// the rest one by one; skipping the task shows the whole text.
    /// </summary>
    public class AnimatedWritingBehavior : Behavior
    {
        private static readonly TimeSpan LetterTime = TimeSpan.FromSeconds(0.03);

        private readonly Tween tween = new Tween();
        private TextDrawableBlock textBlock;

        public AnimatedWritingBehavior(TextDrawableBlock textBlock)
        {
            this.textBlock = textBlock;
        }

        public ITask CreateAnimationTask(string text, int startIndex = 0)
        {
            // Clamps the start index to 0 through the text length, so Substring never reaches past
            // the text.
            startIndex = Math.Max(0, Math.Min(startIndex, text.Length));
            // Takes 0.03 s per letter still to write. For example, 40 letters from index 10 leaves
            // 30 letters, which takes 0.9 s.
            TimeSpan duration = TimeSpan.FromTicks(LetterTime.Ticks * (text.Length - startIndex));

            return this.tween.CreateTask(this, "AnimatedWriting", duration, null, () =>
            {
                // t runs from 0 to 1. With the numbers above, t = 0.5 shows 10 + 15 = 25 letters.
                return t => this.textBlock.Text = text.Substring(0, startIndex + (int)((text.Length - startIndex) * t));
            });
        }

        protected override void Update(TimeSpan gameTime)
        {
            // The tween only advances here, so the task only progresses while this behavior is
            // updated.
            this.tween.Update(gameTime);
        }
    }
}
