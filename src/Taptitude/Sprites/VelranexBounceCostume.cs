/*
 * Sprite holding a list of part sprites; the list starts empty, its setter is private, and Update
 * does nothing.
 */
using System.Collections.Generic;

namespace Taptitude.Sprites
{
	public class VelranexBounceCostume : MiveNix.Graphics.Sprite
	{
		public VelranexBounceCostume ()
		{
			Parts = new List<MiveNix.Graphics.Sprite> ();
		}

		public void Update ()
		{
		}

		public List<MiveNix.Graphics.Sprite> Parts { get; private set; }
	}
}
