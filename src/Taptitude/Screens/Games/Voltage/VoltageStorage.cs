/*
 * Persists a Voltage game through a storage system taken from CloudStorageManager. The saved state
 * covers score, level, experience, health, purges, a bug flag and a 5x8 grid of BlockData.
 * SaveState copies live values from the screen into these fields and marks them dirty, and the
 * storage system later calls Save to write them as XML. On the way in, LoadAsync lets the storage
 * system call Load if saved data exists. If Load never ran, it creates an empty grid, then sets
 * IsLoaded and runs the caller's continuation. FlushStorage does nothing until IsLoaded is true,
 * and Update hands frame time to the storage system.
 */
using System;
using MiveNix.Core;
using Taptitude.Storage;
using System.Xml.Linq;
using Taptitude.Source.Screens.Games.Voltage;
using Taptitude.Sprites;
using Taptitude.Screens.Voltage;
using MiveNix.Util;

namespace Taptitude.Screens.Games.Voltage
{
    public class VoltageStorage : IDataContext
    {
        /// <summary>
        /// Written as the Version attribute; Load reads the saved fields only when that attribute
        /// exists.
        /// </summary>
        private const int version = 1;
        private const float c_secondsWhileDirtyBeforeFlush = 5;

        public float Score;
        public long Experience;
        public long Level;
        public int Health = 3;
        public int Purges;
        /// <summary>
        /// Indexed [x, y] with x 0..4 and y 0..7; a null cell means an empty tile.
        /// </summary>
        public BlockData[,] Data;
        public bool Complete;
        public bool NeedsBug;

        /// <summary>
        /// Set by Load, so LoadAsync can tell whether the storage system delivered any data.
        /// </summary>
        private bool dataLoaded;
        private VoltageScreen screen;
        private StorageSystem _storage;

        private float _secondsSinceFlush;
        private bool _writing;


        public VoltageStorage(VoltageScreen screen)
        {
            this.screen = screen;
            _storage = ServiceCache<CloudStorageManager>.Get(screen.TaptitudeGame).GetStorageSystem(CloudStorageManager.VoltageStorageName);
        }

        public void LoadAsync(Action continuation)
        {
            _storage.LoadAsync(this, () =>
            {
                // When nothing was loaded, an empty grid is created so SaveState has an array to
                // write into.
                if (!dataLoaded)
                    initialize();
                IsLoaded = true;
                continuation();
            });
        }

        public void FlushStorage()
        {
            // Flushing before loading completes is skipped, so nothing is written until stored
            // state has been read.
            if (IsLoaded)
                _storage.FlushAsync(this);
        }

