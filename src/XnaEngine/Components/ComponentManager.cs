/*
 * Builds entities from named lists of component types and tracks conditional triggers over
 * components. DefineEntity records a type list, and CreateEntity instantiates each component
 * through Activator and adds it to a new Entity. Registering or unregistering a component queues
 * it for every trigger whose condition accepts it, and entity destruction is queued too. Nothing
 * runs until Synchronize, which disposes queued entities, then calls each trigger with false for
 * removals and true for additions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace XnaEngine.Components
{
    public class ComponentManager
    {
        private ContentManager content;

        public ContentManager Content
        {
            get
            {
                return this.content;
            }
        }

        /// <summary>
        /// Maps an entity id to its component types, in the order CreateEntity creates and adds
        /// them.
        /// </summary>
        private Dictionary<string, Type[]> definitions = new Dictionary<string, Type[]>();
        private List<Entity> toDestroy = new List<Entity>();

        #region ComponentTrigger Stuff

        /// <summary>
        /// Each trigger's condition delegate is also the key of its toAdd and toRemove queues, so
        /// the three dictionaries hold the same keys.
        /// </summary>
        private Dictionary<Func<Component, bool>, Action<Component, bool>> componentTriggers
            = new Dictionary<Func<Component, bool>, Action<Component, bool>>();

        private Dictionary<Func<Component, bool>, List<Component>> toAdd
            = new Dictionary<Func<Component, bool>, List<Component>>();

        private Dictionary<Func<Component, bool>, List<Component>> toRemove
            = new Dictionary<Func<Component, bool>, List<Component>>();

        #endregion ComponentTrigger Stuff

        public ComponentManager(ContentManager content)
        {
            this.content = content;
        }

        public void DefineEntity(string id, params Type[] types)
        {
            // Ids must be unique; defining the same id a second time throws.
            if (this.definitions.ContainsKey(id))
            {
                throw new Exception("Entity Type: " + id + " already defined in this factory.");
            }
            this.definitions.Add(id, types);
        }

        public Entity CreateEntity(string id)
        {
            Entity entity = null;

            // An unknown id returns null rather than throwing.
            if (this.definitions.ContainsKey(id))
            {
                entity = new Entity(this);
                entity.Type = id;

                Type[] types = this.definitions[id];

                foreach (Type componentType in types)
                {
                    Component component = this.CreateComponent(componentType);

                    entity.AddComponent(component);
                }
            }

            return entity;
        }

        public void DestroyEntity(Entity entity)
        {
            // Destruction is deferred: the entity stays alive until the next Synchronize disposes
            // it.
            this.toDestroy.Add(entity);
        }

        #region ComponentTrigger Stuff

        public void AddComponentTrigger(Func<Component, bool> condition, Action<Component, bool> result)
        {
            // Adding the same condition delegate twice throws from Dictionary.Add. Components
            // registered before the trigger was added are never queued for it.
            this.componentTriggers.Add(condition, result);
            this.toAdd.Add(condition, new List<Component>());
            this.toRemove.Add(condition, new List<Component>());
        }

        #endregion ComponentTrigger Stuff

        public Component CreateComponent(Type type)
        {
            // Returns null when the type does not derive from Component; Activator throws if the
            // type has no public parameterless constructor.
            return Activator.CreateInstance(type) as Component;
        }

        public Component CreateComponent<TComponent>() where TComponent : Component
        {
            return (Component)Activator.CreateInstance<TComponent>();
        }

        public void RegisterComponent(Component component, Entity entity)
        {
            // Register runs before the conditions are tested, so a condition sees the component
            // with its Entity already set.
            component.Register(entity);

            foreach (KeyValuePair<Func<Component, bool>, Action<Component, bool>> pair in this.componentTriggers)
            {
                if (pair.Key(component))
                {
                    this.toAdd[pair.Key].Add(component);
                }
            }
        }

        public void UnregisterComponent(Component component, Entity entity)
        {
            // Conditions are tested after Unregister has cleared the component's Entity.
            component.Unregister(entity);

            foreach (KeyValuePair<Func<Component, bool>, Action<Component, bool>> pair in this.componentTriggers)
            {
                if (pair.Key(component))
                {
                    this.toRemove[pair.Key].Add(component);
                }
            }
        }

        public void Synchronize()
        {
            // The order is destroy, then removals, then additions, so a component both removed and
            // added before one Synchronize has its trigger called with true last.
            foreach (Entity entity in this.toDestroy)
            {
                entity.Dispose();
            }

            this.toDestroy.Clear();

            foreach (KeyValuePair<Func<Component, bool>, List<Component>> pair in this.toRemove)
            {
                foreach (Component component in pair.Value)
                {
                    this.componentTriggers[pair.Key](component, false);
                }

                this.toRemove[pair.Key].Clear();
            }

            foreach (KeyValuePair<Func<Component, bool>, List<Component>> pair in this.toAdd)
            {
                foreach (Component component in pair.Value)
                {
                    this.componentTriggers[pair.Key](component, true);
                }

                this.toAdd[pair.Key].Clear();
            }
        }
    }
}
