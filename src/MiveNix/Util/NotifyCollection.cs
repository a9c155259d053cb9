/*
 * Extends CopyOnWriteCollection so that its backing list reports each add, remove, replace and
 * clear to a listener. When the base class clones the list for copy-on-write, the copy is filled
 * without notifications, so each real change reaches the listener only once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiveNix.Util {
    public class NotifyCollection<T> : CopyOnWriteCollection<T> {
        INotifyCollectionListener<T> _listener;

        /// <summary>
        /// The listener is stored before any backing list exists, because the base class creates
        /// the list lazily through CreateInternalList.
        /// </summary>
        public NotifyCollection(INotifyCollectionListener<T> listener)
        {
            _listener = listener;
        }

        /// <summary>
        /// The base class passes null for the first list and the current contents when it copies
        /// for an open enumeration.
        /// </summary>
        protected override IList<T> CreateInternalList(IList<T> list)
        {
            if (list == null)
            {
                return new InternalCollection(_listener);
            }
            else
            {
                return new InternalCollection(_listener, list);
            }
        }


        class InternalCollection : Collection<T>
        {
            INotifyCollectionListener<T> _listener;
            bool _disableReporting;

            public InternalCollection(INotifyCollectionListener<T> listener)
            {
                _listener = listener;
            }

            /// <summary>
            /// Copied items go straight into Items with reporting off, so nothing already present
            /// is reported again as an add.
            /// </summary>
            public InternalCollection(INotifyCollectionListener<T> listener, IList<T> list)
            {
                // We use a different constructor in this case because we don't want add item notifications
                // to go out
                _disableReporting = true;
                foreach (var item in list)
                {
                    Items.Add(item);
                }
                _disableReporting = false;

                _listener = listener;
            }

            /// <summary>
            /// Every item is reported as removed while it is still in the list, before the list is
            /// cleared.
            /// </summary>
            protected override void ClearItems()
            {
                if (!_disableReporting)
                {
                    foreach (var item in Items)
                    {
                        _listener.OnRemoveItem(item);
                    }
                }
                base.ClearItems();
            }

            /// <summary>
            /// The listener hears about the add before the insert, so if the listener throws, the
            /// item is never inserted.
            /// </summary>
            protected override void InsertItem(int index, T item)
            {
                if (!_disableReporting)
                {
                    _listener.OnAddItem(item);
                }
                base.InsertItem(index, item);
            }

            /// <summary>
            /// A replacement is reported as a removal of the old item followed by an add of the new
            /// one.
            /// </summary>
            protected override void SetItem(int index, T item)
            {
                if (!_disableReporting)
                {
                    _listener.OnRemoveItem(Items[index]);
                    _listener.OnAddItem(item);
                }
                base.SetItem(index, item);
            }

            /// <summary>
            /// The item is read and reported while it is still at its index.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                if (!_disableReporting)
                {
                    _listener.OnRemoveItem(Items[index]);
                }
                base.RemoveItem(index);
            }
        }
    }
}
