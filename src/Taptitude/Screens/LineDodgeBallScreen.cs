/*
 * Runs a dodge level in which rows of twelve circles rise from the bottom, each row with a gap the
 * roller must pass through. Each spawn builds a row at y = 780, blinks it, then slides it to y =
 * -20 over one second and removes it. Rows that finish while the game is still running raise
 * _numLines, which narrows the gap, shortens the blink and is the score. The Bling and IceBling
 * upgrades put coin or diamond loot into the gap slots.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public class LineDodgeBallScreen : DodgeBallScreen
    {
        /// <summary>
        /// _currentLines counts rows spawned and is stored as each circle's Tag. _numLines counts
        /// only rows that finished rising before the game ended.
        /// </summary>
        private int _currentLines;
        private int _numLines;

        public LineDodgeBallScreen(MiveNix.Screens.ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            RollerOffset = new Vector2(0.0f, -300.0f);
            SpawnDecay = 0.92f;
            SpawnTime = 2000;
            RollerPositionBlend = 0.2f;
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            if (ScoreSprite != null)
            {
                Vector2 scoreSpritePos = new Vector2(240.0f, 775.0f);
                ScoreSprite.Position = scoreSpritePos;
            }
        }

        private bool _blingEnabled;
        private bool _iceblingEnabled;

        /// <summary>
        /// ControlFreak raises the roller blend to 0.35. Both branches assign the blend, so a reset
        /// without the upgrade restores 0.20. All upgrade flags are looked up for this level's ID.
        /// </summary>
        public override void ResetUpgrades(Upgrades.UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            _blingEnabled = inventory.IsUpgradeEnabled("Bling", LevelDescriptor.ID);
            _iceblingEnabled = inventory.IsUpgradeEnabled("IceBling", LevelDescriptor.ID);

            bool controlFreak = inventory.IsUpgradeEnabled("ControlFreak", LevelDescriptor.ID);
            if (controlFreak)
            {
                RollerPositionBlend = .35f;
            }
            else
            {
                RollerPositionBlend = .20f;
            }
        }

        protected override void OnSpawnTime()
        {
            base.OnSpawnTime();

            // Difficulty steps up with finished rows, and each later test overrides the earlier
            // ones. For example, _numLines = 12 passes only the first two tests, giving a gap of 3
            // and a blink of 0.03. Past 15 rows the blink takes no time.
            int gapSize = 5;
            float flashDuration = 0.1f;

            if (_numLines > 5)
            {
                gapSize = 4;
                flashDuration = 0.06f;
            }

            if (_numLines > 10)
            {
                gapSize = 3;
                flashDuration = 0.03f;
            }

            if (_numLines > 15)
            {
                gapSize = 2;
                flashDuration = 0.0f;
            }

            // The hole covers slots holePosition through holePosition + gapSize inclusive, so
            // gapSize + 1 slots are open. For example, a gap of 5 starting at 3 opens slots 3 to
            // 8. The bound 12 - gapSize limits how far right the hole can start.
            int holePosition = MathUtil.RandomInt(0, 12-gapSize);

            List<TaptitudeCircleSprite> circleSprites = new List<TaptitudeCircleSprite>();
            List<Loot> coinLoots = new List<Loot>();

            for (int i = 0; i < 12; i++)
            {
                // Slots sit 40 apart from x = 20 to x = 460, and with radius 20 neighbouring
                // circles touch, so the hole is the only way through.
                Vector2 position = new Vector2(20.0f + 40.0f * i, 780.0f);

                Loot loot = null;
                if (i >= holePosition && i <= holePosition + gapSize)
                {
                    // With IceBling, the diamond chance grows linearly from 5% to 20% over the
                    // first 75 finished rows and then stays at 20%. For example, 30 rows gives
                    // 0.05 + 0.15 × 0.4 = 0.11. Without IceBling the chance is zero, so a slot
                    // gets loot only if Bling gives it a coin.
                    float diamondSpawnChance = _iceblingEnabled
                        ? MathHelper.Lerp(0.05f, 0.20f, Math.Min(1.0f, _numLines / 75.0f))
                        : 0.0f;

                    if (MathUtil.RandomFloat(0.0f, 1.0f) < diamondSpawnChance)
                    {
                        // spawn diamond
                        loot = new DiamondLoot(this, CircleLayer.SpriteManager.Root, position);
                        coinLoots.Add(loot);
                        Loot.Add(loot);
                    }
                    else if (_blingEnabled)
                    {
                        // spawn coin
                        loot = new CoinLoot(this, CircleLayer.SpriteManager.Root, position, i * 0.075f);
                        coinLoots.Add(loot);
                        Loot.Add(loot);
                    }

                    continue; // never spawn a circle in a hole
                }

                TaptitudeCircleSprite circleSprite = null;
                circleSprite = new TaptitudeCircleSprite(Content)
                {
                    Color = Theme.CircleColor,
                    StrokeColor = Theme.CircleStrokeColor,
                    StrokeThickness = 2.0f,
                    Radius = 20.0f,
                    Position = position,
                    Tag = _currentLines,
                };

                if (loot == null)
                {
                    AddCircle(circleSprite);
                    circleSprites.Add(circleSprite);
                }
            }

            // Blinks the row's alpha from 1 to 0 and back three times as a warning. At a flash
            // duration of 0 the warning is effectively skipped.
            FloatFromToAnimation fadeInAnimation = new FloatFromToAnimation(ClockManager)
            {
                To = 0.0f,
                From = 1.0f,
                Duration = flashDuration,
                RepeatCount = 3,
                AutoReverse = true,
                ProgressTransform = ProgressTransforms.Accelerate(1.2f),
                Apply = v =>
                {
                    foreach (var circle in circleSprites)
                    {
                        circle.Color = Theme.CircleColor * v;
                        circle.StrokeColor = Theme.CircleStrokeColor * v;
                    }

                    foreach (var loot in coinLoots)
                    {
                        loot.Sprite.Color = Color.White * v;
                    }
                },
            };
            fadeInAnimation.Start();

            // The rise starts only once the blink completes, so the row holds at y = 780 during
            // the warning. Only Y is animated, and each sprite keeps its X.
            fadeInAnimation.Complete += delegate
            {
                FloatFromToAnimation animation = new FloatFromToAnimation(ClockManager)
                {
                    From = 780.0f,
                    To = -20.0f,
                    Duration = 1.0f,
                    ProgressTransform = ProgressTransforms.Accelerate(2.0f),
                    Apply = v =>
                    {
                        foreach (var circle in circleSprites)
                        {
                            circle.Position = new Vector2(circle.Position.X, v);
                        }

                        foreach (var loot in coinLoots)
                        {
                            loot.Sprite.Position = new Vector2(loot.Sprite.Position.X, v);
                        }
                    },
                };
                animation.Start();
                animation.Complete += (sender, e) =>
                {
                    foreach (var circle in circleSprites)
                    {
                        // A circle may already be gone from CircleSprites, so only those still
                        // present are removed.
                        if (CircleSprites.Contains(circle))
                        {
                            RemoveCircle(circle);
                        }

                        foreach (var loot in coinLoots)
                        {
                            Loot.Remove(loot);
                        }
                    }

                    // Rows that finish after the game has ended count toward neither difficulty
                    // nor score.
                    if (!IsComplete)
                    {
                        _numLines += 1;
                    }
                };
            };
            _currentLines += 1;
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);
        }

        public override void UpdateScore()
        {
            Score = _numLines;
        }
    }
}
