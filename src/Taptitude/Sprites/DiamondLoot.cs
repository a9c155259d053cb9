/*
 * Diamond drop drawn at half scale at the drop position, attached to the parent when one is given.
 * Collect plays the coin sound at volume 0.6 if a SoundManager is found and moves the sprite to
 * the screen's coin position in camera space. The completion callback detaches the sprite and then
 * calls OnLootCollected, so the screen gets the loot after it has left the scene.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class DiamondLoot : Loot
	{
		public DiamondLoot(Screens.TaptitudeGameScreen screen, Sprite parent, Vector2 dropPosition)
			: base(screen)
		{
			Sprite = new FrameSprite(new Frame(screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Images\CoinMiner\diamond")))
			{
				Scale = new Vector2(0.5f),
				Position = dropPosition,
			};

			if (parent != null)
			{
				parent.Children.Add(Sprite);
			}
		}

        public override void Remove()
        {
            // Detaching is skipped for a sprite that has no parent.
            if (Sprite.Parent != null)
            {
                Sprite.Parent.Children.Remove(Sprite);
            }
        }

        public override void Collect()
        {
            var soundManager = ServiceCache<SoundManager>.Get(Screen.ScreenManager.Game);

            if (soundManager != null)
            {
                soundManager.PlayEffect("Sounds\\Coin", SoundEffectPlayFlags.None, 0.6f);
            }

            Sprite.MoveTo(Screen.CoinPositionInCameraSpace, 0, Screen.ClockManager, () =>
            {
                Remove();
                Screen.OnLootCollected(this);
            });
        }
	}
}
