// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// How a screen context behaves while another one is on top of it. DrawInBackground: still drawn;
    /// UpdateInBackground: still updated (and touched). The other flags are kept but change nothing here:
    /// only the current context, and those updated in background, take touches.
    /// </summary>
    [Flags]
    public enum ScreenContextBehaviors
    {
        None = 0,
        DrawInBackground = 1,
        UpdateInBackground = 2,
        Modal = 4,
        NoTouch = 8,
        StaticTouch = 16,
    }

    /// <summary>A set of scenes shown together (one screen), managed by the ScreenContextManager.</summary>
    public class ScreenContext
    {
        private readonly List<Scene> scenes;

        public ScreenContext(params Scene[] scenes)
            : this(null, scenes)
        {
        }

        public ScreenContext(string name, params Scene[] scenes)
        {
            this.Name = name;
            this.scenes = new List<Scene>(scenes ?? new Scene[0]);
        }

        public string Name { get; private set; }

        public ScreenContextBehaviors Behavior { get; set; }

        public int Count
        {
            get { return this.scenes.Count; }
        }

        public Scene this[int index]
        {
            get { return this.scenes[index]; }
        }

        public T FindScene<T>() where T : Scene
        {
            return this.scenes.OfType<T>().FirstOrDefault();
        }

        /// <summary>Pauses the scenes that are not paused.</summary>
        public void PauseScenes()
        {
            foreach (Scene scene in this.scenes.ToArray())
            {
                if (!scene.IsPaused)
                {
                    scene.Pause();
                }
            }
        }

        /// <summary>Resumes the paused scenes.</summary>
        public void ResumeScenes()
        {
            foreach (Scene scene in this.scenes.ToArray())
            {
                if (scene.IsPaused)
                {
                    scene.Resume();
                }
            }
        }

        internal IList<Scene> Scenes
        {
            get { return this.scenes.ToArray(); }
        }
    }
}
