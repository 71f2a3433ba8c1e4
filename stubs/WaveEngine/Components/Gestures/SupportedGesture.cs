// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Components.Gestures
{
    /// <summary>What a touch may do to its entity: Translation moves it with the finger.</summary>
    [Flags]
    public enum SupportedGesture
    {
        None = 0,
        Translation = 1,
        Scale = 2,
    }
}
