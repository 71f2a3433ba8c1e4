// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Components.Gestures
{
    public class GestureEventArgs : EventArgs
    {
        public GestureEventArgs(GestureSample gestureSample)
        {
            this.GestureSample = gestureSample;
        }

        public GestureSample GestureSample { get; private set; }
    }
}
