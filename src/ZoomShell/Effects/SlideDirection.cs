using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Graphics.Animation;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
	/// <summary>Defines the sliding transition direction.</summary>
	public enum SlideDirection
	{
		/// <summary>The left direction.</summary>
		Left = 0,
		/// <summary>The right direction.</summary>
		Right,
		/// <summary>The up direction.</summary>
		Up,
		/// <summary>The down direction.</summary>
		Down
	}
}
