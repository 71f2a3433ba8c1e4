using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.Tutorial.Components
{
    /// <summary>
    /// Shows a drag: moves its entity from a start to an end position over the drag time,
    /// waits a moment there, and starts again from the start.
    /// </summary>
    public class DragHandBehavior : Behavior
    {
        private static readonly TimeSpan DragTime = TimeSpan.FromSeconds(1.2);
        private static readonly TimeSpan WaitTime = TimeSpan.FromSeconds(0.5);

        [RequiredComponent]
        private Transform2D transform2D;

        private Vector2 from;
        private Vector2 to;
        private TimeSpan elapsed;

        public DragHandBehavior(Vector2 from, Vector2 to)
        {
            this.from = from;
            this.to = to;
        }

        protected override void Update(TimeSpan gameTime)
        {
            this.elapsed += gameTime;
            // One cycle lasts 1.7 s: 1.2 s of dragging and 0.5 s holding at the end, then it
            // restarts from the start position.
            if (this.elapsed > DragTime + WaitTime)
            {
                this.elapsed = TimeSpan.Zero;
            }

            // t stays at 1 during the wait, which holds the entity at the end position. At 0.6 s,
            // t = 0.5 and the entity is halfway.
            float t = Math.Min(1f, (float)(this.elapsed.TotalSeconds / DragTime.TotalSeconds));
            this.transform2D.Position = Vector2.Lerp(this.from, this.to, t);
        }
    }
}
