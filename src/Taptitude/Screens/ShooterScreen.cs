/*
 * Runs a twin-stick shooter level on a 480x800 portrait screen. LoadLevel builds the overlay
 * layers, the HUD bars, the on-screen d-pad, a spatial index with three mob lists, and the player
 * robot. OnActivated then starts an operation sequence that spawns enemies and picks an AI
 * strategy about once a second. Touch callbacks store positions by touch id, and OnUpdate reads
 * them each frame: one touch moves the player and another aims. OnUpdate also advances the elapsed
 * time that drives Difficulty and loot odds, updates the mobs and recentres the world on the
 * player. ResetUpgrades dereferences player, so LoadLevel must have created it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XNAEngine;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Source.Screens.Games.Shooter;
using MiveNix.Layout;
using Taptitude.Sprites;
using System.Xml.Serialization;
using MiveNix.Util;
using MiveNix.Input;
using Microsoft.Xna.Framework.Input;
using Taptitude.Descriptors;
using Taptitude.Source.Screens.Games.Shooter.Strategies;
using Taptitude.Source.Screens.Games.Shooter.Spawners;
using Taptitude.Source.Screens.Games.Shooter.Factories;
using Taptitude.Sound;
using Taptitude.Source.Screens.Games.Shooter.Mobs;

using Body = Taptitude.Source.Screens.Games.Shooter.Body;
using Taptitude.Layout;
using Taptitude.Upgrades;
namespace Taptitude.Screens
{
    /// <summary>
    /// Strategies, spawners and managers get `this` and reach shared state through the read-only
    /// properties below.
    /// </summary>
    public class ShooterScreen : TaptitudeGameScreen
    {
        public ShooterScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Puts the upgrade inventory in a vertical strip at the bottom-left, 10 px in, with
            // the base class's default top margin.
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
            UpgradeHud.Margin = new Thickness(10f, GetDefaultHudTopMargin(), 0f, 0f);
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            // The base call runs first because the checks below read EnabledUpgrades.
            base.ResetUpgrades(inventory);

            // Defaults to Tracked. ShooterSpeed is tested before ShooterLife, so if both are
            // enabled the body is Wheeled.
            playerBody = Body.BodyType.Tracked;
            if (EnabledUpgrades.ContainsKey("ShooterSpeed")) playerBody = Body.BodyType.Wheeled;
            else if (EnabledUpgrades.ContainsKey("ShooterLife")) playerBody = Body.BodyType.Box;
            // Head priority is Accuracy, then HeadHealth, then Damage, and Brain is the default
            // when none of them is enabled.
            playerHead = Head.HeadType.Brain;
            if (EnabledUpgrades.ContainsKey("ShooterAccuracy")) playerHead = Head.HeadType.AntennaBrain;
            else if (EnabledUpgrades.ContainsKey("ShooterHeadHealth")) playerHead = Head.HeadType.Box;
            else if (EnabledUpgrades.ContainsKey("ShooterDamage")) playerHead = Head.HeadType.Laser;
            player.SetType(playerBody, playerHead);
            // These flags are only stored here and exposed through the PowerUp properties.
            powerupHealth = EnabledUpgrades.ContainsKey("ShooterHealth");
            powerupShield = EnabledUpgrades.ContainsKey("ShooterShield");
            powerupMagnet = EnabledUpgrades.ContainsKey("ShooterMagnet");
            player.OnPropertyChanged();
        }

        public SoundInterface SoundInterface
        {
            get { return soundInterface; }
        }

        /// <summary>
        /// Adds the value to Score as it is, with no clamping, so negative values lower the score.
        /// </summary>
        public void AddScore(int score)
        {
            this.Score += score;
        }

        public RobotManager Robots
        {
            get { return robots; }
        }

        public BulletManager Bullets
        {
            get { return bullets; }
        }

        public ExplosionManager Explosions
        {
            get { return explosions; }
        }

        public ShooterContent ShooterContent
        {
            get
            {
                return shooterContent;
            }
        }

        public float Difficulty
        {
            // Recomputed from _elapsedTime on every read, so it rises steadily while the game is
            // unpaused.
            get { return GetDifficulty(_elapsedTime); }
        }

        public float GetDifficulty(float seconds)
        {
            // Grows linearly, one point per 30 seconds: 0 s gives 1.0, 30 s gives 2.0 and 90 s
            // gives 4.0.
            return 1.0f + seconds / 30f;
        }

        public Body Player
        {
            get { return player; }
        }

        public SpatialSpriteIndex SpatialIndex
        {
            get { return spatialIndex; }
        }

        public MobileList Enemies
        {
            get { return enemies; }
        }

        public MobileList Allies
        {
            get { return allies; }
        }

        public MobileList Loot
        {
            get { return loot; }
        }
        public Boolean PowerUpHealth
        {
            get { return powerupHealth; }
        }
        public Boolean PowerUpShield
        {
            get { return powerupShield; }
        }
        public Boolean PowerUpMagnet
        {
            get { return powerupMagnet; }
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Created before anything else here, because strategies and the continue page play
            // sounds through it.
            soundInterface = new TaptitudeSoundInterface(TaptitudeGame);

            // All three layers are overlays sized from the presentation parameters, so sprites
            // below are placed in screen pixels.
            ForegroundLayer = this.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            MobLayer = this.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            BackgroundLayer = this.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // Centred at (240,400) with size 480x800, so it covers the whole screen in black.
            TaptitudeRectangleSprite bgSprite = new TaptitudeRectangleSprite(Content);
            bgSprite.Height = 800;
            bgSprite.Width = 480;
            bgSprite.Color = Color.Black;
            bgSprite.Position = new Vector2(240, 400);
            BackgroundLayer.SpriteManager.Root.Children.Add(bgSprite);

            shooterContent.LoadContent(Content);

            SpriteFont debugFont = Content.Load<SpriteFont>("Fonts\\nes_large");

            // A 16 px white strip along the bottom edge, centred at y = 800 - 8 = 792.
            TaptitudeRectangleSprite stageSprite = new TaptitudeRectangleSprite(Content);
            stageSprite.Width = 480;
            stageSprite.Height = 16;
            stageSprite.Color = Color.White;
            stageSprite.Position = new Vector2(240, 800 - stageSprite.Height / 2);
            ForegroundLayer.SpriteManager.Root.Children.Add(stageSprite);

            // The red life bar. OnUpdate resizes it every frame, so only its colour and height
            // matter here.
            lifeSprite = new TaptitudeRectangleSprite(Content);
            lifeSprite.Width = 480;
            lifeSprite.Height = 14;
            lifeSprite.Color = Color.Red;
            lifeSprite.Position = new Vector2(240, 784);
            ForegroundLayer.SpriteManager.Root.Children.Add(lifeSprite);

            // Starts at zero width, so nothing shows until OnUpdate sets the width from
            // player.Shield.
            shieldSprite = new TaptitudeRectangleSprite(Content);
            shieldSprite.Width = 0;
            shieldSprite.Height = 8;
            shieldSprite.Color = Color.LimeGreen;
            shieldSprite.Position = new Vector2(240, 790);
            ForegroundLayer.SpriteManager.Root.Children.Add(shieldSprite);

            // Reuses the variable for a 2 px black line across the bars. The white strip keeps its
            // place because it was already added as a child.
            stageSprite = new TaptitudeRectangleSprite(Content);
            stageSprite.Width = 480;
            stageSprite.Height = 2;
            stageSprite.Color = Color.Black;
            stageSprite.Position = new Vector2(240, 784);
            ForegroundLayer.SpriteManager.Root.Children.Add(stageSprite);

            // Its 64 px radius matches the capture test in OnTouchBegin. The stroke is dim white
            // while idle and turns red while a move touch is held.
            dpad = new TaptitudeCircleSprite(Content);
            dpad.Radius = 64;
            dpad.Color = Color.Transparent;
            dpad.StrokeColor = Color.White * 0.1f;
            dpad.Position = firstOrigin;
            ForegroundLayer.SpriteManager.Root.Children.Add(dpad);

            // Each arrow is rotated a further quarter turn, and its offset is (-40,0) rotated by
            // the same angle. For i=1 that is (0,-40), so the four arrows sit 40 px from the d-pad
            // centre.
            for (int i = 0; i < 4; i++)
            {
                Sprite arrow = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\Shooter\\dpadarrow")));
                dpad.Children.Add(arrow);
                arrow.Rotation = MathHelper.PiOver2 * i;
                arrow.Position = Vector2.Transform(new Vector2(-40, 0), Matrix.CreateRotationZ(arrow.Rotation));
                arrow.Color = Color.White * 0.2f;
            }

            // An 8x8 grid of 128-unit cells. It sits on MobLayer so that moving its Position in
            // OnUpdate scrolls every mob together.
            spatialIndex = new SpatialSpriteIndex(8, 8, 128f, Content);
            MobLayer.SpriteManager.Root.Children.Add(spatialIndex);

            // All three lists share the one index, so enemies, allies and loot can be looked up
            // through it.
            enemies = new MobileList(spatialIndex);
            allies = new MobileList(spatialIndex);
            loot = new MobileList(spatialIndex);

            robots = new RobotManager(100, this);
            bullets = new BulletManager(100, this);
            explosions = new ExplosionManager(10, this);

            // Created at the world origin facing pi. ResetUpgrades later replaces the body and
            // head from the enabled upgrades.
            player = this.Robots.CreateParticle(Vector2.Zero, MathHelper.Pi, Body.BodyType.Tracked, Head.HeadType.Brain);
            player.Team = Mobile.MobileTeam.Player;

            Allies.Add(player);
            // Re-indexes right away so the player is in the spatial index before the first update.
            spatialIndex.Update();

            // One instance of each strategy is made and reused; MainGameSequence only switches
            // currentStrategy between them.
            idleStrategy = new IdleStrategy(this);
            randomStrategy = new RandomStrategy(this);
            basicStrategy = new BasicStrategy(this);
            closeStrategy = new CloseStrategy(this);
            bossStrategy = new BossStrategy(this);

            Score = 0;
        }

        public Taptitude.Sprites.Loot GetRandomLoot()
        {
            // The ramp is clamped to 0..1, so chanceFactor runs from 20 at 0 s to 100 at 120 s and
            // later. At 60 s it is 20 + 40 = 60.
            float acceleration = _elapsedTime / 120f; // Ramp over two minutes
            acceleration = MathUtil.Clamp(acceleration, 0f, 1f);
            int chanceFactor = 20 + (int)(acceleration * 80f);

            // With 1% probability the factor is multiplied by five, for example 60 becomes 300 at
            // the 60 s mark.
            Upgrade reward = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomUpgrade(
                MathUtil.RandomBool(0.01f) ? chanceFactor * 5 : chanceFactor,
                1f);
            return new UpgradeLoot(this, reward, null, Vector2.Zero);
        }
        public override string GetBackgroundImageAsset()
        {
            // Returns null because the black rectangle built in LoadLevel serves as the
            // background.
            return null;
        }

        private float gameOverTimer = 0f;
        private static float gameOverTime = 2f;

        protected override bool NeedsBackgroundCulling { get { return true; } }

        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete;
            }
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            // Score display is switched on only after loading finishes.
            this.IsScoreEnabled = true;
            this.ScoreSprite.Position = ScoreSprite.Position;
        }

        public override void OnLootCollected(Taptitude.Sprites.Loot loot)
        {
            // The base handler runs first; rewards below are credited only while the level is
            // still running.
            base.OnLootCollected(loot);

            if (!IsComplete)
            {
                if (loot is CoinLoot)
                {
                    // Coin values are 1, 5, 25 and 100 for coin, dollar, dollar stack and diamond.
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
                else if (loot is TimerLoot)
                {
                    // Adds 15 seconds to the remaining time that OnUpdate checks to end the level.
                    _timeLeft += TimeSpan.FromSeconds(15);
                }
                else if (loot is UpgradeLoot)
                {
                    CollectUpgradeReward(loot as UpgradeLoot);
                }
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Each activation starts a new DoGame sequence.
            ExecuteSequence(DoGame());
        }

        private IEnumerable<IOperation> DoGame()
        {
            // OnLevelComplete runs only after MainGameSequence returns, which happens when
            // IsComplete turns true.
            yield return BasicOps.SubSequence(MainGameSequence());
            OnLevelComplete();
        }

        private IEnumerable<IOperation> MainGameSequence()
        {
            // Spawns four opening enemies through a CloseSpawner, passing 400f as its last
            // argument.
            CloseSpawner spawner = new CloseSpawner(this, new RobotFactory(this), new FlockingAIFactory(), 400f);
            List<Mobile> mobiles = spawner.CreateMobiles(4);
            foreach (Mobile mobile in mobiles)
            {
                Enemies.Add(mobile);
            }
            while (!IsComplete)
            {
                // The enemy cap is min(10 x Difficulty, 50): 10 at the start, 30 at 60 s, and 50
                // from 120 s on. At or above the cap the idle strategy runs.
                if (Enemies.Count < (int)System.Math.Min(10 * Difficulty, 50))
                {
                    currentStrategy = null;
                }
                else
                {
                    currentStrategy = idleStrategy;
                }

                // The count is checked before the one-second wait, so the choice below follows the
                // enemy count from before the wait.
                yield return BasicOps.Wait(1f);

                if (currentStrategy == null)
                {
                    // timeSinceRest grows in OnUpdate. Once it passes timeTillRest, one idle round
                    // runs and the next rest interval grows by half: 20, then 30, then 45.
                    if (timeSinceRest > timeTillRest)
                    {
                        currentStrategy = idleStrategy;
                        timeSinceRest = 0;
                        timeTillRest *= 1.5f;
                    }
                    else
                    {
                        // Weighted choice: basic 60%, close 20%, random 10%, boss 10%.
                        double level = Random.NextDouble();
                        if (level < 0.6)
                        {
                            currentStrategy = basicStrategy;
                        }
                        else if (level < 0.8)
                        {
                            currentStrategy = closeStrategy;
                        }
                        else if (level < 0.9)
                        {
                            currentStrategy = randomStrategy;
                        }
                        else
                        {
                            currentStrategy = bossStrategy;
                        }
                    }
                }
                // The strategy's Tick sequence runs to its end before the loop checks IsComplete
                // again.
                yield return BasicOps.SubSequence(currentStrategy.Tick());

            }
        }

        private IStrategy GetNewStrategy()
        {
            return new BasicStrategy(this);
        }

        protected override void OnDraw(GameEngineTime time)
        {
            // Counts drawn frames; OnUpdate turns the count into a per-second figure.
            this.frames++;
            base.OnDraw(time);
        }

        #region ZoomUI Navigation

        public override void UpdateScore()
        {

        }

        // Verification of touch ordering
        private List<int> _touchCaptures = new List<int>();

        // Updated in touch callback
        private Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);


            // Touches are ignored while paused, after completion, or when the upgrade HUD consumed
            // the event. Only touches stored here can later move or aim.
            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                this._touchBegins[id] = position;
                this._touchLocations[id] = position;
                // Compares squared distance with 64*64 = 4096 to avoid a square root. Only a touch
                // starting inside the 64 px d-pad circle can take the move slot.
                float dist = (position - firstOrigin).LengthSquared();
                if (!firstTouch.HasValue && dist <= 64 * 64)
                {
                    firstTouch = id;
                    dpad.StrokeColor = Color.Red * 0.1f;
                }
                else if (!secondTouch.HasValue)
                {
                    secondTouch = id;
                }
            }

            // Cleared after every callback, so a HUD hit only blocks the event that set it.
            UpgradeHudHandledInput = false;
        }


        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                // Only ids stored in OnTouchBegin are updated, so a touch that began while paused
                // or on the HUD never starts steering later.
                if (this._touchLocations.ContainsKey(id))
                {
                    this._touchLocations[id] = position;
                }
            }

            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            // Slots are freed even while paused or complete, so a finger lifted during a pause
            // does not stay held.
            if (_touchLocations.ContainsKey(id))
            {
                _touchLocations.Remove(id);

                if (firstTouch.HasValue && firstTouch.Value == id)
                {
                    // Freeing the move slot also puts the d-pad stroke back to dim white.
                    firstTouch = null;
                    dpad.StrokeColor = Color.White * 0.1f;
                }
                else if (secondTouch.HasValue && secondTouch.Value == id)
                {
                    secondTouch = null;
                }
            }

            if (!IsPaused && !IsComplete)
            {
                this._touchEnds[id] = position;
                if (this._touchCaptures.Contains(id))
                {
                    this._touchCaptures.Remove(id);
                }
            }
        }
        #endregion
        private int numContinues = 0;
        public void ShowContinueMenu()
        {
            // With the player dead this ends the level at once; OnUpdate calls it on every frame
            // in which the player is not alive.
            if (!player.Alive)
            {
                OnLevelComplete();
            }
        }

        protected Page createContinuePage()
        {
            Page page = new Page(OverlayLayer, "Game Over");
            Group group = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);

            // The cost lambda calls getContinueCost each time it runs, so the price reflects
            // numContinues at that moment.
            UpgradeStoreZoomUIButton continueButton = TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(
                OverlayLayer,
                "shooter_continue",
                () => { return getContinueCost(); },
                TaptitudeGame.ZoomUiBuilder.CreditIcon,
                null,
                () =>
                {
                    // Buying a continue revives the player at the origin, forces a re-index,
                    // removes every enemy and bumps numContinues so the next one costs more.
                    player.Ressurect();
                    player.Position = Vector2.Zero;
                    spatialIndex.Update(player, true);
                    enemies.Clear();
                    ++numContinues;
                    SoundInterface.PlaySoundEffect("Sounds\\LevelUp");
                    page.ZoomUI.Close();
                }
            );

            continueButton.Text = "Continue";
            group.AddItem(continueButton);

            SuperSubpageButton endGameButton = new SuperSubpageButton(OverlayLayer, "End Game", TaptitudeGame.ZoomUIFont) { HideArrow = true };
            endGameButton.Pressed += (s, e) =>
                {
                    // Closing the page goes through OnZoomUIExit, which ends the level if the
                    // player is still dead.
                    page.ZoomUI.Close();
                };
            group.AddItem(endGameButton);

            page.AddGroup(group);
            return page;
        }

        protected int getContinueCost()
        {
            int cost = 0;
            int continueLevel = numContinues;
            // The first continue costs 2, and later ones cost 5 per continue already used, capped
            // at 25: 5, 10, 15, 20, then 25 from the fifth on.
            if (continueLevel == 0)
            {
                cost = 2;
            }
            else
            {
                cost = System.Math.Min(25, numContinues * 5);
            }
            return cost;
        }

        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            // Checked before the base call so that closing the menu while dead ends the level.
            if (!player.Alive)
            {
                OnLevelComplete();
            }
            base.OnZoomUIExit(sender, e);
        }

        public override void OnPhoneDeactivated()
        {
            base.OnPhoneDeactivated();

            // Drops all touch state and frees both slots so no touch stays held when the game
            // resumes.
            _touchBegins.Clear();
            _touchEnds.Clear();
            _touchCaptures.Clear();
            _touchLocations.Clear();
            firstTouch = null;
            secondTouch = null;
            // The null check covers deactivation before LoadLevel has created the d-pad.
            if (dpad != null)
            {
                dpad.StrokeColor = Color.White * 0.1f;
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);
            if (!IsPaused && !IsComplete)
            {
                // _elapsedTime counts real game seconds. timeSinceRest instead adds
                // ElapsedTimeScale each frame.
                _elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;
                timeSinceRest += ElapsedTimeScale;

                // Awards one point per 0.1 s while alive, at most one per frame. After a 0.35 s
                // frame with scoreAt at 0.1, one point is given and scoreAt becomes 0.2, so later
                // frames catch up.
                if (player.Alive && scoreAt <= _elapsedTime)
                {
                    scoreAt += scoreEvery;
                    this.AddScore(1);
                }

                // Once a full second of milliseconds has built up, the frame count is shown and
                // both counters reset.
                this.time += time.ElapsedGameTime.TotalMilliseconds;
                if (this.time >= 1000.0)
                {
                    if (fpsSprite != null)
                    {
                        fpsSprite.Text = "" + frames + " FPS";
                    }
                    frames = 0;
                    this.time = 0;
                }

                if (firstTouch.HasValue && _touchLocations.ContainsKey(firstTouch.Value))
                {
                    Vector2 relative = _touchLocations[firstTouch.Value] - firstOrigin;
                    // The squared length must exceed 64, so the touch must be more than 8 px from
                    // the d-pad centre; that is a small dead zone.
                    if (relative.LengthSquared() > 64f)
                    {
                        player.Move(MathUtils.GetAngle(relative));
                    }
                }
                else
                {
                    // With no move touch the player stops, but aim has no such branch, so the last
                    // aim direction stays.
                    player.Stop();
                }

                if (secondTouch.HasValue && _touchLocations.ContainsKey(secondTouch.Value))
                {
                    Vector2 relative = _touchLocations[secondTouch.Value] - secondOrigin;
                    if (relative.LengthSquared() > 64f)
                    {
                        player.Aim(MathUtils.GetAngle(relative));
                    }
                }

                // Allies, loot and enemies update before the index refreshes, so bullets and
                // explosions run against the new positions.
                Allies.Update(time, null);
                Loot.Update(time, null);
                Enemies.Update(time, null);
                spatialIndex.Update();
                Bullets.Update(time);
                Explosions.Update(time);

                // Offsets the mob layer so the player sits at screen centre. A player at (100,-50)
                // gives an offset of (140,450).
                spatialIndex.Position = new Vector2(240f, 400f) - player.Position;

                // Death takes priority over the timer. Either case ends the level, directly or
                // through ShowContinueMenu.
                if (!player.Alive)
                {
                    ShowContinueMenu();
                }
                else if (_timeLeft <= TimeSpan.Zero)
                {
                    OnLevelComplete();
                }

                // Width scales with Life and the bar is centred at half its width, so it stays
                // anchored to the left edge. A Life of 0.5 gives a 240 px bar centred at x=120 and
                // y=793.
                lifeSprite.Width = 480f * player.Life;
                lifeSprite.Position = new Vector2(lifeSprite.Width / 2, 800 - lifeSprite.Height / 2);

                // The shield bar works the same way, 8 px high and centred at y=796 over the life
                // bar.
                shieldSprite.Width = 480f * player.Shield;
                shieldSprite.Position = new Vector2(shieldSprite.Width / 2, 800 - shieldSprite.Height / 2);
            }
            else if (IsComplete)
            {
                // After completion five particles appear at random points on screen each frame.
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(ForegroundLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
                }
            }

            // Begin and end positions last a single frame, but _touchLocations persists until
            // OnTouchEnd.
            this._touchBegins.Clear();
            this._touchEnds.Clear();
        }

        /// <summary>
        /// Time since the last rest round, and the threshold for the next one, which
        /// MainGameSequence raises by 1.5x each time.
        /// </summary>
        private float timeSinceRest = 0;
        private float timeTillRest = 20;

        private ShooterContent shooterContent = new ShooterContent();

        private IStrategy currentStrategy;
        private IStrategy idleStrategy;
        private IStrategy basicStrategy;
        private IStrategy randomStrategy;
        private IStrategy closeStrategy;
        private IStrategy bossStrategy;

        protected RobotManager robots;
        protected BulletManager bullets;
        protected ExplosionManager explosions;
        private SoundInterface soundInterface;
        private TextSprite fpsSprite;
        private int frames;
        private double time;

        private Body player;

        public ScreenLayer ForegroundLayer { get; set; }
        private ScreenLayer MobLayer { get; set; }

        /// <summary>
        /// Public so strategies and other code given this screen can share one generator.
        /// </summary>
        public Random Random = new Random();

        private Body.BodyType playerBody;
        private Head.HeadType playerHead;

        /// <summary>
        /// The level starts with one minute; each TimerLoot adds 15 seconds, and OnUpdate ends the
        /// level once it is zero or less.
        /// </summary>
        private TimeSpan _timeLeft = TimeSpan.FromMinutes(1);
        private float _elapsedTime;

        private TaptitudeRectangleSprite lifeSprite;
        private TaptitudeRectangleSprite shieldSprite;

        private TaptitudeCircleSprite dpad;
        private SpatialSpriteIndex spatialIndex;

        private MobileList enemies;
        private MobileList allies;
        private MobileList loot;

        private Boolean powerupHealth;
        private Boolean powerupShield;
        private Boolean powerupMagnet;

        private Boolean gameOver;

        /// <summary>
        /// The d-pad centre, 128 px above the bottom edge at (240,672). The aim origin is the
        /// screen centre.
        /// </summary>
        private Vector2 firstOrigin = new Vector2(240, 800 - 128);
        private Vector2 secondOrigin = new Vector2(240, 400);


        /// <summary>
        /// Touch ids holding the move and aim slots; null means the slot is free.
        /// </summary>
        private int? firstTouch;
        private int? secondTouch;

        /// <summary>
        /// Time at which the next survival point is due, and the step added after each award.
        /// </summary>
        private float scoreAt = 0.1f;
        private float scoreEvery = 0.1f;
    }
}
