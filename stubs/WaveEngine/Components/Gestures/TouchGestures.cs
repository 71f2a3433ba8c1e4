// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace WaveEngine.Components.Gestures
{
    /// <summary>
    /// Touch events of an entity. It subscribes to WaveServices.TouchPanel, which hands it the fingers that come
    /// down on its entity's collider when it is the front-most one hit. For each finger it raises TouchPressed,
    /// TouchMoved (moving the entity with the finger when Translation is enabled), TouchReleased, then TouchTap
    /// when the finger went up near where it came down. The event sender is the owner entity.
    /// </summary>
    public class TouchGestures : Behavior, ITouchable
    {
        /// <summary>How far (virtual pixels) a finger may wander and still make a tap.</summary>
        private const float TapDistance = 20f;

        private readonly Dictionary<int, Vector2> starts = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> lasts = new Dictionary<int, Vector2>();
        private readonly HashSet<int> wandered = new HashSet<int>();
        private GestureSample lastSample = new GestureSample();

        public event EventHandler<GestureEventArgs> TouchPressed;

        public event EventHandler<GestureEventArgs> TouchMoved;

        public event EventHandler<GestureEventArgs> TouchReleased;

        public event EventHandler<GestureEventArgs> TouchTap;

        public SupportedGesture EnabledGestures { get; set; }

        /// <summary>Kept as set; the TouchPanel picks the front entity by draw order.</summary>
        public int TouchOrder { get; set; }

        /// <summary>The latest reading of this entity's finger (or of the last one it had).</summary>
        public GestureSample ReadGesture()
        {
            return new GestureSample { Position = this.lastSample.Position, DeltaTranslation = this.lastSample.DeltaTranslation };
        }

        public void TouchDown(int id, Vector2 position)
        {
            this.starts[id] = position;
            this.lasts[id] = position;
            this.wandered.Remove(id);
            this.Raise(this.TouchPressed, position, Vector2.Zero);
        }

        public void TouchMove(int id, Vector2 position)
        {
            Vector2 last;
            if (!this.lasts.TryGetValue(id, out last))
            {
                return;
            }

            var delta = position - last;
            this.lasts[id] = position;
            if (Vector2.Distance(this.starts[id], position) > TapDistance)
            {
                this.wandered.Add(id);
            }

            // Only Translation moves the entity in this stub; Scale is never applied, unlike
            // WaveEngine, where a pinch scales it.
            if ((this.EnabledGestures & SupportedGesture.Translation) != 0 && this.IsActive)
            {
                var transform = this.Owner.FindComponent<Transform2D>(false);
                if (transform != null)
                {
                    transform.Position += delta;
                }
            }

            this.Raise(this.TouchMoved, position, delta);
        }

        public void TouchUp(int id, Vector2 position)
        {
            if (!this.lasts.ContainsKey(id))
            {
                return;
            }

            bool tap = !this.wandered.Contains(id);
            this.starts.Remove(id);
            this.lasts.Remove(id);
            this.wandered.Remove(id);
            this.Raise(this.TouchReleased, position, Vector2.Zero);
            if (tap)
            {
                this.Raise(this.TouchTap, position, Vector2.Zero);
            }
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            WaveServices.TouchPanel.Subscribe(this);
        }

        protected override void DeleteDependencies()
        {
            WaveServices.TouchPanel.Unsubscribe(this);
            base.DeleteDependencies();
        }

        protected override void Update(TimeSpan gameTime)
        {
        }

        private void Raise(EventHandler<GestureEventArgs> handler, Vector2 position, Vector2 delta)
        {
            this.lastSample = new GestureSample { Position = position, DeltaTranslation = delta };
            if (handler != null)
            {
                handler(this.Owner, new GestureEventArgs(new GestureSample { Position = position, DeltaTranslation = delta }));
            }
        }
    }
}
