/*
 * Stores how brightly an entity is lit. It counts as lit only when Light exceeds MinLight, so the
 * default of exactly 0.2 reads as unlit.
 */
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using Taptitude.Screens;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	internal class Lightable : Component
	{
		public const float MinLight = 0.2f;

		public bool IsLit
		{
			get
			{
				return Light > MinLight; 
			}
		}
		public float Light = MinLight;
	}
}
