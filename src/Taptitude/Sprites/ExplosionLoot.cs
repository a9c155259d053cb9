/*
 * Full-scale bang image dropped at the given position and added to the parent when one is passed.
 * Collect plays no sound. It moves the sprite to the screen's time position in camera space, and
 * on arrival detaches it and passes it to OnLootCollected.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class ExplosionLoot : Loot
	{
		public ExplosionLoot(Screens.TaptitudeGameScreen screen, Sprite parent, Vector2 dropPosition)
			: base(screen)
		{
			Sprite = new FrameSprite(new Frame(screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Images\CoinMiner\bang")))
			{
				Scale = new Vector2(1f),
				Position = dropPosition,
            };

			if (parent != null)
			{
				parent.Children.Add(Sprite);
			}
		}

        /// <summary>
        /// Flag carried with this loot; nothing in this class reads it.
        /// </summary>
        public bool IgnoreArmor { get; set; }

        public override void Remove()
        {
            if (Sprite.Parent != null)
            {
                Sprite.Parent.Children.Remove(Sprite);
            }
        }

        public override void Collect()
        {
            Sprite.MoveTo(Screen.TimePositionInCameraSpace, 0, Screen.ClockManager, () =>
            {
                Remove();
                Screen.OnLootCollected(this);
            });
        }
	}
}
