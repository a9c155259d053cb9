/*
 * Runs a 30-second tapping level. Each accepted tap raises the tap count, draws an expanding ring,
 * and may collect or drop loot. The countdown starts only after the first tap. OnUpdate runs it
 * down, records the best taps seen in each window of about one second, and ends the level at zero.
 * With the "InTheZone" upgrade, taps inside an orange circle count twice. With "IceBling",
 * diamonds drop instead of coins. UpdateScore copies the tap count into Score.
 */
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Animation;
using System;
using System.Collections.Generic;
using Taptitude.Descriptors;
using Taptitude.Stats;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public class UltraTapperScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// -1 means no touch is tracked, so only one finger counts at a time; presses made while it
        /// is held down are ignored until it lifts.
        /// </summary>
        private int _touchID = -1;
        public UltraTapperScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {

        }

        public override string GetScoreText()
        {
            // The prompt shows only while the score is zero, which lasts until UpdateScore copies
            // in a nonzero tap count.
            if (Score == 0)
            {
                return "Start Tapping!";
            }
            return base.GetScoreText();
        }

        private StayInsideSprite _stayInsideSprite;
        private Loot _loot;

        ScreenLayer _circleLayer;
        public override void LoadLevel()
        {
            base.LoadLevel();
            // This overlay layer holds the rings, the hot-zone circle, the loot and the
            // end-of-level particles.
            _circleLayer = AddLayer(CameraManager.CreateOverlay(this.ScreenManager.Game.GraphicsDevice.PresentationParameters));
            // Set here but not decremented until the first tap sets _started.
            _timeLeft = TimeSpan.FromSeconds(30);
        }

        private TimeSpan _timeLeft;
        private int _tapCount = 0;
        private bool _started = false;
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
            if (IsComplete == false && IsPaused == false && _touchID == -1)
            {
                // Created on the first accepted tap, and the null check keeps a single instance
                // for the rest of the level.
                if (_stayInsideSprite == null && EnabledUpgrades.ContainsKey("InTheZone"))
                {
                    _stayInsideSprite = new StayInsideSprite(TaptitudeGame.Content, this.ClockManager)
                    {
                        Position = new Vector2(240f, 400f),
                        Radius = 100f,
                        Color = Color.Orange * 0.25f,
                        StrokeColor = Color.Orange * 0.25f,
                        WarningChangeColor = Color.Orange * 0.25f
                    };
                    _circleLayer.SpriteManager.Root.Children.Add(_stayInsideSprite);
                }

                _touchID = id;
                // AddTap counts the tap first, then loot is checked, and the hot zone may add a
                // second count for the same tap.
                AddTap(position);
                HitTestLoot(position);
                HitTestHotZone(position);
            }
        }

        private void HitTestHotZone(Vector2 position)
        {
            if (_stayInsideSprite != null)
            {
                float hotDist = (_stayInsideSprite.Position - position).Length();
                // Example: with the centre at (240,400) and radius 100, a tap at (300,480) is
                // exactly 100 away and still counts, since the test is inclusive.
                if (hotDist <= _stayInsideSprite.Radius)
                {
                    _tapCount++;
                }
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            // Only releasing the tracked touch frees the slot; while complete the id
            // stays held and later taps are ignored.
            if (IsComplete == false && id == _touchID)
            {
                _touchID = -1;
            }
        }

        private void HitTestLoot(Vector2 position)
        {
            // With no loot on screen, a tap can only roll for a new drop, not collect anything.
            if (_loot == null)
            {
                TryDropLoot();
                return;
            }

            float diamondDist = (_loot.Sprite.Position - position).Length();
            // Collection needs a tap strictly within 30 units; the next drop is rolled at once, so
            // a collecting tap can also spawn the next item.
            if (diamondDist < 30)
            {
                _loot.Collect();
                _loot = null;
                TryDropLoot();
            }
        }

        private void TryDropLoot()
        {

            if (_loot == null)
            {
                // Each roll has a 15% chance, so on average a drop appears about every 6 or 7
                // rolls.
                float chance = 0.15f;
                if (MathUtil.RandomBool(chance))
                {
                    // In the 480 by 800 space also used for particles, x stays 30 from each side
                    // and y stays between 100 and 770.
                    var position = MathUtil.RandomVector2(new Vector2(30f, 100f), new Vector2(450f, 770f));
                    bool giveDiamond = EnabledUpgrades.ContainsKey("IceBling");
                    if (giveDiamond)
                    {
                        _loot = new DiamondLoot(this, _circleLayer.SpriteManager.Root, position);
                        _loot.Sprite.Scale = Vector2.One;
                    }
                    else
                    {
                        // The spin is stopped and then started again with this screen's
                        // ClockManager.
                        var coinLoot = new CoinLoot(this, _circleLayer.SpriteManager.Root, position, 0f);
                        (coinLoot.Sprite as CoinSprite).StopSpinning();
                        _loot = coinLoot;
                        _loot.Sprite.Scale = Vector2.One;
                        (coinLoot.Sprite as CoinSprite).BeginSpinning(ClockManager);
                    }

                }
            }
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);
            if (loot is DiamondLoot)
            {
                // A diamond adds 100 bonus coins and a coin adds 8; any other loot type adds
                // nothing here beyond what the base method does.
                BonusCoins += 100;
            }
            else if (loot is CoinLoot)
            {
                BonusCoins += 8;
            }
        }

        private void AddTap(Vector2 position)
        {
            if (IsComplete == false)
            {
                _started = true;

                _tapCount++;
                _tapsPerSecondCount++;
                // Every 10th count gets a thicker, larger bonus ring, and every 50th an even
                // bigger one. When each tap also lands in the hot zone, AddTap sees only every
                // other count: starting from an even count, it then sees only odd numbers, which
                // are never multiples of 10.
                var shouldShowBonus = _tapCount % 10 == 0;
                var shouldShowDoubleBonus = _tapCount % 50 == 0;

                var circle = new CircleSprite()
                {
                    Position = position + MathUtil.RandomCircularVector2(5f, 15f),
                    Radius = MathUtil.RandomFloat(4f, 7f),
                    StrokeThickness = shouldShowBonus ? (shouldShowDoubleBonus ? 5 : 4) : 3,
                    StrokeColor = Theme.CircleStrokeColor,
                    Color = Color.Transparent
                };

                _circleLayer.SpriteManager.Root.Children.Add(circle);

                // Example: a 5-unit ring grows to 75 over 0.5 s; on a 10th count it grows to 150
                // over 0.75 s, and on a 50th to 225 over 1 s. The growth slows toward the end.
                var circleAnim = new FloatFromToAnimation(this.ClockManager)
                {
                    From = circle.Radius,
                    To = circle.Radius * (shouldShowBonus ? (shouldShowDoubleBonus ? 45 : 30) : 15),
                    Duration = shouldShowBonus ? (shouldShowDoubleBonus ? 1 : 0.75) : 0.5,
                    Apply = v => circle.Radius = v,
                    ProgressTransform = ProgressTransforms.Decelerate(2f)
                };

                // Removing the ring when its animation finishes keeps finished rings from piling
                // up in the layer.
                circleAnim.Complete += (s, e) =>
                    {
                        _circleLayer.SpriteManager.Root.Children.Remove(circle);
                    };

                circleAnim.Start();
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {

            if (this.IsComplete == true)
            {
                // After completion, two particles are added per update at random points across the
                // 480 by 800 area.
                AddParticle(_circleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480f, 800f)), Theme.ParticleColor);
                AddParticle(_circleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480f, 800f)), Theme.ParticleColor);
            }

            if (IsComplete == false)
            {
                _tapsPerSecondTime += time.ElapsedGameTime;
                // Only taps counted in AddTap enter this window, not the extra hot-zone counts;
                // the stat is replaced only when the new window beats it.
                if (_tapsPerSecondTime > TimeSpan.FromSeconds(1))
                {
                    ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("TapsPerSecond", _tapsPerSecondCount);
                    _tapsPerSecondTime = TimeSpan.Zero;
                    _tapsPerSecondCount = 0;
                }

                if (_stayInsideSprite != null)
                {
                    _stayInsideSprite.Update(time);
                }

                if (_started)
                {
                    // Before the first tap the clock does not run, so the display stays at 30.00.
                    _timeLeft -= time.ElapsedGameTime;
                }

                if (_timeLeft <= TimeSpan.Zero)
                {
                    // Clamping keeps the text from showing a negative time.
                    _timeLeft = TimeSpan.Zero;
                    OnLevelComplete();
                }
            }

            // This runs on every update, including after completion, with two decimal places.
            ReasonText.Text = _timeLeft.TotalSeconds.ToString("0.00");

            base.OnUpdate(time);
        }

        
        private int _tapsPerSecondCount = 0;
        private TimeSpan _tapsPerSecondTime = TimeSpan.Zero;

        public override void UpdateScore()
        {
            // The score includes the extra counts from hot-zone taps.
            Score = _tapCount;
        }
    }
}
