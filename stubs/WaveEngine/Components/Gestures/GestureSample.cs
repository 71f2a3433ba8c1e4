// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Math;

namespace WaveEngine.Components.Gestures
{
    /// <summary>
    /// One reading of a touch: where it is (virtual screen) and how far it moved since the last reading.
    /// A class, since handlers change the Position of the sample they were given.
    /// </summary>
    public class GestureSample
    {
        public Vector2 Position { get; set; }

        public Vector2 DeltaTranslation { get; set; }
    }
}
