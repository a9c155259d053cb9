/*
 * Names vertical alignments, with Stretch as the default value zero.
 */
using MiveNix.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MiveNix.Layout {
	public enum VerticalAlignment {
		Stretch,
		Top,
		Center,
		Bottom
	}
}
