// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for hosts (the frame loop): the Adapter's Application creates the game, calls Initialize(this), then once
// a frame UpdateFrame(elapsed) and DrawFrame(elapsed). OnDeactivated/OnActivated pause and resume the game
// (no updates in between). HasExited turns true after WaveServices.Platform.Exit().
using System;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace WaveEngine.Framework
{
    public class Game
    {
        private bool isActive = true;

        public bool HasExited
        {
            get { return WaveServices.Platform != null && WaveServices.Platform.ExitRequested; }
        }

        /// <summary>Starts the game with a fresh set of engine services.</summary>
        public virtual void Initialize(IApplication application)
        {
            WaveServices.Reset();
        }

        /// <summary>
        /// One frame of game time: input, fingers to the touchables, queued tasks, timers, updatable services,
        /// the screen transition, then the scenes of the updated screen contexts.
        /// </summary>
        public void UpdateFrame(TimeSpan elapsedTime)
        {
            if (!this.isActive || this.HasExited)
            {
                return;
            }

            ScreenContextManager contexts = WaveServices.ScreenContextManager;
            WaveServices.Input.UpdateState();
            var touchScenes = contexts.UpdatedContexts.SelectMany(c => c.Scenes).Where(s => !s.IsPaused).ToList();
            WaveServices.TouchPanel.Dispatch(WaveServices.Input.TouchPanelState, touchScenes, contexts.IsTransitioning);
            WaveServices.TaskScheduler.RunQueued();
            WaveServices.TimerFactory.Update(elapsedTime);
            WaveServices.UpdateServices(elapsedTime);
            contexts.UpdateTransition(elapsedTime);

            foreach (ScreenContext context in contexts.UpdatedContexts)
            {
                foreach (Scene scene in context.Scenes)
                {
                    if (scene.IsInitialized && !scene.IsPaused && !scene.IsDisposed)
                    {
                        scene.UpdateScene(elapsedTime);
                    }
                }
            }
        }

        /// <summary>Draws the drawn screen contexts, bottom to top, into the ScreenRecord.</summary>
        public void DrawFrame(TimeSpan elapsedTime)
        {
            if (this.HasExited)
            {
                return;
            }

            ScreenRecord.BeginFrame();
            foreach (ScreenContext context in WaveServices.ScreenContextManager.DrawnContexts)
            {
                foreach (Scene scene in context.Scenes)
                {
                    if (scene.IsInitialized && !scene.IsDisposed)
                    {
                        scene.DrawScene(elapsedTime);
                    }
                }
            }

            ScreenRecord.EndFrame();
        }

        public void OnDeactivated()
        {
            this.isActive = false;
        }

        public void OnActivated()
        {
            this.isActive = true;
        }
    }
}
