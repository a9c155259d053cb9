using System;
using MiveNix.Core;
using MiveNix.Util;
using MiveNix;
using Taptitude.Storage;
using Taptitude.Screens;
using System.Xml.Linq;

namespace Taptitude.Source.Screens.Games.MoonMiner
{
    /// <summary>
    /// Persists the mine grid, score and New flag as XML attributes, with tiles stored as Base64.
    /// </summary>
    public class MoonMinerStorage : IDataContext
    {
        #region Save & Load

        const int version = 1;

        public void Save(XElement root)
        {
            root.SetAttributeValue("New", New);
            root.SetAttributeValue("Version", version);
            root.SetAttributeValue("Height", Height);
            root.SetAttributeValue("Width", Width);
            root.SetAttributeValue("Tiles", Convert.ToBase64String(TileBytes));
            root.SetAttributeValue("Score", Score);
        }

        public void Load(XElement root)
        {
            // Set before parsing, so LoadAsync will not regenerate even when the version is
            // unknown; those cases call initialize here instead.
            dataLoaded = true;

            if (root.Attribute("Version") != null)
            {
                int v = int.Parse(root.Attribute("Version").Value);
                switch(v)
                {
                    case 1:
                        // New is missing in some saves and is read as false.
                        if (root.Attribute("New") == null)
                            New = false;
                        else
                            New = bool.Parse(root.Attribute("New").Value);

                        Height = int.Parse(root.Attribute("Height").Value);
                        Width = int.Parse(root.Attribute("Width").Value);
                        TileBytes = Convert.FromBase64String(root.Attribute("Tiles").Value);

                        if (root.Attribute("Score") != null)
                            Score = long.Parse(root.Attribute("Score").Value);
                        break;
                    // Unknown versions discard the save and build a fresh level.
                    default:
                        initialize();
                        return;
                }
            }
            else
            {
                initialize();
            }

            
        }

        // Initialize all data
        private void initialize()
        {
            Score = 0;

            Height = 300;
            Width = 300;

            // Two bytes per tile (type, flags); 300x300 gives 180000 bytes.
            this.TileBytes = new byte[Height * Width * sizeof(ushort)];
            LevelGenerator generator = new LevelGenerator();
            generator.GenerateLevel(Width, Height, ref TileBytes, null);

            this.New = true;
            this.IsDirty = true;
        }

        /// <summary>
        /// Same as initialize but takes a seed; null gives a time-based random level.
        /// </summary>
        public void ResetLevel(int? seed)
        {
            Score = 0;

            Height = 300;
            Width = 300;

            this.TileBytes = new byte[Height * Width * sizeof(ushort)];
            LevelGenerator generator = new LevelGenerator();
            generator.GenerateLevel(Width, Height, ref TileBytes, seed);

            this.New = true;
            this.IsDirty = true;
        }

        
        #endregion

        //seconds while data is dirty before a storage flush
        private const float c_secondsWhileDirtyBeforeFlush = 5f;

        public long Score;

        /// <summary>
        /// Height of the level
        /// </summary>
        private int Height;
        /// <summary>
        /// Width of the level
        /// </summary>
        private int Width;

        /// <summary>
        /// Array of tiles
        /// </summary>
        private byte[] TileBytes;

        private MoonMinerGameScreen screen;

        //persistant data access object
        private StorageSystem _storage;

        private bool dataLoaded;

        /// <summary>
        /// Gets the tile at the specified x, y coordinates
        /// </summary>
        /// <param name="x">X position of tile to get</param>
        /// <param name="y">Y position of tile to get</param>
        /// <returns>Returns the tile if the position is valid, otherwise a space tile above the level or a lava tile below it</returns>
        public TileData GetTile(int x, int y)
        {
            // Above the grid reads as Space and below it as Lava, so callers never index out of
            // range vertically.
            if (y < 0) return new TileData((byte)TileData.TileType.Space, 0);
            if (y >= Height) return new TileData((byte)TileData.TileType.Lava, 0);
            while (x < 0)
                x += Width;
            while (x >= Width)
                x -= Width;

            // Same layout as LevelGenerator: type byte at x*2+y*Width*2, flags byte right after.
            return new TileData(TileBytes[x * 2 + y * Width * 2], TileBytes[x * 2 + y * Width * 2 + 1]);
        }

        /// <summary>
        /// Sets the tile at an x, y position to specified tile.
        /// </summary>
        /// <param name="x">X position of tile</param>
        /// <param name="y">Y position of tile</param>
        /// <param name="data">Data for tile position</param>
        public void SetTile(int x, int y, TileData data)
        {
            // Writes outside the vertical range are silently ignored; x wraps.
            if (y < 0 || y >= Height) return;
            while (x < 0)
                x += Width;
            while (x >= Width)
                x -= Width;

            TileBytes[x * 2 + y * Width * 2] = (byte)data.Type;

            TileBytes[x * 2 + y * Width * 2 + 1] = data.Flags;
            IsDirty = true;
        }

        public bool New = true;

        //custom constructor
        public MoonMinerStorage(MoonMinerGameScreen screen)
        {
            this.screen = screen;

            _storage = ServiceCache<CloudStorageManager>.Get(screen.TaptitudeGame).GetStorageSystem(CloudStorageManager.MoonMinerStorageName);
        }

        public void LoadAsync(Action continuation)
        {
            //Async load then run continuation
            _storage.LoadAsync(this, delegate
            {
                // Set before the fallback so that the fresh level produced by initialize can be
                // flushed.
                IsLoaded = true;
                // No save file was found, so a new level is generated.
                if (!dataLoaded)
                    initialize();

               
                continuation();
            });
        }

        /// <summary>
        /// Wrapper to call FlushAsync only if IsLoaded is true
        /// Useful and needed for MoonMinerGameScreen
        /// </summary>
        public void FlushStorage()
        {
            //only flush if data is loaded
            if (IsLoaded)
                _storage.FlushAsync(this);
        }

        /// <summary>
        /// Gets/sets if the persistent data is dirty
        /// Setting the value to true will wait a few seconds until flushed
        /// </summary>
        public bool IsDirty
        {
            get { return _storage.IsDirty; }
            set { _storage.IsDirty = value; }
        }

        public bool IsLoaded
        {
            get;
            private set;
        }

        public void Update(GameEngineTime time)
        {
            _storage.Update(time, this);
        }

        private string GetTileString()
        {
            //convert to base 64
            return Convert.ToBase64String(TileBytes);
        }
    }
}
