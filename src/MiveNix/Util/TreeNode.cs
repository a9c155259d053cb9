/*
 * Base class for parent/child trees in which T is the node type itself. The child collection is
 * created the first time it is accessed. OnAddChild and OnRemoveChild set or clear Parent and
 * raise OnAttached or OnDetached. Those hooks pass the attached or detached node down through
 * every descendant via OnParentAttached and OnParentDetached.
 */
using System;

namespace MiveNix.Util
{
	public class TreeNode<T> where T : TreeNode<T>
	{
		public virtual T Parent { get; protected set; }

		private TreeNodeChildCollection<T> _children;
		public TreeNodeChildCollection<T> Children
		{
			get
			{
				if (_children == null)
				{
					_children = new TreeNodeChildCollection<T>(this);
				}

				return _children;
			}
		}

		internal void OnAddChild(T child)
		{
			// A node has at most one parent and must be removed from it before being added
			// elsewhere.
			if (child.Parent != null) throw new InvalidOperationException("child already has a Parent");
			child.Parent = (T)this;

			child.OnAttached();
		}

		internal void OnRemoveChild(T child)
		{
			// Detached while the parent is still set, so overrides reach the tree it leaves.
			child.OnDetached();
			child.Parent = null;
		}

		protected internal virtual void OnAttached()
		{
			NotifyParentAttached((T)this);
		}

		private void NotifyParentAttached(T parent)
		{
			if (_children != null)
			{
				var children = _children.Open();
				for (int i = 0, l = children.Count; i < l; i++)
				{
					var current = children[i];
					// Every descendant receives the node that was attached, not its direct parent,
					// because the same argument is passed on at each level.
					current.OnParentAttached(parent);
				}
				_children.Close();
			}
		}

		/// <summary>
		/// An override that does not call the base stops the notification from reaching the
		/// children below it.
		/// </summary>
		protected internal virtual void OnParentAttached(T parent) { NotifyParentAttached(parent); }

		protected internal virtual void OnDetached()
		{
			NotifyParentDetached((T)this);
		}

		private void NotifyParentDetached(T parent)
		{
			if (_children != null)
			{
				var children = _children.Open();
				for (int i = 0, l = children.Count; i < l; i++)
				{
					var current = children[i];
					current.OnParentDetached(parent);
				}
				_children.Close();
			}
		}

		protected internal virtual void OnParentDetached(T parent) { NotifyParentDetached(parent); }
	}
}
