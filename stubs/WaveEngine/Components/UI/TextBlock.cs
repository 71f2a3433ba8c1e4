// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// A text placed on the virtual screen by Margin and its alignments (GUI layer).
    /// </summary>
    public class TextBlock : TextControl
    {
        public TextBlock()
            : base(null, DefaultLayers.GUI, true)
        {
        }
    }
}
