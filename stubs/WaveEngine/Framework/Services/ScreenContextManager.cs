// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Components.Transitions;
using WaveEngine.Framework;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// The stack of screen contexts; the top one is CurrentContext.
    /// Entering a context initializes its scenes (Initialize, once) and starts them (Start, once).
    /// Push pauses the scenes of the context below unless it has UpdateInBackground.
    /// Pop enters the context revealed, resuming its paused scenes; Pop(true) ends the popped context
    /// (OnDesactivatingScene for each scene, then End and Dispose), Pop(false) keeps its scenes alive (to be pushed again).
    /// To ends every context (or only drops them with To(context, false)) and enters the new one.
    /// With a transition, the contexts being ended are ended when it finishes.
    /// </summary>
    public class ScreenContextManager : Service
    {
        private readonly List<ScreenContext> contexts = new List<ScreenContext>();
        private readonly List<ScreenContext> leaving = new List<ScreenContext>();
        private ScreenTransition transition;

        public event Action<Scene> OnDesactivatingScene;

        public ScreenContext CurrentContext
        {
            get { return this.contexts.Count > 0 ? this.contexts[this.contexts.Count - 1] : null; }
        }

        internal bool IsTransitioning
        {
            get { return this.transition != null; }
        }

        public void To(ScreenContext context, bool doDispose = true)
        {
            this.To(context, null, doDispose);
        }

        public void To(ScreenContext context, ScreenTransition transition, bool doDispose = true)
        {
            var old = this.contexts.ToArray().Reverse().ToList();
            this.contexts.Clear();
            this.contexts.Add(context);
            this.Enter(context);
            this.Leave(doDispose ? old : new List<ScreenContext>(), transition);
        }

        public void Push(ScreenContext context)
        {
            this.Push(context, null);
        }

        public void Push(ScreenContext context, ScreenTransition transition)
        {
            ScreenContext below = this.CurrentContext;
            if (below != null && (below.Behavior & ScreenContextBehaviors.UpdateInBackground) == 0)
            {
                below.PauseScenes();
            }

            this.contexts.Add(context);
            this.Enter(context);
            this.Leave(new List<ScreenContext>(), transition);
        }

        public void Pop(bool enterNewContext = true)
        {
            this.Pop(null, enterNewContext);
        }

        public void Pop(ScreenTransition transition, bool enterNewContext = true)
        {
            ScreenContext popped = this.CurrentContext;
            if (popped == null)
            {
                return;
            }

            this.contexts.RemoveAt(this.contexts.Count - 1);
            ScreenContext revealed = this.CurrentContext;
            if (revealed != null)
            {
                this.Enter(revealed);
                revealed.ResumeScenes();
            }

            this.Leave(enterNewContext ? new List<ScreenContext> { popped } : new List<ScreenContext>(), transition);
        }

        /// <summary>Contexts updated this frame, bottom to top: the current one and those below with UpdateInBackground.</summary>
        internal IList<ScreenContext> UpdatedContexts
        {
            get
            {
                ScreenContext current = this.CurrentContext;
                return this.contexts.Where(c => c == current || (c.Behavior & ScreenContextBehaviors.UpdateInBackground) != 0).ToArray();
            }
        }

        /// <summary>Contexts drawn this frame, bottom to top: the current one and those below with DrawInBackground.</summary>
        internal IList<ScreenContext> DrawnContexts
        {
            get
            {
                ScreenContext current = this.CurrentContext;
                return this.contexts.Where(c => c == current || (c.Behavior & ScreenContextBehaviors.DrawInBackground) != 0).ToArray();
            }
        }

        /// <summary>Advances the running transition; ends the contexts left behind when it finishes.</summary>
        internal void UpdateTransition(TimeSpan gameTime)
        {
            if (this.transition == null)
            {
                return;
            }

            this.transition.Elapsed += gameTime;
            if (this.transition.Elapsed >= this.transition.Duration)
            {
                this.transition = null;
                this.EndLeaving();
            }
        }

        private void Enter(ScreenContext context)
        {
            foreach (Scene scene in context.Scenes)
            {
                if (!scene.IsDisposed)
                {
                    scene.Initialize(WaveServices.GraphicsDevice);
                }
            }

            foreach (Scene scene in context.Scenes)
            {
                if (!scene.IsDisposed && this.contexts.Contains(context))
                {
                    scene.DoStart();
                }
            }
        }

        private void Leave(List<ScreenContext> ended, ScreenTransition newTransition)
        {
            this.leaving.AddRange(ended);
            if (newTransition != null && newTransition.Duration > TimeSpan.Zero)
            {
                newTransition.Elapsed = TimeSpan.Zero;
                this.transition = newTransition;
            }
            else if (this.transition == null)
            {
                this.EndLeaving();
            }
        }

        private void EndLeaving()
        {
            while (this.leaving.Count > 0)
            {
                ScreenContext context = this.leaving[0];
                this.leaving.RemoveAt(0);
                if (this.contexts.Contains(context))
                {
                    continue;
                }

                foreach (Scene scene in context.Scenes)
                {
                    if (scene.IsDisposed || this.contexts.Any(c => c.Scenes.Contains(scene)))
                    {
                        continue;
                    }

                    var handler = this.OnDesactivatingScene;
                    if (handler != null)
                    {
                        handler(scene);
                    }

                    scene.DoEnd();
                    scene.Dispose();
                }
            }
        }
    }
}
