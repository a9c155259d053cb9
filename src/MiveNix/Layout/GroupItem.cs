/*
 * Border drawn behind an item group that mirrors its item's focus. It takes the item's ItemColor
 * when the item is assigned and on focus loss. On focus, it pulses around the item's SelectedColor
 * using the same two-stage animation chain as ButtonBase's label.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Screens;
using MiveNix.Animation;


namespace MiveNix.Layout
{
	internal class GroupItem : Border
	{
        private ColorFromToAnimation _fadeAnimation;
		private ItemBase _item;

		public GroupItem(Texture2D texture, Thickness thickness) : base(texture, thickness)
		{
			Sprite.ViewportCullingEnabled = true;
		}

        /// <summary>
        /// Ignores the position and returns the first child, or null when that child is not a
        /// Control.
        /// </summary>
        public override Control GetNearestControl(Vector2 positionContext)
        {
        	return Children[0] as Control;
		}

        public void OnItemGotFocus(ClockManager clockManager)
        {
            Color = Item.SelectedColor;
            _fadeAnimation = new ColorFromToAnimation(clockManager)
			{
				From = Color,
				To = Item.SelectedColor * 1.3f,
				Duration = 0.5,
				Apply = (v) => Color  = v
			};
			
			// Once the brighten stage completes, the looping dim-and-back stage replaces it in
			// _fadeAnimation, so OnItemLostFocus stops the stage that is live.
			_fadeAnimation.Complete += (s,e) =>
			{
				_fadeAnimation = new ColorFromToAnimation(clockManager)
				{
					From = Color,
					To = Item.SelectedColor * 0.7f,
					Duration = 1,
					AutoReverse = true,
					ProgressTransform = ProgressTransforms.Snake,
					RepeatCount = int.MaxValue,
					Apply = (v) => Color  = v
				};
				
				_fadeAnimation.Start();
			};
			
			_fadeAnimation.Start();
		}

        public void OnItemLostFocus(ClockManager clockManager)
        {
            StopFadeAnimation();

			Color = Item.ItemColor;
        }

        private void StopFadeAnimation()
        {
            if (_fadeAnimation != null)
            {
                _fadeAnimation.Stop();
                _fadeAnimation = null;
            }
        }


        // Accessors
        public ItemBase Item
        {
            get
            {
                return _item;
            }

            // Can be assigned only once; a second assignment throws. The border's color is
            // initialized from the new item's ItemColor.
            internal set
            {
                if (_item != null)
					throw new InvalidOperationException("Item already set");

                _item = value;
                Color = _item.ItemColor;
            }
        }

        

	}
}
