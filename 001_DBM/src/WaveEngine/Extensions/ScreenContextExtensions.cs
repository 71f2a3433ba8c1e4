using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.Cameras;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;

namespace WaveEngine.Extensions
{
    public static class ScreenContextExtensions
    {
        /// <summary>
        /// Returns an enumerable containing all scenes.
        /// </summary>
        /// <param name="screenContext">Screen context from which to extract the scenes.</param>
        /// <returns>Enumerable containing the scenes.</returns>
        public static IEnumerable<Scene> GetScenes(this ScreenContext screenContext)
        {
            // Lazy and index-based: Count is read on each step, so scenes added or removed while
            // iterating change what is yielded.
            for (int i = 0; i < screenContext.Count; i++)
            {
                yield return screenContext[i];
            }
        }

        /// <summary>
        /// Returns an iterator that yields all scenes of the specified type.
        /// </summary>
        public static IEnumerable<TScene> GetScenes<TScene>(this WaveEngine.Framework.Services.ScreenContext screenContext) where TScene : Scene
        {
            for (int i = 0; i < screenContext.Count; i++)
            {
                // The as-cast skips scenes of other types, while subclasses of TScene are yielded.
                TScene scene = screenContext[i] as TScene;
                if (scene != null)
                {
                    yield return scene;
                }
            }
        }
    }
}
