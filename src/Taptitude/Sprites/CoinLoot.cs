/*
 * Coin drop built from the shared coin icon at half scale and set spinning as soon as it is
 * created. Collect plays the coin sound when a SoundManager is registered and flies the coin to
 * the screen's coin position in camera space. Only after it arrives is the coin detached and the
 * screen told, so the screen hears of it once the animation is over.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class CoinLoot : Loot
	{
		public CoinLoot(Screens.TaptitudeGameScreen screen, Sprite parent, Vector2 position, float spinBeginOffset = 0f)
			: base(screen)
		{
			Sprite = new CoinSprite(screen.TaptitudeGame.ZoomUiBuilder.CoinIcon)
			{
				Scale = new Vector2(0.5f),
				Position = position,
			};

			if (parent != null)
			{
				parent.Children.Add(CoinSprite);
			}

			// Spinning runs from construction until Remove stops it.
			CoinSprite.BeginSpinning(screen.ClockManager, spinBeginOffset);
		}

		public CoinSprite CoinSprite
		{
			get
			{
				// Never null here, since the constructor always stores a CoinSprite.
				return Sprite as CoinSprite;
			}
		}

        public override void Remove()
        {
            // Stops spinning before detaching, so every path that removes the coin also stops the
            // spin.
            CoinSprite.StopSpinning();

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

            CoinSprite.MoveTo(Screen.CoinPositionInCameraSpace, 0, Screen.ClockManager, () =>
            {
                Remove();
                Screen.OnLootCollected(this);
            });
            
        }
	}
}
