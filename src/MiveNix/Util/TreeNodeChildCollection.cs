/*
 * Extends CopyOnWriteCollection so that a tree node's child list reports each added and removed
 * child to its owner through OnAddChild and OnRemoveChild. When the base class clones the list for
 * copy-on-write, the copy is filled silently, so each real change calls the owner only once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiveNix.Util {
    public class TreeNodeChildCollection<T> : CopyOnWriteCollection<T> where T : TreeNode<T> {
        TreeNode<T> _owner;

        /// <summary>
        /// The owner is stored before any backing list exists, because the base class creates the
        /// list lazily.
        /// </summary>
        public TreeNodeChildCollection(TreeNode<T> owner) 
        {
            _owner = owner;
        }

        /// <summary>
        /// The base class passes null for the first list and the current children when it copies
        /// for an open enumeration.
        /// </summary>
        protected override IList<T> CreateInternalList(IList<T> list) 
        {
            if (list == null) 
            {
                return new InternalCollection(_owner);
            } 
            else 
            {
                return new InternalCollection(_owner, list);
            }
        }


        class InternalCollection : Collection<T> 
        {
            TreeNode<T> _owner;
            bool _disableReporting;

            public InternalCollection(TreeNode<T> owner) 
            {
                _owner = owner;
            }

            /// <summary>
            /// Copied children go straight into Items with reporting off, so the owner is not told
            /// about existing children again.
            /// </summary>
            public InternalCollection(TreeNode<T> owner, IList<T> list) 
            {
                // We use a different constructor in this case because we don't want add item notifications
                // to go out
                _disableReporting = true;
                foreach (var item in list) 
                {
                    Items.Add(item);
                }
                _disableReporting = false;

                _owner = owner;
            }

            /// <summary>
            /// Each child is reported as removed while it is still in the list, before the list is
            /// cleared.
            /// </summary>
            protected override void ClearItems() 
            {
                if (!_disableReporting) 
                {
                    foreach (var item in Items)
                    {
                        _owner.OnRemoveChild(item);
                    }
                }
                base.ClearItems();
            }

            /// <summary>
            /// The owner is called before the insert, so if OnAddChild throws, the child is never
            /// added.
            /// </summary>
            protected override void InsertItem(int index, T item)
            {
                if (!_disableReporting) 
                {
                    _owner.OnAddChild(item);
                }
                base.InsertItem(index, item);
            }

            /// <summary>
            /// A replacement is reported as removing the old child and then adding the new one.
            /// </summary>
            protected override void SetItem(int index, T item) 
            {
                if (!_disableReporting) 
                {
                    _owner.OnRemoveChild(Items[index]);
                    _owner.OnAddChild(item);
                }
                base.SetItem(index, item);
            }

            /// <summary>
            /// The child is read and reported while it is still at its index.
            /// </summary>
            protected override void RemoveItem(int index) 
            {
                if (!_disableReporting) 
                {
                    _owner.OnRemoveChild(Items[index]);
                }
                base.RemoveItem(index);
            }
        }
    }
}
