/*
 * Spawns circles from points on a ring around (240, 400) and slides each one across to the far
 * side. The spawn angle creeps forward on every spawn, so the stream swirls. When a circle's
 * animation finishes, it is removed, and if the game is still running the OnCircleLeaveScreen hook
 * runs. By default that hook adds the circle to NumBalls, which is the score. Subclasses change
 * colors, sizes, timing and the hook. Hits from circles whose color matches the roller are
 * ignored.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public class SwirlDodgeBallScreen : DodgeBallScreen
    {
        public List<Color> CircleColors { get; set; }
        public int NumBalls { get; set; }

        /// <summary>
        /// Running spawn angle in radians. It only grows, which the rotation matrix handles at any
        /// size.
        /// </summary>
        private float _spawnRotation;

        public SwirlDodgeBallScreen(MiveNix.Screens.ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            CircleColors = new List<Color>() { Theme.CircleColor };
            MinCircleRadius = 15.0f;
            MaxCircleRadius = 35.0f;
            MinCircleDuration = 2.0f;
            MaxCircleDuration = 4.0f;
            SpawnTime = 1000;
            SpawnDecay = 0.9f;
        }

        public override void ResetUpgrades(Upgrades.UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            bool controlFreak = inventory.IsUpgradeEnabled("ControlFreak", LevelDescriptor.ID);
            if (controlFreak)
            {
                RollerPositionBlend = .25f;
            }
            else
            {
                RollerPositionBlend = .10f;
            }
        }

        protected override void OnSpawnTime()
        {
            base.OnSpawnTime();

            int numSpawns = MathUtil.RandomInt(1, 4);

            for (int i = 0; i < numSpawns; i++)
            {
                // Each spawn steps the angle by π/32 to π/16, about 5.6° to 11.25°. The ring
                // radius is 400 + MaxCircleRadius + 40, so it is 475 with a maximum radius of 35.
                _spawnRotation += MathUtil.RandomFloat(MathHelper.Pi / 32.0f, MathHelper.Pi / 16.0f);
                Vector2 spawnPosition = Vector2.Transform(-Vector2.UnitX * (400.0f + MaxCircleRadius + 40.0f), Matrix.CreateRotationZ(_spawnRotation));
                float spawnRadius = MathUtil.RandomFloat(MinCircleRadius, MaxCircleRadius);
                Vector2 start = spawnPosition + new Vector2(240.0f, 400.0f);
                // The end point negates the spawn offset after rotating it by up to π/4. The
                // circle therefore ends on the opposite side, up to 45° from straight across the
                // centre.
                Vector2 end = -Vector2.Transform(spawnPosition, Matrix.CreateRotationZ(MathUtil.RandomFloat(0.0f, MathHelper.Pi / 4.0f))) + new Vector2(240.0f, 400.0f);
                TaptitudeCircleSprite circleSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                {
                    Color = CircleColors[MathUtil.RandomInt(0, CircleColors.Count)],
                    StrokeColor = Theme.CircleStrokeColor,
                    StrokeThickness = 4.0f,
                    Radius = spawnRadius,
                    Position = start,
                };
                AddCircle(circleSprite);
                Vector2FromToAnimation animation = new Vector2FromToAnimation(ClockManager)
                {
                    To = end,
                    From = start,
                    Duration = MathUtil.RandomFloat(MinCircleDuration, MaxCircleDuration),
                    ProgressTransform = ProgressTransforms.Accelerate(2.0f),
                    Apply = v => circleSprite.Position = v
                };
                animation.Start();
                // The circle is removed even after the game ends, but the hook runs only while the
                // game is still going.
                animation.Complete += (s, e) =>
                {
                    RemoveCircle(circleSprite);

                    if (!IsComplete)
                    {
                        OnCircleLeaveScreen(circleSprite);
                    }
                };
            }
        }

        protected virtual void OnCircleLeaveScreen(TaptitudeCircleSprite sprite)
        {
            NumBalls += 1;
        }

        protected override void OnCircleHit(TaptitudeCircleSprite sprite)
        {

            // Only circles colored differently from the roller reach the base hit handling.
            if (sprite.Color != RollerSprite.Color)
            {
                base.OnCircleHit(sprite);
            }
        }

        public override void UpdateScore()
        {
            Score = NumBalls;
        }
    }
}
