/*
 * Places a loot item's sprite in the isometric view as a child of this sprite, raised 8 units
 * above the item's position. The item's position is reprojected from its world coordinates on
 * every draw, using the same projection and drawing-cell formulas as HumanSprite.
 */
using System;
using Isometric.Objects;
using MiveNix.Graphics;
using Taptitude.Sprites;
using Microsoft.Xna.Framework;

namespace Isometric.View
{
    public class IsoLootSprite : Sprite
    {
        protected LootObject lootObject;

        public int GridX { get { return lootObject.GridX; } }
        public int GridY { get { return lootObject.GridY; } }
        public int GridZ { get { return lootObject.GridZ; } }

        public int DrawX { get { return (int)Math.Floor((lootObject.X + 22) / 32f); } }
        public int DrawY { get { double x = (lootObject.Y + 22) / 32f; return (int)Math.Floor(x); } }
        public int DrawZ { get { return (int)Math.Floor((lootObject.Z) / 8f); } }

        protected Loot loot;

        public IsoLootSprite(LootObject lootObject, Loot loot)
        {
            this.lootObject = lootObject;
            this.loot = loot;
            // The child's position is relative to this sprite, so the loot appears 8 units above
            // the projected point.
            loot.Sprite.Position = new Vector2(0, -8);
            base.Children.Add(loot.Sprite);
            UpdateSprite();
        }

        protected virtual void UpdateSprite()
        {
            // Projects world X, Y and Z to screen space, so that X 10, Y 4, Z 8 lands at (6, -1).
            this.Position = this.lootObject.Y * (new Vector2(-1, 0.5f)) + this.lootObject.X * (new Vector2(1, 0.5f)) - this.lootObject.Z * (new Vector2(0, 1));
        }

        protected override void DrawCore(MiveNix.Graphics.DrawingContext context, ref Microsoft.Xna.Framework.Matrix transform)
        {
            // The position is recomputed here so that the sprite follows the loot object without a
            // separate update call.
            UpdateSprite();
            base.DrawCore(context, ref transform);
        }

        public void Update()
        {
        }
    }
}
