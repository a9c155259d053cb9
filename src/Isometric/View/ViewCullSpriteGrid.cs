/*
 * Holds a square grid of block stack sprites, plus a sprite and an automatically created shadow
 * for each registered mobile, and draws them in a fixed layer order. DrawCore runs the base
 * drawing first, then every non-null grid cell, then loot mobiles, then all other mobiles. Each
 * shadow is drawn immediately before its mobile.
 */
using System.Collections.Generic;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Isometric.Blocks;
using Taptitude.Sprites;
using Taptitude;
using Isometric.Objects;

namespace Isometric.View
{
    public class ViewCullSpriteGrid : Sprite
    {
        private int size;

        private BlockStackSprite[,] mapSprites;
        private Dictionary<Mobile, Sprite> mobiles = new Dictionary<Mobile, Sprite>();
        private Dictionary<Mobile, Sprite> shadows = new Dictionary<Mobile, Sprite>();

        private IsoContent content;

        public void Clear()
        {
            // Clears the children and both mobile maps, but leaves the block grid array as it is.
            this.Children.Clear();

            this.mobiles.Clear();
            this.shadows.Clear();
        }

        public ViewCullSpriteGrid(int size, IsoContent content)
        {
            this.content = content;
            this.size = size;
            this.mapSprites = new BlockStackSprite[size, size];
        }

        public void SetSprite(int x, int y, BlockStackSprite sprite)
        {
            this.mapSprites[x, y] = sprite;
        }

        public void AddMobSprite(Mobile mob, Sprite sprite)
        {
            // Dictionary.Add throws on a duplicate mobile at this first Add, so the two maps stay
            // matched. The shadow copies the sprite's color only at this moment.
            this.mobiles.Add(mob, sprite);
            this.shadows.Add(mob, new ShadowSprite(mob, this.content) { Color = sprite.Color});
        }

        public Sprite GetSpriteFor(Mobile mob)
        {
            // Throws KeyNotFoundException for a mobile that was never added or has been removed.
            return this.mobiles[mob];
        }

        public void RemoveMobSprite(Mobile mob)
        {
            this.mobiles.Remove(mob);
            this.shadows.Remove(mob);
        }

        protected override void DrawCore(DrawingContext context, ref Matrix global)
        {
            base.DrawCore(context, ref global);

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    var spr = mapSprites[i, j];
                    
                    if (spr != null)
                    {
                        spr.Draw(context, ref global);
                    }
                }
            }

            // Loot mobiles are drawn in this first pass so every other mobile appears over them;
            // neither map may be changed while these loops enumerate it.
            foreach (var key in mobiles.Keys)
            {
                if (key is LootObject)
                {
                    var shadow = shadows[key];
                    shadow.Draw(context, ref global);

                    var squad = mobiles[key];
                    squad.Draw(context, ref global);
                }
            }

            foreach (var key in mobiles.Keys)
            {
                if (!(key is LootObject))
                {
                    var shadow = shadows[key];
                    shadow.Draw(context, ref global);

                    var squad = mobiles[key];
                    squad.Draw(context, ref global);
                }
            }
        }
    }
}
