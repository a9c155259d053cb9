/*
 * Runs a vertical shooter as a Taptitude game screen, loading in three stages: LoadLevel sets up
 * fonts, pixel-art content and layers; the pixel content's OnComplete adds the play layers and
 * starts an async storage load; the storage callback builds the player ship and squadron from
 * saved design data. Activation starts an IOperation sequence (DoGame, MainGameSequence,
 * PlayLevel, SpawnWave, SpawnBoss) that walks through sectors and levels and pauses for the
 * hyperspace menu between levels. OnUpdate ticks every ship and mine and drops dead ones, writing
 * deaths back to storage. Ships and menus reach the shared particle pools, entity lists and
 * explosion helpers through the public members.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using XnaEngine.Particles;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XNAEngine.PixelArt;
using PixelArt;
using PixelShip = PixelArt.PixelShip;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using Microsoft.Xna.Framework.Content;
using Taptitude.Source.Screens.Games.ParticleShooter;
using Taptitude.Source.Screens.Games.ParticleShooter.UserInterface;
using MiveNix.Util;
using MiveNix.Animation;
using Taptitude.Sound;
using MiveNix;
using Taptitude.Upgrades;
using MiveNix.Input;
using Taptitude.Descriptors;
using Newtonsoft.Json.Linq;
using Taptitude.Screens.ParticleShooter;
using Taptitude.Screens.Games.ParticleShooter;

namespace Taptitude.Screens
{
    public class ParticleShooterScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Sets how many times the outer loop of MainGameSequence runs (sectors 0 to 7); SpawnBoss
        /// pairs sector n with n+4 so the four boss types each appear twice.
        /// </summary>
        public const int NumSectors = 8;
        /// <summary>
        /// Sets the levels per sector (0 to 2); PlayLevel spawns a boss only on level 2, and
        /// storage.MaxSector stores sector * NumLevels + level, so sector 2 level 1 is saved as 7.
        /// </summary>
        public const int NumLevels = 3;
        /// <summary>
        /// Each star transition animates for half of this (2.5 s), and MainGameSequence waits that
        /// same half before a level starts and again after it ends.
        /// </summary>
        private const float timeToTransition = 5f;

        /// <summary>
        /// Fixed-capacity pools passed to each ParticleManager constructor; explosion and bullet
        /// helpers draw slots with CreateParticles, and PlayLevel resets all five pools when a
        /// level ends.
        /// </summary>
        private ParticleManager<Particle> particles = new ParticleManager<Particle>(200);
        private ParticleManager<PowerUp> powerups = new ParticleManager<PowerUp>(100);
        /// <summary>
        /// Player and enemy bullets live in separate pools; CreatePoisonCloud picks one by its
        /// isPlayer flag, and CreateFireballExplosion always uses the player pool.
        /// </summary>
        private ParticleManager<Bullet> playerBullets = new ParticleManager<Bullet>(100);
        private ParticleManager<Bullet> enemyBullets = new ParticleManager<Bullet>(100);
        private ParticleManager<ShipPiece> shipPieces = new ParticleManager<ShipPiece>(200);

        private Texture2D particleTexture;
        /// <summary>
        /// frames is incremented once per OnDraw, and time accumulates elapsed milliseconds in
        /// OnUpdate; once time reaches 1000 the sprite text becomes "N FPS\nCap: C" and both
        /// counters go back to zero.
        /// </summary>
        private TextSprite fpsSprite = null;
        private int frames = 0;
        private double time;

        /// <summary>
        /// A single generator drives every random choice in this screen (paths, spacing, colours,
        /// particle velocities) and is shared with other code through the Random property.
        /// </summary>
        private Random rng = new Random();
        /// <summary>
        /// A 480 x 800 black rectangle centred at (240, 400), so it spans the whole 480-wide,
        /// 800-tall play area; OnPreDraw draws it before anything else.
        /// </summary>
        private RectangleSprite blackness;
        private StarfieldLayer starLayer;
        private UserInterfaceLayer uiLayer;
        private ScreenLayer particleLayer;
        private LoadingLayer loadingLayer;
        private SpriteBatch spriteBatch;
        private SoundInterface sound;
        /// <summary>
        /// Set by OnLoadComplete; from then on both OnUpdate and OnPausedUpdate call
        /// pixelContent.LoadContent on every tick.
        /// </summary>
        private bool preLoaded = false;

        public ParticleManager<Particle> Particles
        {
            get { return particles; }
        }

        public ParticleManager<PowerUp> PowerUps
        {
            get { return powerups; }
        }

        public ParticleManager<Bullet> PlayerBullets
        {
            get { return playerBullets; }
        }

        public ParticleManager<Bullet> EnemyBullets
        {
            get { return enemyBullets; }
        }

        public ParticleManager<ShipPiece> ShipPieces
        {
            get { return shipPieces; }
        }

        public Random Random
        {
            get { return rng; }
        }

        public UserInterfaceLayer UserInterface
        {
            get { return uiLayer; }
        }

        public SoundInterface SoundInterface
        {
            get { return sound; }
        }

        /// <summary>
        /// Keyed by squadron slot index, the same keys storage.Squad uses; UpdateMiniShips adds and
        /// removes entries, and OnUpdate removes dead ones and marks their storage slot dead.
        /// </summary>
        private Dictionary<int, SmallShip> playerMinis = new Dictionary<int, SmallShip>();

        public Dictionary<int, SmallShip> PlayerMiniShips
        {
            get { return playerMinis; }
        }

        /// <summary>
        /// IsReadyForNextLevel waits for this list to empty, OnUpdate removes dead enemies each
        /// frame, and PlayLevel clears whatever is left at level end.
        /// </summary>
        private List<EnemyShip> enemies = new List<EnemyShip>();

        public List<EnemyShip> Enemies
        {
            get { return enemies; }
        }

        /// <summary>
        /// Mines are ticked and pruned in OnUpdate, hit by CreateMineExplosion's area damage, and
        /// cleared at level end.
        /// </summary>
        private List<Mine> mines = new List<Mine>();

        public List<Mine> Mines
        {
            get { return mines; }
        }

        /// <summary>
        /// Initialized in LoadLevel; its OnComplete event triggers the second load stage, and it
        /// supplies sprite data to every ship, mine and layer.
        /// </summary>
        private ParticleShooterContent pixelContent = new ParticleShooterContent();

        public ParticleShooterContent PixelContent
        {
            get { return pixelContent; }
        }

        /// <summary>
        /// Typed as SmallShip but assigned a PlayerShip in fileLoadComplete; it stays null until
        /// the storage load finishes, so IsPlayerLoaded gates the game sequence and update, touch
        /// and explosion code check it for null.
        /// </summary>
        private SmallShip playerShip;

        public SmallShip PlayerShip
        {
            get { return playerShip; }
        }

        /// <summary>
        /// Assigned by SpawnBoss and set back to null after the boss fight, so OnUpdate and
        /// CreateMineExplosion only touch it while a boss is present.
        /// </summary>
        private BossShip bossShip;

        public BossShip BossShip
        {
            get { return bossShip; }
        }

        private SpriteFont font, smFont;

        public SpriteFont LargeFont
        {
            get { return font; }
        }

        public SpriteFont SmallFont
        {
            get { return smFont; }
        }

        /// <summary>
        /// Created in the constructor so it exists before LoadLevel hands it to pixelContent; every
        /// PixelSpaceship is built on it, and its Texture is used for all particle and piece
        /// sprites.
        /// </summary>
        public PixelScreen PixelScreen { get; private set; }

        private ParticleShooterStorage storage;

        private bool _fLoaded = false;

        public int ExtraLives;
        public int ExtraSquads;

        /// <summary>
        /// Lays the upgrade HUD out as a horizontal bar along the bottom with the inventory
        /// enabled, zeroes the score, and creates PixelScreen before any content loads.
        /// </summary>
        public ParticleShooterScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = MiveNix.Layout.Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Bottom;

            Score = 0;

            PixelScreen = new PixelScreen();
        }

        public bool IsTaptitudeGold { get { return this.TaptitudeGame.CanUseTop80Pixels(); } }

        /// <summary>
        /// Order matters: loadingLayer is added at once, while uiLayer, particleLayer and starLayer
        /// are only constructed here and added later in pixelLoadingComplete, so at first only the
        /// loading layer and the two overlay layers are in the screen. Storage is created last, and
        /// its file load starts later.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            sound = new TaptitudeSoundInterface(this.TaptitudeGame);

            font = Content.Load<SpriteFont>("Fonts\\nes_large");
            smFont = Content.Load<SpriteFont>("Fonts\\nes_small");
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            pixelContent.Initialize(Content, ScreenManager.Game.GraphicsDevice, PixelScreen);
            // Subscribed after Initialize; the handler, pixelLoadingComplete, adds the play layers
            // and starts the storage load.
            pixelContent.OnComplete += pixelLoadingComplete;

            XNAEngine.PixelArt.ProgressBar.LoadContent(Content);
            // The loading layer receives pixelContent, which lets it display pixel-content loading
            // while the other layers are still held back.
            loadingLayer = new LoadingLayer(this, CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters), spriteBatch, font, pixelContent);
            AddLayer(loadingLayer);

            uiLayer = new UserInterfaceLayer(this, CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters), spriteBatch);

            // Added now, so these two overlays come before uiLayer, particleLayer and starLayer in
            // the layer list.
            ForegroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            MiddleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            particleLayer = new ParticleLayer(this, CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters), spriteBatch, font);
            particleTexture = Content.Load<Texture2D>("Images\\ParticleShooter\\pixel");
            starLayer = new StarfieldLayer(this, CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters), spriteBatch, pixelContent);

            blackness = new RectangleSprite
            {
                Width = 480,
                Height = 800,
                Color = Color.Black,
                Position = new Vector2(240, 400),
            };

            // Starts at (0, 80) with the text "0 FPS"; OnUpdate rewrites the text about once a
            // second.
            fpsSprite = new TextSprite(font)
            {
                Position = new Vector2(0, 80),
                Text = "0 FPS",
                VerticalAlignment = TextVerticalAlignment.Center,
                HorizontalAlignment = TextHorizontalAlignment.Center,
            };

            // The storage gets a reference to the screen; LoadAsync is not called until the pixel
            // content is ready.
            storage = new ParticleShooterStorage(this);
        }

        public ParticleShooterStorage Storage { get { return storage; } }

        /// <summary>
        /// Callback passed to storage.LoadAsync and the last load stage. It builds the player from
        /// design slot 0, so storage.Ships must contain key 0. It revives every saved ship and
        /// squad entry, so a new session starts with all designs alive, and it gives slot 0 a
        /// default name. It then applies stats through UpdatePlayerShip and UpdateMiniShips.
        /// </summary>
        private void fileLoadComplete()
        {
            _fLoaded = true;

            PixelSpaceship ship = new PixelSpaceship(PixelScreen, storage.Ships[0].Seed);
            ship.Rebuild();

            // Once playerShip is non-null, MainGameSequence's WaitUntil(IsPlayerLoaded) is
            // released; the ship starts at (240, 600), the same point used on respawn.
            playerShip = new PlayerShip(this, pixelContent, ship, new Vector2(240, 600));

            // Revival happens here and not in UpdatePlayerShip, so the stat refresh below finds
            // slot 0 alive.
            foreach (int i in storage.Ships.Keys)
            {
                storage.Ships[i].Alive = true;
            }
            foreach (int i in storage.Squad.Keys)
            {
                storage.Squad[i].Alive = true;
            }

            // A slot 0 design with no name is given "Ship #1".
            if (storage.Ships[0].Name == null)
            {
                storage.Ships[0].Name = "Ship #1";
            }

            UpdatePlayerShip();
            UpdateMiniShips();
        }

        /// <summary>
        /// Copies design slot 0 onto the live player ship. It rebuilds the pixel sprite only when
        /// the seed changed, and respawns the ship when it is dead in play but marked alive in
        /// storage. Each stat is 1 + 0.1 per upgrade level, so WeaponStrength 5 gives
        /// DamageMultiplier 1.5. Callers are fileLoadComplete and OnZoomUIExit.
        /// </summary>
        public void UpdatePlayerShip()
        {
            // Skips the Rebuild cost when the design is unchanged; SetShip swaps only the visual
            // and keeps position and health.
            if (!playerShip.Ship.Seed.Equals(storage.Ships[0].Seed))
            {
                PixelSpaceship ship = new PixelSpaceship(PixelScreen, storage.Ships[0].Seed);
                ship.Rebuild();
                playerShip.SetShip(ship);
            }
            playerShip.DamageMultiplier = 1f + 0.1f * storage.Ships[0].WeaponStrength;
            // The current health is read before MaxHealth changes and written back afterwards, so
            // refreshing stats after a menu never heals the ship.
            float health = playerShip.Health;
            if (!playerShip.Alive && storage.Ships[0].Alive)
            {
                // A revived ship gets health 1, the base maximum; with ShieldStrength 3, MaxHealth
                // is 1.3, so it returns at 1 of 1.3.
                health = 1f;
                playerShip.Respawn();
                playerShip.Position = new Vector2(240, 600);
            }
            // AssimilationRate is copied unscaled, while the other stats use the 1 + 0.1 * level
            // form.
            playerShip.MaxHealth = 1f + 0.1f * storage.Ships[0].ShieldStrength;
            playerShip.Health = health;
            playerShip.HealthRegen = 1f + 0.1f * storage.Ships[0].ShieldRegen;
            playerShip.AmmoRegen = 1f + 0.1f * storage.Ships[0].EnergyRegen;
            playerShip.AssimilationRate = storage.Ships[0].AssimilationRate;
            playerShip.AbsorbtionStrength = 1f + 0.1f * storage.Ships[0].AbsorbStrength;
            playerShip.AbsorbtionRadius = 1f + 0.1f * storage.Ships[0].AbsorbRadius;
        }

        /// <summary>
        /// Walks slots 0 to SquadronSlots - 1. An occupied, alive slot gets its ship rebuilt if the
        /// seed changed or created if missing, and then its stats set. A slot with no storage entry
        /// loses its mini ship. An entry marked dead is left alone, since OnUpdate already removed
        /// that ship.
        /// </summary>
        public void UpdateMiniShips()
        {
            for (int i = 0; i < storage.SquadronSlots; i++)
            {
                if (storage.Squad.ContainsKey(i))
                {
                    ParticleShooterStorage.DesignData data = storage.Squad[i];
                    // Slots whose design is dead are skipped, so a mini ship lost in play is not
                    // recreated until something sets Alive again.
                    if (data.Alive)
                    {
                        // An existing ship whose design changed in storage keeps its position and
                        // only receives a rebuilt sprite.
                        if (playerMinis.ContainsKey(i) &&
                            playerMinis[i].Ship.Seed != storage.Squad[i].Seed)
                        {
                            PixelSpaceship ship = new PixelSpaceship(PixelScreen, data.Seed);
                            ship.Rebuild();
                            playerMinis[i].SetShip(ship);
                        }
                        else if (!playerMinis.ContainsKey(i))
                        {
                            // New mini ships appear below the screen at y = 900 with a random x
                            // from 0 to 479 and follow playerShip as their parent.
                            SpaceshipSeed seed = data.Seed;
                            PixelSpaceship ship = new PixelSpaceship(PixelScreen, seed);
                            ship.Rebuild();
                            MiniShip ms = new MiniShip(this, pixelContent, ship, new Vector2(rng.Next(0, 480), 900), true);
                            ms.ParentShip = playerShip;
                            PlayerMiniShips.Add(i, ms);
                        }

                        if (playerMinis.ContainsKey(i))
                        {
                            // Mini stats come from design slot 0, not from the squad entry, at
                            // 0.01 per level; damage, ammo regen and absorption are then halved.
                            MiniShip ms = playerMinis[i] as MiniShip;
                            // With WeaponStrength 10 this gives (1 + 0.1) * 0.5 = 0.55.
                            ms.DamageMultiplier = (1f + 0.01f * storage.Ships[0].WeaponStrength) * 0.5f;
                            // A mini ship takes the player's current health, not its own, each
                            // time this runs.
                            float health = playerShip.Health;
                            ms.MaxHealth = 1f + 0.01f * storage.Ships[0].ShieldStrength;
                            ms.Health = health;
                            ms.HealthRegen = 1f + 0.01f * storage.Ships[0].ShieldRegen;
                            ms.AmmoRegen = (1f + 0.01f * storage.Ships[0].EnergyRegen) * 0.5f;
                            ms.AssimilationRate = 0f;
                            ms.AbsorbtionStrength = (1f + 0.01f * storage.Ships[0].AbsorbStrength) * 0.5f;
                            ms.AbsorbtionRadius = (1f + 0.01f * storage.Ships[0].AbsorbRadius) * 0.5f;
                            // SetDeployed receives the squadron's deployed flag and a fallback
                            // point below the screen; Random.Next(-100, 580) excludes 580, so x
                            // ranges from -100 to 579.
                            ms.SetDeployed(storage.SquadronDeployed, new Vector2(Random.Next(-100, 580), 900));
                        }
                    }
                }
                else
                {
                    // Reached when storage no longer has an entry for the slot; the Dictionary
                    // removal does nothing if no mini ship was there.
                    if (playerMinis.ContainsKey(i))
                    {
                        playerMinis.Remove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Second load stage, run when pixel content finishes: the UI, particle and starfield
        /// layers join the screen only now, and the storage file load starts with fileLoadComplete
        /// as its callback.
        /// </summary>
        private void pixelLoadingComplete()
        {
            AddLayer(uiLayer);
            AddLayer(particleLayer);
            AddLayer(starLayer);

            storage.LoadAsync(fileLoadComplete);
        }

        /// <summary>
        /// Adds the raw bits to the stored balance but scales the score through AddPoints (10 bits
        /// at difficulty 1.4 gives 14 points). It also saves the in-play seed back to slot 0 and
        /// marks storage dirty, so the ship's current design persists.
        /// </summary>
        public void OnBitsCollected(int bits)
        {
            storage.Bits += bits;
            AddPoints(bits);
            storage.Ships[0].Seed = playerShip.Ship.Seed;
            storage.IsDirty = true;

			ParticleShooterStats.OnBitsCollected(this.TaptitudeGame, bits);
        }

        /// <summary>
        /// Returns no background asset; the black rectangle and the starfield form the backdrop.
        /// </summary>
        public override string GetBackgroundImageAsset()
        {
            return null;
        }

        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete;
            }
        }

        /// <summary>
        /// Switches the score display on and draws it in the large font; setting preLoaded here
        /// makes every later update call pixelContent.LoadContent.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = true;
            ScoreSprite._text.Font = font;
            ScoreSprite.Position = ScoreSprite.Position;
           
            preLoaded = true;
        }

        /// <summary>
        /// Fills uiLayer.NumElements[0..7] with each element upgrade's maximum quantity, in the
        /// fixed order air, darkness, earth, fire, light, nature, spirit, water; AddElement and
        /// RemoveElement use the same index order.
        /// </summary>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            uiLayer.NumElements[0] = inventory.GetUpgrade("air").QuantityMaxFromAnyLevel;
            uiLayer.NumElements[1] = inventory.GetUpgrade("darkness").QuantityMaxFromAnyLevel;
            uiLayer.NumElements[2] = inventory.GetUpgrade("earth").QuantityMaxFromAnyLevel;
            uiLayer.NumElements[3] = inventory.GetUpgrade("fire").QuantityMaxFromAnyLevel;
            uiLayer.NumElements[4] = inventory.GetUpgrade("light").QuantityMaxFromAnyLevel;
            uiLayer.NumElements[5] = inventory.GetUpgrade("nature").QuantityMaxFromAnyLevel;
            uiLayer.NumElements[6] = inventory.GetUpgrade("spirit").QuantityMaxFromAnyLevel;
            uiLayer.NumElements[7] = inventory.GetUpgrade("water").QuantityMaxFromAnyLevel;
        }

        /// <summary>
        /// Turns an element index into the matching upgrade and collects it as upgrade loot at the
        /// player's position. An index outside 0 to 7 leaves element1 null, so nothing is
        /// collected. playerShip must already exist.
        /// </summary>
        public void AddElement(int element, int amount)
        {
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
            Upgrade element1 = null;
            switch (element)
            {
                case 0: element1 = inventory.GetUpgrade("air"); break;
                case 1: element1 = inventory.GetUpgrade("darkness"); break;
                case 2: element1 = inventory.GetUpgrade("earth"); break;
                case 3: element1 = inventory.GetUpgrade("fire"); break;
                case 4: element1 = inventory.GetUpgrade("light"); break;
                case 5: element1 = inventory.GetUpgrade("nature"); break;
                case 6: element1 = inventory.GetUpgrade("spirit"); break;
                case 7: element1 = inventory.GetUpgrade("water"); break;
            }
            if (element1 != null)
            {
                Taptitude.Sprites.UpgradeLoot loot = new Taptitude.Sprites.UpgradeLoot(this, element1, null, playerShip.Position);
                CollectUpgradeReward(loot);
            }
        }

        /// <summary>
        /// Uses the same index-to-element mapping and asks the upgrade to consume amount units
        /// under the "particleshooter" key; an index outside 0 to 7 does nothing.
        /// </summary>
        public void RemoveElement(int element, int amount)
        {
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
            Upgrade element1 = null;
            switch (element)
            {
                case 0: element1 = inventory.GetUpgrade("air"); break;
                case 1: element1 = inventory.GetUpgrade("darkness"); break;
                case 2: element1 = inventory.GetUpgrade("earth"); break;
                case 3: element1 = inventory.GetUpgrade("fire"); break;
                case 4: element1 = inventory.GetUpgrade("light"); break;
                case 5: element1 = inventory.GetUpgrade("nature"); break;
                case 6: element1 = inventory.GetUpgrade("spirit"); break;
                case 7: element1 = inventory.GetUpgrade("water"); break;
            }
            if (element1 != null)
            {
                element1.TryConsume("particleshooter", amount);
            }
        }

        /// <summary>
        /// After the base handling, and only while the level is not complete, coin-type loot adds
        /// 1, 5, 25 or 100 bonus coins by type, and upgrade loot goes through CollectUpgradeReward.
        /// </summary>
        public override void OnLootCollected(Taptitude.Sprites.Loot loot)
        {
            base.OnLootCollected(loot);

            if (!IsComplete)
            {
                if (loot is Taptitude.Sprites.CoinLoot)
                {
                    BonusCoins += 1;
                }
                else if (loot is Taptitude.Sprites.DollarLoot)
                {
                    BonusCoins += 5;
                }
                else if (loot is Taptitude.Sprites.DollarStackLoot)
                {
                    BonusCoins += 25;
                }
                else if (loot is Taptitude.Sprites.DiamondLoot)
                {
                    BonusCoins += 100;
                }
                else if (loot is Taptitude.Sprites.UpgradeLoot)
                {
                    CollectUpgradeReward(loot as Taptitude.Sprites.UpgradeLoot);
                }
            }
        }

        protected override bool NeedsBackgroundCulling
        {
            get { return true; }
        }

        /// <summary>
        /// Each activation starts a fresh DoGame sequence, and MainGameSequence resets sector and
        /// level to 0.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            ExecuteSequence(DoGame());
        }

        /// <summary>
        /// The level completes only once the main sequence returns, either after all eight sectors
        /// or after the player ship's death exits both loops.
        /// </summary>
        private IEnumerable<IOperation> DoGame()
        {
            yield return BasicOps.SubSequence(MainGameSequence());

            OnLevelComplete();
        }

        private bool IsContentLoaded(float time)
        {
            return pixelContent.ContentLoaded;
        }

        private bool IsReadyForNextLevel(float time)
        {
            return enemies.Count == 0;
        }

        /// <summary>
        /// Used as a WaitUntil predicate in the boss fight; it returns true once its time argument
        /// exceeds 10 or the boss's health reaches zero, which lets PlayLevel spawn escort waves at
        /// intervals while the boss lives.
        /// </summary>
        private bool IsBossDead(float time)
        {
            return time > 10 || (bossShip != null && bossShip.Health <= 0);
        }

        private bool IsPlayerLoaded(float time)
        {
            return playerShip != null;
        }

        private bool IsNotPaused(float time)
        {
            return !IsPaused;
        }

        /// <summary>
        /// Current position in the campaign; AddPoints, PlayLevel, SpawnWave and SpawnBoss read
        /// these, and MainGameSequence advances them.
        /// </summary>
        private int sector = 0;
        public int Sector
        {
            get { return sector; }
            set { sector = value; }
        }

        private int level = 0;
        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// Loop counter of PlayLevel's ten waves, kept as a field and passed to SpawnWave.
        /// </summary>
        private int wave;

        /// <summary>
        /// Starts true; MainGameSequence sets it false just before PlayLevel and true again right
        /// after a level ends.
        /// </summary>
        private bool inHyperspace = true;
        public bool InHyperspace
        {
            get { return inHyperspace; }
        }

        /// <summary>
        /// Endpoints of the star colour blend in TransitionStars: old* is the current palette, new*
        /// the next one, stored as 0-to-1 RGB vectors.
        /// </summary>
        private Vector3 oldBg;
        private Vector3 oldFg;
        private Vector3 newBg;
        private Vector3 newFg;

        /// <summary>
        /// Starts two 2.5-second animations together. The colour value v runs from startNewColor to
        /// endNewColor, and each channel becomes (1 - v) * old + v * new, so v = 0 is the old
        /// palette and v = 1 the new one. The star velocity goes from its current value to (0,
        /// newSpeed).
        /// </summary>
        private void TransitionStars(float newSpeed, float startNewColor, float endNewColor)
        {
            // MainGameSequence leaves a level with v running 0 to 0.5 and enters the next with 0.5
            // to 1, so across the hyperspace menu the colours move continuously from one level's
            // palette to the next.
            FloatFromToAnimation colorTransition = new FloatFromToAnimation(ClockManager)
            {
                From = startNewColor,
                To = endNewColor,
                Duration = timeToTransition / 2.0,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = delegate(float v)
                {
                    starLayer.ForegroundColor = new Color(
                        (1f - v) * oldFg.X + v * newFg.X,
                        (1f - v) * oldFg.Y + v * newFg.Y,
                        (1f - v) * oldFg.Z + v * newFg.Z);
                    starLayer.BackgroundColor = new Color(
                        (1f - v) * oldBg.X + v * newBg.X,
                        (1f - v) * oldBg.Y + v * newBg.Y,
                        (1f - v) * oldBg.Z + v * newBg.Z);
                }
            };
            // The speed animation starts from the layer's current velocity, so a new transition
            // picks up wherever the last one stopped.
            Vector2FromToAnimation speedTransition = new Vector2FromToAnimation(ClockManager)
            {
                From = starLayer.Velocity,
                To = new Vector2(0, newSpeed),
                Duration = timeToTransition / 2.0,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = delegate(Vector2 v)
                {
                    starLayer.Velocity = v;
                }
            };
            colorTransition.Start();
            speedTransition.Start();
        }

        /// <summary>
        /// Drives the whole campaign: for each sector and level it records progress, opens the
        /// hyperspace menu, waits for unpause, slows the stars and shows the level title, plays the
        /// level, then picks a new palette and speeds the stars back to hyperspace.
        /// </summary>
        private IEnumerable<IOperation> MainGameSequence()
        {
            oldFg = starLayer.ForegroundColor.ToVector3();
            oldBg = starLayer.BackgroundColor.ToVector3();
            // Random.Next(192) gives channels 0 to 191, so each palette colour is at most about
            // 75% brightness.
            newFg = new Color(Random.Next(192), Random.Next(192), Random.Next(192)).ToVector3();
            newBg = new Color(Random.Next(192), Random.Next(192), Random.Next(192)).ToVector3();
            sector = 0;
            level = 0;
            // 200 is the hyperspace speed TransitionStars restores after each level.
            starLayer.Velocity = new Vector2(0, 200);
            // Nothing in the loop may touch playerShip before fileLoadComplete assigns it.
            yield return BasicOps.WaitUntil(IsPlayerLoaded);
            uiLayer.AnimateOff();
            // Both loops also check playerShip.Alive, so the player's death ends the campaign at
            // the next check.
            while (sector < NumSectors && playerShip.Alive)
            {
                while (level < NumLevels && playerShip.Alive)
                {
                    // Saves the furthest level index reached; sector 1 level 2 is stored as 5, and
                    // the save is marked dirty only when the record rises.
                    if(sector * NumLevels + level > storage.MaxSector)
                    {
                        storage.MaxSector = sector * NumLevels + level;
                        storage.IsDirty = true;
                    }
                    // The menu sets IsPaused, and the next line holds the sequence until the menu
                    // closes and unpauses.
                    ShowHyperspaceMenu();
                    yield return BasicOps.WaitUntil(IsNotPaused);
                    // Entering a level: stars slow to 2 and colours blend from the midpoint to the
                    // new palette over 2.5 s.
                    TransitionStars(2, 0.5f, 1);
                    showLevelId(sector, level);
                    yield return BasicOps.Wait(timeToTransition / 2.0f);
                    // Cleared only after the 2.5 s wait, so InHyperspace stays true while the
                    // entry transition plays.
                    inHyperspace = false;
                    yield return BasicOps.SubSequence(PlayLevel());
                    // Reports the cleared level as one linear index, sector * 3 + level.
                    ParticleShooterStats.OnLevelCleared(this.TaptitudeGame, (sector * NumLevels) + level);
                    // The palette just reached becomes the base for the next blend before new
                    // colours are drawn.
                    oldBg = newBg;
                    oldFg = newFg;
                    level++;
                    inHyperspace = true;
                    newFg = new Color(Random.Next(192), Random.Next(192), Random.Next(192)).ToVector3();
                    newBg = new Color(Random.Next(192), Random.Next(192), Random.Next(192)).ToVector3();
                    // Leaving a level: stars speed back up to 200 and colours move halfway toward
                    // the newly drawn palette.
                    TransitionStars(200, 0, 0.5f);
                    yield return BasicOps.Wait(timeToTransition / 2.0f);
                }
                sector++;
                level = 0;
            }
        }

        /// <summary>
        /// Waits 2 s, spawns ten waves, waits until every enemy is gone plus 1 s, runs a boss fight
        /// on level 2, then empties all pools and lists so the next level starts clean.
        /// </summary>
        private IEnumerable<IOperation> PlayLevel()
        {
            yield return BasicOps.Wait(2);

            for (wave = 0; wave < 10; wave++)
            {
                yield return BasicOps.SubSequence(SpawnWave(sector, level, wave));
                // The gap after each wave shrinks with level: 4 s on level 0, 3.5 s on level 1, 3
                // s on level 2. Each wave's own spawning also waits 1 s per group.
                yield return BasicOps.Wait(4f - level / 2f);
            }

            yield return BasicOps.WaitUntil(IsReadyForNextLevel);
            
            yield return BasicOps.Wait(1);

            // Level 2 is the last level of a sector (NumLevels - 1), so every sector ends with a
            // boss.
            if (level == 2)
            {
                showBossWarning(sector);
                yield return BasicOps.Wait(2);
                yield return BasicOps.SubSequence(SpawnBoss(sector));
                // Counts escort waves, capped at 20 per boss fight.
                int bossWaves = 0;
                // Each pass waits on IsBossDead; while the boss is alive and the cap is not
                // reached, it spawns SpawnWave(sector, 2, 0), which is 4 enemies and never
                // mirrored. After 20 waves the loop keeps waiting without spawning until Alive
                // turns false.
                while (bossShip.Alive)
                {
                    yield return BasicOps.WaitUntil(IsBossDead);
                    if (bossShip.Alive && bossWaves < 20)
                    {
                        bossWaves++;
                        yield return BasicOps.SubSequence(SpawnWave(sector, level, 0));
                    }
                }
                // Cleared before the victory text so OnUpdate stops ticking the defeated boss.
                bossShip = null;
                yield return BasicOps.Wait(3);

                // Victory text fades in over 2 s and, through the Complete handler, fades out over
                // another 2 s; on the final sector (7) a continuation line is added.
                TextSprite clearSprite = new TextSprite(LargeFont)
                {
                    Text = " SECTOR  " + (sector + 1) + "  CLEAR",
                    Color = Color.Transparent,
                    Position = new Vector2(240, 400),
                };
                if (sector == ParticleShooterScreen.NumSectors - 1) clearSprite.Text += "\n\n...TO BE CONTINUED";
                SoundInterface.PlaySoundEffect("Sounds\\applause");
                uiLayer.SpriteManager.Root.Children.Add(clearSprite);
                FloatFromToAnimation colorTransition = new FloatFromToAnimation(ClockManager)
                {
                    From = 0f,
                    To = 1f,
                    Duration = 2,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = delegate(float v)
                    {
                        clearSprite.Color = Color.White * v;
                    }
                };
                colorTransition.Complete += delegate(object s, EventArgs e)
                {
                    FloatFromToAnimation colorTransition2 = new FloatFromToAnimation(ClockManager)
                    {
                        From = 1f,
                        To = 0f,
                        Duration = 2,
                        ProgressTransform = ProgressTransforms.Snake,
                        Apply = delegate(float v2)
                        {
                            clearSprite.Color = Color.White * v2;
                        }
                    };
                    colorTransition2.Start();
                };
                colorTransition.Start();

                // Only the fade-in is awaited; the fade-out keeps running on the clock while the
                // level clean-up below proceeds.
                yield return BasicOps.Wait(2);
            }

            // Resetting every pool and list means leftover bullets, pieces, mines or enemies never
            // carry over into the next level or the boss-less levels that follow.
            enemyBullets.Reset();
            playerBullets.Reset();
            shipPieces.Reset();
            particles.Reset();
            powerups.Reset();
            mines.Clear();
            enemies.Clear();
        }

        /// <summary>
        /// Red warning text at (240, 250) fades in over 1 s, then a chained animation fades it out
        /// over 1 s using 1 - v2 and removes it from the UI root when done, matching the 2 s wait
        /// in PlayLevel.
        /// </summary>
        private void showBossWarning(int sector)
        {
            TextSprite bossText = new TextSprite(LargeFont)
            {
                Text = "LARGE SHIP APPROACHING",
                Color = Color.Transparent,
                Position = new Vector2(240, 250),
            };
            uiLayer.SpriteManager.Root.Children.Add(bossText);
            FloatFromToAnimation colorTransition = new FloatFromToAnimation(ClockManager)
            {
                From = 0f,
                To = 1f,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = delegate(float v)
                {
                    bossText.Color = Color.Red * v;
                }
            };
            colorTransition.Complete += delegate(object s, EventArgs e)
            {
                FloatFromToAnimation colorTransition2 = new FloatFromToAnimation(ClockManager)
                {
                    From = 0f,
                    To = 1f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = delegate(float v2)
                    {
                        bossText.Color = Color.Red * (1 - v2);
                    }
                };
                colorTransition2.Complete += delegate(object s2, EventArgs e2)
                {
                    uiLayer.SpriteManager.Root.Children.Remove(bossText);
                };
                colorTransition2.Start();
            };
            colorTransition.Start();
        }

        /// <summary>
        /// Shows a 1-based title, e.g. sector 0 level 2 reads "SECTOR 1-3". It slides from x = 0 to
        /// 240 while fading in over 1 s, then from 240 to 480 while fading out, and is removed when
        /// the second animation completes.
        /// </summary>
        private void showLevelId(int sector, int level)
        {
            TextSprite tSprite = new TextSprite(LargeFont)
            {
                Text = "SECTOR " + (sector + 1) + "-" + (level + 1),
                Color = Color.Transparent,
                Position = new Vector2(0, 250),
            };
            uiLayer.SpriteManager.Root.Children.Add(tSprite);
            FloatFromToAnimation colorTransition = new FloatFromToAnimation(ClockManager)
            {
                From = 0f,
                To = 1f,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = delegate(float v)
                {
                    tSprite.Color = Color.White * v;
                    tSprite.Position = new Vector2(v * 240, tSprite.Position.Y);
                }
            };
            colorTransition.Complete += delegate(object s, EventArgs e)
            {
                FloatFromToAnimation colorTransition2 = new FloatFromToAnimation(ClockManager)
                {
                    From = 0f,
                    To = 1f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = delegate(float v2)
                    {
                        tSprite.Color = Color.White * (1 - v2);
                        tSprite.Position = new Vector2(240 + v2 * 240, tSprite.Position.Y);
                    }
                };
                colorTransition2.Complete += delegate(object s2, EventArgs e2)
                {
                    uiLayer.SpriteManager.Root.Children.Remove(tSprite);
                };
                colorTransition2.Start();
            };
            colorTransition.Start();
        }

        /// <summary>
        /// Each wave gets a freshly generated enemy design. Enemy count is 2 + level + wave, so
        /// level 1 wave 4 gives 7. A mirrored stream appears once wave &gt;= 10 - 3 * level: never
        /// on level 0, from wave 7 on level 1, from wave 4 on level 2. The mirror side uses its own
        /// new design 20% of the time, otherwise the same one.
        /// </summary>
        private IEnumerable<IOperation> SpawnWave(int sector, int level, int wave)
        {
            PixelSpaceship mainShip = new PixelSpaceship(PixelScreen);
            mainShip.Rebuild();
            PixelSpaceship mirroredShip = null;
            int numEnemies = 2 + level + wave;
            if (wave >= 10 - level * 3)
            {
                if (rng.NextDouble() <= 0.2)
                {
                    mirroredShip = new PixelSpaceship(PixelScreen);
                    mirroredShip.Rebuild();
                }
                else
                {
                    mirroredShip = mainShip;
                }
            }
            // Sector 0 and all other sectors currently pick the same way: an 80% chance of a
            // vertical wave, else an idling wave with a 64-unit band.
            switch (sector)
            {
                case 0:
                    if (rng.NextDouble() <= 0.8)
                    {
                        yield return BasicOps.SubSequence(SpawnVerticalWave(mainShip, mirroredShip, sector, level, numEnemies));
                    }
                    else
                    {
                        yield return BasicOps.SubSequence(SpawnIdlingWave(mainShip, mirroredShip, sector, level, numEnemies, 64));
                    }
                    break;
                case 1:
                default:
                    if (rng.NextDouble() <= 0.8)
                    {
                        yield return BasicOps.SubSequence(SpawnVerticalWave(mainShip, mirroredShip, sector, level, numEnemies));
                    }
                    else
                    {
                        yield return BasicOps.SubSequence(SpawnIdlingWave(mainShip, mirroredShip, sector, level, numEnemies, 64));
                    }
                    break;
            }
        }

        /// <summary>
        /// Sector 0 is always 1. From sector 1 on it is 1 + 0.3 per sector past the first + 0.1 per
        /// level (1-based): sector 1 level 0 gives 1.1, sector 3 level 2 gives 1 + 0.6 + 0.3 = 1.9.
        /// </summary>
        public static float CalculateDifficulty(int sector, int level)
        {
            float difficulty = 1;
            if (sector >= 1)
            {
                difficulty = 1f + (sector - 1) * 0.3f + (level + 1) * 0.1f;
            }
            return difficulty;
        }

        /// <summary>
        /// Stays 1 until sector 3, then adds 0.075 per sector past 3 and 0.025 per level: sector 3
        /// level 0 gives 1.025, sector 7 level 2 gives 1 + 0.3 + 0.075 = 1.375.
        /// </summary>
        public static float CalculateMinorDifficulty(int sector, int level)
        {
            float difficulty = 1;
            if (sector >= 3)
            {
                difficulty = 1f + (sector - 3) * 0.075f + (level + 1) * 0.025f;
            }
            return difficulty;
        }

        /// <summary>
        /// Spawns num / 2 mines by integer division; callers pass rng.Next(1, 3), which is 1 or 2,
        /// so each call adds zero or one mine. Each starts just above the top edge (y between -64
        /// and -32) at a random x and is aimed using the player's current position, so PlayerShip
        /// must be set.
        /// </summary>
        private void SpawnVerticalMines(int num, int sector, int level)
        {
            float difficulty = CalculateDifficulty(sector, level);
            for (int j = 0; j < num / 2; j++)
            {
                Vector2 bottomPosition = new Vector2(rng.Next(0, 480), -32 - (float)rng.NextDouble() * 32);

                // The velocity is (0, -64) rotated by the angle GetAngle returns for the offset to
                // the player; a rotation keeps the length, so every mine moves at speed 64.
                float angle = XNAEngine.MathUtils.GetAngle(PlayerShip.Position - bottomPosition);

                var matrix = Matrix.CreateRotationZ(angle);
                var v = Vector2.Transform(new Vector2(0f, -64), matrix);

                mines.Add(new Mine(this, pixelContent, bottomPosition, v, difficulty));
            }
        }

        /// <summary>
        /// Builds a seven-point spline that runs down the screen from y = -100 to 1100 at random x
        /// values, plus its mirror across the 480-wide screen. It then releases one ship per second
        /// along it, paired with a mirrored ship when mirroredShip is set. From sector 2 on, each
        /// release has a 40% chance to add mines.
        /// </summary>
        private IEnumerable<IOperation> SpawnVerticalWave(PixelSpaceship ship, PixelSpaceship mirroredShip, int sector, int level, int num)
        {
            Vector2[] positions = new Vector2[7];
            Vector2[] mirroredPositions = new Vector2[7];

            positions[0] = new Vector2(rng.Next(480), -100);
            positions[1] = new Vector2(rng.Next(480), -0);
            positions[2] = new Vector2(rng.Next(480), 150);
            positions[3] = new Vector2(rng.Next(480), 300);
            positions[4] = new Vector2(rng.Next(480), 450);
            positions[5] = new Vector2(rng.Next(480), 800);
            positions[6] = new Vector2(rng.Next(480), 1100);
            for (int i = 0; i < positions.Length; i++)
            {
                // Mirroring maps x to 480 - x and keeps y, so x = 100 becomes 380.
                mirroredPositions[i] = new Vector2(480 - positions[i].X, positions[i].Y);
            }

            PixelShip.SplinePath sp = new PixelShip.SplinePath(positions);
            PixelShip.SplinePath msp = new PixelShip.SplinePath(mirroredPositions);

            float difficulty = ParticleShooterScreen.CalculateDifficulty(sector, level);

            // rng.Next(5) - 2 gives -2 to 2; sectors 0 and 1, and half of the later waves, force 0
            // so ships follow the path exactly.
            int spacing = rng.Next(5) - 2;
            if (sector <= 1 || rng.Next(2) == 0) spacing = 0;

            Vector2 lrOffset = Vector2.Zero;
            // With a mirror the count is halved, so the total stays near num; an odd num drops
            // one, e.g. 7 gives 3 pairs (6 ships).
            for (int i = 0; i < (mirroredShip == null ? num : num / 2); i++)
            {
                // Main-side ships shift sideways by 32 units per spacing step: spacing 2 with i =
                // 3 gives (192, 0).
                lrOffset = new Vector2(i * spacing * 32, 0);

                enemies.Add(new EnemyShip(this, pixelContent, ship, sp.GetCatmullRomLocation(0), sp, lrOffset, difficulty));
                if (mirroredShip != null)
                {
                    // Mirror-side ships shift vertically instead, by 8 units per step in the
                    // opposite sign: spacing 2 with i = 3 gives (0, -48).
                    lrOffset = new Vector2(0, i * -spacing * 8);
                    enemies.Add(new EnemyShip(this, pixelContent, mirroredShip, msp.GetCatmullRomLocation(0), msp, lrOffset, difficulty));
                }
                if (sector >= 2 && rng.NextDouble() < 0.4)
                {
                    SpawnVerticalMines(rng.Next(1, 3), sector, level);
                }
                // The one-second wait per group makes the wave arrive as a stream; SpawnWave, and
                // so PlayLevel, resumes only after the last group.
                yield return BasicOps.Wait(1);
            }
        }

        /// <summary>
        /// Builds a path that enters from beyond the left edge (-200, -100) or the right edge (680,
        /// 580) at a random height yFocus from 128 to 399, wanders through three random x positions
        /// within plus or minus width of that height, then exits sideways. Ships and mirrored
        /// partners are released once per second; from sector 2 on, each release has a 20% chance
        /// to add mines.
        /// </summary>
        private IEnumerable<IOperation> SpawnIdlingWave(PixelSpaceship ship, PixelSpaceship mirroredShip, int sector, int level, int num, int width)
        {
            Vector2[] positions = new Vector2[7];
            Vector2[] mirroredPositions = new Vector2[7];

            int beginX, extrapX;
            if (rng.Next(2) == 0) //Start left
            {
                beginX = -100;
                extrapX = -200;
            }
            else // Start Right
            {
                beginX = 580;
                extrapX = 680;
            }
            int startY, beginY;
            // startY and beginY are used as the x coordinates of the last two points, so this
            // second coin flip decides whether the path leaves past the left edge (-100, -200) or
            // the right edge (580, 680), independently of the entry side.
            if (rng.Next(2) == 0)
            {
                startY = -100;
                beginY = -200;
            }
            else
            {
                startY = 580;
                beginY = 680;
            }
            int yFocus = rng.Next(128, 400);

            positions[0] = new Vector2(extrapX, yFocus);
            positions[1] = new Vector2(beginX, yFocus);
            // NextDouble() * width * 2 - width spans [-width, width), so with width 64 these
            // points lie within 64 units above or below yFocus.
            positions[2] = new Vector2(rng.Next(480), yFocus + (float)(rng.NextDouble() * width * 2) - width);
            positions[3] = new Vector2(rng.Next(480), yFocus + (float)(rng.NextDouble() * width * 2) - width);
            positions[4] = new Vector2(rng.Next(480), yFocus + (float)(rng.NextDouble() * width * 2) - width);
            positions[5] = new Vector2(startY, yFocus);
            positions[6] = new Vector2(beginY, yFocus);
            for (int i = 0; i < positions.Length; i++)
            {
                mirroredPositions[i] = new Vector2(480 - positions[i].X, positions[i].Y);
            }

            PixelShip.SplinePath sp = new PixelShip.SplinePath(positions);
            PixelShip.SplinePath msp = new PixelShip.SplinePath(mirroredPositions);

            float difficulty = ParticleShooterScreen.CalculateDifficulty(sector, level);

            int spacing = rng.Next(5) - 2;
            if (sector <= 1 || rng.Next(2) == 0) spacing = 0;

            Vector2 lrOffset = Vector2.Zero;
            for (int i = 0; i < (mirroredShip == null ? num : num / 2); i++)
            {
                // Both streams share this vertical offset, 32 units per spacing step, so a group
                // is stacked in a column along the path.
                lrOffset = new Vector2(0, i * spacing * 32);

                enemies.Add(new EnemyShip(this, pixelContent, ship, sp.GetCatmullRomLocation(0), sp, lrOffset, difficulty));
                if (mirroredShip != null)
                {
                    enemies.Add(new EnemyShip(this, pixelContent, mirroredShip, msp.GetCatmullRomLocation(0), msp, lrOffset, difficulty));
                }
                if (sector >= 2 && rng.NextDouble() < 0.2)
                {
                    SpawnVerticalMines(rng.Next(1, 3), sector, level);
                }
                yield return BasicOps.Wait(1);
            }
        }

        /// <summary>
        /// Picks the boss by sector (types repeat with period 4) and scales it by
        /// CalculateDifficulty plus the excess of CalculateMinorDifficulty over 1. Sector 4 level 2
        /// gives 2.2 + 0.15 = 2.35. Sectors 4 to 7 repaint the boss light blue.
        /// </summary>
        private IEnumerable<IOperation> SpawnBoss(int sector)
        {
            // Reads the level field, which is always 2 when PlayLevel calls this.
            float diff = ParticleShooterScreen.CalculateDifficulty(sector, level) + (ParticleShooterScreen.CalculateMinorDifficulty(sector, level) - 1);
            switch (sector)
            {
                case 0:
                case 4:
                    bossShip = new TriBossShip(this, pixelContent, ClockManager, null, diff);
                    break;
                case 1:
                case 5:
                    bossShip = new SpreadBossShip(this, pixelContent, ClockManager, null, diff);
                    break;
                case 2:
                case 6:
                    bossShip = new HomingBossShip(this, pixelContent, ClockManager, null, diff);
                    break;
                case 3:
                case 7:
                    bossShip = new WaveBossShip(this, pixelContent, ClockManager, null, diff);
                    break;
            }
            // OriginalColor is stored before SetColor, so the light-blue tint becomes the boss's
            // base colour.
            if (sector >= 4)
            {
                bossShip.OriginalColor = Color.LightBlue;
                bossShip.SetColor(bossShip.OriginalColor);
            }
            // The single zero-length wait makes this method an iterator that PlayLevel can run as
            // a sub-sequence.
            yield return BasicOps.Wait(0);
        }

        /// <summary>
        /// While paused, for example during a menu, pixel content loading and storage updates keep
        /// running, so changes made in a menu can still be saved.
        /// </summary>
        protected override void OnPausedUpdate(GameEngineTime time)
        {
            if (preLoaded)
            {
                pixelContent.LoadContent();
            }

            base.OnPausedUpdate(time);
            storage.Update(time);
        }

        /// <summary>
        /// Runs content loading, base logic and storage first, then, while the level is not
        /// complete, ticks mini ships, the player, the boss, enemies and mines in that order with
        /// elapsed seconds. Dead objects are gathered first and removed after each loop, since
        /// changing a Dictionary or List during foreach throws InvalidOperationException.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
        {
            if (preLoaded)
            {
                pixelContent.LoadContent();
            }

            base.OnUpdate(time);
            storage.Update(time);

            if (!IsComplete)
            {
                // A dead mini ship is removed from play, and its storage slot is marked dead and
                // dirty, so the loss persists and UpdateMiniShips will not recreate it.
                List<int> remove = new List<int>();
                foreach (int i in playerMinis.Keys)
                {
                    SmallShip ship = playerMinis[i];
                    ship.Update((float)time.ElapsedGameTime.TotalSeconds);
                    if (!ship.Alive)
                    {
                        remove.Add(i);
                    }
                }
                foreach (int i in remove)
                {
                    playerMinis.Remove(i);
                    storage.Squad[i].Alive = false;
                    storage.IsDirty = true;
                }

                if (playerShip != null)
                {
                    playerShip.Update((float)time.ElapsedGameTime.TotalSeconds);
                    // On death the save marks design slot 0 dead and the continue menu opens;
                    // returning here skips the boss, enemy, mine and FPS updates for this frame.
                    if (!playerShip.Alive)
                    {
                        Storage.Ships[0].Alive = false;
                        ShowContinueMenu();
                        return;
                    }
                }

                if (bossShip != null)
                {
                    bossShip.Update((float)time.ElapsedGameTime.TotalSeconds);
                }

                // Typed as SmallShip but filled only with EnemyShip items from the enemy list.
                List<SmallShip> removeEnemies = new List<SmallShip>();
                foreach (EnemyShip ship in enemies)
                {
                    ship.Update((float)time.ElapsedGameTime.TotalSeconds);
                    if (!ship.Alive)
                    {
                        removeEnemies.Add(ship);
                    }
                }
                foreach (EnemyShip ship in removeEnemies)
                {
                    enemies.Remove(ship);
                }

                List<Mine> removeMines = new List<Mine>();
                foreach (Mine mine in mines)
                {
                    mine.Update((float)time.ElapsedGameTime.TotalSeconds);
                    if (!mine.Alive)
                    {
                        removeMines.Add(mine);
                    }
                }
                foreach (Mine mine in removeMines)
                {
                    mines.Remove(mine);
                }

                // FPS count
                this.time += time.ElapsedGameTime.TotalMilliseconds;
                // About once a second the FPS text shows the frames drawn since the last reset
                // plus the particle pool capacity.
                if (this.time >= 1000)
                {
                    if (fpsSprite != null) fpsSprite.Text = frames + " FPS" + "\nCap: " + particles.Capacity;
                    frames = 0;
                    this.time = 0;
                }
            }
        }

        /// <summary>
        /// Breaks the boss sprite into flying pieces: every opaque pixel except near-black greys (R
        /// = G = B &lt;= 8) becomes one ShipPiece that blinks, falls and flies outward from the
        /// sprite's centre. The standard explosion and a sound follow.
        /// </summary>
        public void CreateBossExplosionFor(Vector2 position)
        {
            Color[,] data = pixelContent.BossColors;
            int width = data.GetLength(0);
            int height = data.GetLength(1);
            int j = 0;
            // Slots for every pixel are requested up front; j counts how many get filled.
            ShipPiece[] pieces = shipPieces.CreateParticles(width * height);

            ShipPiece p = null;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {

                    if (data[x, y].A != 0)
                    {
                        // Skips pixels where all three channels are equal and at most 8, i.e.
                        // near-black greys; any coloured or brighter pixel becomes a piece.
                        if (data[x, y].R != data[x, y].G || data[x, y].G != data[x, y].B || data[x, y].B > 8)
                        {
                            p = pieces[j];
                            p.Seed = playerShip.Ship.Seed;
                            j++;
                            p.Color = data[x, y];
                            // XNA's Color * float scales all four channels and clamps at 255, so
                            // the blink colour is a doubled, brighter copy.
                            p.BlinkColor = data[x, y] * 2;
                            p.BlinkTimer = (float)(2 * rng.NextDouble());

                            // Each pixel sits 4 units from the next, centred on the sprite: with
                            // width 16, x = 0 gives -32 and x = 15 gives 28.
                            float deltaX = 4f * x - 4f * width / 2;
                            float deltaY = 4f * y - 4f * height / 2;
                            p.Position = position + new Vector2(deltaX, deltaY);
                            p.Rotation = 0;
                            p.Texture = PixelScreen.Texture;
                            p.Scale = 0.25f;
                            p.ScaleRate = 0f;
                            p.Alpha = 1f;
                            p.AlphaRate = 0f;
                            // The velocity starts along the pixel's offset from the centre, is
                            // normalized and then scaled to a random speed up to 20, so pieces fly
                            // outward.
                            p.Velocity.X = deltaX;
                            p.Velocity.Y = deltaY;
                            p.Velocity.Normalize();
                            p.Velocity *= 20 * (float)rng.NextDouble();
                            p.Gravity = true;
                            p.Life = 20f;
                            p.SpeedFalloff = 0.998f;
                        }
                    }
                }
            }

            // The sound and the shared particle burst play once per explosion, after all pieces
            // are set.
            SoundInterface.PlaySoundEffect("Sounds\\Retro\\explosion");

            CreateExplosion(position);
        }

        /// <summary>
        /// Same break-up as CreateBossExplosionFor, but it takes colours and seed from the given
        /// ship; flip negates both offsets, turning the layout and outward velocities 180 degrees.
        /// </summary>
        public void CreateExplosionFor(Vector2 position, PixelSpaceship ship, bool flip)
        {
            Color[,] data = ship.Colors;
            int width = data.GetLength(0);
            int height = data.GetLength(1);
            int j = 0;
            ShipPiece[] pieces = shipPieces.CreateParticles(width * height);

            ShipPiece p = null;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {

                    if (data[x, y].A != 0)
                    {
                        if (data[x, y].R != data[x, y].G || data[x, y].G != data[x, y].B || data[x, y].B > 8)
                        {
                            p = pieces[j];
                            p.Seed = ship.Seed;
                            j++;
                            p.Color = data[x, y];
                            p.BlinkColor = data[x, y] * 2;
                            p.BlinkTimer = (float)(2 * rng.NextDouble());

                            float deltaX = 4f * x - 4f * width / 2;
                            float deltaY = 4f * y - 4f * height / 2;
                            if (flip)
                            {
                                deltaX *= -1;
                                deltaY *= -1;
                            }
                            p.Position = position + new Vector2(deltaX, deltaY);
                            p.Rotation = 0;
                            p.Texture = PixelScreen.Texture;
                            p.Scale = 0.25f;
                            p.ScaleRate = 0f;
                            p.Alpha = 1f;
                            p.AlphaRate = 0f;
                            p.Velocity.X = deltaX;
                            p.Velocity.Y = deltaY;
                            p.Velocity.Normalize();
                            p.Velocity *= 20 * (float)rng.NextDouble();
                            p.Gravity = true;
                            p.Life = 20f;
                            p.SpeedFalloff = 0.998f;
                        }
                    }
                }
            }

            SoundInterface.PlaySoundEffect("Sounds\\Retro\\explosion");

            CreateExplosion(position);
        }

        /// <summary>
        /// Spawns a 64-particle burst in three bands (20 dark grey up to speed 60, 22 red up to
        /// 150, 22 white up to 90), then applies the same damage to the player, every enemy and
        /// every mine within 64 units, and to the boss within 114 (50 + 64).
        /// </summary>
        public void CreateMineExplosion(Vector2 position, float damage)
        {
            // The bands fill indices 0-19, 20-41 and 42-63, using exactly the 64 slots requested.
            Particle[] particle = particles.CreateParticles(64);
            for (int i = 0; i < 20; i++)
            {
                Particle p = particle[i];
                p.Position = position;
                p.Rotation = 0;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 60 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.DarkGray;
                p.Life = 1.0f;
                p.SpeedFalloff = 0.998f;
            }
            for (int i = 0; i < 22; i++)
            {
                Particle p = particle[20 + i];
                p.Position = position;
                p.Rotation = 0;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 150 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.Red;
                p.Life = 1.0f;
                p.SpeedFalloff = 0.998f;
            }
            for (int i = 0; i < 22; i++)
            {
                Particle p = particle[42 + i];
                p.Position = position;
                p.Rotation = 0;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 90 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.White;
                p.Life = 1.0f;
                p.SpeedFalloff = 0.998f;
            }

            // Each check compares the straight-line distance from the blast centre with the
            // radius.
            Vector2 delta;

            float size = 64;

            if (playerShip != null)
            {
                delta = position - playerShip.Position;
                if (delta.Length() < size)
                {
                    playerShip.TakeDamage(damage);
                }
            }
            if (bossShip != null)
            {
                delta = position - bossShip.Position;
                // The boss gets an extra 50 units of reach.
                if (delta.Length() < 50 + size)
                {
                    bossShip.TakeDamage(damage);
                }
            }
            foreach (EnemyShip enemy in Enemies)
            {
                delta = position - enemy.Position;
                if (delta.Length() < size)
                {
                    enemy.TakeDamage(damage);
                }
            }
            // Mines in range take the damage too, which can set off chains of mine blasts.
            foreach (Mine mine in Mines)
            {
                delta = position - mine.Position;
                if (delta.Length() < size)
                {
                    mine.TakeDamage(damage);
                }
            }

            SoundInterface.PlaySoundEffect("Sounds\\Retro\\explosion");
        }

        /// <summary>
        /// Purely visual 32-particle burst with no damage: 10 dark grey (speed up to 60), 11 red
        /// (up to 150), 11 white (up to 90), filling indices 0-9, 10-20 and 21-31. Each starts at
        /// full alpha and fades at 0.9 per unit of time over a 1.0 life.
        /// </summary>
        public void CreateExplosion(Vector2 position)
        {
            // Directions come from a random point in the unit square, normalized, so they are
            // spread but not exactly uniform in angle.
            Particle[] particle = particles.CreateParticles(32);
            for (int i = 0; i < 10; i++)
            {
                Particle p = particle[i];
                p.Position = position;
                p.Rotation = 0;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 60 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.DarkGray;
                p.Life = 1.0f;
                p.SpeedFalloff = 0.998f;
            }
            for (int i = 0; i < 11; i++)
            {
                Particle p = particle[10 + i];
                p.Position = position;
                p.Rotation = 0;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 150 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.Red;
                p.Life = 1.0f;
                p.SpeedFalloff = 0.998f;
            }
            for (int i = 0; i < 11; i++)
            {
                Particle p = particle[21 + i];
                p.Position = position;
                p.Rotation = 0;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 90 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.White;
                p.Life = 1.0f;
                p.SpeedFalloff = 0.998f;
            }
        }

        /// <summary>
        /// Arranges 16 particles over a half circle, 16 units from the centre, moving outward at 50
        /// to 100 units without gravity; they blink and fade out fully over 0.5 s.
        /// </summary>
        public void CreateDarknessShield(Vector2 position, bool isPlayer)
        {
            Particle[] particle = particles.CreateParticles(16);
            for (int i = 0; i < particle.Length; i++)
            {
                Particle p = particle[i];
                // Angles start at -pi/2 and step by pi/16, so they run from -90 to +78.75 degrees.
                p.Rotation = (float)Math.PI * -1 / 2.0f + (float)Math.PI * 1 / (float)particle.Length * i;
                // Rotating by pi turns the arc to the opposite side for non-player ships.
                if (!isPlayer) p.Rotation += (float)Math.PI;
                var matrix = Matrix.CreateRotationZ(p.Rotation);
                p.Position = position + Vector2.Transform(new Vector2(0, -16f), matrix);
                p.ScaleRate = 0f;
                p.Velocity = Vector2.Transform(new Vector2(0f, -50 - 50f * (float)rng.NextDouble()), matrix);
                p.Gravity = false;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.DarkGray * 0.7f;
                p.BlinkColor = Color.DarkGray;
                p.BlinkTimer = (float)(1 * rng.NextDouble());
                p.Life = 0.5f;
                p.Alpha = 1f;
                // An alpha rate of -1 / Life (-2 here) brings alpha from 1 to 0 exactly when the
                // 0.5 s life ends.
                p.AlphaRate = -1f / p.Life;
                p.SpeedFalloff = 0.9f;
            }
        }

        /// <summary>
        /// Spawns up to 8 poison bullets, each dealing 0.5, in the shooter's bullet pool, scattered
        /// within 32 units of the centre, drifting, falling and blinking green for 5 s.
        /// </summary>
        public void CreatePoisonCloud(Vector2 position, bool isPlayer)
        {
            ParticleManager<Bullet> manager = isPlayer ? playerBullets : enemyBullets;
            Bullet[] bullet = manager.CreateParticles(8);
            for (int i = 0; i < bullet.Length; i++)
            {
                Vector2 delta = new Vector2(-32 + (float)rng.NextDouble() * 64, -32 + (float)rng.NextDouble() * 64);
                // Offsets are drawn from a 64 x 64 square and only those inside radius 32 are set
                // up (about 79% on average); a skipped slot is left as CreateParticles returned
                // it.
                if (delta.LengthSquared() > 32 * 32) continue;
                Bullet p = bullet[i];
                p.Position = position + delta;
                p.Rotation = 0;
                p.Damage = 0.5f;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.2f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                // The y seed lies in [-2, 0) for the player and [0, 2) for enemies, so player
                // clouds start moving up and enemy clouds down.
                p.Velocity.Y = 2f * (float)rng.NextDouble() + (isPlayer ? -2 : 0);
                p.Velocity.Normalize();
                // After normalizing, speed is 100 to 200, and the 0.96 falloff slows the cloud
                // quickly.
                p.Velocity *= 100 + 100 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.Green;
                p.BlinkColor = Color.DarkGreen;
                p.BlinkTimer = (float)(1 * rng.NextDouble());
                p.Life = 5.0f;
                p.SpeedFalloff = 0.96f;
            }
        }

        /// <summary>
        /// Spawns 16 short-lived (0.6 s) player bullets bursting from one point: 5 dark red and 5
        /// red that each deal 0.1, then 6 orange ones with no damage set here.
        /// </summary>
        public void CreateFireballExplosion(ShipComponent immune, Vector2 position, int size)
        {
            Bullet[] bullet = playerBullets.CreateParticles(16);
            for (int i = 0; i < 5; i++)
            {
                Bullet p = bullet[i];
                // ImmuneShip is set on every fragment so the immune component is not hit by its
                // own blast.
                p.ImmuneShip = immune;
                p.Position = position;
                p.Rotation = 0;
                p.Damage = 0.1f;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 60 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.DarkRed;
                p.Life = 0.6f;
                p.SpeedFalloff = 0.998f;
            }
            for (int i = 0; i < 5; i++)
            {
                Bullet p = bullet[5 + i];
                p.ImmuneShip = immune;
                p.Position = position;
                p.Rotation = 0;
                p.Damage = 0.1f;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 150 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.Red;
                p.Life = 0.6f;
                p.SpeedFalloff = 0.998f;
            }
            for (int i = 0; i < 6; i++)
            {
                Bullet p = bullet[10 + i];
                p.ImmuneShip = immune;
                p.Position = position;
                p.Rotation = 0;
                p.ScaleRate = 0f;
                p.Alpha = 1f;
                p.AlphaRate = -0.9f;
                p.Velocity.X = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Y = -1f + 2f * (float)rng.NextDouble();
                p.Velocity.Normalize();
                p.Velocity *= 90 * (float)rng.NextDouble();
                p.Gravity = true;
                p.Texture = PixelScreen.Texture;
                p.Scale = 0.25f;
                p.Color = Color.Orange;
                p.Life = 0.6f;
                p.SpeedFalloff = 0.998f;
            }
        }

        /// <summary>
        /// The black rectangle is drawn with the identity matrix before the base draws the layers,
        /// so everything else appears over it.
        /// </summary>
        public override void OnPreDraw(GameEngineTime time)
        {
            var matrix = Matrix.Identity;
            blackness.Draw(ScreenManager.DrawingContext, ref matrix);
            base.OnPreDraw(time);
        }

        /// <summary>
        /// Counts frames for the FPS figure that OnUpdate publishes.
        /// </summary>
        protected override void OnDraw(GameEngineTime time)
        {
            frames++;
            base.OnDraw(time);
        }

        /// <summary>
        /// Left empty so the score changes only through AddPoints.
        /// </summary>
        public override void UpdateScore() { }

        /// <summary>
        /// Scales points by the current difficulty and rounds up: 100 at sector 2 level 1
        /// (difficulty 1.5) gives 150, and 7 at 1.1 gives 7.7, rounded to 8.
        /// </summary>
        public void AddPoints(int points)
        {
            float difficulty = CalculateDifficulty(sector, level);
            Score += (int)Math.Ceiling(points * difficulty);
        }

        /// <summary>
        /// A normal kill is worth 100 points before scaling, and the stats count one enemy.
        /// </summary>
        public void EnemyDestroyed()
        {
            AddPoints(100);

			ParticleShooterStats.OnEnemiesDestroyed(this.TaptitudeGame, 1);
        }

        /// <summary>
        /// A boss is worth 1000 points before scaling and counts as one enemy as well as one boss.
        /// </summary>
        public void BossDestroyed()
        {
            AddPoints(1000);

			ParticleShooterStats.OnEnemiesDestroyed(this.TaptitudeGame, 1);
			ParticleShooterStats.OnBossDestroyed(this.TaptitudeGame);
        }

        /// <summary>
        /// Plays the power-up sound, adds one unit of element elem to the UI, and awards 100 points
        /// scaled by difficulty.
        /// </summary>
        public void PowerUpCollected(int elem, int quantity)
        {
            float difficulty = CalculateDifficulty(sector, level);
            
            SoundInterface.PlaySoundEffect("Sounds\\powerup");

            UserInterface.AddElement(elem, 1);
            AddPoints(100);
        }

        /// <summary>
        /// Only one finger steers: the first touch that misses the UI while the game is running and
        /// unpaused is captured, and later moves drag the ship by their own deltas, so the ship
        /// never jumps to the finger.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete)
            {
                // Touches on UI controls are consumed by the UI layer and never steer the ship.
                if (!uiLayer.ClickOn(position))
                {
                    // While a finger is already steering, further touches are ignored.
                    if (_touchID == -1)
                    {
                        if (playerShip != null)
                        {
                            playerShip.Position = playerShip.Position;
                            playerShip.NewPress = true;
                            _touchID = id;
                            touchPosition = position;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// -1 means no finger is steering; touch end, pausing and phone deactivation all reset it.
        /// </summary>
        private int _touchID = -1;

        private Vector2 touchPosition;

        /// <summary>
        /// Moves the ship by the finger's change since the last event: a move from (100, 500) to
        /// (110, 490) shifts the ship by (10, -10).
        /// </summary>
        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete)
            {
                if (id == _touchID)
                {
                    if (playerShip != null)
                    {
                        playerShip.Position += (position - touchPosition);
                        touchPosition = position;
                    }
                }
            }
        }

        /// <summary>
        /// Releases control only when the steering finger lifts; other fingers ending have no
        /// effect.
        /// </summary>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (!IsPaused && !IsComplete)
            {
                if (_touchID == id)
                {
                    _touchID = -1;
                }
            }
        }

        /// <summary>
        /// Saves pending storage changes and drops any steering touch before the app is
        /// deactivated.
        /// </summary>
        public override void OnPhoneDeactivated()
        {
            storage.FlushStorage();
            _touchID = -1;

            base.OnPhoneDeactivated();
        }

        /// <summary>
        /// Pending storage changes are saved whenever the screen deactivates.
        /// </summary>
        protected override void OnDeactivated()
        {
            storage.FlushStorage();

            base.OnDeactivated();
        }

        /// <summary>
        /// Pauses the game and opens the upgrade menu in hyperspace mode inside the zoom UI;
        /// MainGameSequence stays blocked on IsNotPaused until the menu closes.
        /// </summary>
        public void ShowHyperspaceMenu()
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            UpgradeMenu dialog = new UpgradeMenu(this);
            dialog.ShowHyperspace();
            FinishShowZoomUI();
        }

        public void ShowUpgradeMenu()
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            UpgradeMenu dialog = new UpgradeMenu(this);
            dialog.ShowUpgrades();
            FinishShowZoomUI();
        }

        /// <summary>
        /// Opened by OnUpdate when the player ship dies; OnZoomUIExit then either revives the ship
        /// or ends the level.
        /// </summary>
        public void ShowContinueMenu()
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            UpgradeMenu dialog = new UpgradeMenu(this);
            dialog.ShowContinue();
            FinishShowZoomUI();
        }

        /// <summary>
        /// Dropping the touch on pause means a finger held through a menu does not keep dragging
        /// the ship afterwards.
        /// </summary>
        protected override void OnPaused()
        {
            base.OnPaused();

            _touchID = -1;
        }

        private ScreenLayer ForegroundLayer { get; set; }

        private ScreenLayer MiddleLayer { get; set; }

        /// <summary>
        /// Runs after any menu closes. It reapplies slot 0 and squad data, so changes to storage
        /// made while the menu was open take effect. If the ship is alive the save is marked dirty;
        /// otherwise the level ends.
        /// </summary>
        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            UpdatePlayerShip();
            UpdateMiniShips();
            // UpdatePlayerShip revives the ship only when storage slot 0 is marked alive, so a
            // dead ship still here means that slot stayed dead and the run ends.
            if (playerShip.Alive)
            {
                storage.IsDirty = true;
            }
            else
            {
                OnLevelComplete();
            }
            base.OnZoomUIExit(sender, e);
        }
    }
}
