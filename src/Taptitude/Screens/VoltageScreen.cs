/*
 * Runs a falling-tile puzzle game on a board of 5 columns by 8 rows, with a heads-up band showing
 * purge charge, level, experience and health. LoadLevel builds the layers and the fixed artwork
 * and starts loading saved state. OnActivated then starts MainGameSequence, a coroutine that
 * restores that state and repeats a cycle: refill the columns, move and spawn bugs, save, wait for
 * input, then either turn a tapped block, purge every bug, or break the blocks lit from both
 * sides. OnUpdate runs every frame: it moves particles, blocks, bugs and the board, and turns
 * finished touches into selectedBlock or purgePressed, which the coroutine polls. The blocksNeeded
 * and blocksAdded counters link breaking to the next refill, and the waitingForUser and needsBug
 * flags link input and bug spawning to the cycle.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Animation;
using Taptitude.Source.Screens.Games.Voltage;
using Microsoft.Xna.Framework.Input;
using Taptitude.Sound;
using MiveNix.Layout;
using Taptitude.Upgrades;
using Taptitude.Sprites;
using Taptitude.Screens.Voltage;
using Taptitude.Screens.Games.Voltage;
using Taptitude.Descriptors;
#endregion


namespace Taptitude.Screens
{
	public class VoltageScreen : TaptitudeGameScreen
	{
        /// <summary>
        /// A sprite with simple physics. OnUpdate adds Velocity to the position, then Gravity to
        /// Velocity, and lowers Life by the frame time. The particle is dropped once Life goes
        /// below zero or the sprite passes y 900.
        /// </summary>
        public class FrameSpriteParticle
        {
            public FrameSprite Sprite;
            public float Life;
            
            public Vector2 Velocity;
            public Vector2 Gravity;
        }

		/// <summary>
		/// One generator feeds the board art, the cable patterns, block types, bug types, power-up
		/// placement and loot rolls.
		/// </summary>
		public Random Random = new Random();
		public GameBoard Board = new GameBoard();
		public List<Bug> Bugs = new List<Bug>();
		public List<Block> Blocks = new List<Block>();

        /// <summary>
        /// Assigned in LoadLevel; it supplies the fonts, circuit frames and light colours that
        /// every sprite built here uses.
        /// </summary>
        public VoltageContent VoltageContent;
        public SoundInterface SoundInterface;

        /// <summary>
        /// LevelSprite shows the zero-based level plus one. ExperienceSprite is the bar whose right
        /// edge UpdateExperience moves.
        /// </summary>
        private TextSprite LevelSprite;
        private TextSprite BombSprite;
        private FrameSprite ExperienceSprite;

        /// <summary>
        /// Set only while MainGameSequence waits for input. OnUpdate turns a tap into a grid
        /// selection only while this is true and the board is not dirty.
        /// </summary>
        private bool waitingForUser = false;
        /// <summary>
        /// Counts seconds in OnUpdate and is reset whenever the bugs move. When EnemiesMoveAsync is
        /// true, more than 5 seconds of it also lets the bugs move.
        /// </summary>
        private float timeSinceMove = 0;
        private bool EnemiesMoveAsync = false;
        private float _elapsedTime = 0;

        /// <summary>
        /// Registers the particle for the physics step in OnUpdate and attaches its sprite to the
        /// root of the given layer. RemoveParticle detaches the sprite through its own parent, so
        /// it works whichever layer was used.
        /// </summary>
        public void AddParticle(FrameSpriteParticle particle, ScreenLayer layer)
        {
            Particles.Add(particle);
            layer.SpriteManager.Root.Children.Add(particle.Sprite);
        }

        public void RemoveParticle(FrameSpriteParticle particle)
        {
            Particles.Remove(particle);
            particle.Sprite.Parent.Children.Remove(particle.Sprite);
        }

        /// <summary>
        /// All seven layers are created by AddLayer in LoadLevel and stay null until then.
        /// </summary>
        public ScreenLayer UserInterfaceLayer { get; set; }
        public ScreenLayer ActiveBugLayer { get; set; }
        public ScreenLayer BugLayer { get; set; }
        public ScreenLayer UpTileLayer { get; set; }
        public ScreenLayer TileLayer { get; set; }
        public ScreenLayer ParticleLayer { get; set; }
        public ScreenLayer BugParticleLayer { get; set; }

        private List<FrameSpriteParticle> Particles = new List<FrameSpriteParticle>();

		/// <summary>
		/// Grid coordinates (column, row) of a tapped cell. OnUpdate sets it, and MainGameSequence
		/// reads and clears it; a menu or purge press in the same frame cancels it.
		/// </summary>
		private Vector2? selectedBlock = null;
        /// <summary>
        /// Starts at 3, which matches the three pairs of health sprites LoadLevel builds. Slot i is
        /// lit exactly while i &lt; health.
        /// </summary>
        private int health = 3;
        public int Bombs { get { return bombs; } }
        public int Health { get { return health; } }
        public long Experience { get { return experience; } }
        public long Level { get { return level; } }

        /// <summary>
        /// Set true after a connection breaks blocks. The next settled pass of MainGameSequence
        /// then moves the bugs, spawns one bug and one power-up, and clears it.
        /// </summary>
        public bool NeedsBug { get { return needsBug; } }
		
		/// <summary>
		/// The bomb sprites.
		/// </summary>
		private List<FrameSprite> BombSprites = new List<FrameSprite>();
		/// <summary>
		/// GoldBombSprites holds the single two-circuit overlay of the purge meter. HealthSprites
		/// and GoldHealthSprites are filled in slot order, so index i in both lists belongs to
		/// health slot i.
		/// </summary>
		private List<FrameSprite> GoldBombSprites = new List<FrameSprite>();
		private List<FrameSprite> HealthSprites = new List<FrameSprite>();
		private List<FrameSprite> GoldHealthSprites = new List<FrameSprite>();

        /// <summary>
        /// Per column: blocksNeeded is how many new blocks the next refill must drop, and
        /// blocksAdded is how many this refill has dropped so far. Both are reset to zero after
        /// each refill.
        /// </summary>
        private int[] blocksNeeded = new int[5];
        private int[] blocksAdded = new int[5];

        /// <summary>
        /// The experience needed to leave the current level. getExperienceForLevel recomputes it on
        /// every UpdateExperience call.
        /// </summary>
        private long experienceToLevel = 1000;

        public override void UpdateScore()
        {
        }

        /// <summary>
        /// Grows linearly with the zero-based level: level 0 needs 1000 and level 2 needs 3000.
        /// </summary>
        private long getExperienceForLevel(int level)
        {
            return 1000 + level * 1000;
        }

        /// <summary>
        /// Adds experience and gains at most one level per call, carrying the rest over. For
        /// example, at level 0 with 900 experience, adding 300 gives 1200, which is at least 1000.
        /// The level becomes 1, experience becomes 200 and the threshold becomes 2000, so the bar
        /// ratio is 0.1 and its right edge sits at 176. An addition worth several levels still
        /// gains only one, and the clamp keeps the bar at full width. The else branch also
        /// refreshes the threshold and label, which lets MainGameSequence call this with the
        /// restored level already in place.
        /// </summary>
        private void UpdateExperience(long addedScore)
        {
            experience += addedScore;
            if( experience >= experienceToLevel)
            {
                SoundInterface.PlaySoundEffect("Sounds\\LevelUp");
                level++;
                VoltageStats.OnLevelReached(TaptitudeGame, (int)level);
                experience -= experienceToLevel;
                experienceToLevel = getExperienceForLevel((int)level);
                LevelSprite.Text = "Level " + (level + 1);
                var size = VoltageContent.LargeFont.MeasureString(LevelSprite.Text);
                LevelSprite.Position = new Vector2(240, 160 - size.Y/2);
            }
            else
            {
                experienceToLevel = getExperienceForLevel((int)level);
                LevelSprite.Text = "Level " + (level + 1);
                var size = VoltageContent.LargeFont.MeasureString(LevelSprite.Text);
                LevelSprite.Position = new Vector2(240, 160 - size.Y/2);
            }
            // The bar runs from x 160 to 320, the same span as the gray rectangle LoadLevel draws
            // behind it, so a ratio of 1 fills it.
            long numerator = experience;
            long denominator = experienceToLevel;
            float ratio = (float)numerator / (float)denominator;
            ratio = MathUtil.Clamp(ratio, 0f, 1f);
            ExperienceSprite.SetDestinationRect(new BoundingRect(new Vector2(160,130), new Vector2(160 + ratio * 160,138)));

        }

		private long experience = 0;
		private long level = 0;
        private bool needsBug = false;


        /// <summary>
        /// Pays 200 for each kill beyond the first: 3 kills give (3 - 1) * 200 = 400. The points
        /// and the COMBO text both appear at (240, 400).
        /// </summary>
        public void AddCombo(int numberKilled)
        {
            int amt = (numberKilled - 1) * 200;
            Score += amt;
            UpdateExperience(amt);
            ExecuteSequence(createScoreSprite(amt, new Vector2(240, 400)));
            ExecuteSequence(createComboSprite(new Vector2(240, 400)));
        }

        /// <summary>
        /// Score and experience always move together, so every point also counts toward the next
        /// level.
        /// </summary>
        public void AddScore(int score)
        {
            Score += score;
            UpdateExperience(score);
        }

        public void AddScore(int score, Vector2 position)
        {
            AddScore(score);
            ExecuteSequence(createScoreSprite(score, position));
        }


        /// <summary>
        /// A coroutine for ExecuteSequence. The number rises 100 pixels over one second, then
        /// removes itself from its parent when the animation completes.
        /// </summary>
        private IEnumerable<IOperation> createScoreSprite(int score, Vector2 position)
        {
            TextSprite points = new TextSprite(VoltageContent.LargeFont);
            points.Text = "" + score;
            ParticleLayer.SpriteManager.Root.Children.Add(points);
            var animation = new Vector2FromToAnimation(ClockManager);
            animation.From = position;
            animation.To = position - new Vector2(0, 100);
            animation.Duration = 1;
            animation.ProgressTransform = ProgressTransforms.Snake;
            animation.Apply = v => points.Position = v;
            animation.Complete += (s, e) => points.Parent.Children.Remove(points);
            
            yield return BasicOps.RunClock(animation);
        }

        /// <summary>
        /// From and To are the same point, so the text stays still. It is shown at double scale for
        /// one second and then removed.
        /// </summary>
        private IEnumerable<IOperation> createComboSprite(Vector2 position)
        {
            TextSprite points = new TextSprite(VoltageContent.LargeFont);
            points.Text = "COMBO";
            points.Scale = 2 * Vector2.One;
            ParticleLayer.SpriteManager.Root.Children.Add(points);
            var animation = new Vector2FromToAnimation(ClockManager);
            animation.From = position;
            animation.To = position;
            animation.Duration = 1;
            animation.ProgressTransform = ProgressTransforms.Snake;
            animation.Apply = v => points.Position = v;
            animation.Complete += (s, e) => points.Parent.Children.Remove(points);

            yield return BasicOps.RunClock(animation);
        }

        /// <summary>
        /// EndGame is routed to the save menu here, and the upgrade HUD is shown as a vertical
        /// inventory at the bottom.
        /// </summary>
        public VoltageScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UseEndGameInsteadOfRetry = true;
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
            this.Score = 0;
        }

        public override string GetBackgroundImageAsset()
        {
            return null;
        }

        /// <summary>
        /// Ending the game does not stop it at once; the player is asked to either keep or discard
        /// the current run.
        /// </summary>
        public override void EndGame()
        {
            ShowSaveMenu();
        }
        
        
        /// <summary>
        /// The game is paused before the zoom UI opens, so OnUpdate stops advancing play while the
        /// page is up.
        /// </summary>
        private void ShowSaveMenu()
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            var page = createSavePage();
            ZoomUI.PushPage(page);
            FinishShowZoomUI();
        }

        private Page createSavePage()
        {
            var screenLayer = OverlayLayer;
            var font = TaptitudeGame.ZoomUIFont;

            var page = new Page(screenLayer, "End Game?");
            var saveGroup = new Group(screenLayer, font);
            var saveGameButton = new SuperSubpageButton(screenLayer, "Save Current Game", font){ HideArrow = true };
            saveGameButton.SetValue1("Next game load this game.");
            // Saves and flushes the current board, then leaves for the main menu without
            // completing the level.
            saveGameButton.Pressed += (s, e) =>
            {
                storage.SaveState();
                storage.FlushStorage();
                ZoomUI.Close();
                OnExitRequested(new MiveNix.Screens.ExitRequestEventArgs(ExitRequestType.MainMenu));
            };
            saveGroup.AddItem(saveGameButton);
            var resetGameButton = new SuperSubpageButton(screenLayer, "End Current Game", font) { HideArrow = true };
            resetGameButton.SetValue1("Next game will be new game.");
            // Health is set to zero before saving, so the stored state carries zero health; then
            // the level is completed.
            resetGameButton.Pressed += (s, e) =>
            {
                health = 0;
                storage.SaveState();
                storage.FlushStorage();
                OnLevelComplete();

                ZoomUI.Close();
            };
            saveGroup.AddItem(resetGameButton);
            page.AddGroup(saveGroup);

            return page;
        }

        /// <summary>
        /// _touchBegins and _touchEnds are cleared at the end of every OnUpdate, so _touchEnds only
        /// holds touches released since the last update. _touchLocations follows each touch that is
        /// still down.
        /// </summary>
        List<int> _touchCaptures = new List<int>();
        Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();

		/// <summary>
		/// Builds every layer, the HUD band across the top 480x160 pixels, and the static board
		/// art, then starts loading saved data. MainGameSequence waits on dataLoaded before it uses
		/// any stored value.
		/// </summary>
		public override void LoadLevel()
        {
            base.LoadLevel();

            
            BugParticleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            ParticleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            ActiveBugLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            UserInterfaceLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            BugLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            UpTileLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            TileLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            BackgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            VoltageContent = new VoltageContent(Content);

            SoundInterface = new TaptitudeSoundInterface(TaptitudeGame);

            // A black backing for the HUD band, then the gray track of the experience bar, then
            // the bar itself, which starts with zero width.
            var rectangle2 = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\rectanglestroke")));
            rectangle2.SetDestinationRect(new BoundingRect(Vector2.Zero, new Vector2(480, 160)));
            rectangle2.Color = Color.Black;
            UserInterfaceLayer.SpriteManager.Root.Children.Add(rectangle2);

            var rectangle3 = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\rectanglestroke")));
            rectangle3.SetDestinationRect(new BoundingRect(new Vector2(160, 130), new Vector2(320, 138)));
            rectangle3.Color = Color.Gray;
            UserInterfaceLayer.SpriteManager.Root.Children.Add(rectangle3);

            ExperienceSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\rectanglestroke")));
            ExperienceSprite.SetDestinationRect(new BoundingRect(new Vector2(160, 130), new Vector2(160, 138)));
            ExperienceSprite.Color = VoltageContent.WhiteLight;
            UserInterfaceLayer.SpriteManager.Root.Children.Add(ExperienceSprite);

            FrameSprite cable, cableBackground, bombBackground;
            // One of eight two-circuit patterns. The same index is used for the gray cable and its
            // hot overlay so the lit lines sit exactly over the unlit ones.
            var p = Random.Next(0, 8);

            cableBackground = new FrameSprite(VoltageContent.TwoCircuitFrame[p]);
            cableBackground.Color = Color.LightGray;
            cableBackground.Position = new Vector2(120, 40);
            cableBackground.Rotation = (float)Math.PI;
            UserInterfaceLayer.SpriteManager.Root.Children.Add(cableBackground);

            cableBackground = new FrameSprite(VoltageContent.OneCircuitFrame[0]);
            cableBackground.Color = Color.LightGray;
            cableBackground.Position = new Vector2(120, 120);
            cableBackground.Rotation = (float)Math.PI;
            UserInterfaceLayer.SpriteManager.Root.Children.Add(cableBackground);

            cable = new FrameSprite(VoltageContent.TwoCircuitHotFrame[p]);
            cable.Color = Color.Transparent;
            cable.Position = new Vector2(120, 40);
            cable.Rotation = (float)Math.PI;
            UserInterfaceLayer.SpriteManager.Root.Children.Add(cable);
            GoldBombSprites.Add(cable);

            // The purge meter's lower cable is cut into three 18-pixel strips taken from texture
            // rows 62-80, 44-62 and 26-44. They are placed at y 89, 107 and 125, each turned by
            // pi, so index 0 is the top strip and ChargeBomb lights it first.
            int vertLength = 18;
            for (int i = 0; i < 3; i++)
            {
                Frame frame = new Frame(VoltageContent.OneCircuitHotFrame[0].Texture, new Rectangle(0, 80-(i+1)*vertLength, 80, vertLength), new Vector2(40, vertLength / 2), SpriteEffects.None);

                cable = new FrameSprite(frame);
                cable.Color = Color.Transparent;
                cable.Position = new Vector2(120, 80 + vertLength / 2 + i * vertLength);
                cable.Rotation = (float)Math.PI;
                UserInterfaceLayer.SpriteManager.Root.Children.Add(cable);

                BombSprites.Add(cable);
            }

            // Health is still 3 here, so three slots are built at x 440, 400 and 360. Slot 0 is
            // the rightmost; TakeDamage hides the highest lit index first, so the leftmost slot
            // goes out first.
            for (int i = 0; i < Health; i++)
            {
                p = Random.Next(0, 8);
                cable = new FrameSprite(VoltageContent.TwoCircuitFrame[p]);
                cable.Color = Color.LightGray;
                cable.Position = new Vector2(480 - 40 * (i + 1), 40);
                cable.Rotation = (float)Math.PI;

                bombBackground = new FrameSprite(VoltageContent.TwoCircuitHotFrame[p]);
                bombBackground.Color = VoltageContent.RedLight;
                bombBackground.Position = new Vector2(480 - 40 * (i + 1), 40);
                bombBackground.Rotation = (float)Math.PI;

                UserInterfaceLayer.SpriteManager.Root.Children.Add(cable);
                UserInterfaceLayer.SpriteManager.Root.Children.Add(bombBackground);

                GoldHealthSprites.Add(bombBackground);

                cable = new FrameSprite(VoltageContent.OneCircuitFrame[0]);
                cable.Color = Color.LightGray;
                cable.Position = new Vector2(480 - 40 * (i + 1), 120);
                cable.Rotation = (float)Math.PI;

                bombBackground = new FrameSprite(VoltageContent.OneCircuitHotFrame[0]);
                bombBackground.Color = VoltageContent.RedLight;
                bombBackground.Position = new Vector2(480 - 40 * (i + 1), 120);
                bombBackground.Rotation = (float)Math.PI;

                UserInterfaceLayer.SpriteManager.Root.Children.Add(cable);
                UserInterfaceLayer.SpriteManager.Root.Children.Add(bombBackground);

                HealthSprites.Add(bombBackground);
            }

            // Only the vertical position uses the measured height. The three labels sit on the
            // line y = 160 at x 120, 240 and 400, under the purge meter, the bar and the health
            // slots.
            var size = VoltageContent.LargeFont.MeasureString("Purge");
            BombSprite = new TextSprite(VoltageContent.LargeFont) { Text = "Purge", Position = new Vector2(120, 160 - size.Y/2), Color = Color.DarkGreen };
            UserInterfaceLayer.SpriteManager.Root.Children.Add(BombSprite);
            size = VoltageContent.LargeFont.MeasureString("Level 1");
            LevelSprite = new TextSprite(VoltageContent.LargeFont) { Text = "Level 1", Position = new Vector2(240, 160 - size.Y/2), Color = VoltageContent.WhiteLight };
            UserInterfaceLayer.SpriteManager.Root.Children.Add(LevelSprite);
            size = VoltageContent.LargeFont.MeasureString("Health");
            var healthSprite = new TextSprite(VoltageContent.LargeFont) { Text = "Health", Position = new Vector2(400, 160 - size.Y/2), Color = VoltageContent.RedLight };
            UserInterfaceLayer.SpriteManager.Root.Children.Add(healthSprite);

            FrameSprite blue, yellow;
            FrameSprite block;
            // For each of the 8 rows, this lays a blue-lit cap at column -1, a yellow-lit cap at
            // column 5, and five dark background tiles in columns 0 to 4.
            for (int i = 0; i < 8; i++)
            {
                var pattern = Random.Next(0, 8);
                blue = new FrameSprite(VoltageContent.TwoCircuitHotFrame[pattern]);
                blue.Color = VoltageContent.BlueLight;

                yellow = new FrameSprite(VoltageContent.TwoCircuitFrame[pattern]);
                yellow.Color = Color.LightGray;

                yellow.Children.Add(blue);

                block = new FrameSprite();
                block.Frame = VoltageContent.GetRandomBoard(Random);
                block.Rotation = (float)-Math.PI / 2;
                block.Position = Board.GetGridLocation(-1, i);
                block.Color = Color.Gray;
                block.Children.Add(yellow);

                BackgroundLayer.SpriteManager.Root.Children.Add(block);

                pattern = Random.Next(0, 8);
                blue = new FrameSprite(VoltageContent.TwoCircuitHotFrame[pattern]);
                blue.Color = VoltageContent.YellowLight;

                yellow = new FrameSprite(VoltageContent.TwoCircuitFrame[pattern]);
                yellow.Color = Color.LightGray;

                yellow.Children.Add(blue);

                block = new FrameSprite();
                block.Frame = VoltageContent.GetRandomBoard(Random);
                block.Rotation = (float)Math.PI / 2;
                block.Position = Board.GetGridLocation(5, i);
                block.Color = Color.Gray;
                block.Children.Add(yellow);

                BackgroundLayer.SpriteManager.Root.Children.Add(block);

                for (int j = 0; j < 5; j++)
                {
                    block = new FrameSprite();
                    block.Frame = VoltageContent.GetRandomBoard(Random);
                    block.Rotation = (float)Math.PI / 2;
                    block.Position = Board.GetGridLocation(j, i);
                    block.Color = new Color(64, 64, 64);

                    BackgroundLayer.SpriteManager.Root.Children.Add(block);
                }
            }
            // Each column starts needing a full 8 blocks. MainGameSequence subtracts the restored
            // tiles before the first refill.
            for (int i = 0; i < 5; i++)
            {
                blocksNeeded[i] = 8;
            }

            // The load callback only sets dataLoaded. IsCustomAsyncLoadComplete and
            // MainGameSequence both wait for that flag.
            storage = new VoltageStorage(this);
            storage.LoadAsync(() => { dataLoaded = true; });
        }

        /// <summary>
        /// The screen does not count as loaded until the base loading and the storage callback have
        /// both finished.
        /// </summary>
        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete && dataLoaded;
            }
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            IsScoreEnabled = true;
            ScoreSprite._text.Font = VoltageContent.LargeFont;
            ScoreSprite.Position = ScoreSprite.Position;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        /// <summary>
        /// Coins, dollars, dollar stacks and diamonds add 1, 5, 25 and 100 bonus coins, and
        /// upgrades go to CollectUpgradeReward. None of this happens once the level is complete.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if(!IsComplete)
            {
                if (loot is CoinLoot)
                {
                    BonusCoins += 1;
                }
                else if (loot is DollarLoot)
                {
                    BonusCoins += 5;
                }
                else if (loot is DollarStackLoot)
                {
                    BonusCoins += 25;
                }
                else if (loot is DiamondLoot)
                {
                    BonusCoins += 100;
                }
                else if (loot is UpgradeLoot)
                {
                    CollectUpgradeReward(loot as UpgradeLoot);
                }
            }
        }

        /// <summary>
        /// Every activation starts a new DoGame sequence.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            ExecuteSequence(DoGame());
        }


        /// <summary>
        /// MainGameSequence only returns when health is no longer above zero, so the level is
        /// completed right after the run is lost.
        /// </summary>
        private IEnumerable<IOperation> DoGame()
        {
            yield return BasicOps.SubSequence(MainGameSequence());
            OnLevelComplete();
        }

        /// <summary>
        /// With createParticle set, a falling copy of the bug's idle frame is left on
        /// BugParticleLayer, using the bug's position, colour and scale. Callers clear the block's
        /// Bug reference themselves; this method only removes the sprite from ActiveBugLayer's root
        /// and the bug from Bugs.
        /// </summary>
        private void KillBug(Bug bug, bool createParticle)
        {
            if (createParticle)
            {
                SoundInterface.PlaySoundEffect("Sounds\\Hurt");
                
                var particle = new FrameSpriteParticle();
                ApplyFallingParticle(particle);
                particle.Sprite = new FrameSprite(VoltageContent.CreateBugIdleAnimation(bug.Type).GetFrame());
                particle.Sprite.Position = bug.Sprite.Position;
                particle.Sprite.Color = bug.Sprite.Color;
                particle.Sprite.Scale = bug.Sprite.Scale;
                AddParticle(particle, BugParticleLayer);
            }
            ActiveBugLayer.SpriteManager.Root.Children.Remove(bug.Sprite);
            Bugs.Remove(bug);
        }

        /// <summary>
        /// Health drops first and then indexes the slot to hide. From 3, index 2 (x 360) goes dark.
        /// The guard stops index -1 if health is already zero, and at zero or below the state is
        /// saved and the level completed.
        /// </summary>
        private void TakeDamage(bool sound)
        {
            if (sound) {
                SoundInterface.PlaySoundEffect("Sounds\\Hurt");
            }
            health--;
            if( Health >= 0)
            {
                var sprite = GoldHealthSprites[Health];
                sprite.Color = Color.Transparent;
                sprite = HealthSprites[Health];
                sprite.Color = Color.Transparent;
            }

            if (health <= 0)
            {
                storage.SaveState();
                storage.FlushStorage();
                OnLevelComplete();
            }
        }

        /// <summary>
        /// The reverse of TakeDamage: at health 2 it relights slot 2 and raises health to 3. At 3
        /// it does nothing, so health never goes above 3.
        /// </summary>
        private void HealDamage()
        {
            if (Health <= 2)
            {
                var sprite = GoldHealthSprites[Health];
                sprite.Color = VoltageContent.RedLight;
                sprite = HealthSprites[Health];
                sprite.Color = VoltageContent.RedLight;
                health++;
            }
        }

        /// <summary>
        /// Clears the whole purge meter and returns the Purge label to dark green, the colour it
        /// has when there is too little charge.
        /// </summary>
        private void EmptyBomb()
        {
            GoldBombSprites[0].Color = Color.Transparent;
            for (int i = 0; i < BombSprites.Count; i++)
            {
                BombSprites[i].Color = Color.Transparent;
            }
            bombs = 0;

            BombSprite.Color = Color.DarkGreen;
        }

        /// <summary>
        /// Lights the gold overlay on any charge and one strip per charge while fewer than 3 are
        /// stored. The count still rises past 3, and the label turns green exactly when it reaches
        /// 3.
        /// </summary>
        private void ChargeBomb()
        {
            GoldBombSprites[0].Color = VoltageContent.GreenLight;

            if (Bombs <= 2)
            {
                var sprite = BombSprites[Bombs];
                sprite.Color = VoltageContent.GreenLight;
            }
            
            bombs++;
            if (Bombs == 3)
            {
                BombSprite.Color = VoltageContent.GreenLight;
            }
        }

        private int bombs = 0;

        private bool healthPowerup = false;

        /// <summary>
        /// Set when a connection kills two or more bugs; it lets the next spawned power-up be a
        /// bomb or a health pickup.
        /// </summary>
        bool comboAwarded = false;

        /// <summary>
        /// Without a fresh combo, this always returns loot. After a combo it returns a bomb while
        /// fewer than 3 charges are stored. Otherwise it returns health if health is below 3 and no
        /// health power-up is already out; healthPowerup stays set until UsePowerUp consumes one.
        /// In every other case it returns loot. Reading the combo flag clears it.
        /// </summary>
        private PowerUp.PowerUpType GetPowerUpType()
        {
            if (comboAwarded)
            {
                comboAwarded = false;
                if (Bombs < 3)
                {
                    return PowerUp.PowerUpType.Bomb;
                }
                if(!healthPowerup && Health < 3)
                {
                    healthPowerup = true;
                    return PowerUp.PowerUpType.Health;
                }
                return PowerUp.PowerUpType.Loot;
            }
            return PowerUp.PowerUpType.Loot;
        }

        /// <summary>
        /// Odds depend on the zero-based level. Level 0 gives only Normal; level 1 splits Normal
        /// and Diagnal evenly; level 2 gives 20% Normal, 40% Diagnal and 40% Fast. Level 3 adds
        /// Tough at 30%. Level 4 adds King at 10%. At level 5 Normal is gone and King is 20%. From
        /// level 6 on it is 22% each for Diagnal, Fast and Tough and 34% King.
        /// </summary>
        private Bug.BugType GetBugType()
        {
            if (level > 5)
            {
                double r = Random.NextDouble();

                if (r < .22)
                {
                    return Bug.BugType.Diagnal;
                }
                else if (r < .44)
                {
                    return Bug.BugType.Fast;
                }
                else if (r < .66)
                {
                    return Bug.BugType.Tough;
                }
                else
                {
                    return Bug.BugType.King;
                }
            }
            else if (level > 4)
            {
                double r = Random.NextDouble();

                if (r < .2666)
                {
                    return Bug.BugType.Diagnal;
                }
                else if (r < .5333)
                {
                    return Bug.BugType.Fast;
                }
                else if (r < .8)
                {
                    return Bug.BugType.Tough;
                }
                else
                {
                    return Bug.BugType.King;
                }
            }
            else if (level > 3)
            {
                double r = Random.NextDouble();

                if (r < .1)
                {
                    return Bug.BugType.Normal;
                }
                else if (r < .3666)
                {
                    return Bug.BugType.Diagnal;
                }
                else if (r < .6333)
                {
                    return Bug.BugType.Fast;
                }
                else if (r < .9)
                {
                    return Bug.BugType.Tough;
                }
                else
                {
                    return Bug.BugType.King;
                }
            }
            else if (level > 2)
            {
                double r = Random.NextDouble();
                if (r < .1)
                {
                    return Bug.BugType.Normal;
                }
                else if (r < .4)
                {
                    return Bug.BugType.Diagnal;
                }
                else if (r < .7)
                {
                    return Bug.BugType.Fast;
                }
                else
                {
                    return Bug.BugType.Tough;
                }
            }
            else if (level > 1)
            {
                double r = Random.NextDouble();
                if (r < .2)
                {
                    return Bug.BugType.Normal;
                }
                else if (r < .6)
                {
                    return Bug.BugType.Diagnal;
                }
                else
                {
                    return Bug.BugType.Fast;
                }
            }
            else if (level > 0)
            {
                double r = Random.NextDouble();
                if (r < .5)
                {
                    return Bug.BugType.Normal;
                }
                else
                {
                    return Bug.BugType.Diagnal;
                }
            }
            else
            {
                return Bug.BugType.Normal;
            }
        }

        private VoltageStorage storage;

        private bool dataLoaded = false;
        /// <summary>
        /// A WaitUntil predicate; it ignores the time argument and only reports whether the storage
        /// callback has run.
        /// </summary>
        private bool isDataLoaded(float time)
        {
            return dataLoaded;
        }

        /// <summary>
        /// Moves health one step per pass through TakeDamage or HealDamage so the sprites stay in
        /// step. HealDamage stops at 3, so the target must be between 0 and 3 for the loop to end.
        /// Reaching 0 this way also saves and completes the level through TakeDamage.
        /// </summary>
        private void SetHealth(int desired)
        {
            while (health != desired)
            {
                if (health > desired)
                {
                    TakeDamage(false);
                }
                else
                {
                    HealDamage();
                }
            }
        }

        /// <summary>
        /// Only raises the charge; a stored value at or below the current count changes nothing.
        /// </summary>
        private void SetBombs(int desired)
        {
            while (bombs < desired)
            {
                ChargeBomb();
            }
        }

        /// <summary>
        /// The turn loop of the game. It runs until health reaches zero, and between steps it
        /// yields so OnUpdate and the board can animate.
        /// </summary>
        private IEnumerable<IOperation> MainGameSequence()
        {
            yield return BasicOps.WaitUntil(isDataLoaded);
            needsBug = storage.NeedsBug;
            // The level is set before the stored experience is added, so UpdateExperience measures
            // it against the right threshold and relabels the level.
            level = storage.Level;
            experienceToLevel = getExperienceForLevel((int)level);
            UpdateExperience(storage.Experience);
            Score = storage.Score;
            SetHealth(storage.Health);
            SetBombs(storage.Purges);
            for (int i = 0; i < 5; i++)
            {
                // Restored tiles in each column are subtracted from the refill count, so the first
                // refill only fills the gaps. They are restored falling, bottom tile first, so a gap
                // that a tile turning at the save left in the column closes and the gaps are on top.
                for (int j = 7; j >= 0; j--)
                {
                    // Each saved cell may hold a block, plus a bug or a power-up on it; null cells
                    // stay empty and are left to the refill.
                    var data = storage.Data[i, j];
                    if (data != null)
                    {
                        Block block = new Block(this, i, j, data.Type, data.Direction, true);
                        TileLayer.SpriteManager.Root.Children.Add(block.Sprite);
                        Blocks.Add(block);
                        blocksNeeded[i]--;
                        if (data.Bug != null)
                        {
                            // The bug is placed straight onto its cell's sprite. A bug saved as
                            // damaged takes its one hit again so its state matches.
                            Bug bug = new Bug(this, Board.Grid[i, j], data.Bug.Value);
                            if (data.BugDamaged)
                            {
                                bug.TakeDamage();
                            }
                            bug.Sprite.Position = Board.Grid[i, j].Sprite.Position;
                            BugLayer.SpriteManager.Root.Children.Add(bug.Sprite);
                            Bugs.Add(bug);
                        }
                        if (data.PowerUp != null)
                        {
                            // Saved loot is rebuilt by name through GetLoot, where a missing name
                            // gives a diamond.
                            PowerUp powerUp = new PowerUp(this, Board.Grid[i, j], data.PowerUp.Value);
                            if (powerUp.Type == PowerUp.PowerUpType.Loot)
                            {
                                powerUp.Loot = GetLoot(data.LootName);
                                powerUp.Loot.Sprite.Position = new Vector2(0, -10);
                                powerUp.Loot.Sprite.Scale = .5f * Vector2.One;
                                powerUp.Sprite.Children.Add(powerUp.Loot.Sprite);
                            }
                            BugParticleLayer.SpriteManager.Root.Children.Add(powerUp.Sprite);
                        }
                    }
                }
            }
            
            while (Health > 0)
            {
                // x starts in a random column and then moves by 1 to 4 columns mod 5, so each pass
                // tries a different column. Each new block starts at row -3 - added, where added
                // counts every block in this refill across all columns. The first block starts at
                // row -3 and the next at -4, so no two start at the same height. The loop ends
                // once every column has reached its quota.
                int added = 0;
                int x = Random.Next(0, 5);
                int y;
                bool needed = true;
                while (needed)
                {
                    needed = false;
                    for (int i = 0; i < 5; i++)
                    {
                        if (blocksNeeded[i] > blocksAdded[i])
                        {
                            needed = true;
                        }
                    }
                    if (needed && blocksNeeded[x] > blocksAdded[x])
                    {
                        Block newBlock = new Block(this, x, -3 - added, GetRandomBlockType());
                        TileLayer.SpriteManager.Root.Children.Add(newBlock.Sprite);
                        Blocks.Add(newBlock);
                        blocksAdded[x]++;
                        added++;
                    }
                    x += Random.Next(1, 5);
                    x %= 5;
                }
                for (int i = 0; i < 5; i++)
                {
                    blocksNeeded[i] = 0;
                    blocksAdded[i] = 0;
                }
                // Marking the board dirty and waiting for it to turn clean is done after every
                // change, so the next step sees a settled board.
                Board.Dirty = true;
                yield return BasicOps.WaitUntil(t => !Board.Dirty);

                // Bugs only act while no green connection is showing, and only after a connection
                // (needsBug) or, when EnemiesMoveAsync is on, after more than 5 seconds without a
                // move.
                if (!Board.HasGreen)
                {
                    if (NeedsBug || (EnemiesMoveAsync && timeSinceMove > 5))
                    {
                        timeSinceMove = 0;
                        foreach (var b in Bugs)
                        {
                            b.MakeMove();
                        }
                        Board.Dirty = true;
                        yield return BasicOps.WaitUntil(t => !Board.Dirty);
                    }
                    if (NeedsBug)
                    {
                        // The bug needs a free cell in the top row and gets up to 10 random tries.
                        // If every try hits an occupied cell, no bug spawns this turn.
                        Bug bug = null;
                        int attempts = 0;
                        while (bug == null && attempts < 10)
                        {
                            attempts++;
                            x = Random.Next(5);
                            if (Board.Grid[x, 0].Bug == null)
                            {
                                bug = new Bug(this, Board.Grid[x, 0], GetBugType());
                                bug.Sprite.Position = Board.Grid[x, 0].Sprite.Position + new Vector2(0, -80);
                                BugLayer.SpriteManager.Root.Children.Add(bug.Sprite);
                                Bugs.Add(bug);
                            }
                        }
                        // The power-up goes in rows 1 to 7 on a cell with neither a bug nor a
                        // power-up, with up to 70 tries. needsBug is cleared even if both spawns
                        // failed.
                        attempts = 0;
                        PowerUp powerUp = null;
                        while (powerUp == null && attempts < 70)
                        {
                            attempts++;
                            x = Random.Next(5);
                            y = Random.Next(7) + 1;
                            if (Board.Grid[x, y].PowerUp == null && Board.Grid[x, y].Bug == null)
                            {
                                powerUp = new PowerUp(this, Board.Grid[x, y], GetPowerUpType());
                                if (powerUp.Type == PowerUp.PowerUpType.Loot)
                                {
                                    powerUp.Loot = GetRandomLoot();
                                    powerUp.Loot.Sprite.Position = new Vector2(0, -10);
                                    powerUp.Loot.Sprite.Scale = .5f * Vector2.One;
                                    powerUp.Sprite.Children.Add(powerUp.Loot.Sprite);
                                }
                                BugParticleLayer.SpriteManager.Root.Children.Add(powerUp.Sprite);
                            }
                        }
                        needsBug = false;
                    }
                    Board.Dirty = true;
                    yield return BasicOps.WaitUntil(t => !Board.Dirty);
                }

                // The state is saved before each wait for the player, so a suspended game resumes
                // here. The wait ends on a green connection after the time argument passes 0.5, a
                // tapped cell, a menu press or a purge press.
                if (Health > 0)
                {
                    storage.SaveState();
                    waitingForUser = true;
                    yield return BasicOps.WaitUntil(t => (Board.HasGreen && t > 0.5f) || selectedBlock != null || menuPressed || purgePressed);
                    waitingForUser = false;
                }
                // A purge only works with 3 or more charges; otherwise the press is used up with
                // no effect.
                if (purgePressed)
                {
                    purgePressed = false;
                    if (Bombs >= 3)
                    {
                        EmptyBomb();
                        // KillBug removes each bug from Bugs, so the bugs are copied and Bugs is
                        // cleared first instead of being changed inside its own foreach. Each bug
                        // gives 100 points.
                        var tempBugs = new List<Bug>();
                        foreach (var i in Bugs)
                        {
                            tempBugs.Add(i);
                        }
                        Bugs.Clear();
                        foreach (var i in tempBugs)
                        {
                            if (i.Block != null)
                            {
                                i.Block.Bug = null;
                            }
                            AddScore(100, i.Sprite.Position);
                            VoltageStats.OnEnemiesDestroyed(TaptitudeGame, 1);
                            KillBug(i, true);
                        }
                        yield return BasicOps.WaitUntil(t => t > 1.0f || Particles.Count == 0);
                    }
                }
                else if (menuPressed)
                {
                    menuPressed = false;
                    ShowPauseMenu(false);
                }
                else if (selectedBlock != null)
                {
                    var b = Board.Grid[(int)selectedBlock.Value.X, (int)selectedBlock.Value.Y];
                    if (b == null)
                    {
                        continue;
                    }
                    else if (b.Bug == null)
                    {
                        // Turning a block clears its cell, cycles its direction Down, Right, Up,
                        // Left and back to Down, and moves its sprite to UpTileLayer. Both light
                        // flags are cleared so the board recomputes them, and the combo counters
                        // reset.
                        Board.Grid[(int)selectedBlock.Value.X, (int)selectedBlock.Value.Y] = null;
                        Board.Dirty = true;

                        switch (b.Direction)
                        {
                            case Block.BlockDirection.Down:
                                b.Direction = Block.BlockDirection.Right;
                                break;
                            case Block.BlockDirection.Left:
                                b.Direction = Block.BlockDirection.Down;
                                break;
                            case Block.BlockDirection.Right:
                                b.Direction = Block.BlockDirection.Up;
                                break;
                            case Block.BlockDirection.Up:
                                b.Direction = Block.BlockDirection.Left;
                                break;
                        }
                        TileLayer.SpriteManager.Root.Children.Remove(b.Sprite);
                        UpTileLayer.SpriteManager.Root.Children.Add(b.Sprite);

                        b.Blue = false;
                        b.Yellow = false;
                        b.UpdateColor();
                        selectedBlock = null;
                        Board.Dirty = true;
                        numCollapses = 0;
                        comboSize = 0;
                        continue;
                    }
                    else
                    {
                        // A block carrying a bug cannot be turned; instead the bug growls, the
                        // board settles, and the hurt sound plays.
                        b.Bug.Growling = true;
                        Board.Dirty = true;
                        yield return BasicOps.WaitUntil(t => !Board.Dirty);
                        selectedBlock = null;
                        SoundInterface.PlaySoundEffect("Sounds\\Hurt");
                        continue;
                    }
                }
                else
                {
                    if (Board.HasGreen)
                    {
                        // Setting needsBug means the bugs move and spawn on the next settled pass.
                        needsBug = true;

                        VoltageStats.OnConnectionsMade(TaptitudeGame, 1);
                        bool killedBug = false;
                        // Every cell lit from both sides is marked Breaking. A cell with a bug
                        // only breaks when the bug's TakeDamage returns true; otherwise the bug
                        // takes the hit and the block stays. killedBug is true whenever any block
                        // breaks.
                        for (y = 0; y < 8; y++)
                        {
                            for (x = 0; x < 5; x++)
                            {
                                var block = Board.Grid[x, y];
                                if (block != null)
                                {
                                    if (block.Blue == true && block.Yellow == true)
                                    {
                                        if (block.Bug == null || block.Bug.TakeDamage())
                                        {
                                            block.Breaking = true;
                                            block.UpdateColor();
                                            killedBug = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (!killedBug)
                        {
                            continue;
                        }
                        Board.Dirty = true;
                        yield return BasicOps.WaitUntil(t => !Board.Dirty);
                        // Rows are scanned top to bottom, so a breaking block is handled before
                        // any breaking block below it lifts the column above out of the grid.
                        // Scanning the other way would set the upper breaking block falling
                        // without scoring or removing it.
                        for (y = 0; y < 8; y++)
                        {
                            for (x = 0; x < 5; x++)
                            {
                                var block = Board.Grid[x, y];
                                if (block != null)
                                {
                                    if (block.Breaking)
                                    {
                                        // Each broken block gives 10 points and adds one to its
                                        // column's refill. Every block at or above it loses its
                                        // cell and starts falling with its lights cleared, along
                                        // with any bug it carries.
                                        AddScore(10);
                                        Board.Grid[x, y] = null;
                                        blocksNeeded[x]++;
                                        TileLayer.SpriteManager.Root.Children.Remove(block.Sprite);
                                        Blocks.Remove(block);
                                        for (int j = y; j >= 0; j--)
                                        {
                                            var nBlock = Board.Grid[x, j];
                                            if (nBlock != null)
                                            {
                                                nBlock.Falling = true;
                                                nBlock.Blue = false;
                                                nBlock.Yellow = false;
                                                nBlock.UpdateColor();
                                                Board.Grid[x, j] = null;
                                                if (nBlock.Bug != null)
                                                {
                                                    nBlock.Bug.Falling = true;
                                                }
                                            }
                                        }
                                        // The block's source square is cut into a 3x3 grid of
                                        // pieces: x offsets 0, 50 and 110 with widths 50, 60 and
                                        // 50 cover all 160 pixels. At half scale the pieces sit at
                                        // -27.5, 0 and +27.5 from the block's centre.
                                        for (int xx = 0; xx < 3; xx++)
                                        {
                                            for (int yy = 0; yy < 3; yy++)
                                            {
                                                int nx = xx * 50 + (xx < 2 ? 0 : 10);
                                                int ny = yy * 50 + (yy < 2 ? 0 : 10);
                                                var b = block.Sprite.Frame.SourceRect;
                                                var r = new Rectangle(b.X + nx,b.Y + ny, xx == 1 ? 60 : 50, yy == 1 ? 60 : 50);
                                                var nf = new Frame(block.Sprite.Frame.Texture, r, new Vector2(r.Width/2, r.Height/2), SpriteEffects.None);
                                                var sprite = new FrameSpriteParticle();
                                                sprite.Sprite = new FrameSprite(nf);
                                                sprite.Sprite.Scale = Vector2.One * .5f;

                                                ApplyFallingParticle(sprite);

                                                sprite.Sprite.Position = block.Sprite.Position + new Vector2(-55 + xx * 55, -55 + yy * 55) / 2;
                                                AddParticle(sprite, ParticleLayer);
                                            }
                                        }
                                        
                                        // A bug on a broken block gives 100 points and counts
                                        // toward the combo. A power-up is used only when the block
                                        // has no bug.
                                        if (block.Bug != null)
                                        {
                                            var b = block.Bug;
                                            block.Bug = null;

                                            AddScore(100, b.Sprite.Position);
                                            VoltageStats.OnEnemiesDestroyed(TaptitudeGame, 1);
                                            KillBug(b, true);
                                            comboSize++;
                                        }
                                        else if (block.PowerUp != null)
                                        {
                                            var power = block.PowerUp;
                                            block.PowerUp = null;
                                            UsePowerUp(power, block);
                                            VoltageStats.OnLootCollected(TaptitudeGame, 1);
                                            power.Sprite.Parent.Children.Remove(power.Sprite);
                                        }
                                    }
                                }
                            }
                        }
                        // comboSize is reset here only when a combo is paid, and otherwise when a
                        // block is turned. Single kills from chain connections with no turn
                        // between them therefore add up.
                        if (comboSize > 1)
                        {
                            AddCombo(comboSize);
                            comboAwarded = true;
                            comboSize = 0;

                        }
                        SoundInterface.PlaySoundEffect("Sounds\\pop1");
                        yield return BasicOps.WaitUntil(t => t > 1.0f || Particles.Count == 0);
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Odds depend on the zero-based level. Up to 3: OneSide 2%, TwoSidesOpposite 30%,
        /// TwoSidesCorner 30%, ThreeSides 28%, FourSides 10%. Up to 6: 4%, 25%, 25%, 36% and 10%.
        /// Above 6: 4% OneSide and 32% each of the other three, with no FourSides.
        /// </summary>
        private Block.BlockType GetRandomBlockType()
        {
            var dub = Random.NextDouble();
            if (level <= 3)
            {
                if (dub <= .02)
                {
                    return Block.BlockType.OneSide;
                }
                else if (dub < .32)
                {
                    return Block.BlockType.TwoSidesOpposite;
                }
                else if (dub < .62)
                {
                    return Block.BlockType.TwoSidesCorner;
                }
                else if (dub < .9)
                {
                    return Block.BlockType.ThreeSides;
                }
                else
                {
                    return Block.BlockType.FourSides;
                }
            }
            else if (level <= 6)
            {
                if (dub <= .04)
                {
                    return Block.BlockType.OneSide;
                }
                else if (dub < .29)
                {
                    return Block.BlockType.TwoSidesOpposite;
                }
                else if (dub < .54)
                {
                    return Block.BlockType.TwoSidesCorner;
                }
                else if (dub < .9)
                {
                    return Block.BlockType.ThreeSides;
                }
                else
                {
                    return Block.BlockType.FourSides;
                }
            }
            if (dub <= .04)
            {
                return Block.BlockType.OneSide;
            }
            else if (dub < .36)
            {
                return Block.BlockType.TwoSidesOpposite;
            }
            else if (dub < .68)
            {
                return Block.BlockType.TwoSidesCorner;
            }
            else
            {
                return Block.BlockType.ThreeSides;
            }
        }

        private Loot GetLoot(string name)
        {
            if (name == null)
            {
                return new DiamondLoot(this, null, Vector2.Zero);
            }
            else
            {
                return new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetUpgrade(name), null, Vector2.Zero);
            }
        }

        /// <summary>
        /// At zero-based level 1, loot is always a diamond. At every other level a draw gives 40%
        /// craftable upgrade, 40% loot upgrade and 20% diamond.
        /// </summary>
        private Loot GetRandomLoot()
        {
            var dub = Random.NextDouble();
            switch (level)
            {
                case 1:
                    return new DiamondLoot(this, null, Vector2.Zero);
                default:
                    if (dub < .4)
                    {
                        return new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomCraftableUpgrade(), null, Vector2.Zero);
                    }
                    else if (dub < .8)
                    {
                        return new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomLootUpgrade(), null, Vector2.Zero);
                    }
                    else
                    {
                        return new DiamondLoot(this, null, Vector2.Zero);
                    }
            }
        }

        /// <summary>
        /// Every power-up gives 50 points, even a type with no case below. The loot sprite is moved
        /// out of the power-up sprite onto BugParticleLayer before Collect, because the caller
        /// removes the power-up sprite right after this returns.
        /// </summary>
        private void UsePowerUp(PowerUp powerUp, Block block)
        {
            AddScore(50, powerUp.Sprite.Position);
            switch (powerUp.Type) 
            {
                default:
                    return;
                case PowerUp.PowerUpType.Bomb:
                    SoundInterface.PlaySoundEffect("Sounds\\Spell");
                    ChargeBomb();
                    break;
                case PowerUp.PowerUpType.Health:
                    SoundInterface.PlaySoundEffect("Sounds\\powerup");
                    HealDamage();
                    healthPowerup = false;
                    break;
                case PowerUp.PowerUpType.Loot:
                    SoundInterface.PlaySoundEffect("Sounds\\upgradeloot");
                    powerUp.Sprite.Children.Remove(powerUp.Loot.Sprite);
                    powerUp.Loot.Sprite.Scale = .5f * Vector2.One;
                    powerUp.Loot.Sprite.Position = powerUp.Sprite.Position;
                    BugParticleLayer.SpriteManager.Root.Children.Add(powerUp.Loot.Sprite);
                    powerUp.Loot.Collect();
                    break;
            }
        }

        /// <summary>
        /// Adds a 150-unit push in a random direction to a 150-unit upward push, so the starting
        /// speed is between 0 and 300, mostly upward. Gravity pulls down at 1000 per second
        /// squared. Thrown straight up, a piece peaks after 0.3 seconds, 45 pixels higher, and
        /// lives for 2 seconds.
        /// </summary>
        private void ApplyFallingParticle(FrameSpriteParticle particle)
        {
            particle.Life = 2;
            particle.Velocity = Vector2.Transform(new Vector2(0, -150), Matrix.CreateRotationZ((float)Random.NextDouble() * 2 * (float)Math.PI));
            particle.Velocity += new Vector2(0, -150);
            particle.Gravity = new Vector2(0, 1000);
        }

		protected override void OnDraw(GameEngineTime time)
		{
			base.OnDraw(time);
        }

        /// <summary>
        /// Touches that start while the game is paused or complete are not tracked.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete)
            {
                _touchBegins[id] = position;
                _touchLocations[id] = position;
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete)
            {
                if (_touchLocations.ContainsKey(id))
                    _touchLocations[id] = position;
            }
        }

        /// <summary>
        /// The live location is always dropped, but the end position is only recorded while play is
        /// running, so a release during a pause never becomes a tap.
        /// </summary>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (_touchLocations.ContainsKey(id))
                _touchLocations.Remove(id);

            if (!IsPaused && !IsComplete)
            {
                _touchEnds[id] = position;

                if (_touchCaptures.Contains(id))
                    _touchCaptures.Remove(id);
            }
            
        }

        bool menuPressed = false;

        bool purgePressed = false;

        private int comboSize = 0;
        private int numCollapses = 0;

        /// <summary>
        /// Updates one frame. Storage updates once loaded. While play runs, particles, blocks, bugs
        /// and the board advance, and finished touches become a purge press or a grid selection.
        /// After completion, celebration particles are added instead.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);

            
            if (storage != null && storage.IsLoaded)
            {
                storage.Update(time);
            }
            if (!IsPaused && !IsComplete)
            {
                timeSinceMove += (float)time.ElapsedGameTime.TotalSeconds;

                _elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;

                // Expired particles are collected first and removed after the loop, because
                // RemoveParticle changes Particles.
                var temp = new List<FrameSpriteParticle>();
                foreach (var particle in Particles)
                {
                    particle.Sprite.Position += particle.Velocity * (float)time.ElapsedGameTime.TotalSeconds;
                    particle.Velocity += particle.Gravity * (float)time.ElapsedGameTime.TotalSeconds;
                    particle.Life -= (float)time.ElapsedGameTime.TotalSeconds;
                    if (particle.Life < 0 || particle.Sprite.Position.Y > 900)
                    {
                        temp.Add(particle);
                    }
                }
                foreach (var particle in temp)
                {
                    RemoveParticle(particle);
                }

                foreach (var block in Blocks)
                {
                    block.Update(time);
                }

                var temp2 = new List<Bug>();
                // Each attacking bug costs one health, with sound, and is removed without a
                // falling particle. Removal again waits until after the loop over Bugs.
                foreach (var bug in Bugs)
                {
                    bug.Update(time);

                    if (bug.Attacking)
                    {
                        TakeDamage(true);
                        temp2.Add(bug);
                    }
                }
                foreach (var bug in temp2)
                {
                    KillBug(bug, false);
                }
                
                Board.Update(time);
                // A release within 40 pixels of (120, 120), the centre of the purge meter, presses
                // purge. Otherwise the first release while the game waits on a settled board
                // becomes the selected cell.
                foreach (var i in _touchEnds.Keys)
                {
                    if ((_touchEnds[i] - new Vector2(120, 120)).LengthSquared() <= 40 * 40)
                    {
                        purgePressed = true;
                    }
                    else if (selectedBlock == null && waitingForUser && !Board.Dirty)
                    {
                        var temp_v = Board.GetGridFromLocation(_touchEnds[i]);
                        selectedBlock = temp_v;
                    }
                }
                if (menuPressed || purgePressed)
                {
                    selectedBlock = null;
                }
            }
            else
            {
                if (IsComplete)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        AddParticle(UserInterfaceLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
                    }
                }
            }

            // Clearing these every frame, paused or not, means each release is handled at most
            // once.
            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        /// <summary>
        /// Only flushes storage here, while OnDeactivated also saves first. Both clear all touch
        /// state so a touch held across the switch does not linger.
        /// </summary>
        public override void OnPhoneDeactivated()
        {
            if (storage != null)
            {
                storage.FlushStorage();
            }
            base.OnPhoneDeactivated();
            _touchBegins.Clear();
            _touchEnds.Clear();
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }

        protected override void OnDeactivated()
        {
            if (storage != null)
            {
                storage.SaveState();
                storage.FlushStorage();
            }
            base.OnDeactivated();
            _touchBegins.Clear();
            _touchEnds.Clear();
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }
    }
}
