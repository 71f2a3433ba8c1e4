// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WaveEngine.Framework.Managers
{
    /// <summary>
    /// The root entities of a scene. Entities added before the scene is initialized are initialized when
    /// CreateScene ends; later ones at once. Remove deletes the dependencies and disposes the entity,
    /// Detach only takes it out (it may be added again, to this scene or another).
    /// </summary>
    public class EntityManager
    {
        private readonly List<Entity> entities = new List<Entity>();
        private readonly Dictionary<Entity, BaseDecorator> decorators = new Dictionary<Entity, BaseDecorator>();

        internal EntityManager(Scene scene)
        {
            this.Scene = scene;
        }

        internal Scene Scene { get; private set; }

        internal bool EntitiesInitialized { get; private set; }

        /// <summary>Every entity of the scene, children included, parents first.</summary>
        public IEnumerable<Entity> AllEntities
        {
            get { return this.Collect(false, false); }
        }

        public void Add(Entity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            if (entity.Parent != null)
            {
                entity.Parent.DetachChildEntity(entity);
            }

            if (entity.Manager != null && entity.Manager != this)
            {
                entity.Manager.Detach(entity);
            }

            if (this.entities.Contains(entity))
            {
                return;
            }

            entity.Manager = this;
            this.entities.Add(entity);
            if (this.EntitiesInitialized)
            {
                entity.InitializeTree();
            }
        }

        public void Add(BaseDecorator decorator)
        {
            this.decorators[decorator.Entity] = decorator;
            this.Add(decorator.Entity);
        }

        public void Remove(Entity entity)
        {
            if (entity == null || !this.entities.Remove(entity))
            {
                return;
            }

            entity.DeleteTree();
            entity.Manager = null;
            this.decorators.Remove(entity);
            entity.DisposeTree();
        }

        public void Remove(BaseDecorator decorator)
        {
            this.Remove(decorator.Entity);
        }

        public void Detach(Entity entity)
        {
            if (entity == null || !this.entities.Remove(entity))
            {
                return;
            }

            entity.DeleteTree();
            entity.Manager = null;
        }

        /// <summary>Finds a root entity by name, or a descendant by a path of names joined by '.'.</summary>
        public Entity Find(string name)
        {
            if (name == null)
            {
                return null;
            }

            Entity found = this.entities.FirstOrDefault(e => e.Name == name);
            if (found != null || !name.Contains("."))
            {
                return found;
            }

            string[] parts = name.Split('.');
            found = this.entities.FirstOrDefault(e => e.Name == parts[0]);
            for (int i = 1; i < parts.Length && found != null; i++)
            {
                found = found.FindChild(parts[i]);
            }

            return found;
        }

        /// <summary>Finds the decorator added for the named root entity.</summary>
        public T Find<T>(string name) where T : BaseDecorator
        {
            Entity entity = this.Find(name);
            BaseDecorator decorator;
            return entity != null && this.decorators.TryGetValue(entity, out decorator) ? decorator as T : null;
        }

        /// <summary>The entities, parents first; with activeOnly (visibleOnly) the inactive (invisible) subtrees are left out.</summary>
        internal List<Entity> Collect(bool activeOnly, bool visibleOnly)
        {
            var all = new List<Entity>(this.entities.Count * 4);
            foreach (Entity entity in this.entities)
            {
                entity.CollectTree(all, activeOnly, visibleOnly);
            }

            return all;
        }

        /// <summary>The active components of type T of the entities that Collect gives, in their order.</summary>
        internal List<T> CollectComponents<T>(bool activeOnly, bool visibleOnly) where T : Component
        {
            var found = new List<T>();
            foreach (Entity entity in this.Collect(activeOnly, visibleOnly))
            {
                foreach (Component component in entity.ComponentList)
                {
                    var match = component as T;
                    if (match != null && match.IsActive)
                    {
                        found.Add(match);
                    }
                }
            }

            return found;
        }

        internal void InitializeEntities()
        {
            this.EntitiesInitialized = true;
            foreach (Entity entity in this.entities.ToArray())
            {
                if (entity.Manager == this && !entity.IsInitialized)
                {
                    entity.InitializeTree();
                }
            }
        }

        internal void Clear()
        {
            foreach (Entity entity in this.entities.ToArray())
            {
                this.Remove(entity);
            }
        }
    }
}
