// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;

namespace WaveEngine.Framework
{
    /// <summary>
    /// A part of an entity. Life cycle, run by the owner entity once it belongs to a scene:
    /// [RequiredComponent] members filled, ResolveDependencies(), Initialize() (isInitialized turns true after
    /// the first call; it is called again if the entity is detached and added again), and DeleteDependencies()
    /// when the component or its entity is removed or detached.
    /// </summary>
    public abstract class Component
    {
        private static int instances;

        protected bool isInitialized;

        protected Component()
            : this(null)
        {
        }

        protected Component(string name)
        {
            this.Name = name ?? this.GetType().Name + (instances++);
            this.IsActive = true;
        }

        public string Name { get; private set; }

        public Entity Owner { get; internal set; }

        public bool IsActive { get; set; }

        public EntityManager EntityManager
        {
            get { return this.Owner != null && this.Owner.Scene != null ? this.Owner.Scene.EntityManager : null; }
        }

        public RenderManager RenderManager
        {
            get { return this.Owner != null && this.Owner.Scene != null ? this.Owner.Scene.RenderManager : null; }
        }

        public AssetsContainer Assets
        {
            get { return this.Owner != null && this.Owner.Scene != null ? this.Owner.Scene.Assets : null; }
        }

        protected virtual void ResolveDependencies()
        {
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void DeleteDependencies()
        {
        }

        internal bool DependenciesResolved { get; private set; }

        internal bool HasBeenInitialized
        {
            get { return this.isInitialized; }
        }

        internal void DoResolveDependencies()
        {
            FillRequired(this, this.Owner);
            this.DependenciesResolved = true;
            this.ResolveDependencies();
        }

        internal void DoInitialize()
        {
            this.Initialize();
            this.isInitialized = true;
        }

        internal void DoDeleteDependencies()
        {
            if (this.DependenciesResolved)
            {
                this.DependenciesResolved = false;
                this.DeleteDependencies();
            }
        }

        /// <summary>Fills the [RequiredComponent] fields and properties of target from the entity's components.</summary>
        internal static void FillRequired(object target, Entity owner)
        {
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (FieldInfo field in type.GetFields(Flags))
                {
                    var attribute = field.GetCustomAttribute<RequiredComponent>();
                    if (attribute != null)
                    {
                        field.SetValue(target, owner.FindRequired(field.FieldType, attribute.IsExactType));
                    }
                }

                foreach (PropertyInfo property in type.GetProperties(Flags))
                {
                    var attribute = property.GetCustomAttribute<RequiredComponent>();
                    if (attribute != null && property.GetSetMethod(true) != null)
                    {
                        property.SetValue(target, owner.FindRequired(property.PropertyType, attribute.IsExactType));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A component updated once a frame (ordered by UpdateOrder) while it, its entity and the entity's
    /// parents are active and its scene is updated and not paused.
    /// </summary>
    public abstract class Behavior : Component
    {
        public float UpdateOrder { get; set; }

        protected abstract void Update(TimeSpan gameTime);

        internal void DoUpdate(TimeSpan gameTime)
        {
            this.Update(gameTime);
        }
    }

    /// <summary>
    /// A component drawn in the scene's draw pass.
    /// </summary>
    public abstract class Drawable : Component
    {
        protected Drawable()
        {
        }

        protected Drawable(string name)
            : base(name)
        {
        }
    }
}
