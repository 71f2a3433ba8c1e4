// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Namespaces of the engine that game files import (`using`) without using any type of them. A namespace of a
// referenced assembly exists only through a type, so each gets an internal marker.
namespace WaveEngine.Components.Animation.Animations
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Components.Animation.Easing
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Components.Animation.Tweening
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Components.Effects
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Components.Fonts
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Components.Models
{
    internal static class NamespaceMarker
    {
    }
}
