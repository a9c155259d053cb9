using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;

namespace MiveNix.Util {
    /// <summary>
    /// List whose Open() view stays fixed while the collection changes. While any view is open, the
    /// first member call copies the list, even a read, and later changes go to the copy.
    /// </summary>
    public class CopyOnWriteCollection<T> : IList<T> {
        private int _openedCount;
        private bool _hasCopied;
        private ReadOnlyCollection<T> _readOnlyList;
        private IList<T> _list;

        /// <summary>
        /// Opens the collection for enumeration. This guarantees that no concurrent modifications
        /// will be made while enumerating, hence no data corruption. Be sure to pair this method
        /// with a call to Close() after you are done enumerating, otherwise you will leak a lot!
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<T> Open()
        {
            // On a first Open the count is still zero, so nothing is copied; an Open while already
            // open copies here and then wraps the copy.
            EnsureList();

            _openedCount += 1;
            // A copy replaced _list, so the old wrapper still shows the list that earlier readers
            // hold and a new one is needed.
            if (_readOnlyList == null || _hasCopied)
            {
                _readOnlyList = new ReadOnlyCollection<T>(_list);
                _hasCopied = false;
            }
            return _readOnlyList;
        }

        /// <summary>
        /// Closes the collection. Freeing the collection to being modified and free up any resources we
        /// were using to support this.
        /// </summary>
        public void Close()
        {
            // Each Close must match an Open; an extra Close throws instead of driving the count
            // negative.
            if (_openedCount < 1)
            {
                throw new InvalidOperationException("Collection not opened.");
            }

            _openedCount -= 1;
            // After the last Close following a copy, the wrapper over the old list is dropped so
            // the next Open wraps the current list.
            if (_openedCount == 0 && _hasCopied)
            {
                _hasCopied = false;
                _readOnlyList = null;
            }
        }

        private void EnsureList()
        {
            if (_list == null)
            {
                _list = CreateInternalList(null);
            }

            // Copies at most once per open period; _hasCopied keeps later calls on the copy until
            // Open or the last Close resets it.
            if (_openedCount > 0 && !_hasCopied) {
                _list = CreateInternalList (_readOnlyList);
                _hasCopied = true;
            }
        }

        /// <summary>
        /// Clones the list for copy-on-write. This method returns the collection to copy the list to. Override
        /// to create an instrumented or special collection.
        /// </summary>
        /// <param name="list">The list we are copying, or NULL if there is no list and we need to initialize it</param>
        /// <returns></returns>
        protected virtual IList<T> CreateInternalList(IList<T> list)
        {
            // Overrides must copy every element of list in order, since the result replaces the
            // live list.
            if (list == null)
            {
                return new List<T>();
            }
            else
            {
                return new List<T>(list);
            }
        }
        public int IndexOf(T item)
        {
            EnsureList();
            return _list.IndexOf(item);
        }
        public void Insert(int index, T item)
        {
            EnsureList();
            _list.Insert(index, item);
        }
        public void RemoveAt(int index)
        {
            EnsureList();
            _list.RemoveAt(index);
        }
        public T this[int index]
        {
            get
            {
                EnsureList();
                return _list[index];
            }
            set
            {
                EnsureList();
                _list[index] = value;
            }
        }
        public void Add(T item)
        {
            EnsureList();
            _list.Add(item);
        }
        public void Clear()
        {
            EnsureList();
            _list.Clear();
        }
        public bool Contains(T item)
        {
            EnsureList();
            return _list.Contains(item);
        }
        public void CopyTo(T[] array, int arrayIndex)
        {
            EnsureList();
            _list.CopyTo(array, arrayIndex);
        }
        public int Count
        {
            get
            {
                EnsureList();
                return _list.Count;
            }
        }
        public bool IsReadOnly
        {
            get { return false; }
        }
        public bool Remove(T item)
        {
            EnsureList();
            return _list.Remove(item);
        }
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates the live list, not a snapshot; to change the collection during
            // enumeration, use Open and Close.
            EnsureList();
            return _list.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            EnsureList();
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Gets modifiable internal list. For internal class use only.
        /// </summary>
        /// <value>The internal list.</value>
        protected IList<T> InternalList {
            // Skips EnsureList, so it is null before first use and changes through it make no
            // copy.
            get { return _list; } 
        }
    }
}
