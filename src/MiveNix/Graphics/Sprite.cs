/*
 * Defines a tree of 2D sprites. Each sprite has a position, rotation and scale whose matrix is
 * cached until a setter changes it. It also caches a bounding rectangle that merges its own core
 * bounds with its children's. A change that affects bounds marks this sprite invalid and walks up
 * through its parents, so the rebuild happens only when BoundingRectangle is next called. Draw
 * combines the local and parent matrices, can push a clip, can skip subtrees that are off screen,
 * then calls DrawCore and recurses into the children. Hit testing maps the point into local space
 * at each level and returns the topmost child hit, or else the sprite itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;
using MiveNix.Animation;

namespace MiveNix.Graphics
{
	public class Sprite : TreeNode<Sprite>
	{
		#region Fields

		/// <summary>
		/// Bit flags packed into _spriteFlags; each bool property reads and writes one bit.
		/// </summary>
		[Flags]
		protected enum SpriteFlags : int
		{
			None = 0,
			FlipHorizontal = 1,
			FlipVertical = 2,
			HitTestVisible = 4,
		}

		protected SpriteFlags _spriteFlags;

		/// <summary>
		/// False until GetLocalTransform rebuilds _localTransform from _transform; each transform
		/// setter clears it.
		/// </summary>
		bool _transformValid = false;
		Matrix _localTransform;
		Transform2 _transform;

		bool _boundingRectValid = false;
		BoundingRect _boundingRect;
		/// <summary>
		/// The render scale the stored rectangle was built for; asking with a different scale
		/// forces a rebuild.
		/// </summary>
		float _boundingRectScale;

		#endregion

		public Sprite()
		{
			_transform.Scale = new Vector2(1, 1);
			Color = Color.White;
			IsHitTestVisible = true;
		}

		public SpriteManager GetSpriteManager()
		{
			var current = this;
			while (current.Parent != null)
				current = current.Parent;
			// The topmost ancestor is cast to RootSprite, so this throws unless the tree's root is
			// a RootSprite.
			return ((RootSprite)current).SpriteManager;
		}

		#region BoundingRectangle

		/// <summary>
		/// Returns bounds in this sprite's local space: its core bounds times renderScale, merged
		/// with each child's bounds mapped through that child's local transform. A stored value is
		/// reused for the same renderScale until something invalidates it.
		/// </summary>
		public BoundingRect BoundingRectangle(float renderScale)
		{
			if (_boundingRectValid && _boundingRectScale == renderScale)
			{
				return _boundingRect;
			}

			_boundingRect = GetCoreBoundingRect();

			_boundingRect = new BoundingRect(
				_boundingRect.Min * renderScale, _boundingRect.Max * renderScale);

			Matrix childMatrix;
			var children = this.Children.Open();
			for (int i = 0, l = children.Count; i < l; i++)
			{
				var current = children[i];
				var childBB = current.BoundingRectangle(renderScale);
				current.GetLocalTransform(out childMatrix);
				// Each child's rectangle is in the child's own space, so the child's local matrix
				// maps it into this sprite's space before merging.
				childBB.Transform(ref childMatrix);
				_boundingRect.MergeWith(ref childBB);
			}
			this.Children.Close();
			_boundingRectValid = true;
			_boundingRectScale = renderScale;

			return _boundingRect;
		}

		public virtual BoundingRect GetCoreBoundingRect()
		{
			// Default core bounds are a zero-size box at the origin, so a plain Sprite's bounds
			// come only from its children.
			return new BoundingRect(Vector2.Zero);
		}

		#endregion

		#region SetDestinationRect

		public virtual void SetDestinationRect(BoundingRect dest)
		{
			// Example: core bounds (0,0)-(10,20), dest (100,100)-(150,140) and a parent scale of 1
			// give Scale (5,2) and Position (100,100). Core bounds of zero size only move the
			// sprite, at unit scale.
			var bounds = GetCoreBoundingRect();

			if (bounds.Size != Vector2.Zero)
			{
				var parentScale = Parent != null ? Parent.Scale : Vector2.One;
				
				Scale = dest.Size / bounds.Size / parentScale;
				Position = dest.Min - bounds.Min * Scale;
				Rotation = 0;
			}
			else
			{
				Scale = Vector2.One;
				Position = dest.Min - bounds.Min * Scale;
				Rotation = 0;
			}
		}

		#endregion

		#region MoveTo

		public void MoveTo(Vector2 position, float delay, ClockManager clockMan, Action continuation)
		{
			// A 0.75-second decelerating animation that starts after the delay and writes Position
			// on each step; continuation runs when it completes.
			var ease = new Vector2FromToAnimation(clockMan)
			{
				From = Position,
				To = position,
				Duration = 0.75,
				BeginOffset = delay,
				ProgressTransform = ProgressTransforms.Decelerate(3),
				Apply = v => Position = v
			};
			ease.Complete += (s, e) =>
			{
				continuation();
			};
			ease.Start();
		}

		#endregion

		#region Properties

		public Vector2 Position
		{
			get { return _transform.Position; }
			set
			{
				// Equal values return early, so setting an unchanged value does not invalidate
				// either cache.
				if (_transform.Position != value)
				{
					_transform.Position = value;
					_transformValid = false;
					InvalidateBoundingRectangle();
				}
			}
		}

		public float Rotation
		{
			get { return _transform.Rotation; }
			set
			{
				if (_transform.Rotation != value)
				{
					_transform.Rotation = value;
					_transformValid = false;
					InvalidateBoundingRectangle();
				}
			}
		}

		public Vector2 Scale
		{
			get { return _transform.Scale; }
			set
			{
				if (_transform.Scale != value)
				{
					_transform.Scale = value;
					_transformValid = false;
					InvalidateBoundingRectangle();
				}
			}
		}

		public bool FlipVertical
		{
			get
			{
				return (_spriteFlags & SpriteFlags.FlipVertical) == SpriteFlags.FlipVertical;
			}
			set
			{
				if (this.FlipVertical != value)
				{
					_spriteFlags = value ? (_spriteFlags | SpriteFlags.FlipVertical) : (_spriteFlags & (~SpriteFlags.FlipVertical));
					// Flips leave _transform alone, so only the bounding rectangle is invalidated,
					// not the cached matrix.
					InvalidateBoundingRectangle();
				}
			}
		}

		public bool FlipHorizontal
		{
			get
			{
				return (_spriteFlags & SpriteFlags.FlipHorizontal) == SpriteFlags.FlipHorizontal;
			}
			set
			{
				if (this.FlipHorizontal != value)
				{
					_spriteFlags = value ? (_spriteFlags | SpriteFlags.FlipHorizontal) : (_spriteFlags & (~SpriteFlags.FlipHorizontal));
					InvalidateBoundingRectangle();
				}
			}
		}

		public virtual Color Color
		{
			get; set;
		}

		public Rectangle? ClipRect
		{
			get; set;
		}

		public bool IsHitTestVisible 
		{
			get { return (_spriteFlags & SpriteFlags.HitTestVisible) == SpriteFlags.HitTestVisible; }
			set
			{
				if (this.IsHitTestVisible != value)
				{
					// Hit-test visibility feeds no cache, so nothing is invalidated.
					_spriteFlags = value ? (_spriteFlags | SpriteFlags.HitTestVisible) : (_spriteFlags & (~SpriteFlags.HitTestVisible));
				}
			}
		}

		public object Tag { get; set; }

		#endregion

		#region NotifyParent

		protected internal override void OnAttached()
		{
			// Marking the rectangle valid first lets InvalidateBoundingRectangle get past its
			// early return and walk up to the new parent.
			_boundingRectValid = true;
			InvalidateBoundingRectangle();
			base.OnAttached();
		}

		protected internal override void OnDetached()
		{
			// Parent is still set at this point, so the invalidation reaches the tree the sprite
			// is leaving.
			InvalidateBoundingRectangle();
			base.OnDetached();
		}

		#endregion

		#region Detach

		public void Detach()
		{
			if (this.Parent != null)
			{
				this.Parent.Children.Remove(this);
			}
		}

		#endregion

		public void Attach(Sprite parent)
		{
			// Detaching first means Add never sees a sprite that already has a parent; passing a
			// null parent only detaches.
			this.Detach();
			if (parent != null)
			{
				parent.Children.Add(this);
			}
		}

		#region InvalidateBoundingRectangle

		protected void InvalidateBoundingRectangle()
		{
			// An ancestor already marked invalid ends the walk. The recursive call on the parent
			// walks the rest of the chain itself, so the next loop pass finds the grandparent
			// invalid and returns.
			if (!_boundingRectValid) return;
			_boundingRectValid = false;
			var current = this.Parent;
			while (current != null)
			{
				if (!current._boundingRectValid) return;
				current.InvalidateBoundingRectangle();
				current = current.Parent;
			}
		}

		#endregion

		public bool ViewportCullingEnabled { get; set; }

		public void Draw(DrawingContext context, ref Matrix parentTransform)
		{
			Matrix localTransform;
			this.GetLocalTransform(out localTransform);
			Matrix globalTransform;
			Matrix.Multiply(ref localTransform, ref parentTransform, out globalTransform);
			
			var clipRect = ClipRect;
			if (clipRect.HasValue)
			{
				var r = clipRect.Value;
				context.PushClip(ref r);
			}

			var draw = !ViewportCullingEnabled;

			// All four corners are mapped to screen space, grown by one pixel and
			// tested against the current clip. On a miss, both this sprite and its children are
			// skipped.
			if (!draw)
			{
				var currentClipRect = context.PeekClip();
				var boundsTransformed = BoundingRectangle(context.RenderScale);
				var screenMatrix = globalTransform * context.ViewportMatrix;
				boundsTransformed.Transform(ref screenMatrix);
				var bounds2 = new Rectangle(
					(int)boundsTransformed.Min.X - 1,
					(int)boundsTransformed.Min.Y - 1,
					(int)(boundsTransformed.Max.X - boundsTransformed.Min.X) + 1,
					(int)(boundsTransformed.Max.Y - boundsTransformed.Min.Y) + 1);

				if (currentClipRect.Intersects(bounds2))
				{
					draw = true;
				}
			}

			if (draw)
			{
				DrawCore(context, ref globalTransform);

				if (Children.Count > 0)
				{
					var children = Children.Open();
					for (int i = 0, l = children.Count; i < l; i++)
						children[i].Draw(context, ref globalTransform);
					Children.Close();
				}
			}

			// The clip is popped only if it was pushed, and only after the children have drawn, so
			// it limits them as well.
			if (clipRect.HasValue)
			{
				context.PopClip();
			}
		}

		protected virtual void DrawCore(DrawingContext context, ref Matrix global) { }

		#region Transforms

		public void GetLocalTransform(out Matrix local)
		{
			// The matrix is rebuilt at most once per transform change; later calls return the
			// cached copy.
			if ((!_transformValid))
			{
				Transform2.ToMatrix(ref _transform, out _localTransform);
				_transformValid = true;
			}

			local = _localTransform;
		}

		#endregion

		#region HitTest

		public bool HitTestSkipChildren { get; set; }

		public virtual Sprite HitTestPoint(Vector2 point)
		{
			Matrix m;
			this.GetLocalTransform(out m);
			// The point arrives in the parent's space, and the inverse local matrix maps it into
			// this sprite's space for HitTestCore and the children.
			point = Vector2.Transform(point, Matrix.Invert(m));
			if (IsHitTestVisible)
			{
				if (HitTestCore(point))
				{
					// Children are tried only when the point lies inside this sprite's bounds,
					// which include the children's. A child hit replaces this sprite as the
					// result.
					Sprite best = this;
					if (!HitTestSkipChildren)
					{
						var inChild = HitTestChildren(ref point);
						if (inChild != null)
						{
							best = inChild;
						}
					}
					return best;
				}
			}

			return null;
		}

		public Sprite HitTestArea(BoundingRect boundingRect, int attempts)
		{
			var result = HitTestPoint(boundingRect.Center);
			// The center try counts as an attempt. With 3 attempts the center and then up to two
			// random points are tested; with 1 or fewer, only the center is tested.
			while (result == null && (attempts = attempts - 1) > 0)
				result = HitTestPoint(MathUtil.RandomPointInRect(boundingRect));
			return result;
		}

		protected virtual Sprite HitTestChildren(ref Vector2 point)
		{
			var children = this.Children;
			// Children are checked from last to first, so the last child, which Draw paints on
			// top, wins where sprites overlap.
			for (int i = children.Count - 1; i >= 0; i--)
			{
				var child = children[i];
				var inChild = child.HitTestPoint(point);
				if (inChild != null)
				{
					return inChild;
				}
			}

			return null;
		}

		protected virtual bool HitTestCore(Vector2 point)
		{
			// Uses bounds at render scale 1, whatever scale is used for drawing.
			return BoundingRect.ContainsPoint(this.BoundingRectangle(1.0f), point);
		}

		#endregion

		public Matrix GetTransformToRoot()
		{
			var current = this;
			var realTransform = Matrix.Identity;
			while (current != null)
			{
				Matrix m;
				current.GetLocalTransform(out m);
				var rt = realTransform;
				// The parent's matrix multiplies on the right at each step, giving local × parent
				// × … × root, which maps this sprite's coordinates into root space.
				Matrix.Multiply(ref rt, ref m, out realTransform);
				current = current.Parent;
			}
			return realTransform;
		}

		public Vector2 GetRootPosition()
		{
			return Vector2.Transform(Vector2.Zero, GetTransformToRoot());
		}

		public T HitTestPoint<T>(Vector2 position) where T : class
		{
			T ret = null;
			// Starts from the deepest sprite hit and climbs its parents until one is a T; returns
			// null if none is.
			var current = this.HitTestPoint(position);
			while (current != null)
			{
				ret = current as T;
				if (ret != null)
					break;
				else
					current = current.Parent;
			}
			return ret;
		}

		public T HitTestArea<T>(BoundingRect boundingRect, int attempts) where T : class
		{
			// Counts attempts the same way as the non-generic HitTestArea, but only accepts hits
			// that resolve to a T.
			var result = this.HitTestPoint<T>(boundingRect.Center);
			while (result == null && (attempts = attempts - 1) > 0)
				result = this.HitTestPoint<T>(MathUtil.RandomPointInRect(boundingRect));
			return result;
		}
	}
}
