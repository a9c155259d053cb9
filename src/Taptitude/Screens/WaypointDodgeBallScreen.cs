/*
 * Swirl dodge variant whose score counts collected waypoints instead of dodged circles. One green
 * waypoint sits at a random spot and pulses. Touching it bursts and removes it, spawns the next
 * one and adds one to NumBalls, while any other hit goes through the swirl color check.
 */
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
    public class WaypointDodgeBallScreen : SwirlDodgeBallScreen
    {
        private BoundingRect _fullArea = new BoundingRect(new Vector2(0.0f, 50.0f), new Vector2(800.0f, 480.0f));
        private float _waypointRadius = 15.0f;

        public WaypointDodgeBallScreen(MiveNix.Screens.ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            CircleColors = new List<Color>() { Theme.CircleColor };
            MinCircleRadius = 15.0f;
            MaxCircleRadius = 35.0f;
            MinCircleDuration = 2.0f;
            MaxCircleDuration = 4.0f;
            SpawnTime = 1000;
            SpawnDecay = 0.95f;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            CreateWaypointCircle();
        }

        private void CreateWaypointCircle()
        {
            // Insetting the area by the radius keeps the whole waypoint inside it, with centres
            // between (15, 65) and (785, 465).
            Vector2 wpPos = MathUtil.RandomVector2(_fullArea.Min + new Vector2(_waypointRadius), _fullArea.Max - new Vector2(_waypointRadius));
            TaptitudeCircleSprite waypointSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content)
            {
                Color = Color.Green,
                StrokeColor = Color.Yellow,
                StrokeThickness = 4.0f,
                Radius = _waypointRadius,
                Position = wpPos
            };

            // The scale pulses from 1 to 1.5 and back. With RepeatCount at int.MaxValue, it keeps
            // going for the waypoint's lifetime.
            Vector2FromToAnimation wpAnim = new Vector2FromToAnimation(ScreenManager.ClockManager)
            {
                BeginOffset = 3.0,
                From = new Vector2(1.0f),
                To = new Vector2(1.5f),
                AutoReverse = true,
                RepeatCount = int.MaxValue,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = v => waypointSprite.Scale = v,
            };
            wpAnim.Start();

            AddCircle(waypointSprite);
        }

        protected override void OnCircleHit(TaptitudeCircleSprite sprite)
        {
            if (!IsComplete)
            {
                // Waypoints are recognised only by their Green fill, so any circle of that color
                // counts as one. Once the game is complete, every hit is ignored.
                if (sprite.Color == Color.Green)     // waypoint
                {
                    sprite.Explode(ClockManager, 10, 1.0f, 250.0f);
                    RemoveCircle(sprite);

                    CreateWaypointCircle();

                    NumBalls += 1;
                }
                else
                {
                    base.OnCircleHit(sprite);
                }
            }
        }

        /// <summary>
        /// Left empty so dodged circles add nothing to NumBalls.
        /// </summary>
        protected override void OnCircleLeaveScreen(TaptitudeCircleSprite sprite)
        {
            // Note: do nothing
        }        
    }
}
