// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Components.Transitions
{
    /// <summary>Fades the old screen into the new one.</summary>
    public class CrossFadeTransition : ScreenTransition
    {
        public CrossFadeTransition(TimeSpan duration)
            : base(duration)
        {
        }
    }
}
