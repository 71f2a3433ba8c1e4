// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for the transitions (ColorFadeTransition, CrossFadeTransition derive from this): a transition given
// to ScreenContextManager.To/Push/Pop lasts Duration of game time. While it runs, the contexts being left
// are kept (not updated) and no new finger is dispatched; when it ends they get their End and Dispose.
using System;

namespace WaveEngine.Components.Transitions
{
    public abstract class ScreenTransition
    {
        protected ScreenTransition(TimeSpan duration)
        {
            this.Duration = duration;
        }

        public TimeSpan Duration { get; private set; }

        /// <summary>Game time elapsed since the transition began.</summary>
        public TimeSpan Elapsed { get; internal set; }
    }
}
