/*
 * Reports whether any touch is Pressed or Moved; released or invalid touches, and an empty
 * collection, give false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;


namespace SelsaVik
{
    public static class TouchCollectionExtensions
    {
        public static bool AnyTouch(this TouchCollection touchState)
        {
			foreach (TouchLocation tl in touchState)
			{
				if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved )
					return true;
			}
			return false;
        }
    }
}
