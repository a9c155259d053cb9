/*
 * Builds and runs one dungeon floor: a grid of tiles, the objects on it, energy-based turns, field
 * of view and drawing to a render target. The constructor fills the floor through
 * BetterLevelGenerator, which calls back into LoadTiles and the object lists. AddObject and
 * RemoveObject only stage changes; they reach the live lists when Initialize or Update next runs.
 * Each Update then runs one turn step, updates objects and recomputes tile visibility from the
 * player and allies. Draw reads that visibility and the camera, so it shows the state of the most
 * recent Update.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Algorithms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Actions;
using SelsaVik.AI;
using SelsaVik.Objects;
using SelsaVik.Particles;
using MiveNix;

namespace SelsaVik
{
    public class Level : IDisposable
    {
        GameWrapper game;

        public GameWrapper Game
        {
            get { return game; }
        }

        private Tile[,] tiles;
        private int depth;
        private int difficulty;
        public int Depth { get { return depth; } }
        /// <summary>
        /// Floor depth is added to the base difficulty, so base difficulty 2 on depth 3 reports 5.
        /// </summary>
        public int Difficulty { get { return difficulty + depth; } }

        private List<Gem> gems = new List<Gem>();

        /// <summary>
        /// CheckForClear compares depth with MaxFloors - 1, so depth 11 is the last floor that
        /// notifies the game.
        /// </summary>
        public static int MaxFloors { get { return 12; } }
        public static int BossFloors { get { return 3; } }

        public Player Player
        {
            get { return game.Player; }
        }

        public List<Mobile> Enemies {
            get {
                return enemies;
            }
        }

        public List<Mobile> Allies
        {
            get
            {
                return allies;
            }
        }

        public List<PhysicalObject> Objects
        {
            get
            {
                return objects;
            }
        }

        /// <summary>
        /// The three mobile lists are filled by the staging flush. npcs holds every mobile except
        /// the Player. enemies holds mobiles whose Input is EnemyInput. allies holds all other
        /// mobiles.
        /// </summary>
        private List<Mobile> enemies = new List<Mobile>();
        private List<Mobile> allies = new List<Mobile>();
        private List<Mobile> npcs = new List<Mobile>();
        private List<PhysicalObject> objects = new List<PhysicalObject>();
        
        /// <summary>
        /// Staged changes: the flush at the top of Initialize and Update applies toRemove first and
        /// then toAdd, and empties both.
        /// </summary>
        private List<PhysicalObject> toRemove = new List<PhysicalObject>();
        private List<PhysicalObject> toAdd = new List<PhysicalObject>();

        public void Reset() {
            Locations.Clear();
            toAdd.Clear();
            toRemove.Clear();
        }

        /// <summary>
        /// An object still waiting in toAdd is dropped from it, so it never reaches the live lists.
        /// Removing something twice queues it twice, and the second List.Remove just returns false.
        /// </summary>
        public void RemoveObject(PhysicalObject po)
        {
            if (toAdd.Contains(po)) {
                toAdd.Remove(po);
            } else {
                toRemove.Add(po);
            }
        }

        public void AddObject(PhysicalObject po)
        {
            toAdd.Add(po);
        }

        /// <summary>
        /// While this queue holds actions, Update advances it instead of asking anyone for a new
        /// action. Draw also renders it while it is non-empty.
        /// </summary>
        PendingActions actionQueue = new PendingActions();

        public Tile[,] Tiles
        {
            get { return tiles; }
        }

        public bool RoomCleared { get; private set; }

        public ContentManager Content { get; set; }

        /// <summary>
        /// The fixed seed gives the same sequence on every run.
        /// </summary>
        Random random = new Random(354668);

        /// <summary>
        /// Named positions on the floor; Reset clears them along with any staged changes.
        /// </summary>
        public Dictionary<String, Vector2> Locations = new Dictionary<string, Vector2>();

        public int Seed {
            get {
                return seed;
            }
        }

        public FXContentLoader FXContentLoader
        {
            get { return Game.FXContentLoader; }
        }

        public ItemContentLoader ItemContentLoader
        {
            get { return Game.ItemContentLoader; }
        }

        public MobContentLoader MobContentLoader
        {
            get { return Game.MobContentLoader; }
        }
        
        public ObjectContentLoader ObjectContentLoader
        {
            get { return Game.ObjectContentLoader; }
        }

        public TileContentLoader TileContentLoader
        {
            get { return Game.TileContentLoader; }
        }
        private int seed;

        /// <summary>
        /// Draw counts this down by the frame's elapsed time. While it is above zero, a white
        /// overlay covers the whole map.
        /// </summary>
        public int flashMilliseconds;

        /// <summary>
        /// -1 marks a cached size that has not been read yet. LoadTiles resets both so a new tile
        /// array is measured again.
        /// </summary>
        private int _width = -1;
        private int _height = -1;

        private Vector2 cameraPosition;

        public int UpX, UpY, DownX, DownY;

        public bool hasKey = false;
        private bool hasMap = false;

        Rectangle area;

        public bool HasKey
        {
            get { return hasKey; }
            set { hasKey = value; }
        }

        private bool isClear = false;

        public bool IsClear {
            get { return isClear; }
            set { 
                isClear = value; 
            }
        }

        /// <summary>
        /// Setting the value writes Known on every tile, so true reveals the whole map and false
        /// hides it again. This needs tiles to be loaded.
        /// </summary>
        public bool HasMap
        {
            get { return hasMap; }
            set {
                for (int x = 0; x < Width; x++) {
                    for (int y = 0; y < Height; y++) {
                        Tiles[x, y].Known = value;
                    }
                }
                hasMap = value; 
            }
        }

        /// <summary>
        /// Returns without change if there are no objects, if any chest is still closed or if any
        /// enemy is alive. Otherwise the floor is marked clear once. The IsClear check keeps the
        /// score increment and the save from repeating on later calls. On the last floor the game
        /// also runs its own clear check.
        /// </summary>
        public void CheckForClear()
        {
            if (Objects.Count <= 0) {
                return;
            }
            foreach (var o in Objects) {
				if (o is Chest) {
                    if (!((Chest)o).IsOpen) {
                        return;
                    }
                }
            }
            
            foreach (var e in Enemies){
                if (e.IsAlive) {
                    return;
                }
            }
            
            if (!IsClear) {
                IsClear = true;
                Game.Scoreboard.IncreaseScore(Score.Type.DungeonFloorsCleared, 1);
                Game.BeginSave();

                if (depth == MaxFloors - 1) {
                    Game.CheckForClear();
                }
            }
        }

        /// <summary>
        /// The Random is built from the seed, so the same seed yields the same sequence of
        /// generator attempts. CreateDungeon is retried until it returns true, and each retry draws
        /// further numbers from the same rand, so every attempt differs. The count argument grows
        /// with depth: depth 3 gives 20 + 6 = 26.
        /// </summary>
        public Level(GameWrapper game, ContentManager contentManager, Rectangle area, int ix, int iy, int depth, int seed, int difficulty)
        {
            this.game = game;
            this.depth = depth;
            this.difficulty = difficulty;
            Content = contentManager;
            int mapSize = 64;
            int actualSize = 64;
            BetterLevelGenerator lg = new BetterLevelGenerator();
            bool result = false;
            this.seed = seed;
            Random rand = new Random(seed);
            int i = 0;

            while (!result) {
                i++;
                result = lg.CreateDungeon(rand, ix, iy, mapSize, actualSize, 20+ depth * 2, this);
            }

            this.area = area;
        }

        /// <summary>
        /// A tile's texture is chosen from the whole array around it, so the changed tile and its
        /// eight neighbours are refreshed. The rectangle is clipped to the map, so (0,0) refreshes
        /// only the 2x2 block from (0,0).
        /// </summary>
        public void UpdateTile(int x, int y, TileType type)
        {
            tiles[x, y].Type = type;
            UpdateTileSprites(Rectangle.Intersect(new Rectangle(x - 1, y - 1, 3, 3), new Rectangle(0, 0, Width, Height)));   
        }

        /// <summary>
        /// The size caches are reset before Width and Height are read. Sprites are set only after
        /// every tile exists, because texture choice looks at neighbours.
        /// </summary>
        public void LoadTiles(TileType[,] tileTypes)
        {
            _height = _width = -1;
            tiles = new Tile[tileTypes.GetLength(0), tileTypes.GetLength(1)];
            for (int i = 0; i < Height; i++) {
                for (int j = 0; j < Width; j++) {
                    tiles[j, i] = new Tile(tileTypes[j, i]);
                    tiles[j, i].Initialize(this, j, i);
                }
            }
            UpdateTileSprites(new Rectangle(0, 0, Width, Height));
        }

        /// <summary>
        /// Tiles are 32 pixels square and this returns the centre, so tile (2,3) maps to (80,112).
        /// </summary>
        public Vector2 GetTileLocation(int x, int y)
        {
            return new Vector2(32 * x + 16, 32 * y + 16);
        }
        
        private void UpdateTileSprites(Rectangle area)
        {
            for (int i = area.Left; i < area.Right; i++) {
                for (int j = area.Top; j < area.Bottom; j++) {
                    var texInfo = TileContentLoader.GetTexture(tiles, i, j);
                    tiles[i, j].UpdateTexture(texInfo.Texture, texInfo.Rectangle);
                }
            }
        }

        private static readonly Point InvalidPosition = new Point(-1, -1);

        /// <summary>
        /// Places a gem at the tile's centre in the gems list, which Draw renders. The method
        /// returns no tile.
        /// </summary>
        private Tile LoadGemTile(int x, int y, bool isPowerUp)
        {
            Vector2 location = GetBounds(x, y).GetCenter();
            Gem gem = new Gem(this, location, isPowerUp);
            gems.Add(gem);
            return null;
        }

        public void Dispose()
        {
            Content.Unload();
        }

        /// <summary>
        /// Off-map coordinates report Floor, so the sight-blocking test in CalculateVisibilityFrom
        /// treats the outside as open rather than indexing past the array.
        /// </summary>
        public TileType GetTileType(int x, int y)
        {
            if (x < 0 || x >= Width) {
                return TileType.Floor; // Floor is a harmless non-blocking tile.
            } else if (y < 0 || y >= Height) {
                return TileType.Floor;
            } else {
                return tiles[x, y].Type;
            }
        }

        private void SetAllTilesHidden()
        {
            for (int i = 0; i < Width; i++) {
                for (int j = 0; j < Height; j++) {
                    tiles[i, j].Visibility = 0;
                    tiles[i, j].PlayerVisibility = 0;
                }
            }
        }

        /// <summary>
        /// Brightness falls off with squared distance and is then rescaled by the radius term. With
        /// radius 6 the subtracted term is 1/37 ≈ 0.027. At distance² 0, v is 1. At distance² 20, v
        /// is (0.5 - 0.027) / 0.973 ≈ 0.486.
        /// </summary>
        private void SetTileVisible(int x, int y, int squaredDist, int radius, bool player)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Height) {
                return;
            }
            float falloffScale = 20;

            float v = 1.0f / (1 + squaredDist / falloffScale);
            v -= 1.0f / (1 + radius * radius);
            v /= 1 - 1.0f / (1 + radius * radius);

            // Only raises the value, so a tile seen from several mobiles keeps the brightest.
            // PlayerVisibility is written only when this call also raises Visibility.
            if (tiles[x, y].Visibility < v) {
                if (player) {
                    tiles[x, y].PlayerVisibility = v;
                }
                tiles[x, y].Visibility = v;
            }

            // Seen is set for every tile the caster reaches, even when its brightness is not
            // raised.
            tiles[x, y].Seen = true;
        }

        public Rectangle GetBounds(int x, int y)
        {
            return new Rectangle(x * 32, y * 32, 32, 32);
        }

        /// <summary>
        /// Reports 1 while no tiles are loaded. Otherwise it reads the first array dimension once
        /// and caches it.
        /// </summary>
        public int Width
        {
            get
            {
                if (tiles == null) {
                    return 1;
                }
                if (_width == -1) {
                    _width = tiles.GetLength(0);
                }
                return _width;
            }
        }

        public int Height
        {
            get
            {
                if (tiles == null) {
                    return 1;
                }
                if (_height == -1) {
                    _height = tiles.GetLength(1);
                }
                return _height;
            }
        }


        /// <summary>
        /// Applies the staged removals and additions without running a turn, using the same rules
        /// as the start of Update.
        /// </summary>
        public void Initialize()
        {
            foreach (PhysicalObject po in toRemove) {
                objects.Remove(po);
                if (po is Mobile) {
                    Mobile m = po as Mobile;
                    npcs.Remove(m);
                    enemies.Remove(m);
                    allies.Remove(m);
                }
                // The tile slot is cleared only if the object has a tile and it still points to
                // this object, so a newer occupant is left in place.
                if (po.Tile != null && po.Tile.Object == po) {
                    po.Tile.Object = null;
                }

            }
            toRemove.Clear();

            foreach (PhysicalObject po in toAdd) {
                objects.Add(po);
                if (po is Mobile) {
                    Mobile m = po as Mobile;
                    if (!(m is Player)) {
                        npcs.Add(m);
                    }
                    if (m.Input is EnemyInput) {
                        enemies.Add(m);
                    } else {
                        allies.Add(m);
                    }
                }
            }
            toAdd.Clear();
        }

        /// <summary>
        /// Applies staged changes before the turn step, so objects added or removed since the last
        /// call take part correctly.
        /// </summary>
        public void Update(float gameTime)
        {
            foreach (PhysicalObject po in toRemove) {
                objects.Remove(po);
                if (po is Mobile) {
                    Mobile m = po as Mobile;
                    npcs.Remove(m);
                    enemies.Remove(m);
                    allies.Remove(m);
                }
                if (po.Tile != null && po.Tile.Object == po) {
                    po.Tile.Object = null;
                }

            }
            toRemove.Clear();

            foreach (PhysicalObject po in toAdd) {
                objects.Add(po);
                if (po is Mobile) {
                    Mobile m = po as Mobile;
                    if (!(m is Player)) {
                        npcs.Add(m);
                    }
                    if (m.Input is EnemyInput) {
                        enemies.Add(m);
                    } else {
                        allies.Add(m);
                    }
                }
            }
            toAdd.Clear();


            
            // When the player has energy and nothing is queued, the player's input is asked for an
            // action. A null action spends no energy, so the game waits for input. An action
            // spends energy, is queued and ticks the player's spell effects.
            if (Player.Energy.HasEnergy) {
                if (actionQueue.Count == 0) {
                    IGameAction ga = Player.Input.Update(gameTime);
                    if (ga != null) {
                        Player.Energy.Spend();
                        actionQueue.QueueAction(ga);                        
                        if (Player.SpellEffects.HasEffects) {
                            Player.SpellEffects.Tick();   
                        }
                    }
                } else {
                    actionQueue.Update(gameTime);
                }
            } else {
                // When the player is out of energy and the queue is empty, one pass runs for
                // everyone. The player gains energy. Each living NPC with energy either acts or,
                // having no input, just spends its energy, and its spell effects tick. An NPC
                // without energy gains energy instead.
                if (actionQueue.Count == 0) {
                    // Energy for everyone!
                    Player.Energy.Gain();
                    foreach (Mobile mob in npcs) {
                        if (!mob.IsAlive) {
                            continue; // To next npc.
                        }
                        if (mob.Energy.HasEnergy) {
                            if (mob.Input != null) {
                                IGameAction ga = mob.Input.Update(gameTime);
                                if (ga != null) {
                                    mob.Energy.Spend();
                                    actionQueue.QueueAction(ga);
                                }
                            } else {
                                // Stationary mobile, nothing to apply.
                                mob.Energy.Spend();
                            }
                            if (mob.SpellEffects.HasEffects) {
                                mob.SpellEffects.Tick();
                            }
                        } else {
                            mob.Energy.Gain();
                        }
                    }
                } else {
                    actionQueue.Update(gameTime);
                }
            }

            // The player is updated every call. Other objects update only while the player is
            // alive.
            Player.Update(gameTime);
            if (Player.IsAlive) {
                foreach (PhysicalObject po in objects) {
                    po.Update(gameTime);
                }
            }

            // Visibility is rebuilt from zero each update. Because SetTileVisible keeps the
            // maximum, the player's and every ally's views combine.
            SetAllTilesHidden();
            CalculateVisibilityFrom(Player);
            foreach (var mob in Allies) {
                CalculateVisibilityFrom(mob);
            }
        }

        /// <summary>
        /// Sight radius is 6 tiles around the mobile's tile, found by flooring position / 32.
        /// Walls, closed and locked doors, both stair types and the dungeon entrance block sight.
        /// </summary>
        private void CalculateVisibilityFrom(Mobile mob)
        {
            int playerRadius = 6;
            int playerX = (int)Math.Floor(mob.Position.X / 32);
            int playerY = (int)Math.Floor(mob.Position.Y / 32);
            ShadowCaster.ComputeFieldOfViewWithShadowCasting(playerX, playerY, playerRadius, 
                (x, y) => (GetTileType(x, y) == TileType.Wall || GetTileType(x, y) == TileType.ClosedDoor || GetTileType(x, y) == TileType.LockedDoor || GetTileType(x, y) == TileType.DownStairs || GetTileType(x, y) == TileType.UpStairs || GetTileType(x, y) == TileType.DungeonEntrance ),
                (x, y) => SetTileVisible(x, y, (playerX - x) * (playerX - x) + (playerY - y) * (playerY - y), playerRadius, mob is Player)
            );
        }

        /// <summary>
        /// Draws into the render target in a fixed order: tiles, gems, player, objects, pending
        /// actions, particles, then the flash overlay. With deferred sorting, later draws appear on
        /// top. The transform shifts by minus the camera position and then by half the target size,
        /// so the camera point lands at the target's centre.
        /// </summary>
        public void Draw(float elapsed, SpriteBatch spriteBatch, RenderTarget2D texture)
        {
            game.GraphicsDevice.SetRenderTarget(texture);
            this.ScrollCamera(new Rectangle(0, 0, texture.Width, texture.Height));
            Matrix translation = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, 0);
            Matrix offset = Matrix.CreateTranslation(texture.Width/2, texture.Height/2, 0);
            Matrix scale = Matrix.CreateScale(1, 1, 1);
            game.GraphicsDevice.Clear(Color.Black);  //Clear the screen
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, translation * scale * offset);
            this.DrawTiles(elapsed, spriteBatch);

            foreach (var gem in gems) {
                gem.Draw(elapsed, spriteBatch);
            }

            Player.Draw(elapsed, spriteBatch);

            foreach (PhysicalObject po in objects) {
                po.Draw(elapsed, spriteBatch);
            }

            if (actionQueue.Count > 0) {
                actionQueue.Draw(elapsed, spriteBatch);
            }

            ParticleManager.Draw(elapsed, spriteBatch, game.UserInterface.SmallFont);     

            if(flashMilliseconds > 0) {
                // Elapsed seconds become milliseconds here. The clamp keeps the counter from
                // dropping below zero.
                flashMilliseconds = Math.Max(0, flashMilliseconds - (int)(elapsed*1000));
                spriteBatch.Draw(Content.Load<Texture2D>("bit"), new Rectangle(0, 0, Width * 32, Height * 32), Color.White); 
            }
            spriteBatch.End();
            game.GraphicsDevice.SetRenderTarget(null);
        }

        private void ScrollCamera(Rectangle viewport)
        {
            float halfWidth = viewport.Width * 0.5f;
            float left = cameraPosition.X + halfWidth;
            float right = cameraPosition.X + viewport.Width - halfWidth;

            float halfHeight = viewport.Height * 0.5f;
            float top = cameraPosition.Y + halfHeight;
            float bottom = cameraPosition.Y + viewport.Height - halfHeight;

            float deltaX = 0;
            if (Player.Position.X < left) {
                deltaX = Player.Position.X - left;
            } else if (Player.Position.X > right) {
                deltaX = Player.Position.X - right;
            }
            float deltaY = 0;
            if (Player.Position.Y < top) {
                deltaY = Player.Position.Y - top;
            } else if (Player.Position.Y > bottom) {
                deltaY = Player.Position.Y - bottom;
            }

            float bounds = 32 * Width - viewport.Width;

            cameraPosition.X = (float)Math.Floor(MathHelper.Clamp(cameraPosition.X + deltaX, 0, bounds));
            bounds = 32 * Height - viewport.Height;
            cameraPosition.Y = (float)Math.Floor(MathHelper.Clamp(cameraPosition.Y + deltaY, 0, bounds));

            if (Width * 32 < viewport.Width) {
                cameraPosition.X = (Width * 32 - viewport.Width) / 2;
            }
            if (Height * 32 < viewport.Height) {
                cameraPosition.Y = (Height * 32 - viewport.Height) / 2;
            }

            // The camera follows the user interface's mob position. Flooring it keeps the drawing
            // offset on whole pixels.
            cameraPosition = game.UserInterface.Mob.Position;

            cameraPosition.X = (float)Math.Floor(cameraPosition.X);
            cameraPosition.Y = (float)Math.Floor(cameraPosition.Y);

        }

        /// <summary>
        /// The camera tile is padded on each side by area size / 64 (half the area in 32-pixel
        /// tiles) plus one. For example, area width 800 gives 14, and camera x 640 (tile 20) gives
        /// columns 6 to 34, capped at Width - 1. maxX is taken from the already clamped minX, so
        /// near the left edge the range shifts right.
        /// </summary>
        private void DrawTiles(float elapsed, SpriteBatch spriteBatch)
        {
            int visibleWidth = (int)Math.Ceiling(area.Width/64.0) + 1;
            int visibleHeight = (int)Math.Ceiling(area.Height / 64.0) + 1;
            int minX = (int)Math.Floor(cameraPosition.X / (32 * 1)) - visibleWidth;
            minX = Math.Max(minX, 0); // No negatives.
            int maxX = minX + 2 * visibleWidth;
            maxX = Math.Min(maxX, Width - 1); // Cap at width - 1.
            int minY = (int)Math.Floor(cameraPosition.Y / (32 * 1)) - visibleHeight;
            minY = Math.Max(minY, 0); // No negatives.
            int maxY = minY + 2 * visibleHeight;
            maxY = Math.Min(maxY, Height - 1); // Cap at height - 1.
            for (int y = minY; y <= maxY; y++) {
                for (int x = minX; x <= maxX; x++) {
                    tiles[x, y].Draw(elapsed, spriteBatch);
                }
            }
        }

        public void ColorTile(int x, int y, Color color) {
        }
    }
}
