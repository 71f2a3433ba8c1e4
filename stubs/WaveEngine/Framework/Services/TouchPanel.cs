// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for touch gestures (hit testing): a component implementing ITouchable (TouchGestures) subscribes with
// WaveServices.TouchPanel.Subscribe(this) (e.g. in ResolveDependencies) and unsubscribes when removed
// (DeleteDependencies). Each frame, after Input.UpdateState, a new finger goes to the one subscribed
// touchable that is hit: active, its entity active and visible (with all parents), its scene in a screen
// context being updated (the current one, or one below with UpdateInBackground), no screen transition
// running, and the entity's Collider2D containing the point (virtual-screen coordinates). The front one
// wins: the higher context, then the lower DrawOrder, then the latest subscribed. That touchable then gets
// TouchDown, TouchMove (each frame the finger moved) and TouchUp for that finger; positions are virtual.
// Only the first MaxTouchPoints fingers are dispatched.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Common.Input;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Physics2D;

namespace WaveEngine.Framework
{
    /// <summary>Something that takes fingers from the TouchPanel (see WaveServices.TouchPanel).</summary>
    public interface ITouchable
    {
        Entity Owner { get; }

        bool IsActive { get; }

        void TouchDown(int id, Vector2 position);

        void TouchMove(int id, Vector2 position);

        void TouchUp(int id, Vector2 position);
    }
}

namespace WaveEngine.Framework.Services
{
    public class TouchPanel : Service
    {
        private readonly List<ITouchable> subscribed = new List<ITouchable>();
        private readonly Dictionary<int, KeyValuePair<ITouchable, Vector2>> captured = new Dictionary<int, KeyValuePair<ITouchable, Vector2>>();

        public TouchPanel()
        {
            this.MaxTouchPoints = 10;
        }

        public int MaxTouchPoints { get; set; }

        public void Subscribe(ITouchable touchable)
        {
            if (!this.subscribed.Contains(touchable))
            {
                this.subscribed.Add(touchable);
            }
        }

        public void Unsubscribe(ITouchable touchable)
        {
            this.subscribed.Remove(touchable);
        }

        /// <summary>Dispatches the fingers of this frame to the touchables (once a frame, by Game.UpdateFrame).</summary>
        internal void Dispatch(TouchPanelState state, IList<Scene> touchScenes, bool transitioning)
        {
            var present = new HashSet<int>();
            foreach (TouchLocation touch in state.Take(System.Math.Max(0, this.MaxTouchPoints)))
            {
                present.Add(touch.Id);
                Vector2 position = touch.Position;
                WaveServices.ViewportManager.RecoverPosition(ref position);

                KeyValuePair<ITouchable, Vector2> owner;
                if (this.captured.TryGetValue(touch.Id, out owner))
                {
                    if (owner.Value != position)
                    {
                        this.captured[touch.Id] = new KeyValuePair<ITouchable, Vector2>(owner.Key, position);
                        owner.Key.TouchMove(touch.Id, position);
                    }
                }
                else if (!transitioning)
                {
                    ITouchable target = this.HitTest(position, touchScenes);
                    this.captured[touch.Id] = new KeyValuePair<ITouchable, Vector2>(target, position);
                    if (target != null)
                    {
                        target.TouchDown(touch.Id, position);
                    }
                }
            }

            foreach (int id in this.captured.Keys.Where(id => !present.Contains(id)).ToArray())
            {
                var owner = this.captured[id];
                this.captured.Remove(id);
                if (owner.Key != null)
                {
                    owner.Key.TouchUp(id, owner.Value);
                }
            }
        }

        private ITouchable HitTest(Vector2 position, IList<Scene> touchScenes)
        {
            ITouchable best = null;
            int bestScene = -1;
            float bestOrder = 0;
            for (int i = 0; i < this.subscribed.Count; i++)
            {
                ITouchable touchable = this.subscribed[i];
                Entity owner = touchable.Owner;
                if (owner == null || !touchable.IsActive || !owner.IsActiveInHierarchy || !owner.IsVisibleInHierarchy)
                {
                    continue;
                }

                int sceneIndex = touchScenes.IndexOf(owner.Scene);
                Collider2D collider = owner.FindComponent<Collider2D>(false);
                if (sceneIndex < 0 || collider == null || !collider.IsActive || !collider.Contain(position))
                {
                    continue;
                }

                float order = Scene.DrawOrderOf(owner);
                if (best == null || sceneIndex > bestScene || (sceneIndex == bestScene && order <= bestOrder))
                {
                    best = touchable;
                    bestScene = sceneIndex;
                    bestOrder = order;
                }
            }

            return best;
        }
    }
}
