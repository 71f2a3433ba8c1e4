// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Namespaces the game imports (using directives) without naming any type from them. An imported namespace
// must hold a type to exist in a referenced assembly, so each holds one internal marker type, nothing else.

namespace WaveEngine.Common.Attributes { internal static class NamespaceMarker { } }
namespace WaveEngine.Common.Components.GamerServices { internal static class NamespaceMarker { } }
namespace WaveEngine.Common.Geometry { internal static class NamespaceMarker { } }
namespace WaveEngine.Common.Media { internal static class NamespaceMarker { } }
namespace WaveEngine.Common.Utilities { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Configuration { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Content { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Diagnostic { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Diagnostics { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Effects { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Graphics.Effects { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Materials { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Models { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Particles { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Persistence { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Physics2D.Collision2D { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Physics2D.Collisions { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Physics2D.Dynamics { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Physics2D.Graphics { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Resources { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Serialization { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Tasks { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Threading { internal static class NamespaceMarker { } }
namespace WaveEngine.Framework.Visuals { internal static class NamespaceMarker { } }
