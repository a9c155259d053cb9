using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiveNix.Entities {
	/// <summary>
	/// The interface that all entity factories must implement.
	/// </summary>
	public interface IEntityFactory {
		/// <summary>
		/// Returns all the types that the factory is capable of generating entities for.
		/// </summary>
		IEnumerable<Type> GetTypes();

		/// <summary>
		/// Returns a unique Guid representing a specific Entity type.
		/// </summary>
		Guid? GetGuid(Type type);

		/// <summary>
		/// Returns an entity descriptor corresponding to the Type provided.
		/// </summary>
		/// <param name="type">The type to create a descriptor for.</param>
		EntityDescriptor CreateDescriptor(Type type);

		/// <summary>
		/// Builds an entity for a Guid obtained from GetGuid, attaching it to the given manager.
		/// </summary>
		Entity CreateInstance(Guid guid, EntityManager manager);
	}
}
