// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;

namespace WaveEngine.Framework
{
    /// <summary>
    /// A screen's world. Initialize runs CreateScene, then initializes the entities added there and resolves the
    /// scene behaviours; the ScreenContextManager calls Start once when its context is entered, updates it each
    /// frame unless paused (PreUpdate scene behaviours, entity behaviours by UpdateOrder, PostUpdate scene
    /// behaviours), draws it, and calls End then Dispose when its context is left for good.
    /// </summary>
    public abstract class Scene : IDisposable
    {
        private readonly List<KeyValuePair<SceneBehavior, SceneBehavior.Order>> sceneBehaviors = new List<KeyValuePair<SceneBehavior, SceneBehavior.Order>>();

        protected Scene()
        {
            this.EntityManager = new EntityManager(this);
            this.RenderManager = new RenderManager(this);
            this.Assets = new AssetsContainer();
        }

        public EntityManager EntityManager { get; private set; }

        public RenderManager RenderManager { get; private set; }

        public AssetsContainer Assets { get; private set; }

        public bool IsInitialized { get; private set; }

        public bool IsPaused { get; private set; }

        public bool IsFinished { get; private set; }

        public bool IsDisposed { get; private set; }

        internal bool IsStarted { get; private set; }

        public void Initialize(GraphicsDevice graphicsDevice)
        {
            if (this.IsInitialized)
            {
                return;
            }

            // The graphicsDevice argument is ignored in this stub, unlike the WaveEngine Scene,
            // which uses the device to set up its rendering.
            this.CreateScene();
            this.EntityManager.InitializeEntities();
            this.IsInitialized = true;

            foreach (var pair in this.sceneBehaviors.ToArray())
            {
                pair.Key.DoResolveDependencies();
            }
        }

        protected abstract void CreateScene();

        protected virtual void Start()
        {
        }

        protected virtual void End()
        {
        }

        public virtual void Pause()
        {
            this.IsPaused = true;
        }

        public virtual void Resume()
        {
            this.IsPaused = false;
        }

        public void AddSceneBehavior(SceneBehavior sceneBehavior, SceneBehavior.Order order)
        {
            sceneBehavior.Scene = this;
            this.sceneBehaviors.Add(new KeyValuePair<SceneBehavior, SceneBehavior.Order>(sceneBehavior, order));
            if (this.IsInitialized)
            {
                sceneBehavior.DoResolveDependencies();
            }
        }

        public void RemoveSceneBehavior(SceneBehavior sceneBehavior)
        {
            this.sceneBehaviors.RemoveAll(p => p.Key == sceneBehavior);
        }

        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                this.Dispose(true);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.IsDisposed)
            {
                return;
            }

            this.IsDisposed = true;
            this.EntityManager.Clear();
            this.RenderManager.DisposeLayers();
            this.sceneBehaviors.Clear();
        }

        internal void DoStart()
        {
            if (!this.IsStarted)
            {
                this.IsStarted = true;
                this.Start();
            }
        }

        internal void DoEnd()
        {
            if (!this.IsFinished)
            {
                this.IsFinished = true;
                this.End();
            }
        }

        internal void UpdateScene(TimeSpan gameTime)
        {
            this.UpdateSceneBehaviors(SceneBehavior.Order.PreUpdate, gameTime);

            var behaviors = this.EntityManager.CollectComponents<Behavior>(true, false).OrderBy(b => b.UpdateOrder).ToList(); // a stable sort

            foreach (Behavior behavior in behaviors)
            {
                if (this.IsDisposed)
                {
                    return;
                }

                if (behavior.IsActive && behavior.Owner != null && behavior.Owner.Scene == this && behavior.Owner.IsActiveInHierarchy && behavior.HasBeenInitialized)
                {
                    behavior.DoUpdate(gameTime);
                }
            }

            this.UpdateSceneBehaviors(SceneBehavior.Order.PostUpdate, gameTime);
        }

        /// <summary>Draws the visible drawables: by layer (registration order), then back (higher DrawOrder) to front.</summary>
        internal void DrawScene(TimeSpan gameTime)
        {
            var drawables = this.EntityManager.CollectComponents<Drawable2D>(false, true)
                .OrderBy(d => this.RenderManager.LayerIndex(d.LayerType)).ThenByDescending(d => DrawOrderOf(d.Owner)).ToList(); // a stable sort

            Layer currentLayer = null;
            foreach (Drawable2D drawable in drawables)
            {
                Layer layer = this.RenderManager.FindLayer(drawable.LayerType);
                if (layer != null && layer != currentLayer)
                {
                    currentLayer = layer;
                    layer.DoSetDevice();
                }

                if (drawable.Owner != null && drawable.HasBeenInitialized)
                {
                    int recorded = ScreenRecord.Count;
                    drawable.Draw(gameTime);
                    if (ScreenRecord.Count == recorded && drawable.Owner != null)
                    {
                        drawable.RecordDrawn(null);
                    }
                }
            }
        }

        internal static float DrawOrderOf(Entity entity)
        {
            Transform2D transform = entity.FindComponent<Transform2D>(false);
            return transform != null ? transform.DrawOrder : 0;
        }

        private void UpdateSceneBehaviors(SceneBehavior.Order order, TimeSpan gameTime)
        {
            foreach (var pair in this.sceneBehaviors.ToArray())
            {
                if (pair.Value == order && pair.Key.IsActive && !this.IsDisposed)
                {
                    pair.Key.DoUpdate(gameTime);
                }
            }
        }
    }

    /// <summary>
    /// Per-scene logic updated before (PreUpdate) or after (PostUpdate) the entities' behaviours.
    /// ResolveDependencies runs once the scene is initialized.
    /// </summary>
    public abstract class SceneBehavior
    {
        protected SceneBehavior()
        {
            this.IsActive = true;
        }

        public enum Order
        {
            PreUpdate,
            PostUpdate,
        }

        public Scene Scene { get; internal set; }

        public bool IsActive { get; set; }

        protected virtual void ResolveDependencies()
        {
        }

        protected abstract void Update(TimeSpan gameTime);

        internal void DoResolveDependencies()
        {
            this.ResolveDependencies();
        }

        internal void DoUpdate(TimeSpan gameTime)
        {
            this.Update(gameTime);
        }
    }

    /// <summary>
    /// Wraps an entity built by a subclass (protected field entity).
    /// </summary>
    public abstract class BaseDecorator
    {
        protected Entity entity;

        public Entity Entity
        {
            get { return this.entity; }
        }

        public string Name
        {
            get { return this.entity.Name; }
        }

        public bool IsVisible
        {
            get { return this.entity.IsVisible; }
            set { this.entity.IsVisible = value; }
        }

        public virtual void Dispose()
        {
        }
    }
}
