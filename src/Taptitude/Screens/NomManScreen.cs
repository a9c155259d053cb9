/*
 * Hosts the Nom-Man game inside the shared game screen. It builds the engine on a gameplay layer,
 * picks tap or swipe steering from the enabled upgrades, and turns touches into an input vector
 * that it passes to the engine every frame. The score is read back from the engine, and the
 * engine's GameOver flag completes the level, after which particles are scattered over the UI
 * layer. Loot and pellets add bonus coins at fixed rates for each kind.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MiveNix.Screens;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Descriptors;
using MiveNix.Animation;
using Taptitude.Upgrades;
using Taptitude.Source.Screens.Games.NomMan;
using Taptitude.Sprites;
using Taptitude.Screens.Games.NomMan;

namespace Taptitude.Screens
{
    public class NomManScreen : TaptitudeGameScreen
    {
        NomManEngine engine;
        bool swipeControls;
        /// <summary>
        /// Tap steering is the default until ResetUpgrades reads the enabled upgrades.
        /// </summary>
        bool tapControls = true;
        /// <summary>
        /// Set when a swipe pauses, meaning a move step shorter than 4 pixels. The next longer step
        /// then replaces the input vector instead of adding to it.
        /// </summary>
        bool resetPositionIfMoved;

        Frame joyCenterFrame = default(Frame), joyArrowFrame, joyStickFrame;
        SwipeData swipe;

        Vector2 inputVector = Vector2.Zero;
        Vector2 lastPosition = Vector2.Zero;
        /// <summary>
        /// Id of the touch being followed, or -1 when there is none. Only this touch feeds swipe
        /// moves.
        /// </summary>
        int _touchID = -1;

        ScreenLayer UILayer { get; set; }
        ScreenLayer GameplayLayer { get; set; }

        public NomManScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = MiveNix.Layout.Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Bottom;

            BackgroundOpacityMultiplier = 0.5f;
        }

        public override string GetBackgroundImageAsset()
        {
            return null;
        }

        protected override bool NeedsBackgroundCulling
        {
            get
            {
                return false;
            }
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // The UI layer receives the completion particles; the gameplay layer holds the engine.
            UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            GameplayLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            engine = new NomManEngine(this);
            // Tap input subtracts this offset, so the engine's position matters for steering as
            // well as for drawing.
            engine.Position = new Vector2(240, 400);
            GameplayLayer.SpriteManager.Root.Children.Add(engine);
        }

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

            IsScoreEnabled = true;

            ScoreSprite.Position = ScoreSprite.Position;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            // If both schemes are enabled, the swipe branch in OnTouchBegin wins. If neither is
            // enabled, tap is forced so there is always a way to steer.
            swipeControls = EnabledUpgrades.ContainsKey(NomManUpgrades.SwipeGesture);
            tapControls = EnabledUpgrades.ContainsKey(NomManUpgrades.TapGesture);
            if (!swipeControls && !tapControls)
            {
                tapControls = true;
            }

            // Tells the engine whether the 1-Up upgrade is active.
            engine.SetUpgradeLife(EnabledUpgrades.ContainsKey(NomManUpgrades.OneUpUpgrade));
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            // A coin pays 1, a dollar 5, a dollar stack 25 and a diamond 100, while upgrade loot
            // grants its reward instead. Nothing is counted once the level is complete.
            if (!IsComplete)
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

        public void AwardPellet(Sprite pelletSprite)
        {
            // White pellets pay 100 bonus coins; a pellet of any other color pays 1.
            if (pelletSprite.Color == Color.White)
            {
                BonusCoins += 100;
            }
            else
            {
                BonusCoins += 1;
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsComplete)
            {
                if (engine != null)
                {
                    engine.Update((float)time.ElapsedGameTime.TotalSeconds, inputVector);
                }

                if (engine.GameOver)
                {
                    OnLevelComplete();
                }
            }
            else
            {
                // Runs every frame after completion, adding one particle at a random point inside
                // the 480 by 800 area.
                AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
            }
        }

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);

            if (!IsComplete && !IsPaused)
            {
                if (swipe != null)
                {
                    swipe.Draw(ScreenManager.DrawingContext);
                }
            }
        }

        public override void UpdateScore()
        {
            // The score is owned by the engine and copied here.
            Score = engine.Score;
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete)
            {
                if (swipeControls)
                {
                    // Each new touch starts a fresh trail and sets the input to zero until the
                    // swipe moves.
                    swipe = new SwipeData();
                    swipe.AddPoint(position);
                    inputVector = Vector2.Zero;
                    lastPosition = position;
                }
                else if (tapControls)
                {
                    // The input is the offset from Nom-Man's screen position to the tap. With
                    // Nom-Man at (250, 400), a tap at (300, 420) gives (50, 20), whose larger
                    // component is horizontal and positive. The vector stays in place after the
                    // finger lifts.
                    Vector2 pos = position - (engine.Position + engine.NomMan.Position);
                    inputVector = pos;
                }

                if (_touchID == -1)
                {
                    _touchID = id;
                }
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete && id == _touchID && swipeControls)
            {
                Vector2 delta = position - lastPosition;
                // A squared length under 16 means a step shorter than 4 pixels. Example: steps (3,
                // 2), then (10, 0), then (5, -20) set the flag, then make the input (10, 0), then
                // (15, -20), whose larger component is vertical.
                if (delta.LengthSquared() < 16)
                {
                    resetPositionIfMoved = true;
                }
                else if (resetPositionIfMoved)
                {
                    resetPositionIfMoved = false;
                    inputVector = delta;
                }
                else
                {
                    inputVector += delta;
                }

                swipe.AddPoint(position);
                lastPosition = position;
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            // Only lifting the tracked touch clears the trail and frees the slot for the next
            // touch.
            if (_touchID == id)
            {
                swipe = null;
                _touchID = -1;
            }
        }
    }
}
