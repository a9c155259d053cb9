/*
 * Flakes icon shown as a half-scale CoinSprite that does not spin, attached to the parent when one
 * is passed. Collect acts at once: no sound and no movement, just removal from the scene followed
 * by OnLootCollected within the same call.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class FishSprinklesLoot : Loot
    {
        public FishSprinklesLoot(Screens.TaptitudeGameScreen screen, Sprite parent, Vector2 position)
            : base(screen)
        {
            Sprite = new CoinSprite(new Frame(screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Icons\Upgrades\flakes")))
            {
                Position = position,
                Scale = new Vector2(0.5f),
            };

            if (parent != null)
            {
                parent.Children.Add(Sprite);
            }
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

            // Detaching comes before notifying, so the screen never sees this loot still parented.
            Remove();
            Screen.OnLootCollected(this);
        }
    }
}
