// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Components.UI
{
    public class ChangedEventArgs : EventArgs
    {
        public ChangedEventArgs(int newValue)
        {
            this.NewValue = newValue;
        }

        public int NewValue { get; private set; }
    }
}
