// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
namespace WaveEngine.Components.UI
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }
}
