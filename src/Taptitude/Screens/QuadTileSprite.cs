/*
 * Holds one tile sprite and the loot shown on it: assigning Loot moves the loot's sprite in or out
 * of the tile's children, so the loot is drawn with the tile.
 */
using System.Collections.Generic;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using Taptitude.Sprites;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using MiveNix.Util;
using MiveNix.Screens;

namespace Taptitude.Screens
{
    public class QuadTileSprite : TaptitudeRectangleSprite
    {

        private Loot _loot = null;

        public QuadTileSprite(ContentManager contentManager) : base(contentManager)
        {
        }

        public Loot Loot
        {
            get
            {
                return _loot;
            }
            set
            {
                // The old loot's sprite is detached before the new one is attached, so only the
                // current loot's sprite is a child; null loot or a loot without a sprite just
                // skips that half. Reassigning the same loot removes and re-adds its sprite.
                if (_loot != null && _loot.Sprite != null)
                {
                    Children.Remove(_loot.Sprite);
                }
                _loot = value;
                if (_loot != null && _loot.Sprite != null)
                {
                    Children.Add(_loot.Sprite);
                }
            }
        }
    }

}
