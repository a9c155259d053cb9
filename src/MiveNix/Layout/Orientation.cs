/*
 * Names the two layout directions, with Vertical as the default value zero.
 */
using MiveNix.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MiveNix.Layout {
	public enum Orientation {
		Vertical,
		Horizontal
	}
}
