/*
 * Keeps a 19 by 19 window of tile entities centred on the camera, filling cells through LoadTile
 * and releasing them through UnloadTile. The level wraps horizontally, so world tile X is reduced
 * modulo TileWidth, while world tile Y is only kept at or above 0. A "bounds-changed" message
 * sizes the level in tiles and must arrive before the first "update", because the wrapping loops
 * and modulo steps depend on TileWidth. Each update shifts the window toward the camera, loads
 * empty cells and notifies every tile.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;
using MoonMiner.Entities;
using XnaEngine.Components;
using Microsoft.Xna.Framework;

namespace MoonMiner.Components
{
    class ItemGrid : DependantComponent, ISpatialIndex, IUpdateable
    {
        /// <summary>
        /// Cells are indexed [column, row]; null means the cell is not loaded yet or LoadTile
        /// returned nothing for that tile.
        /// </summary>
        private Entity[,] items = new Entity[19, 19];
        private Point index = new Point(0, 0);

        /// <summary>
        /// Holds the world tile coordinates of cell (0, 0). X is kept in [0, TileWidth) by the
        /// wrapping code; Y is clamped at 0 when a new offset is computed.
        /// </summary>
        private Point offset = new Point(0, 0);
        private const int tileSize = 32;
        private const int internalWidth = 19;
        private const int internalHeight = 19;

        public int Left { get { return offset.X; } }
        /// <summary>
        /// Right wraps into the level's width, so when the window straddles the horizontal seam,
        /// Right is smaller than Left; WorldToGrid handles that case. Example: TileWidth 40 and
        /// offset.X 30 give Right = (30 + 18) % 40 = 8.
        /// </summary>
        public int Right { get { return (offset.X + internalWidth - 1) % TileWidth; } }
        public int Top { get { return offset.Y; } }
        public int Bottom { get { return offset.Y + internalHeight - 1; } }
        public int LevelHeight;
        public int LevelWidth;
        /// <summary>
        /// TileHeight and TileWidth count 32-pixel tiles, rounded up, and LevelHeight and
        /// LevelWidth hold the bounds in pixels. All four are set on "bounds-changed".
        /// </summary>
        public int TileHeight;
        public int TileWidth;

        /// <summary>
        /// Load attempts are tracked separately from items, so a cell whose LoadTile result was
        /// null is not asked for again until it is shifted out or flushed.
        /// </summary>
        private bool[,] loaded = new bool[19, 19];
        private bool initialized = false;
        /// <summary>
        /// LoadTile is called with world tile X, world tile Y and the tile's pixel position, and
        /// may return null for an empty tile. A non-null result must carry a GridItem, which Update
        /// fills in without a null check.
        /// </summary>
        public Func<int, int, Vector2, Entity> LoadTile;
        /// <summary>
        /// UnloadTile is called with the cell's column and row in this grid, not world coordinates,
        /// plus the entity being dropped.
        /// </summary>
        public Action<int, int, Entity> UnloadTile;

        protected override Type[] Dependencies { get { return new[] { typeof(BoundingBox), typeof(Camera) }; } }

        /// <summary>
        /// Divides by the 32-pixel tile size with floor, then wraps X into [0, TileWidth); Y is
        /// returned unchanged. Example: X -10 gives floor(-0.3125) = -1, which wraps to TileWidth -
        /// 1. A value is returned in every case.
        /// </summary>
        public Point? GetTile(Vector2 position)
        {
            //first, get the tile index given the position.
            var x = (int)Math.Floor(position.X / 32);
            var y = (int)Math.Floor(position.Y / 32);
            
            while (x < 0) x += TileWidth;
            while (x >= TileWidth) x -= TileWidth;
            
            
            //ignore any Y components for now because they are resolved in the grid.  (up/down is the only shifting we do).
            return new Point(x, y);
        }

        /// <summary>
        /// Moves the window one row toward larger Y. Row 0 is unloaded, each row takes the contents
        /// of the row after it, and the last row is emptied and marked unloaded so the next Update
        /// loads it. The copy runs from low rows to high, so each source row is read before it is
        /// overwritten.
        /// </summary>
        public void ShiftDown()
        {
            //search the bottom to unload tiles
            for (var x = 0; x < internalWidth; x++)
            {
                if (items[x, 0] != null)
                {
                    UnloadTile(x, 0, items[x, 0]);
                    items[x, 0] = null;
                }
            }

            //push all the items down.
            for (var yy = 0; yy < internalHeight - 1; yy++)
                for (var xx = 0; xx < internalWidth; xx++)
                { items[xx, yy] = items[xx, yy + 1]; loaded[xx, yy] = loaded[xx, yy + 1]; }

            //flags the bottom tile.
            for (var x = 0; x < internalWidth; x++) { loaded[x, internalHeight - 1] = false; items[x, internalHeight - 1] = null; }

            offset.Y++;
        }
        /// <summary>
        /// Mirrors ShiftDown: the last row is unloaded, each row copies the one before it, and row
        /// 0 is left empty. The copy runs from high rows to low so no source row is overwritten
        /// before it is read.
        /// </summary>
        public void ShiftUp()
        {
            //search the top.
            for (var x = 0; x < internalWidth; x++)
            {
                if (items[x, internalHeight - 1] != null)
                {
                    UnloadTile(x, internalHeight - 1, items[x, internalHeight - 1]);
                    items[x, internalHeight - 1] = null;
                }
            }
            //push all the items down.
            for (var yy = internalHeight - 1; yy > 0; yy--)
                for (var xx = 0; xx < internalWidth; xx++)
                { items[xx, yy] = items[xx, yy - 1]; loaded[xx, yy] = loaded[xx, yy - 1]; }

            //flags the top tile.
            for (var x = 0; x < internalWidth; x++) { loaded[x, 0] = false; items[x, 0] = null; }

            offset.Y--;
        }
        /// <summary>
        /// Moves the window one column toward larger X, dropping column 0 and freeing column 18.
        /// offset.X wraps, so with TileWidth 40 an offset of 39 becomes 0.
        /// </summary>
        public void ShiftRight()
        {
            //search the bottom to unload tiles
            for (var y = 0; y < internalHeight; y++)
            {
                if (items[0, y] != null)
                {
                    UnloadTile(0, y, items[0, y]);
                    items[0, y] = null;
                }
            }

            //push all the items down.
            for (var xx = 0; xx < internalWidth - 1; xx++)
                for (var yy = 0; yy < internalHeight; yy++)
                { items[xx, yy] = items[xx + 1, yy]; loaded[xx, yy] = loaded[xx + 1, yy]; }

            //flags the bottom tile.
            for (var y = 0; y < internalWidth; y++) { loaded[internalWidth-1, y] = false; items[internalWidth-1, y] = null; }

            offset.X++;
            offset.X %= TileWidth;
        }
        /// <summary>
        /// Moves the window one column toward smaller X, dropping column 18 and freeing column 0;
        /// offset.X 0 wraps to TileWidth - 1.
        /// </summary>
        public void ShiftLeft()
        {
            //search the right to unload tiles
            for (var y = 0; y < internalHeight; y++)
            {
                if (items[internalWidth - 1, y] != null)
                {
                    UnloadTile(internalWidth - 1, y, items[internalWidth - 1, y]);
                    items[internalWidth - 1, y] = null;
                }
            }

            //push all the items down.
            for (var xx = internalWidth - 1; xx > 0; xx--)
                for (var yy = 0; yy < internalHeight; yy++)
                { items[xx, yy] = items[xx - 1, yy]; loaded[xx, yy] = loaded[xx - 1, yy]; }

            //flags the right tile.
            for (var y = 0; y < internalWidth; y++) { loaded[0, y] = false; items[0, y] = null; }

            offset.X--;
            if (offset.X < 0) offset.X += TileWidth;
        }

        /// <summary>
        /// The camera's center tile becomes the middle cell of the 19-wide window, so the target
        /// offset is 9 tiles back on each axis. Example: a 480 by 480 view at (0, 0) has center
        /// (240, 240), which is tile (7, 7). The target offset is then (TileWidth - 2, 0) after X
        /// wraps and Y is clamped.
        /// </summary>
        public void Update(float elapsed)
        {
            var camera = Entity.GetComponent<Camera>();
            var centerX = (int)Math.Floor((camera.BoundingBox.Center.X) / (float)tileSize);
            var centerY = (int)Math.Floor((camera.BoundingBox.Center.Y) / (float)tileSize);

            while (centerX < 0) centerX += TileWidth;
            while (centerX >= TileWidth) centerX -= TileWidth;

            var centerTile = new Point(centerX, centerY);
            var flag = false;

            //if the grid was already set up, shift it towards the new offset.
            if (initialized)
            {
                var newOffset = new Point(centerTile.X - 9, centerTile.Y - 9);
                while (newOffset.X < 0) newOffset.X += TileWidth;
                if (newOffset.Y < 0) newOffset.Y = 0;

                //we want to perform the shifting inside a loop to deal with larger movements
                while (!(offset.X == newOffset.X && offset.Y == newOffset.Y))
                {
                    //if the X and Y difference is larger than the size of the grid, we should unload everything and start fresh.
                    var yLocation = Math.Abs(newOffset.Y - offset.Y);
                    // xLocation is the shorter of the direct distance and the distance around the
                    // seam. rightDirection is true when the route around the seam is shorter,
                    // which reverses which shift moves toward the target. Example: TileWidth 40,
                    // offset.X 38, target 1 gives direct 37 and around 3, so ShiftRight runs,
                    // taking offset.X through 39 and 0 to 1.
                    var xLocation = Math.Abs(newOffset.X - offset.X);
                    //we might have to traverse left or right, so imagine all the possibilities:
                    if (newOffset.X > offset.X) xLocation = Math.Min(xLocation, Math.Abs(newOffset.X - (offset.X + TileWidth)));
                    else xLocation = Math.Min(xLocation, Math.Abs(newOffset.X - (offset.X - TileWidth)));

                    var rightDirection = !(xLocation == Math.Abs(newOffset.X - offset.X));

                    // A jump of more than 19 tiles on either axis unloads every cell and sets the
                    // offset directly instead of shifting. Otherwise vertical shifts run before
                    // horizontal ones, one per pass.
                    if (xLocation > internalWidth || yLocation > internalHeight)
                    {
                        for (int x = 0; x < internalWidth; x++)
                            for (var y = 0; y < internalHeight; y++)
                            {
                                if (items[x, y] != null) UnloadTile(x, y, items[x, y]);
                                items[x, y] = null;
                                loaded[x, y] = false;
                            }
                        offset = newOffset;
                    }
                    else if (newOffset.Y > offset.Y) ShiftDown();
                    else if (newOffset.Y < offset.Y) ShiftUp();
                    else if ((!rightDirection && newOffset.X > offset.X) || (rightDirection && newOffset.X < offset.X)) ShiftRight();
                    else if ((!rightDirection && newOffset.X < offset.X) || (rightDirection && newOffset.X > offset.X)) ShiftLeft();

                    flag = true;
                }
            }
            else
            {
                //set the new offsets and load the items.
                offset = new Point(centerTile.X - 9, centerTile.Y - 9);
                while (offset.X < 0) offset.X += TileWidth;
                if (offset.Y < 0) offset.Y = 0;

                flag = true;
                // On the first update every cell is unloaded, so setting the offset and the flag
                // is enough for the load step to fill the whole window.
                initialized = true;
            }

            //if we've changed the offset, we need to check for new tiles to load.
            if (flag)
            {
                //load any tiles we might be missing.
                for (int y = 0; y < internalWidth; y++)
                {
                    for (var x = 0; x < internalHeight; x++)
                    {
                        if (!loaded[x, y])
                        {
                            //this is an item we aren't loaded on the grid.  Load it.
                            //the position will actually overflow given the BoundingBox components location, so account for it.
                            var position = GridToWorld(x, y);
                            var box = Entity.GetComponent<BoundingBox>();
                            // The pixel X is wrapped by the level width, so tiles past the seam
                            // land near the left edge. Example: bounds Left 64, width 1280, world
                            // tile 39 gives (64 + 1248) % 1280 = 32.
                            var screenX = (box.Bounds.Left + (position.X * tileSize)) % box.Bounds.Width;
                            var screenY = box.Bounds.Top + (position.Y * tileSize);
                            items[x, y] = LoadTile(position.X, position.Y, new Vector2(screenX, screenY));
                            if (items[x, y] != null)
                            {
                                //link the item.
                                var gridItem = items[x, y].GetComponent<GridItem>();
                                gridItem.Grid = this;
                                gridItem.X = position.X;
                                gridItem.Y = position.Y;
                            }

                            // This is set even when LoadTile returned null, so empty tiles are not
                            // retried.
                            loaded[x, y] = true;
                        }
                    }
                }

                // Every loaded tile is told "tile-changed", not only the ones just loaded, with
                // the tile entity itself as data.
                for (var y = 0; y < internalWidth; y++)
                {
                    for (var x = 0; x < internalHeight; x++)
                    {
                        if (items[x, y] != null)
                            items[x, y].Notify("tile-changed", items[x, y]);
                    }
                }


            }
        }

        #region Register
        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("update", this);
            entity.RegisterListener("bounds-changed", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("update", this);
            entity.UnregisterListener("bounds-changed", this);
            base.Unregister(entity);
        }
        public override void Receive(string message, object data)
        {
            if (message.Equals("update"))
            {
                var elapsed = data as float?;
                Update(elapsed.Value);
            }
            else if (message.Equals("bounds-changed"))
            {
                //sets our dimensions based on the bounds.
                var bounds = Entity.GetComponent<BoundingBox>();
                LevelWidth = bounds.Bounds.Width; LevelHeight = bounds.Bounds.Height;
                // Example: bounds 1000 pixels wide give 1000 / 32 = 31.25, rounded up to 32 tiles.
                TileWidth = (int)Math.Ceiling((double)bounds.Bounds.Width / tileSize);
                TileHeight = (int)Math.Ceiling((double)bounds.Bounds.Height / tileSize);
            }
        }
        #endregion

        #region Public Interface

        /// <summary>
        /// Takes world tile coordinates and returns null when the tile is outside the window or its
        /// cell holds no entity.
        /// </summary>
        public Entity this[int x, int y]
        {
            get 
            {
                var gridTile = WorldToGrid(x, y);
                if (gridTile.HasValue)
                    return items[gridTile.Value.X, gridTile.Value.Y];
                return null;
            }
        }

        public Entity this[Point p] { get { return this[p.X, p.Y]; } }

        /// <summary>
        /// Finds the grid tile under another entity's Physical position; entities without Physical
        /// give null.
        /// </summary>
        public Entity this[Entity entity] 
        {
            get
            {
                if (entity.HasComponent<Physical>())
                {
                    var tile = GetTile(entity.GetComponent<Physical>().Position);
                    if (tile.HasValue) return this[tile.Value];
                    return null;
                }
                return null;
            }
        }
        #endregion

        #region Private Helpers

        //if the given (x,y) is not within the bounds of the sub grid, we will return null.  
        private Point? WorldToGrid(int x, int y)
        {
            // When the window straddles the seam (Left > Right), x is accepted from Left onward or
            // up to Right; otherwise it must lie between Left and Right inclusive. Rows must lie
            // between Top and Bottom.
            if (((Left > Right && (x >= Left && x < Left + internalWidth || x <= Right && x > Right - internalWidth)) //we might be wrapping around.
                || (Left < Right && x >= Left && x <= Right))
                && (y >= Top && y <= Bottom)) //or, vertical constraint.
            {
                // Adding TileWidth before the modulo keeps the difference non-negative. Example:
                // TileWidth 40, offset.X 38, x 2 gives (40 + 2 - 38) % 40 = 4, the fifth column
                // after 38, 39, 0 and 1.
                var resultX = TileWidth + (x - offset.X);
                resultX += index.X;
                resultX %= TileWidth;
                if (resultX < 0) resultX += TileWidth;

                var resultY = TileHeight + (y - offset.Y);
                resultY += index.Y;
                resultY %= TileHeight;
                if (resultY < 0) resultY += TileHeight;

                return new Point(resultX, resultY);
            }

            return null;
        }

        private Point GridToWorld(int x, int y)
        {
            // Inverse of WorldToGrid: column 4 with offset.X 38 and TileWidth 40 gives (4 + 38) %
            // 40 = 2. Rows add offset.Y without wrapping.
            var resultX = x - index.X;
            resultX %= internalWidth;
            if (resultX < 0) resultX += internalWidth;
            resultX += offset.X;
            resultX %= TileWidth;

            var resultY = y - index.Y;
            resultY %= internalWidth;
            if (resultY < 0) resultY += internalHeight;
            resultY += offset.Y;

            return new Point(resultX, resultY);
        }
        #endregion

        #region ISpatialIndex
        /// <summary>
        /// Appends all 361 cells, including null entries for empty or unloaded cells, so callers
        /// must skip nulls.
        /// </summary>
        public void GetAllItems(List<Entity> returnList)
        {
            for (var x = 0; x < internalWidth; x++)
                for (var y = 0; y < internalHeight; y++)
                    returnList.Add(items[x, y]);
        }

        public void GetItems(Rectangle bounds, List<Entity> returnList)
        {
            var box = Entity.GetComponent<BoundingBox>();
            //there's nothing we can do if the rectangle isn't even in the bounds.
            if (bounds.Left > box.Bounds.Right ||
                bounds.Right < box.Bounds.Left ||
                bounds.Top > box.Bounds.Bottom ||
                bounds.Bottom < box.Bounds.Top)
            {
                return;
            }

            // Converts the query rectangle to a tile range relative to the level's top-left,
            // adding one column and one row to cover partly overlapped tiles. Example: bounds Left
            // 0, query Left 50 and width 100 give x 1 and width ceil(3.125) + 1 = 5, so columns 1
            // to 5 are searched.
            var x = (int)Math.Floor((bounds.Left - box.Bounds.Left) / (double)32);
            var y = (int)Math.Floor((bounds.Top - box.Bounds.Top) / (double)32);
            var width = (int)Math.Ceiling((bounds.Width / (double)32)) + 1;
            var height = (int)Math.Ceiling((bounds.Height / (double)32)) + 1;

            //make sure that the searching areas are within our vertical constraint.
            if (y < Top) y = Top;
            // Rows are trimmed to the Top to Bottom range; columns are left to WorldToGrid, which
            // rejects any outside the window.
            if (y + height > Bottom) height = Math.Max(1, Bottom - y + 1);

            for (var yy = y; yy < y + height; yy++)
            {
                for (var xx = x; xx < x + width; xx++)
                {
                    //convert the world into local coordinates, and only add it if it isn't null.  null items have been unloaded.
                    var gridLocation = WorldToGrid(xx, yy);
                    if (gridLocation.HasValue && items[gridLocation.Value.X, gridLocation.Value.Y] != null)
                    {
                        var itemBox = items[gridLocation.Value.X, gridLocation.Value.Y].GetComponent<BoundingBox>().Bounds;
                        // A tile is added only when its own BoundingBox overlaps the query, and
                        // the list is not cleared first.
                        if (itemBox.Intersects(bounds))
                        {
                            returnList.Add(items[gridLocation.Value.X, gridLocation.Value.Y]);
                        }
                    }
                }
            }
        }

        public void GetItems<TComponent>(Rectangle bounds, List<Entity> returnList) where TComponent : Component
        {
            var box = Entity.GetComponent<BoundingBox>();
            //there's nothing we can do if the rectangle isn't even in the bounds.
            if (bounds.Left > box.Bounds.Right ||
                bounds.Right < box.Bounds.Left ||
                bounds.Top > box.Bounds.Bottom ||
                bounds.Bottom < box.Bounds.Top)
            {
                return;
            }

            var x = (int)Math.Floor((bounds.Left - box.Bounds.Left) / (double)32);
            var y = (int)Math.Floor((bounds.Top - box.Bounds.Top) / (double)32);
            var width = (int)Math.Ceiling((bounds.Width / (double)32)) + 1;
            var height = (int)Math.Ceiling((bounds.Height / (double)32)) + 1;

            //make sure that the searching areas are within our vertical constraint.
            if (y < Top) y = Top;
            if (y + height > Bottom) height = Math.Max(1, Bottom - y + 1);

            for (var yy = y; yy < y + height; yy++)
            {
                for (var xx = x; xx < x + width; xx++)
                {
                    //convert the world into local coordinates, and only add it if it isn't null.  null items have been unloaded.
                    var gridLocation = WorldToGrid(xx, yy);
                    if (gridLocation.HasValue && items[gridLocation.Value.X, gridLocation.Value.Y] != null && items[gridLocation.Value.X, gridLocation.Value.Y].HasComponent<TComponent>())
                    {
                        var itemBox = items[gridLocation.Value.X, gridLocation.Value.Y].GetComponent<BoundingBox>().Bounds;
                        if (itemBox.Intersects(bounds))
                        {
                            returnList.Add(items[gridLocation.Value.X, gridLocation.Value.Y]);
                        }
                    }
                }
            }
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Draws each non-null cell with its TileRenderer or, failing that, its ColorTileRenderer;
        /// cells with neither are skipped. Every cell in the window is drawn, with no check against
        /// the camera's view.
        /// </summary>
        public void Draw(DrawingContext context, ref Matrix transform)
        {
            for (var x = 0; x < internalWidth; x++)
            {
                for (var y = 0; y < internalHeight; y++)
                {
                    if (items[x, y] != null)
                    {
                        var tileRenderer = items[x, y].GetComponent<TileRenderer>();
                        if (tileRenderer != null)
                        {
                            tileRenderer.Draw(context, ref transform);
                        }
                        else
                        {
                            var staticRenderer = items[x, y].GetComponent<ColorTileRenderer>();
                            if (staticRenderer != null)
                            {
                                staticRenderer.Draw(context, ref transform);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
