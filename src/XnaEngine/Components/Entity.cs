using System;
using System.Collections.Generic;

namespace XnaEngine.Components
{
	/// <summary>
	/// An object in the scene.
	/// </summary>
	public class Entity
	{
		/// <summary>
		/// Active components.
		/// </summary>
		private IDictionary<Type, Component> componentSystem = new Dictionary<Type, Component>();
		
		/// <summary>
		/// Components listening for each message.
		/// </summary>
		public Dictionary<string, List<Component>> eventListeners = new Dictionary<string, List<Component>>();
		
		/// <summary>
		/// A component manager.
		/// </summary>
		private ComponentManager manager;
		
		/// <summary>
		/// Gets or sets the Entity type.
		/// </summary>
		public string Type { get; set; }
		
		/// <summary>
		/// Returns the manager of this Entity.
		/// </summary>
		public ComponentManager Manager
		{
			get { return manager; }
		}
		
		/// <summary>
		/// Constructs a new Entity.
		/// </summary>
		/// <param name="manager">The entity manager.</param>
		public Entity(ComponentManager manager)
		{
			this.manager = manager;
		}
		
		/// <summary>
		/// Disposes of the Entity.
		/// </summary>
		public void Dispose()
		{
			// Each component is handed back to the manager before the map is emptied; clearing
			// first would leave the manager holding components for an entity that no longer lists
			// them.
			foreach (Component component in componentSystem.Values)
			{
				manager.UnregisterComponent(component, this);
			}
			
			componentSystem.Clear();
		}
		
		/// <summary>
		/// Retrieves and stores the component indexed by the type specified.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private Component this[Type type]
		{
			get { return componentSystem[type]; }
			set { componentSystem[type] = value; }
		}
		
		/// <summary>
		/// Returns whether the Entity has a registered Component of type T.
		/// </summary>
		/// <typeparam name="T">The type of Component that is tested.</typeparam>
		/// <returns>Whether the Entity has the component type.</returns>
		public bool HasComponent<T>()
		{
			return componentSystem.ContainsKey(typeof(T));
		}
		
		/// <summary>
		/// Returns true if the entity has a component of the specified type registered.
		/// </summary>
		/// <param name="type">The Component type.</param>
		/// <returns>Whether the component is registered.</returns>
		public bool HasComponent(Type type)
		{
			return componentSystem.ContainsKey(type);
		}
		
		/// <summary>
		/// Returns the Component with matching type T, or null if the Component is
		/// not registered. Use HasComponent<T>() to check for Component existence
		/// first if you need to confirm the Component exists first.
		/// </summary>
		/// <typeparam name="T">The type of registered Component to find.</typeparam>
		/// <returns>The Component, if it is registered, or null.</returns>
		public T GetComponent<T>()
			where T : Component
		{
			// The lookup is keyed by the exact runtime type, so a subclass of T registered under
			// its own type is not found here and null is returned.
			return HasComponent<T>() ? this[typeof(T)] as T : null;
		}
		
		/// <summary>
		/// Returns the Component with the matching type, or null if there is
		/// no such Component.
		/// </summary>
		/// <param name="type">The type of component to find.</param>
		/// <returns>The Component, or null.</returns>
		public Component GetComponent(Type type)
		{
			return HasComponent(type) ? this[type] : null;
		}
		
		/// <summary>
		/// Registers a listener to receive messages sent by the Entity.
		/// </summary>
		/// <param name="message">The type of message the Component is listening
		/// for.</param>
		/// <param name="component">The Component to register.</param>
		public void RegisterListener(string message, Component component)
		{
			// A message gets its listener list on first registration; listing the same component
			// twice makes it receive each message twice.
			if (!eventListeners.ContainsKey(message)) {
				eventListeners.Add(message, new List<Component>());
			}
			
			eventListeners[message].Add(component);
		}
		
		/// <summary>
		/// Adds (registers) a Component to the Entity. If one is already
		/// registered with the same type, the new Component is ignored.
		/// </summary>
		/// <param name="component">The Component to add.</param>
		public void AddComponent(Component component)
		{
			Type type = component.GetType();
			
			// Only one component per concrete type is kept; a duplicate is dropped without
			// registering it with the manager.
			if (componentSystem.ContainsKey(type)) {
				return;
			}
			
			// The manager is told before the component is stored, so a Register override already
			// sees the entity but not yet itself in the map.
			Manager.RegisterComponent(component, this);
			this[type] = component;
		}
		
		/// <summary>
		/// Stops a Component from receiving the given message sent by the Entity.
		/// </summary>
		/// <param name="message">The message the Component was listening for.</param>
		/// <param name="component">The Component to unregister.</param>
		public void UnregisterListener(string message, Component component)
		{
			if (!eventListeners.ContainsKey(message)) {
				return;
			}
			
			eventListeners[message].Remove(component);
		}
		
		/// <summary>
		/// Removes (unregisters) a Component from the Entity, together with the
		/// Component registered under its type.
		/// </summary>
		/// <param name="component">The component to remove.</param>
		public void RemoveComponent(Component component)
		{
			Type type = component.GetType();
			
			if (componentSystem.ContainsKey(type)) {
				componentSystem.Remove(type);
			}
			
			// The manager is always told to unregister, even when the type was not stored, so
			// removing a component that was never added still reaches the manager.
			Manager.UnregisterComponent(component, this);
		}
		
		/// <summary>
		/// Sends a message to the appropriate Components, if they are registered
		/// by the Entity.
		/// </summary>
		/// <param name="message">The message to send. Look at the receiver
		/// Components to find what messages it responds to, what data is needed,
		/// and what those Components do.</param>
		/// <param name="data">The message-specific data, if any. If none is
		/// needed, null should be sent instead.</param>
		public void Notify(string message, object data)
		{
			// A message nobody listens for is silently ignored.
			if (!eventListeners.ContainsKey(message)) {
				return;
			}
			
			var listeners = eventListeners[message];
			
			// Listeners run in registration order; a listener that registers or unregisters for
			// this same message while it runs changes the list mid-loop, which the enumerator
			// rejects.
			foreach (var component in listeners) {
				component.Receive(message, data);
			}
		}
		
		private bool sleeping;
		
		/// <summary>
		/// Whether or not the Entity is sleeping (disabled).
		/// </summary>
		public bool Sleeping
		{
			get { return sleeping; }
			set { sleeping = value; }
		}
		
		/// <summary>
		/// Allows this Entity's Components to update themselves per frame.
		/// </summary>
		/// <param name="elapsedTime">Time since the last update.</param>
		public void Update(float elapsedTime)
		{
			// A sleeping entity gets no "update" message at all, so every per-frame component
			// pauses together.
			if (Sleeping) {
				return;
			}
			
			Notify("update", elapsedTime);
		}
	}
}
