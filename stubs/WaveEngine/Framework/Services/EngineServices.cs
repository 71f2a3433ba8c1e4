// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using WaveEngine.Common;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Framework.Services
{
    /// <summary>Random numbers for the game (WaveServices.Random).</summary>
    public class Random : Service
    {
        private readonly System.Random random = new System.Random();

        public int Next(int maxValue)
        {
            return this.random.Next(maxValue);
        }

        public int Next(int minValue, int maxValue)
        {
            return this.random.Next(minValue, maxValue);
        }

        public double NextDouble()
        {
            return this.random.NextDouble();
        }

        public bool NextBool()
        {
            return this.random.Next(2) == 1;
        }
    }

    /// <summary>The assets shared by every scene (Global).</summary>
    public class Assets : Service
    {
        public Assets()
        {
            this.Global = new AssetsContainer();
        }

        public AssetsContainer Global { get; private set; }
    }

    /// <summary>
    /// Loaded assets by path. There are no art files: a sprite sheet or texture is a blank placeholder
    /// (see SpriteSheet), kept until unloaded.
    /// </summary>
    public class AssetsContainer
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public T LoadAsset<T>(string path) where T : class
        {
            object asset;
            if (!this.loaded.TryGetValue(path, out asset))
            {
                if (typeof(T) == typeof(SpriteSheet))
                {
                    asset = new SpriteSheet(path);
                }
                else if (typeof(T) == typeof(Texture2D))
                {
                    asset = new Texture2D { Width = SpriteSheet.PlaceholderSize, Height = SpriteSheet.PlaceholderSize, Levels = 1, Name = path };
                }
                else
                {
                    throw new NotSupportedException("No placeholder for assets of type " + typeof(T).Name);
                }

                this.loaded[path] = asset;
            }

            return (T)asset;
        }

        public void UnloadAsset(string path)
        {
            this.loaded.Remove(path);
        }
    }

    /// <summary>
    /// Runs work for the game. CreateTask queues the action and runs it on the game loop a frame later, once
    /// the frame that queued it is drawn (the game only uses it to build a scene ahead of time, while the
    /// current one shows).
    /// </summary>
    public class TaskScheduler : Service
    {
        private readonly Queue<System.Threading.Tasks.Task> queued = new Queue<System.Threading.Tasks.Task>();
        private int ready;

        public System.Threading.Tasks.Task CreateTask(Action action)
        {
            var task = new System.Threading.Tasks.Task(action);
            lock (this.queued)
            {
                this.queued.Enqueue(task);
            }

            return task;
        }

        /// <summary>
        /// Runs the tasks queued before the last call (once a frame, by Game.UpdateFrame); their exceptions stay
        /// in the task.
        /// </summary>
        internal void RunQueued()
        {
            for (; this.ready > 0; this.ready--)
            {
                System.Threading.Tasks.Task task;
                lock (this.queued)
                {
                    task = this.queued.Dequeue();
                }

                task.RunSynchronously();
            }

            lock (this.queued)
            {
                this.ready = this.queued.Count;
            }
        }
    }

    // A task in process is running; a completed one is finished.
    public enum TaskState
    {
        Stopped,
        Running,
        Process = Running,
        Paused,
        Finished,
        Completed = Finished,
        Error,
    }
}
