// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;

namespace WaveEngine.Components.Transitions
{
    /// <summary>Fades through a color.</summary>
    public class ColorFadeTransition : ScreenTransition
    {
        /// <summary>
        /// The color is ignored in this stub, unlike WaveEngine, which fades through it.
        /// </summary>
        public ColorFadeTransition(Color color, TimeSpan duration)
            : base(duration)
        {
        }
    }
}
