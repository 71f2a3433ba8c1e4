// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Managers;

namespace WaveEngine.Framework
{
    /// <summary>
    /// A node of a scene: components and child entities. Components are resolved and initialized when the
    /// entity joins an initialized scene (EntityManager.Add, or AddChild to an entity already in one), or at once
    /// when added to such an entity. IsActive stops the updates of the subtree, IsVisible its drawing and touches.
    /// </summary>
    public class Entity
    {
        private static int instances;

        private readonly List<Component> components = new List<Component>();
        private readonly List<Entity> children = new List<Entity>();
        private readonly List<Component> addedSinceRefresh = new List<Component>();

        public Entity()
            : this(null)
        {
        }

        public Entity(string name)
        {
            this.Name = string.IsNullOrEmpty(name) ? "entity" + (instances++) : name;
            this.IsActive = true;
            this.IsVisible = true;
        }

        public event EventHandler EntityInitialized;

        public string Name { get; set; }

        public string Tag { get; set; }

        public bool IsActive { get; set; }

        public bool Enabled
        {
            get { return this.IsActive; }
            set { this.IsActive = value; }
        }

        public bool IsVisible { get; set; }

        public bool IsInitialized { get; private set; }

        public bool IsDisposed { get; private set; }

        public Entity Parent { get; private set; }

        public IEnumerable<Entity> ChildEntities
        {
            get { return this.children.ToArray(); }
        }

        public IEnumerable<Component> Components
        {
            get { return this.components.ToArray(); }
        }

        public Scene Scene
        {
            get
            {
                Entity root = this;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }

                return root.Manager != null ? root.Manager.Scene : null;
            }
        }

        /// <summary>The entity manager of a root entity that belongs to a scene.</summary>
        internal EntityManager Manager { get; set; }

        /// <summary>Active here and in every parent.</summary>
        internal bool IsActiveInHierarchy
        {
            get { return this.IsActive && (this.Parent == null || this.Parent.IsActiveInHierarchy); }
        }

        /// <summary>Visible here and in every parent.</summary>
        internal bool IsVisibleInHierarchy
        {
            get { return this.IsVisible && (this.Parent == null || this.Parent.IsVisibleInHierarchy); }
        }

        /// <summary>Names from the root down, joined by '.'.</summary>
        internal string Path
        {
            get { return this.Parent == null ? this.Name : this.Parent.Path + "." + this.Name; }
        }

        private bool InInitializedScene
        {
            get
            {
                Scene scene = this.Scene;
                return scene != null && scene.EntityManager.EntitiesInitialized;
            }
        }

        public Entity AddComponent(Component component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            if (component.Owner != null && component.Owner != this)
            {
                throw new InvalidOperationException("The component belongs to another entity.");
            }

            if (this.components.Contains(component))
            {
                return this;
            }

            component.Owner = this;
            this.components.Add(component);

            if (this.IsInitialized && this.InInitializedScene)
            {
                component.DoResolveDependencies();
                component.DoInitialize();
                this.addedSinceRefresh.Add(component);
            }

            return this;
        }

        public Entity RemoveComponent<T>() where T : Component
        {
            return this.RemoveComponent(typeof(T));
        }

        public Entity RemoveComponent(Type type)
        {
            Component component = this.components.FirstOrDefault(c => c.GetType() == type)
                                  ?? this.components.FirstOrDefault(c => type.IsInstanceOfType(c));
            if (component != null)
            {
                this.components.Remove(component);
                this.addedSinceRefresh.Remove(component);
                component.DoDeleteDependencies();
                component.Owner = null;
            }

            return this;
        }

