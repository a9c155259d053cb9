/*
 * Drop showing the reactiontime level icon at half scale, attached to the parent when one is
 * given. Collect plays the clockloot sound at full volume 1 when a SoundManager is found and flies
 * the sprite to the screen's time position in camera space. Once there, the sprite is detached and
 * then handed to OnLootCollected.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class TimerLoot : Loot
	{
		public TimerLoot(Screens.TaptitudeGameScreen screen, Sprite parent, Vector2 dropPosition)
			: base(screen)
		{
			Sprite = new FrameSprite(new Frame(screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Icons\Levels\reactiontime")))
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
                soundManager.PlayEffect("Sounds\\clockloot", SoundEffectPlayFlags.None, 1);
            }

            Sprite.MoveTo(Screen.TimePositionInCameraSpace, 0, Screen.ClockManager, () =>
            {
                Remove();
                Screen.OnLootCollected(this);
            });
        }
	}
}
