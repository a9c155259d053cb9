/*
 * Supporting logic for the maze raider screen: a column of collected-item icons on the text layer,
 * floating score popups, conversion between direction codes and vectors, queued sliding text,
 * seeded loot placement, cell-to-pixel conversion and gradual reveal of dark mazes. The _items
 * list mirrors icon sprites added to the text layer, so both must change together. SetVisibility
 * raises per-cell Visibility in the current maze's attribute map and recolours sprites found
 * through _pointSpriteLookup and _colorActions. ClearSprites empties both of those lookups and
 * resets the cached sprite counts.
 */
namespace Taptitude.Screens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;

    using Newtonsoft.Json;

    using MiveNix;
    using MiveNix.Animation;
    using MiveNix.Core;
    using MiveNix.Graphics;
    using MiveNix.Input;
    using MiveNix.Screens;
    using MiveNix.Util;

    using Taptitude.Upgrades;
    using Taptitude.Sprites;

    /// <summary>
    /// The screen for the maze raider game.
    /// </summary>
    public partial class MazeRaiderScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Adds an icon for the item below those already shown, keeping the ItemData in Tag so
        /// RemoveItemFromList can find the sprite again.
        /// </summary>
        private void AddItemToItemList(MazeRaiderScreen.ItemData item)
        {
            FrameSprite frameSprite = new FrameSprite(new Frame(this.Content.Load<Texture2D>(item.Icon)));
            // Scales any texture to exactly _widthOfLine square, e.g. a 64px texture with a line
            // width of 16 gets scale 0.25.
            frameSprite.Scale = new Vector2(this._widthOfLine / (float) frameSprite.Frame.Texture.Width, this._widthOfLine / (float) frameSprite.Frame.Texture.Height);
            // Multiplying the colour by 0.5 halves every channel, alpha included, so the icon is
            // drawn half faded.
            frameSprite.Color = item.Color * 0.5f;
            frameSprite.Tag = (object) item;
            // Icons stack downward 1.5 line widths apart, starting one step below the HUD margin
            // plus 10: with width 20, the first sits 30 below that point and the second 60.
            frameSprite.Position = new Vector2(this._widthOfLine / 2f, this.GetDefaultHudTopMargin() + 10f + this._widthOfLine * 1.5f * (float) (this._items.Count + 1));
            this._items.Add(frameSprite);
            this.TextLayer.SpriteManager.Root.Children.Add((Sprite) frameSprite);
        }

        /// <summary>
        /// Removes only the first icon whose Tag is this exact ItemData, from both the layer and
        /// the list; the remaining icons keep their positions.
        /// </summary>
        private void RemoveItemFromList(MazeRaiderScreen.ItemData item)
        {
            for (int index = 0; index < this._items.Count; ++index)
            {
                // The casts to object force a reference comparison, so an equal but separate
                // ItemData does not match.
                if ((object) this._items[index].Tag == (object) item)
                {
                    this.TextLayer.SpriteManager.Root.Children.Remove((Sprite) this._items[index]);
                    this._items.RemoveAt(index);
                    break;
                }
            }
        }

        /// <summary>
        /// Each sprite must be detached from the text layer before the list is emptied, or the
        /// icons would stay on screen with no list entry left to remove them by.
        /// </summary>
        private void ClearItemList()
        {
            using (List<FrameSprite>.Enumerator enumerator = this._items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FrameSprite current = enumerator.Current;
                    this.TextLayer.SpriteManager.Root.Children.Remove((Sprite) current);
                }
            }
            this._items.Clear();
        }

        /// <summary>
        /// Adds value to _score and shows a "&lt;value&gt;pt" popup that grows while fading, then
        /// removes itself when the animation completes.
        /// </summary>
        private void AddPoints(int value, Vector2 position)
        {
            this._score += (float) value;
            Color color = Color.White;
            float a = 1f;
            Vector2 scale;
            // Final popup scale grows with value: above 99 gives 3, 50 to 99 gives 2, 20 to 49
            // gives 1.75, 10 to 19 gives 1.25, and anything lower, zero and negatives included,
            // stays 1.
            if (value > 99)
                a = 3f;
            else if (value > 49)
                a = 2f;
            else if (value > 19)
                a = 1.75f;
            else if (value > 9)
                a = 1.25f;
            scale = new Vector2(a);
            // Starting at scale zero keeps the text invisible until the first animation step sets
            // its size.
            TextSprite sprite_ = new TextSprite(this.TaptitudeGame.ZoomUIFont)
            {
                Text = value.ToString() + "pt",
                Position = position,
                Scale = new Vector2(0.0f),
                Color = color,
                Tag = (object) value
            };
            this.EffectLayer.SpriteManager.Root.Children.Add((Sprite) sprite_);
            FloatFromToAnimation fromToAnimation = new FloatFromToAnimation(this.ClockManager);
            fromToAnimation.From = 0.0f;
            fromToAnimation.To = 1f;
            fromToAnimation.Duration = 1.0;
            fromToAnimation.ProgressTransform = ProgressTransforms.Snake;
            // Over one second, colour falls from full to zero as scale rises from zero to its
            // target; for value 30 at v = 0.5 the scale is 0.875 and the colour is half intensity.
            fromToAnimation.Apply = (Action<float>) (v => {
                sprite_.Color = color * (float) (1.0 - (double) v);
                sprite_.Scale = scale * v;
            });
            fromToAnimation.Start();
            fromToAnimation.Complete += (EventHandler) ((s, e) => {
                this.EffectLayer.SpriteManager.Root.Children.Remove((Sprite) sprite_);
                sprite_ = (TextSprite) null;
            });
        }

        /// <summary>
        /// Maps a direction code held in a sprite's Tag to a unit vector: 0 is -Y, 1 is +X, 3 is
        /// -X, and 2, any other code or a null Tag give +Y. A non-null Tag must be a boxed int, or
        /// the cast throws.
        /// </summary>
        private Vector2 GetDirectionFromSprite(Sprite s)
        {
            Vector2 vector2 = Vector2.UnitY;
            if (s.Tag != null)
            {
                switch ((int) s.Tag)
                {
                    case 0:
                        vector2 = -Vector2.UnitY;
                        break;
                    case 1:
                        vector2 = Vector2.UnitX;
                        break;
                    case 3:
                        vector2 = -Vector2.UnitX;
                        break;
                    default:
                        vector2 = Vector2.UnitY;
                        break;
                }
            }
            return vector2;
        }

        /// <summary>
        /// Maps an offset to the direction codes GetDirectionFromSprite reads. X is checked first,
        /// so (1, -1) gives 1, and (0, 0) or any downward offset gives 2.
        /// </summary>
        private int GetDirectionFromPoint(Point p)
        {
            int num = 2;
            if (p.X < 0)
                num = 3;
            else if (p.X > 0)
                num = 1;
            else if (p.Y < 0)
                num = 0;
            return num;
        }

        /// <summary>
        /// Same as the overload below, with no condition attached to the queued lines.
        /// </summary>
        private void AddMultiLineSlidingText(
            IEnumerable<string> lines,
            float finalY,
            bool left,
            float duration)
        {
            this.AddMultiLineSlidingText(lines, finalY, left, duration, (Func<bool>) null);
        }

        /// <summary>
        /// Only queues TextSlideData entries in _slideData; each carries the condition so the code
        /// consuming the queue can decide when to show it.
        /// </summary>
        private void AddMultiLineSlidingText(
            IEnumerable<string> lines,
            float finalY,
            bool left,
            float duration,
            Func<bool> condition)
        {
            // Lines start 50 units apart so that they end just above finalY: three lines with
            // finalY 400 land at 250, 300 and 350.
            float num1 = finalY - (float) (lines != null ? lines.Count<string>() : 0) * 50f;
            using (IEnumerator<string> enumerator = lines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    List<MazeRaiderScreen.TextSlideData> slideData = this._slideData;
                    MazeRaiderScreen.TextSlideData textSlideData = new MazeRaiderScreen.TextSlideData();
                    textSlideData.Duration = duration;
                    textSlideData.LeftAlign = left;
                    // Left-aligned text is anchored at x = 30 and other text at x = 450.
                    textSlideData.Position = left ? new Vector2(30f, num1) : new Vector2(450f, num1);
                    textSlideData.Scale = 0.65f;
                    textSlideData.Text = current;
                    textSlideData.Condition = condition;
                    slideData.Add(textSlideData);
                    num1 += 50f;
                }
            }
        }

        /// <summary>
        /// Builds a fresh attribute map holding loot for every cell, with placements decided by the
        /// maze's RandomSeed so a given seed yields the same layout. The order and number of
        /// NextDouble calls fix which value each cell receives, so adding or reordering draws
        /// changes every layout.
        /// </summary>
        private MazeRaiderScreen.MazeCellAttribute[,] GetAttributeMap()
        {
            UpgradeInventoryService service = ServiceCache<UpgradeInventoryService>.Get((GameEngine) this.TaptitudeGame);
            Random random = new Random(this._currentMazeData.RandomSeed);
            MazeRaiderScreen.MazeCellAttribute[,] attributeMapArray =
                new MazeRaiderScreen.MazeCellAttribute[this._currentMazeData.Maze.MazeSizeWithWallsX, this._currentMazeData.Maze.MazeSizeWithWallsY];
            for (int x = 0; x < this._currentMazeData.Maze.MazeSizeWithWallsX; ++x)
            {
                for (int y = 0; y < this._currentMazeData.Maze.MazeSizeWithWallsY; ++y)
                {
                    attributeMapArray[x, y] = new MazeRaiderScreen.MazeCellAttribute();
                    // Cells of the walled border get no regular loot and also skip this draw.
                    if (x < this._currentMazeData.Maze.MazeSizeX && y < this._currentMazeData.Maze.MazeSizeY)
                    {
                        double num = random.NextDouble();
                        // One roll picks the loot: below 0.05 a random loot upgrade, then diamond
                        // up to 0.10, dollarstack up to 0.15, dollar up to 0.25 and coin up to
                        // 0.6, which leaves about 40% of cells empty.
                        if (num < 0.05000000074505806)
                            attributeMapArray[x, y].Loot = service.GetRandomLootUpgrade().SerializeName;
                        else if (num < 0.10000000149011612)
                            attributeMapArray[x, y].Loot = "diamond";
                        else if (num < 0.15000000596046448)
                            attributeMapArray[x, y].Loot = "dollarstack";
                        else if (num < 0.25)
                            attributeMapArray[x, y].Loot = "dollar";
                        else if (num < 0.6000000238418579)
                            attributeMapArray[x, y].Loot = "coin";
                    }
                    // This second number is drawn for every cell, border included, whatever its
                    // wall count, which keeps the sequence stable; a dead end with three walls
                    // then has a 30% chance of a clock replacing earlier loot.
                    double num2 = random.NextDouble();
                    if (this.GetWallCount(x, y) == 3 && num2 < 0.30000001192092896)
                        attributeMapArray[x, y].Loot = "clock";
                }
            }
            // Cells holding a maze item lose their loot and record the item instead.
            if (this._currentMazeData.Items != null)
            {
                using (Dictionary<MazeRaiderScreen.ItemData, bool>.Enumerator enumerator = this._currentMazeData.Items.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<MazeRaiderScreen.ItemData, bool> current = enumerator.Current;
                        MazeRaiderScreen.MazeCellAttribute cellAttribute = attributeMapArray[current.Key.Position.X, current.Key.Position.Y];
                        cellAttribute.Item = current.Key;
                        cellAttribute.Loot = (string) null;
                    }
                }
            }
            // Cells with a hole never carry loot.
            if (this._currentMazeData.Holes != null)
            {
                using (Dictionary<Point, MazeRaiderScreen.MazeHole>.Enumerator enumerator = this._currentMazeData.Holes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<Point, MazeRaiderScreen.MazeHole> current = enumerator.Current;
                        MazeRaiderScreen.MazeCellAttribute cellAttribute = attributeMapArray[current.Key.X, current.Key.Y];
                        cellAttribute.Loot = (string) null;
                    }
                }
            }
            return attributeMapArray;
        }

        /// <summary>
        /// Counts walls around cell (x, y): its own north and west walls, plus the north wall of
        /// the cell below and the west wall of the cell to the right, which form its south and east
        /// sides.
        /// </summary>
        private int GetWallCount(int x, int y)
        {
            int num = 0;
            if (this._currentMazeData.Maze.HasNorthWall(x, y))
                ++num;
            if (this._currentMazeData.Maze.HasWestWall(x, y))
                ++num;
            if (this._currentMazeData.Maze.HasNorthWall(x, y + 1))
                ++num;
            if (this._currentMazeData.Maze.HasWestWall(x + 1, y))
                ++num;
            return num;
        }

        /// <summary>
        /// Returns how many hole sprites are recorded as used, or 0 if the hole image has no entry
        /// yet.
        /// </summary>
        private int GetHoleSpritesUsed()
        {
            int num = 0;
            if (this._cachedCounts.ContainsKey(this._holeImage))
                num = this._cachedCounts[this._holeImage];
            return num;
        }

        /// <summary>
        /// Pixel position of a cell's top-left corner; with block size 40 and line width 4, cell
        /// (2, 3) is (80, 120), or (84, 124) when adjusted for walls.
        /// </summary>
        private Vector2 GetPosition(int x, int y, bool adjustForWalls)
        {
            Vector2 vector2 = new Vector2(this._sizeOfBlock * (float) x, this._sizeOfBlock * (float) y);
            if (adjustForWalls)
                vector2 += new Vector2(this._widthOfLine);
            return vector2;
        }

        /// <summary>
        /// Inverse of GetPosition without wall adjustment, truncating toward zero: with block size
        /// 40, (85, 39) gives (2, 0).
        /// </summary>
        private Point GetIndex(Vector2 pos)
        {
            return new Point((int) ((double) pos.X / (double) this._sizeOfBlock), (int) ((double) pos.Y / (double) this._sizeOfBlock));
        }

        /// <summary>
        /// Returns a square of cells around the position's cell, reaching far enough that it covers
        /// distanceFromPosition. The start values are inclusive and the end values exclusive, each
        /// clamped to 0 and the walled maze size.
        /// </summary>
        private void GetIndexBounds(
            Vector2 position,
            float distanceFromPosition,
            out int xStart,
            out int yStart,
            out int xEnd,
            out int yEnd)
        {
            Point index = this.GetIndex(position);
            int num = 1;
            // Grows the radius until the corner of the cell that many rows below is at least the
            // distance away. With block size 40, position (100, 100) and distance 100, the lengths
            // are about 28, 63 and 102, so the radius is 3 and x runs from 0 to 5.
            while ((double) (this.GetPosition(index.X, index.Y + num, false) - position).Length() < (double) distanceFromPosition)
                ++num;
            xStart = index.X - num;
            xStart = xStart >= 0 ? xStart : 0;
            xStart = xStart < this._currentMazeData.Maze.MazeSizeWithWallsX ? xStart : this._currentMazeData.Maze.MazeSizeWithWallsX;
            yStart = index.Y - num;
            yStart = yStart >= 0 ? yStart : 0;
            yStart = yStart < this._currentMazeData.Maze.MazeSizeWithWallsY ? yStart : this._currentMazeData.Maze.MazeSizeWithWallsY;
            xEnd = index.X + num;
            xEnd = xEnd >= 0 ? xEnd : 0;
            xEnd = xEnd < this._currentMazeData.Maze.MazeSizeWithWallsX ? xEnd : this._currentMazeData.Maze.MazeSizeWithWallsX;
            yEnd = index.Y + num;
            yEnd = yEnd >= 0 ? yEnd : 0;
            yEnd = yEnd < this._currentMazeData.Maze.MazeSizeWithWallsY ? yEnd : this._currentMazeData.Maze.MazeSizeWithWallsY;
        }

        /// <summary>
        /// In a loaded dark maze, moves each nearby cell's Visibility toward a target that is 1
        /// within _visibilityStart of the current cell and falls to 0 at _visibilityStart +
        /// _visibilityDistance.
        /// </summary>
        private void SetVisibility(Vector2 position, GameEngineTime gameTime)
        {
            if (!this._isCurrentMazeLoaded || !this._currentMazeData.IsDark)
                return;
            Point index = this.GetIndex(position);
            Vector2 position1 = this.GetPosition(index.X, index.Y, false);
            int num1;
            int num2;
            int num3;
            int num4;
            // The out arguments arrive in the order xStart, yStart, xEnd, yEnd, so num1 and num2
            // bound x while num3 and num4 bound y.
            this.GetIndexBounds(position, this._visibilityDistance, out num1, out num3, out num2, out num4);
            float totalSeconds = 0.5f;
            for (int index1 = num1; index1 < num2; ++index1)
            {
                for (int index2 = num3; index2 < num4; ++index2)
                {
                    float num5 = (this.GetPosition(index1, index2, false) - position1).Length();
                    double num6 = (double) Math.Min(Math.Max(0.0f, num5 - this._visibilityStart) / this._visibilityDistance, 1f);
                    float num7 = 1f - (float) num6;
                    // The per-frame gain is target * elapsed / (0.5 * num6). With start 50,
                    // distance 200 and a cell 150 away, the target is 0.5 and visibility rises 2
                    // per second, so it reaches 0.5 in 0.25 s. Where num6 is 0 the division gives
                    // infinity, so Math.Min sets visibility straight to 1.
                    float num8 = this._currentMazeData.AttributeMap[index1, index2].Visibility + (float) ((double) num7 * gameTime.ElapsedGameTime.TotalSeconds / ((double) totalSeconds * num6));
                    float num9 = Math.Min(num8, num7);
                    // Visibility only ever rises, so revealed cells stay revealed, and sprites are
                    // recoloured only on frames where their cell's value changes.
                    if ((double) num9 > (double) this._currentMazeData.AttributeMap[index1, index2].Visibility)
                    {
                        this._currentMazeData.AttributeMap[index1, index2].Visibility = num9;
                        Point key = new Point(index1, index2);
                        List<Sprite> spriteList = this._pointSpriteLookup[key];
                        if (spriteList != null)
                        {
                            for (int index3 = 0; index3 < spriteList.Count; ++index3)
                            {
                                // Each sprite with a registered colour function gets the colour it
                                // returns for that cell's coordinates.
                                if (this._colorActions.ContainsKey(spriteList[index3]))
                                    spriteList[index3].Color = this._colorActions[spriteList[index3]](index1, index2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the display of a maze by clearing the sprite layers and lookups; the text layer,
        /// which holds the item icons, is cleared only when clearText is true.
        /// </summary>
        private void ClearSprites(bool clearText)
        {
            this._colorActions.Clear();
            this._pointSpriteLookup.Clear();
            this.MazeWallLayer.SpriteManager.Root.Children.Clear();
            this.MazeBackgroundLayer.SpriteManager.Root.Children.Clear();
            if (clearText)
                this.TextLayer.SpriteManager.Root.Children.Clear();
            this.PlayerLayer.SpriteManager.Root.Children.Clear();
            // Sets every cached count back to zero but keeps the keys, so GetHoleSpritesUsed then
            // returns 0.
            for (int index = 0; index < this._cachedCounts.Keys.Count; ++index)
                this._cachedCounts[Enumerable.ElementAt<string>((IEnumerable<string>) this._cachedCounts.Keys, index)] = 0;
            this._loot.Clear();
        }
    }
}
