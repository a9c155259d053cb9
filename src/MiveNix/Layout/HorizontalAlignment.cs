using MiveNix.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MiveNix.Layout {
	/// <summary>
	/// Enumeration of the various class alignments to other container objects.
	/// </summary>
	public enum HorizontalAlignment {
		/// <summary>
		/// Stretch is first, so it is the default and fills the container width.
		/// </summary>
		Stretch,
		Left,
		Center,
		Right
	}
}