        public T FindComponent<T>(bool isExactType = true) where T : Component
        {
            foreach (Component component in this.components)
            {
                if (isExactType ? component.GetType() == typeof(T) : component is T)
                {
                    return (T)component;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the dependencies of the components again (after components were swapped); those added since
        /// the last refresh were resolved and initialized against the present components when added and stay so.
        /// </summary>
        public void RefreshDependencies()
        {
            if (!this.IsInitialized)
            {
                return;
            }

            Component[] present = this.components.Except(this.addedSinceRefresh).ToArray();
            this.addedSinceRefresh.Clear();
            foreach (Component component in present)
            {
                component.DoDeleteDependencies();
            }

            foreach (Component component in present)
            {
                component.DoResolveDependencies();
                if (!component.HasBeenInitialized)
                {
                    component.DoInitialize();
                }
            }
        }

        public Entity AddChild(Entity child)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }

            if (child.Parent != null)
            {
                child.Parent.DetachChildEntity(child);
            }

            if (child.Manager != null)
            {
                child.Manager.Detach(child);
            }

            child.Parent = this;
            this.children.Add(child);

            if (this.IsInitialized && this.InInitializedScene)
            {
                child.InitializeTree();
            }

            return this;
        }

        public Entity FindChild(string name)
        {
            return this.children.FirstOrDefault(c => c.Name == name);
        }

        public void RemoveChild(string name)
        {
            Entity child = this.FindChild(name);
            if (child != null)
            {
                this.RemoveChild(child);
            }
        }

        private void RemoveChild(Entity child)
        {
            if (this.children.Remove(child))
            {
                child.DeleteTree();
                child.Parent = null;
                child.DisposeTree();
            }
        }

        /// <summary>Takes the named child out of this entity without disposing it; returns it (null if absent).</summary>
        public Entity DetachChild(string name)
        {
            Entity child = this.FindChild(name);
            if (child != null)
            {
                this.DetachChildEntity(child);
            }

            return child;
        }

        internal void DetachChildEntity(Entity child)
        {
            if (this.children.Remove(child))
            {
                child.DeleteTree();
                child.Parent = null;
            }
        }

        internal Component FindRequired(Type type, bool isExactType)
        {
            return this.components.FirstOrDefault(c => c.GetType() == type)
                   ?? this.components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        /// <summary>Resolves and initializes the components, then the children; raises EntityInitialized.</summary>
        internal void InitializeTree()
        {
            foreach (Component component in this.components.ToArray())
            {
                if (component.Owner == this)
                {
                    component.DoResolveDependencies();
                }
            }

            foreach (Component component in this.components.ToArray())
            {
                if (component.Owner == this)
                {
                    component.DoInitialize();
                }
            }

            this.IsInitialized = true;

            foreach (Entity child in this.children.ToArray())
            {
                if (child.Parent == this)
                {
                    child.InitializeTree();
                }
            }

            var handler = this.EntityInitialized;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>DeleteDependencies on the subtree (entity leaving its scene).</summary>
        internal void DeleteTree()
        {
            foreach (Entity child in this.children.ToArray())
            {
                child.DeleteTree();
            }

            foreach (Component component in this.components.ToArray())
            {
                component.DoDeleteDependencies();
            }

            this.addedSinceRefresh.Clear();
            this.IsInitialized = false;
        }

        internal void DisposeTree()
        {
            foreach (Entity child in this.children.ToArray())
            {
                child.DisposeTree();
            }

            this.IsDisposed = true;
        }

        /// <summary>The components as they are (for the frame loop, which does not change them while it reads).</summary>
        internal List<Component> ComponentList
        {
            get { return this.components; }
        }

        /// <summary>Adds this entity and its descendants, parents first; with activeOnly (visibleOnly) an inactive (invisible) subtree is left out.</summary>
        internal void CollectTree(List<Entity> into, bool activeOnly, bool visibleOnly)
        {
            if ((activeOnly && !this.IsActive) || (visibleOnly && !this.IsVisible))
            {
                return;
            }

            into.Add(this);
            foreach (Entity child in this.children)
            {
                child.CollectTree(into, activeOnly, visibleOnly);
            }
        }
    }
}
