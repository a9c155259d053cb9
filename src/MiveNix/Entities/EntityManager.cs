/*
 * Keeps a screen's entities in a NotifyCollection and updates each of them once per Update call.
 * The collection was created with this manager as its listener, and the manager passes add and
 * remove events on to the entity's own OnAdded and OnRemoved. Query picks entities of a given type
 * whose bounds overlap a rectangle. For saving and loading, each entity type maps to a Guid
 * through the EntityFactories sequence, which must be assigned before any Serialize or Deserialize
 * call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Entities
{
    /// <summary>
    /// Can be applied more than once to a single class, and each instance holds one Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=true)]
    public class EntityFactoryAttribute : Attribute
    {
        public EntityFactoryAttribute(string name)
        {
            Name = name;
        }
        public string Name { get; private set; }
    }
    public class EntityManager : INotifyCollectionListener<Entity>
    {
        private NotifyCollection<Entity> _entities;
        public EntityManager(Screen screen)
        {
            // Passing this as the listener is how OnAddItem and OnRemoveItem below get wired to
            // the collection.
            _entities = new NotifyCollection<Entity>(this);
            Screen = screen;
        }
        public void Update(GameEngineTime time)
        {
            if (_entities.Count > 0)
            {
                // The loop runs over the buffer returned by Open, and Close must follow it. The
                // count is read once when the loop starts.
                ReadOnlyCollection<Entity> buffer = _entities.Open();
                for (int i = 0, length = buffer.Count; i < length; ++i)
                {
                    buffer[i].Update(time);
                }
                _entities.Close();
            }
        }

        /// <summary>
        /// Does a linear scan. The as cast skips entities that are not of type T, and the rest are
        /// kept when their BoundingRectangle intersects bound. Every call returns a new list, which
        /// may be empty.
        /// </summary>
        public IList<T> Query<T>(BoundingRect bound) where T : Entity
        {
            List<T> out_entities = new List<T>();
            for (int i = 0, length = _entities.Count; i < length; ++i)
            {
                T entity = _entities[i] as T;
                if (entity != null && BoundingRect.Intersect(entity.BoundingRectangle, bound))
                {
                    out_entities.Add(entity);
                }
            }
            return out_entities;
        }

        public IList<Entity> Entities
        {
            get { return _entities; }
        }

        public void OnAddItem(Entity item)
        {
            item.OnAdded();
        }

        public void OnRemoveItem(Entity item)
        {
            item.OnRemoved();
        }

        public Screen Screen { get; private set; }
        public IEnumerable<IEntityFactory> EntityFactories { get; set; }

        public XElement Serialize(Entity entity)
        {
            if (entity == null) return null;
            // The first factory that returns a Guid for the entity's runtime type wins. When no
            // factory does, the method returns null.
            foreach (var factory in EntityFactories)
            {
                var guid = factory.GetGuid(entity.GetType());
                if (guid != null)
                {
                    var element = entity.Serialize();
                    // The Guid is written onto the element the entity produced, and Deserialize
                    // later reads it back to choose a factory.
                    element.SetAttributeValue("Guid", guid.Value);
                    return element;
                }
            }
            return null;
        }
        /// <summary>
        /// Factories are asked in turn; the first non-null CreateInstance result is used. A missing
        /// "Guid" attribute throws when its Value is read.
        /// </summary>
        public Entity Deserialize(XElement element)
        {
            if (element == null) return null;
            Guid guid = new Guid(element.Attribute("Guid").Value);
            foreach (var factory in EntityFactories)
            {
                var entity = factory.CreateInstance(guid, this);
                if (entity == null) continue;
                // EndInit runs before the element's data is read into the entity.
                entity.EndInit();
                entity.Deserialize(element);
                return entity;
            }
            return null;
        }

        public XDocument Serialize(IEnumerable<Entity> entities)
        {
            // An entity that no factory supports gives null here, and XElement ignores null
            // content, so that entity is dropped from the output.
            return new XDocument(new XElement("Entities", entities.Select(e => Serialize(e)).ToArray()));
        }
        public IEnumerable<Entity> Deserialize(XDocument document)
        {
            // Select is lazy, so new entities are created each time the result is enumerated. An
            // element that no factory accepts yields a null entry. A document without an Entities
            // root throws.
            return document.Element("Entities").Elements().Select(e => Deserialize(e));
        }
    }
}
