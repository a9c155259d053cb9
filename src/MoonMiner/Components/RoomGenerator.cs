/*
 * Turns stored tile data into room entities when the room's ItemGrid asks for them, and writes
 * tile changes back to that storage. Generate keeps the storage object and installs loadTile and
 * unloadTile as the grid's callbacks, so it has to run before the grid loads any cell. loadTile
 * builds a floor for space tiles, or a wall whose material, health and diggability follow the tile
 * type, optionally with one embedded gem. unloadTile destroys the wall together with any gem it
 * holds. Receive listens for "tile-updated" and records a cleared cell or a dead tile back into
 * storage.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MiveNix.Util;

using MoonMiner.Entities;

using Taptitude.Screens;

using Source = Taptitude.Source;

namespace MoonMiner.Components
{
    /// <summary>
    /// Needs BoundingBox and ItemGrid on the room entity, because the grid is where the load and
    /// unload callbacks are installed.
    /// </summary>
    class RoomGenerator : DependantComponent, IContentLoader
    {
        protected override Type[] Dependencies
        {
            get
            {
                return new[] { typeof(BoundingBox), typeof(ItemGrid) };
            }
        }

        // Targets
        Source.Screens.Games.MoonMiner.MoonMinerStorage storage;
        MoonMinerGameScreen screen;

        /// <summary>
        /// ItemGrid callback that builds the entity for cell (x, y) at the given world position.
        /// Entities are created at Vector2.Zero with a 32x32 rectangle and then moved by setting
        /// Physical.Position.
        /// </summary>
        Entity loadTile(int x, int y, Vector2 position)
        {
            var data = storage.GetTile(x, y);
            if (data != null)
            {
                // Space tiles become floor entities, and every other type becomes a wall that is
                // configured below.
                if (data.Type == Source.Screens.Games.MoonMiner.TileData.TileType.Space)
                {
                    var floor = MoonMiner.Entities.Floor.Create(Entity.Manager, Vector2.Zero, new Rectangle(0, 0, 32, 32));
                    floor.GetComponent<Physical>().Position = position;
                    return floor;
                }
                else
                {
                    var tile = Wall.Create(Entity.Manager, Vector2.Zero, new Rectangle(0, 0, 32, 32));
                    tile.GetComponent<Physical>().Position = position;

                    // Flag 128 or lava keeps the wall solid and diggable. Otherwise Digable and
                    // Collidable are removed and health is set to 0, which leaves a wall that is
                    // already dead. Receive clears flag 128 when a wall dies, so a dug tile is
                    // rebuilt in this removed state when it reloads.
                    if (data.HasFlag(128) || data.Type == Source.Screens.Games.MoonMiner.TileData.TileType.Lava)
                    {
                        // Only tiles that also pass HasFlag(15) get a gem.
                        if (data.HasFlag(15))
                        {
                            Random random = new Random();

                            // The loop body runs once, so a qualifying tile gets exactly one gem.
                            for (int i = 0; i < 1; i++)
                            {
                                // Next(8) returns 0 to 7, so the gem sits 12 to 19 pixels into the
                                // tile on each axis.
                                Entity gem = Gem.Create(Entity.Manager, position + new Vector2(random.Next(8) + 12, random.Next(8) + 12));
                                gem.GetComponent<InRoom>().Room = Entity;
                                gem.GetComponent<BasicCollider>().Layer = 1;
                                Treasure treasure = gem.GetComponent<Treasure>();
                                GemRenderer renderer = gem.GetComponent<GemRenderer>();

                                // The value rises 5% per row below row 22 and never drops below 1.
                                // For y = 30 the modifier is 1 + 8 * 0.05 = 1.4, and for any y up
                                // to 22 it is 1.
                                float recentModifier = 1 + (new[] { 0, y - 22 }.Max() * 0.05f);

                                // Determine size and value by type
                                switch (data.Gem)
                                {
                                    // Sets the base size and value for each gem type;
                                    // renderer.Number picks the gem's sprite index. A gem type not
                                    // listed here keeps the Treasure and GemRenderer defaults.
                                    case Source.Screens.Games.MoonMiner.TileData.GemType.Amber:
                                        treasure.Size = 1;
                                        treasure.Value = 100 * recentModifier;
                                        renderer.Number = 6;
                                        break;

                                    case Source.Screens.Games.MoonMiner.TileData.GemType.Amethyst:
                                        treasure.Size = 2;
                                        treasure.Value = 300 * recentModifier;
                                        renderer.Number = 3;
                                        break;

                                    case Source.Screens.Games.MoonMiner.TileData.GemType.Diamond:
                                        treasure.Size = 2;
                                        treasure.Value = 1000 * recentModifier;
                                        renderer.Number = 0;
                                        break;

                                    case Source.Screens.Games.MoonMiner.TileData.GemType.Emerald:
                                        treasure.Size = 2;
                                        treasure.Value = 400 * recentModifier;
                                        renderer.Number = 5;
                                        break;

                                    case Source.Screens.Games.MoonMiner.TileData.GemType.Pearl:
                                        treasure.Size = 2;
                                        treasure.Value = 300 * recentModifier;
                                        renderer.Number = 4;
                                        break;

                                    case Source.Screens.Games.MoonMiner.TileData.GemType.Ruby:
                                        treasure.Size = 2;
                                        treasure.Value = 500 * recentModifier;
                                        renderer.Number = 1;
                                        break;

                                    case Source.Screens.Games.MoonMiner.TileData.GemType.Sapphire:
                                        treasure.Size = 2;
                                        treasure.Value = 500 * recentModifier;
                                        renderer.Number = 2;
                                        break;
                                }

                                // Without flag 16 the gem is large, with size 4 and eight times
                                // the value. For example, a Ruby at y = 30 goes from 500 * 1.4 =
                                // 700 to 5600.
                                if (!data.HasFlag(16))
                                {
                                    renderer.Small = false;
                                    treasure.Size = 4;
                                    treasure.Value *= 8;
                                }

                                // The gem joins the room's ItemTree and is marked Embedded so it
                                // stays in the wall. HasTreasure links it to the tile so
                                // unloadTile can find it and destroy it.
                                Entity.GetComponent<ItemTree>().AddItem(gem);
                                gem.GetComponent<Mobile>().Embedded = true;
                                tile.AddComponent(new HasTreasure(gem));
                            }
                        }
                    }
                    else
                    {
                        tile.RemoveComponent(tile.GetComponent<Digable>());
                        tile.RemoveComponent(tile.GetComponent<Collidable>());
                        tile.GetComponent<Health>().Current = 0;
                    }

                    // Stone, ore and metal multiply maximum health by 2, 3 and 4. Dirt keeps the
                    // base value, and lava is made invulnerable to digging instead.
                    if (data.Type == Source.Screens.Games.MoonMiner.TileData.TileType.Dirt)
                    {
                        tile.GetComponent<Material>().Type = Material.MaterialType.Dirt;
                    }
                    else if (data.Type == Source.Screens.Games.MoonMiner.TileData.TileType.Stone)
                    {
                        tile.GetComponent<Material>().Type = Material.MaterialType.Stone;
                        tile.GetComponent<Health>().Maximum *= 2;
                    }
                    else if (data.Type == Source.Screens.Games.MoonMiner.TileData.TileType.Ore)
                    {
                        tile.GetComponent<Material>().Type = Material.MaterialType.Ore;
                        tile.GetComponent<Health>().Maximum *= 3;
                    }
                    else if (data.Type == Source.Screens.Games.MoonMiner.TileData.TileType.Metal)
                    {
                        tile.GetComponent<Material>().Type = Material.MaterialType.Metal;
                        tile.GetComponent<Health>().Maximum *= 4;
                    }
                    else if (data.Type == Source.Screens.Games.MoonMiner.TileData.TileType.Lava)
                    {
                        tile.GetComponent<Material>().Type = Material.MaterialType.Lava;
                        tile.GetComponent<Digable>().Invulnerable = true;
                    }

                    // Links the wall to this room; renderers use the link to reach the room's
                    // ItemGrid for lighting.
                    tile.GetComponent<InRoom>().Room = Entity;
                    return tile;
                }
            }
            // When storage has no data for the cell, the grid receives null.
            return null;
        }

        /// <summary>
        /// ItemGrid callback for a cell that leaves the loaded area. A linked gem is removed from
        /// its room's ItemTree and destroyed before the tile is destroyed. A gem with no InRoom or
        /// no Room is left in place.
        /// </summary>
        void unloadTile(int x, int y, Entity tile)
        {
            if (tile.HasComponent<HasTreasure>())
            {
                Entity gem = tile.GetComponent<HasTreasure>().Treasure;
                if (gem != null)
                {
                    if (gem.HasComponent<InRoom>())
                    {
                        Entity room = gem.GetComponent<InRoom>().Room;
                        if (room != null)
                        {
                            ItemTree tree = room.GetComponent<ItemTree>();

                            tree.RemoveItem(gem);

                            gem.Manager.DestroyEntity(gem);
                        }
                    }
                }
            }

            Entity.Manager.DestroyEntity(tile);
        }

        /// <summary>
        /// Must run before the grid loads any cell, because both callbacks read storage.
        /// </summary>
        public void Generate(Source.Screens.Games.MoonMiner.MoonMinerStorage storage)
        {
            this.storage = storage;

            var grid = Entity.GetComponent<ItemGrid>();

            grid.LoadTile = loadTile;
            grid.UnloadTile = unloadTile;
        }

        // IContentLoader Implementation
        public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
        {
            this.screen = screen;
        }

        /// <summary>
        /// Subscribes to "tile-updated" on the owning entity after base registration. Unregister
        /// reverses this order, dropping the listener before the base cleanup.
        /// </summary>
        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("tile-updated", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("tile-updated", this);
            base.Unregister(entity);
        }

        /// <summary>
        /// Persists tile changes. If the tile's grid cell is now empty, storage gets a fresh
        /// TileData for that cell. If the cell is still occupied but the tile's health reports
        /// dead, flag 128 is cleared in the stored data, so loadTile later rebuilds the tile as a
        /// non-solid wall. GridItem supplies the cell coordinates.
        /// </summary>
        public override void Receive(string message, object data)
        {
            if (message.Equals("tile-updated"))
            {
                Entity tile = data as Entity;
                var grid_item = tile.GetComponent<GridItem>();
                var grid = grid_item.Grid;
                if (grid[grid_item.X, grid_item.Y] == null)
                {
                    storage.SetTile(grid_item.X, grid_item.Y, new Source.Screens.Games.MoonMiner.TileData(0, 0));
                }
                else
                {
                    if (tile.GetComponent<Health>().IsDead)
                    {
                        // The stored tile is read and modified, then written back with SetTile so
                        // the cleared flag is stored.
                        Source.Screens.Games.MoonMiner.TileData t = storage.GetTile(grid_item.X, grid_item.Y);
                        t.UnsetFlag(128);
                        storage.SetTile(grid_item.X, grid_item.Y, t);
                    }
                }
            }
        }
    }
}
