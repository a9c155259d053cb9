using System.Linq;

namespace MiveNix.Util {
	/// <summary>
	/// Represents a notification from a collection that an item has been added or removed.
	/// </summary>
	public interface INotifyCollectionListener<T> {
		#region Methods

		/// <summary>
		/// Called to notify an item was added into the collection.
		/// </summary>
		void OnAddItem(T item);

		/// <summary>
		/// Called to notify an item was removed from the collection.
		/// </summary>
		void OnRemoveItem(T item);

		#endregion
	}
}