        public bool IsDirty
        {
            get
            {
                return _storage.IsDirty;
            }
            set
            {
                _storage.IsDirty = value;
            }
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
        
        public void SaveState()
        {
            // A dead game clears every field and drops the grid; Save then writes nothing for it.
            if (screen.Health <= 0)
            {
                Score = 0.0f;
                Experience = 0;
                Level = 0;
                Health = 0;
                Purges = 0;
                Data = null;
                NeedsBug = false;
            }
            else
            {
                Score = screen.Score;
                Health = screen.Health;
                Level = screen.Level;
                Experience = screen.Experience;
                Purges = screen.Bombs;
                NeedsBug = screen.NeedsBug;
                // Writes into the existing Data array, which must already be allocated by Load or
                // initialize.
                for (int x = 0; x < 5; ++x)
                {
                    for (int y = 0; y < 8; ++y)
                    {
                        Block tile = screen.Board.Grid[x, y];
                        if (tile == null)
                        {
                            Data[x, y] = null;
                        }
                        else
                        {
                            // A fresh BlockData per tile keeps stale bug or power-up values from
                            // an earlier save out of the new snapshot.
                            Data[x, y] = new BlockData();
                            Data[x, y].Direction = tile.Direction;
                            Data[x, y].Type = tile.Type;
                            // A bug takes precedence: a tile with a bug records no power-up.
                            if (tile.Bug != null)
                            {
                                Data[x, y].Bug = tile.Bug.Type;
                                Data[x, y].BugDamaged = tile.Bug.Damaged;
                            }
                            else if (tile.PowerUp != null)
                            {
                                Data[x, y].PowerUp = tile.PowerUp.Type;
                                Data[x, y].LootName = null;
                                if (tile.PowerUp.Type == PowerUp.PowerUpType.Loot)
                                {
                                    // Only upgrade loot gets a name; every other loot type leaves
                                    // LootName null.
                                    if(tile.PowerUp.Loot is UpgradeLoot)
                                    {
                                        UpgradeLoot loot = tile.PowerUp.Loot as UpgradeLoot;

                                        Data[x, y].LootName = loot.Upgrade.SerializeName;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Marking dirty lets the storage system know there is something to write.
            IsDirty = true;
        }

        public void Save(XElement root)
        {
            // A dead game or a missing grid leaves root untouched, so no Version attribute is
            // written.
            if (screen.Health <= 0)
            {
                return;
            }

            if (Data == null)
            {
                return;
            }
            
            // XAttribute formats the float invariantly, which matches the InvariantCulture parse
            // in Load.
            root.SetAttributeValue("Score", Score);
            root.SetAttributeValue("Level", Level);
            root.SetAttributeValue("Experience", Experience);
            root.SetAttributeValue("Health", Health);
            root.SetAttributeValue("Purges", Purges);
            root.SetAttributeValue("NeedsBug", NeedsBug);
            root.SetAttributeValue("Version", version);

            //save the tiles
            for (int x = 0; x < 5; ++x)
            {
                for (int y = 0; y < 8; ++y)
                {
                    if (Data[x, y] == null)
                        continue;

                    XElement tileElement = new XElement("Tile");
                    tileElement.SetAttributeValue("X", x);
                    tileElement.SetAttributeValue("Y", y);
                    // Enums are stored as their integer values and cast back in Load.
                    tileElement.SetAttributeValue("Direction", (int)Data[x, y].Direction);
                    tileElement.SetAttributeValue("Type", (int)Data[x, y].Type);
                    if (Data[x, y].Bug.HasValue)
                    {
                        tileElement.SetAttributeValue("Bug", (int)Data[x, y].Bug.Value);
                        // BugDamage is written only when true; Load treats a missing attribute as
                        // false.
                        if (Data[x, y].BugDamaged)
                        {
                            tileElement.SetAttributeValue("BugDamage", Data[x, y].BugDamaged);
                        }
                    }

                    if (Data[x, y].PowerUp.HasValue)
                    {
                        tileElement.SetAttributeValue("PowerUp", (int)Data[x, y].PowerUp.Value);
                        if (Data[x, y].LootName != null)
                        {
                            tileElement.SetAttributeValue("Loot", Data[x, y].LootName);
                        }
                    }
                    root.Add(tileElement);
                }
            }
        }

        public void Load(XElement root)
        {
            // Records that the storage system supplied data, even when it turns out to have no
            // Version.
            dataLoaded = true;

            // A fresh grid: any cell without a Tile element stays null, meaning empty.
            Data = new BlockData[5, 8];
            if (root.Attribute("Version") != null)
            {
                // Once Version is present, Score, Level, Experience, Health and Purges are
                // required; a missing one makes .Value throw. NeedsBug is optional and defaults to
                // false.
                Score = float.Parse(root.Attribute("Score").Value, System.Globalization.CultureInfo.InvariantCulture);
                Level = Int64.Parse(root.Attribute("Level").Value);
                Experience = Int64.Parse(root.Attribute("Experience").Value);
                Health = int.Parse(root.Attribute("Health").Value);
                Purges = int.Parse(root.Attribute("Purges").Value);
                XAttribute attribute = root.Attribute("NeedsBug");
                if (attribute != null)
                {
                    NeedsBug = bool.Parse(attribute.Value);
                }
                else
                {
                    NeedsBug = false;
                }

                foreach (var tileElement in root.Elements("Tile"))
                {
                    // X must be 0..4 and Y 0..7, otherwise indexing the grid throws.
                    int x = int.Parse(tileElement.Attribute("X").Value);
                    int y = int.Parse(tileElement.Attribute("Y").Value);
                    Data[x, y] = new BlockData();
                    Data[x, y].Direction = (Block.BlockDirection)int.Parse(tileElement.Attribute("Direction").Value);
                    Data[x, y].Type = (Block.BlockType)int.Parse(tileElement.Attribute("Type").Value);
                    attribute = tileElement.Attribute("Bug");
                    if (attribute != null)
                    {
                        Data[x, y].Bug = (Bug.BugType)int.Parse(attribute.Value);
                    }
                    else
                    {
                        Data[x, y].Bug = null;
                    }
                    attribute = tileElement.Attribute("BugDamage");
                    if (attribute != null)
                    {
                        Data[x, y].BugDamaged = bool.Parse(attribute.Value);
                    }
                    else
                    {
                        Data[x, y].BugDamaged = false;
                    }

                    attribute = tileElement.Attribute("PowerUp");
                    if (attribute != null)
                    {
                        Data[x, y].PowerUp = (PowerUp.PowerUpType)int.Parse(attribute.Value);
                    }
                    else
                    {
                        Data[x, y].PowerUp = null;
                    }

                    attribute = tileElement.Attribute("Loot");
                    if (attribute != null)
                    {
                        Data[x, y].LootName = attribute.Value;
                    }
                    else
                    {
                        Data[x, y].LootName = null;
                    }
                }
            }
            else
            {
                // Data without a Version is treated as a new game.
                initialize();
            }
        }

        private void initialize()
        {
            // Marked dirty so the fresh empty state gets written.
            IsDirty = true;
            Data = new BlockData[5, 8];
        }

        /// <summary>
        /// A plain per-tile snapshot. Bug and PowerUp are nullable so that "none" can be stored and
        /// round-tripped through the XML.
        /// </summary>
        public class BlockData
        {
            public Block.BlockDirection Direction;

            public Block.BlockType Type;

            public PowerUp.PowerUpType? PowerUp;

            public string LootName;

            public Bug.BugType? Bug;

            public bool BugDamaged;
        }
    }
}
