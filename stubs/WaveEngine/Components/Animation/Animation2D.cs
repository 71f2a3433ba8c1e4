// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Framework;

namespace WaveEngine.Components.Animation
{
    /// <summary>A sprite-sheet animation. It keeps its settings; frames are not changed (no art here).</summary>
    public class Animation2D : Behavior
    {
        public string CurrentAnimation { get; set; }

        public bool PlayAutomatically { get; set; }

        protected override void Update(TimeSpan gameTime)
        {
        }
    }
}
