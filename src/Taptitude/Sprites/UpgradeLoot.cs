/*
 * Drop that carries an Upgrade and draws that upgrade's icon, loaded from its IconPath, at half
 * scale. Collect plays the upgradeloot sound at 0.6 if a SoundManager exists and flies the sprite
 * to the screen's coin position. After arrival it detaches the sprite and hands the loot, with its
 * Upgrade, to OnLootCollected.
 */
using Microsoft.Xna.Framework;

using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class UpgradeLoot : Loot
	{
		public UpgradeLoot(Screens.TaptitudeGameScreen screen, Upgrades.Upgrade upgrade, Sprite parent, Vector2 dropPosition)
			: base(screen)
		{
            Sprite = new FrameSprite(new Frame(screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(upgrade.IconPath)))
			{
				Scale = new Vector2(0.5f),
				Position = dropPosition,
			};

			if (parent != null)
			{
				parent.Children.Add(Sprite);
			}

			// The upgrade must be non-null, since its IconPath is already read above, before this
			// assignment.
			Upgrade = upgrade;
		}

        public override void Remove()
        {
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
                soundManager.PlayEffect("Sounds\\upgradeloot", SoundEffectPlayFlags.None, 0.6f);
            }
			Sprite.MoveTo(Screen.CoinPositionInCameraSpace, 0, Screen.ClockManager, () =>
			{
				Remove();
				Screen.OnLootCollected(this);
			});
        }

		/// <summary>
		/// Settable only from this class or subclasses; here only the constructor assigns it.
		/// </summary>
		public Upgrades.Upgrade Upgrade
		{
			get;
			protected set;
		}
	}
}
