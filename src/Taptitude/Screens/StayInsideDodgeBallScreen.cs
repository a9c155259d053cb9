/*
 * Swirl dodge variant scored by how long the roller stays wholly inside a moving safe-zone circle,
 * while circles leaving the screen add nothing. The zone is built in LoadLevel and updated each
 * frame before the base update. OnUpdate therefore relies on LoadLevel having run first.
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
    public class StayInsideDodgeBallScreen : SwirlDodgeBallScreen
    {
        private TimeSpan _time;
        private StayInsideSprite _safezoneSprite;

        public StayInsideDodgeBallScreen(MiveNix.Screens.ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            CircleColors = new List<Color>() { Theme.CircleColor };
            MinCircleRadius = 15.0f;
            MaxCircleRadius = 45.0f;
            MinCircleDuration = 2.0f;
            MaxCircleDuration = 4.0f;
            SpawnTime = 1000;
            SpawnDecay = 0.95f;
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


        public override void LoadLevel()
        {
            base.LoadLevel();
            // The zone is added straight to the circle layer's children, not through AddCircle. It
            // starts at the same centre the swirl spawns orbit.
            _safezoneSprite = new StayInsideSprite(ScreenManager.Game.Content, ClockManager)
            {
                Color = Color.White * 0.5f,
                StrokeColor = Theme.SecondaryCircleColor * 0.2f,
                WarningChangeColor = Color.Green * 0.5f,
                Speed = 100.0f,
                StrokeThickness = 4.0f,
                Radius = 120.0f,
                Position = new Vector2(240.0f, 400.0f),
            };
            CircleLayer.SpriteManager.Root.Children.Add(_safezoneSprite);
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            _safezoneSprite.Update(time);

            if (!IsComplete)
            {
                // Inside means the roller's far edge is within the zone: centre distance plus
                // roller radius must be below the zone radius. With zone radius 120 and a roller
                // of radius 20, the centres must be under 100 apart. Time accrues, and particles
                // turn yellow, only while the roller is inside and the game is running.
                if ((RollerSprite.Position - _safezoneSprite.Position).Length() + RollerSprite.Radius < _safezoneSprite.Radius)
                {
                    ParticleColor = Color.Yellow;
                    _time += time.ElapsedGameTime;
                }
                else
                {
                    ParticleColor = Theme.ParticleColor;
                }
            }
            base.OnUpdate(time);
        }

        public override void UpdateScore()
        {
            // Score is the total time spent inside the zone, in milliseconds.
            Score = (float)_time.TotalMilliseconds;
        }

        /// <summary>
        /// Left empty so NumBalls never changes and time alone sets the score.
        /// </summary>
        protected override void OnCircleLeaveScreen(TaptitudeCircleSprite sprite)
        {
            // note: do nothing
        }
    }
}
