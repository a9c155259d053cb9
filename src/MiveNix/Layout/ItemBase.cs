/*
 * Base for items placed in a Group: colors inherit from the group. On gaining focus, an item
 * either hands focus back to the group, or notifies the group, its page and the ZoomUI in that
 * order.
 */
using Microsoft.Xna.Framework;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix.Graphics;
using MiveNix.Core;
using MiveNix.Animation;


namespace MiveNix.Layout
{
	public abstract class ItemBase : ZoomUIControl
	{
        public Group Group { get; internal set; }
        public override ZoomUIControl ColorParent { get { return Group; }}

        public ItemBase(ScreenLayer layer) : base (layer) {}

        #region EventHandlers
        public override void OnGotFocus()
        {
            base.OnGotFocus();

            if (Group != null)
            {
                // A skipped item lets the group route focus elsewhere instead of announcing
                // itself.
                if (SkipFocus)
                    Group.RouteFocus();
                else
                {
                    Group.OnItemGotFocus(this);
                    Group.Page.OnItemGotFocus(this);
                    Group.Page.ZoomUI.OnItemGotFocus(this);
                }
            }
        }

        public override void OnLostFocus()
        {
            base.OnLostFocus();
            if (Group != null)
                Group.OnItemLostFocus(this);
        }
        #endregion
    }
}
