// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for the device stand-in (feeding touches): Input.TouchDown(id, position), TouchMove(id, position) and
// TouchUp(id), in screen coordinates (the default screen is 1440x1080, the same as the virtual screen). They are
// applied at the start of the next Game.UpdateFrame; a finger put down is seen for at least one frame before
// its TouchUp applies. TouchPanelState lists the fingers down, oldest first.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Common.Input;
using WaveEngine.Common.Math;

namespace WaveEngine.Framework.Services
{
    public class Input : Service
    {
        private readonly object sync = new object();
        private readonly List<KeyValuePair<int, Vector2?>> pending = new List<KeyValuePair<int, Vector2?>>();
        private readonly List<TouchLocation> touches = new List<TouchLocation>();

        public TouchPanelState TouchPanelState { get; private set; }

        public KeyboardState KeyboardState
        {
            get { return new KeyboardState(false, new Keys[0]); }
        }

        public MouseState MouseState
        {
            get { return new MouseState(); }
        }

        public void TouchDown(int id, Vector2 position)
        {
            this.Queue(id, position);
        }

        public void TouchMove(int id, Vector2 position)
        {
            this.Queue(id, position);
        }

        public void TouchUp(int id)
        {
            this.Queue(id, null);
        }

        /// <summary>Applies the queued touch changes (once a frame, by Game.UpdateFrame).</summary>
        internal void UpdateState()
        {
            lock (this.sync)
            {
                var downThisFrame = new HashSet<int>();
                var deferred = new List<KeyValuePair<int, Vector2?>>();
                foreach (var change in this.pending)
                {
                    int id = change.Key;
                    if (downThisFrame.Contains(id) || deferred.Any(d => d.Key == id))
                    {
                        deferred.Add(change);
                        continue;
                    }

                    int index = this.touches.FindIndex(t => t.Id == id);
                    if (change.Value == null)
                    {
                        if (index >= 0)
                        {
                            this.touches.RemoveAt(index);
                        }
                    }
                    else if (index >= 0)
                    {
                        this.touches[index] = new TouchLocation(id, change.Value.Value);
                    }
                    else
                    {
                        this.touches.Add(new TouchLocation(id, change.Value.Value));
                        downThisFrame.Add(id);
                    }
                }

                this.pending.Clear();
                this.pending.AddRange(deferred);
                this.TouchPanelState = new TouchPanelState(this.touches.ToArray());
            }
        }

        private void Queue(int id, Vector2? position)
        {
            lock (this.sync)
            {
                this.pending.Add(new KeyValuePair<int, Vector2?>(id, position));
            }
        }
    }
}
