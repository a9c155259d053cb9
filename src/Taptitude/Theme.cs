/*
 * Shared colours that start from ZoomUIControl defaults; the fields aren't readonly, so any code
 * may reassign them at runtime.
 */
using Microsoft.Xna.Framework;
using MiveNix.Layout;

namespace Taptitude
{
	public static class Theme
	{
		public static Color CircleColor = ZoomUIControl.DefaultSelectedColor;
		public static Color SecondaryCircleColor = ZoomUIControl.DefaultSelectedColor;
		public static Color CircleStrokeColor = ZoomUIControl.DefaultItemColor;
		public static Color ParticleColor = Color.Yellow;
	}
}
