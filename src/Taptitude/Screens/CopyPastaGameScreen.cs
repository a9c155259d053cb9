/*
 * A game screen that shows the upgrade inventory in a vertically centered HUD and adds three
 * overlay layers when the level loads. On activation it runs an operation sequence that waits five
 * seconds and then completes the level. Loot collected before completion turns into bonus coins at
 * fixed rates or into an upgrade reward, while the score is held at zero. Touch handlers record
 * begin, current and end positions per touch id unless the screen is paused, complete or the HUD
 * took the input. Each update clears the begin and end maps, and phone deactivation clears all
 * touch state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Screens;
using MiveNix;
using MiveNix.Graphics;
using Taptitude.Sprites;
using MiveNix.Core;
using Taptitude.Descriptors;
using Taptitude.Upgrades;
using MiveNix.Layout;
using System.IO.IsolatedStorage;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class CopyPastaGameScreen : TaptitudeGameScreen
    {
        #region Public Methods

        public CopyPastaGameScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Turns on the inherited HUD's inventory and stacks its items vertically, centered on
            // the screen's vertical axis.
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
        }

        protected override void SetUpgradeHudMargin()
        {
            base.SetUpgradeHudMargin();            
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Each overlay is built from the device's presentation parameters and added in this
            // order; ForegroundLayer is the one that receives particles after completion.
            ForegroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            MiddleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            BackgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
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

            // Show Score
            IsScoreEnabled = true;
            ScoreSprite.Position = ScoreSprite.Position;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            // Base loot handling still runs after completion; only the bonus and reward below are
            // skipped.
            if (IsComplete)
                return;

            // First matching type wins: coin 1, dollar 5, stack 25, diamond 100, so two coins and
            // a diamond add 102 bonus coins; any other loot type adds nothing.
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

        protected override void OnActivated()
        {
            base.OnActivated();

            // Starts DoGame on the screen's sequence runner each time the screen is activated.
            ExecuteSequence(DoGame());
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// OnLevelComplete runs only once every operation of the main sequence has finished.
        /// </summary>
        private IEnumerable<IOperation> DoGame()
        {
            yield return BasicOps.SubSequence(MainGameSequence());

            OnLevelComplete();
        }

        private IEnumerable<IOperation> MainGameSequence()
        {
            // The whole round is one five-second wait, so the level completes about five seconds
            // after activation.
            yield return BasicOps.Wait(5.0f);
        }

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }

        public override void UpdateScore()
        {
            // Score stays zero no matter how many coins are collected.
            Score = 0;
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // Touches that begin while paused, complete or over the HUD are never tracked, so
            // their later move events fail the ContainsKey check.
            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                _touchBegins[id] = position;
                _touchLocations[id] = position;
                // A touch becomes the main touch only if no other tracked touch exists when it
                // begins; a second finger never replaces it.
                if (_touchLocations.Count == 1)
                {
                    _mainTouchId = id;
                }
            }
            // The flag is cleared after every begin and move, so it affects only the event it was
            // set for.
            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput && _touchLocations.ContainsKey(id))
            {
                _touchLocations[id] = position;
            }
            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            // Removal runs even while paused or complete, so ended ids never linger in the tracked
            // set.
            if (_touchLocations.ContainsKey(id))
            {
                _touchLocations.Remove(id);
            }
            if (_mainTouchId == id)
            {
                _mainTouchId = -1;
            }

            if (!IsPaused && !IsComplete)
            {
                _touchEnds[id] = position;
                if (_touchCaptures.Contains(id))
                {
                    _touchCaptures.Remove(id);
                }
            }
        } 

        protected override void OnUpdate(GameEngineTime time)
        {
            // Update Sprite Positions and Such
            base.OnUpdate(time);

            // update Elapsed Time
            if (!IsPaused && !IsComplete)
            {
                // Time accumulates only while the round is running.
                _elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;
            }
            else if(IsComplete)
            {
                // After completion, each update adds five particles at random points between (0,0)
                // and (480,800).
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(ForegroundLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
                }
            }


            // Cleared after the base update, so these maps hold only events received since the
            // previous update.
            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        public override void OnPhoneDeactivated()
        {
            base.OnPhoneDeactivated();

            // All touch state is dropped so tracking restarts empty, with no main touch, when the
            // screen is used again.
            _touchBegins.Clear();
            _touchEnds.Clear();
            _mainTouchId = -1;
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }

        #endregion
        #region Private Fields

        private float _elapsedTime;
        private List<int> _touchCaptures = new List<int>();
        private Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        /// <summary>
        /// Current position of each tracked touch, keyed by touch id.
        /// </summary>
        private Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();
        /// <summary>
        /// -1 means no main touch.
        /// </summary>
        private int _mainTouchId = -1;

        #endregion
        #region Private Properties

        private ScreenLayer ForegroundLayer
        {
            get;
            set;
        }

        private ScreenLayer MiddleLayer
        {
            get;
            set;
        }

        private ScreenLayer BackgroundLayer
        {
            get;
            set;
        }
        #endregion

    }
}
