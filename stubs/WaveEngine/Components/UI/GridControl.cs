// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Framework;

namespace WaveEngine.Components.UI
{
    /// <summary>The layout component of a Grid control (the game only looks it up on an entity).</summary>
    public class GridControl : Component
    {
    }
}
