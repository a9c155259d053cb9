/*
 * Defines three tilt-steered modes on RushScreen. InterferenceRushScreen steers one player circle
 * onto a sensor that moves every five seconds while chasers push toward the player or the sensor;
 * a touch scores and moves the sensor, and an expiry without a touch explodes the player and ends
 * the level. LapRushScreen sends the player round four fixed waypoints in order for five laps,
 * scored by elapsed time. MadRushScreen scatters 75 small circles under a sensor whose timer
 * shortens; circles touching it survive each reset, the rest burst, and the level ends once none
 * remain. Interference and Lap read the player as _circleEntities[0].
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Entities;
using Taptitude.Sprites;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Entities;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class InterferenceRushScreen : RushScreen
    {
        /// <summary>
        /// Radius in pixels of both the player and each chaser.
        /// </summary>
        private float _chaserRadius = 25f;
        /// <summary>
        /// Score: counts sensor touches.
        /// </summary>
        private int _convertedWaypoints;
        private TimeSpan _chaserSpawnInterval = TimeSpan.FromMilliseconds(4000);

        /// <summary>
        /// Chasers are made with CreateCircleEntity rather than SpawnCircle, so they are not in
        /// _circleEntities and are never converted or removed by ResetCircles.
        /// </summary>
        private List<TaptitudeCirclePhysicsEntity> _chaserEntites = new List<TaptitudeCirclePhysicsEntity>();
        private TimeSpan _lastChaserSpawnTime;
        private TimeSpan _nextWaypointTime;
        /// <summary>
        /// Null until the first ResetSensor, which happens once _time passes 2 s.
        /// </summary>
        private TaptitudeCircleSprite _sensorCircle;

        public InterferenceRushScreen(ScreenManager manager, Descriptors.LevelDescriptor level) : base(manager, level) { }

        protected enum ChaserType
        {
            ChasePlayer,
            GuardWaypoint,
        }

        /// <summary>
        /// Returns true when any unmarked circle newly overlaps the given sprite during this call.
        /// </summary>
        protected bool CheckWaypoint(TaptitudeCircleSprite waypoint)
        {
            bool fGotHit = false;
            UpdateSensorCollisions(waypoint, (ent) =>
            {
                fGotHit = true;
            });
            return fGotHit;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            // Player: 25 pixels at (1.25, 2.8125) in world units, the only entry of
            // _circleEntities.
            SpawnCircle(_chaserRadius * 1f, new Vector2(80, 180) / 64f);

            // The first chaser always chases the player, since a guard chaser needs _sensorCircle,
            // which does not exist yet.
            SpawnChaser(new Vector2(400, 700) / 64f, ChaserType.ChasePlayer);
        }

        protected void SpawnChaser(Vector2 pos, ChaserType type)
        {
            var newChaser = CreateCircleEntity(_chaserRadius);
            newChaser.TaptitudeSprite.Color = _colorB;
            newChaser.TaptitudeSprite.StrokeColor = _colorA;
            // A chase-player chaser stores a random rotation of up to 22.5 degrees either way in
            // its Tag; UpdateChasers treats a non-null Tag as "target the player" and bends the
            // heading by this matrix. Guard chasers leave Tag null.
            if(type == ChaserType.ChasePlayer)
            {
                var mat = Matrix.CreateRotationZ(MathUtil.RandomFloat((float)-Math.PI/8, (float)Math.PI/8 ));
                newChaser.TaptitudeSprite.Tag = mat;
            }
            // Raises the chaser's density by half, making it heavier than the player at the same
            // radius.
            newChaser.Body.GetFixtureList().SetDensity(newChaser.Body.GetFixtureList().GetDensity() * 1.5f);
            newChaser.Position = pos;
            _chaserEntites.Add(newChaser);
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);
            if (!IsComplete && !IsTransitioning)
            {
                // Two particles per frame trail the player.
                for (int i = 0; i < 2; i++)
                {
                    AddParticle(_sensorLayer, _circleEntities[0].Position, Theme.ParticleColor);
                }

                //spawn a new chaser on the side away from the player
                if(_time - _lastChaserSpawnTime > _chaserSpawnInterval && _chaserEntites.Count < 50)
                {
                    // Chasers spawn every 4 s, up to 50. The player's X is tested against 3.75,
                    // the middle of the width: a player in the right half gets a chaser at (3.75,
                    // 1.5625), otherwise it appears at (3.75, 10.9375). By the first spawn at 4 s
                    // the sensor exists, so a guard chaser has a target.
                    Vector2 spawnPos = new Vector2(240, 700) / 64f;
                    if(_circleEntities[0].Position.X > 3.75f)
                    {
                        spawnPos = new Vector2(240, 100) / 64f;
                    }
                    SpawnChaser(spawnPos, MathUtil.RandomInt(0, 2) == 0 ? ChaserType.ChasePlayer : ChaserType.GuardWaypoint);
                    _lastChaserSpawnTime = _time;
                }

                UpdateChasers();

                // Touching the sensor scores and replaces it at once; the collision has just
                // marked the player, so the ResetCircles inside ResetSensor spares it.
                UpdateSensorCollisions(_sensorCircle, (ent) => 
                { 
                    ResetSensor(); 
                    _convertedWaypoints++; 
                });

                //if the waypoint is ready to be replaced, replace it
                if (_time.TotalSeconds > 2 && _time >= _nextWaypointTime)
                {
                    // After 2 s, the sensor is replaced whenever its 5 s timer runs out, and the
                    // first call creates it. A later timeout finds the player unmarked, so
                    // ResetCircles removes it and the level ends.
                    ResetSensor();
                }

                // Shows the whole-seconds part of the time left, e.g. 4.7 s left shows 4.
                if(_sensorCircle != null)
                    _sensorCircle.Text = (_nextWaypointTime - _time).Seconds.ToString();

            }
        }

        void UpdateChasers()
        {
            // Impulse strength applied per update to every chaser.
            var desiredVel = 0.09375f;
            foreach(var chaser in _chaserEntites)
            {
                Vector2 dir = Vector2.Zero;
                //move towards either the player, or the guarded waypoint based on the tag
                if(chaser.TaptitudeSprite.Tag != null)
                {
                    // Unit vector toward the player, rotated by the chaser's stored matrix.
                    dir = (_circleEntities[0].Position - chaser.Position);
                    dir.Normalize();
                    dir = Vector2.Transform(dir, (Matrix)chaser.TaptitudeSprite.Tag);
                }
                else
                {
                    // Guard chasers head for the current sensor.
                    dir = (_sensorCircle.Position - chaser.Position);
                    dir.Normalize();
                }
                dir *= desiredVel;
                // Each chaser gets its steering impulse plus an impulse of gravity/300 against
                // world gravity (0.3 for a gravity of 90), which lessens how much tilt moves it.
                chaser.Body.ApplyLinearImpulse(dir, Microsoft.Xna.Framework.Vector2.Zero);
                //gravity anti-gravity
                chaser.Body.ApplyLinearImpulse(-PhysicsManager.World.Gravity/300, Microsoft.Xna.Framework.Vector2.Zero);
            }
        }

        protected void ResetSensor()
        {
            // kill is true only when a sensor already existed, so the first call creates a sensor
            // without exploding circles.
            bool kill = false;
            if (_sensorCircle != null)
            {
                kill = true;
                _sensorCircle.Explode(ClockManager, 8);
            }

            float size = 80;

            // The sensor is 80 pixels until more than six resets have happened, then shrinks 2.5
            // pixels per extra reset to a floor of 40; e.g. 10 resets give 70.
            int resetCutOff = 6;
            if (_resetCount > resetCutOff)
            {
                size = Math.Max(40, size - (_resetCount - resetCutOff) * 2.5f);
            }

            _sensorCircle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
            {
                Radius = size / 64f,
                Color = _colorA,
                StrokeColor = _colorB,
                StrokeThickness = (size / 10) / 64f,
                Text = (_nextWaypointTime - _time).Seconds.ToString(),
                TextScale = new Vector2(0.02f)
            };
            
            // Picks random positions inside the play area, keeping an extra 80 pixels clear at the
            // top, until the sensor no longer overlaps the player or 101 tries are used.
            int tries = 100;
            do
            {
                _sensorCircle.Position = new Vector2(MathUtil.RandomFloat(size, 480 - size) / 64f, MathUtil.RandomFloat(size + 80, 800 - size) / 64f);
                tries--;
            }
            while (((_sensorCircle.Position - _circleEntities[0].Position).Length() < _sensorCircle.Radius + _circleEntities[0].Radius) && tries >= 0);
            // The next forced replacement is 5 s from now.
            _nextWaypointTime = _time + TimeSpan.FromSeconds(5.0);

            if (kill)
            {
                ResetCircles();
            }


            // With the player gone, the level ends, the chasers burst and the new sensor is never
            // shown.
            if(_circleEntities.Count == 0)
            {
                OnLevelComplete();
                ExplodeBalls(_chaserEntites);
            }
            else
                _sensorLayer.SpriteManager.Root.Children.Add(_sensorCircle);

        }

        public override void UpdateScore()
        {
            Score = _convertedWaypoints;
        }
    }
    
    public class LapRushScreen : RushScreen
    {
        /// <summary>
        /// Index of the waypoint that must be touched next.
        /// </summary>
        int _curWayPoint = 0;
        int _lapsComplete = 0;

        /// <summary>
        /// Four waypoints in visiting order; only the current one is shown at full colour.
        /// </summary>
        List<TaptitudeCircleSprite> _waypoints = new System.Collections.Generic.List<TaptitudeCircleSprite>();

        public LapRushScreen(ScreenManager manager, Descriptors.LevelDescriptor level) : base(manager, level) { }

        /// <summary>
        /// Returns true when the player, if unmarked, overlaps the waypoint; a hit also recolours
        /// the player to the waypoint's colours.
        /// </summary>
        protected bool CheckWaypoint(TaptitudeCircleSprite waypoint)
        {
            bool fGotHit = false;
            UpdateSensorCollisions(waypoint, (ent) =>
            {
                fGotHit = true;
            });
            return fGotHit;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            float size = 20f;

            // Player: 20 pixels at (3.75, 2.5); it must exist before SpawnWaypoints, which copies
            // its colours.
            SpawnCircle(size, new Vector2(240, 160) / 64f);

            SpawnWaypoints();
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (!IsComplete && !IsTransitioning)
            {
                for (int i = 0; i < 2; i++)
                {
                    AddParticle(_sensorLayer, _circleEntities[0].Position, Theme.ParticleColor);
                }

                // Displays the lap in progress, one more than the laps done.
                ReasonText.Text = "Lap:  " + (_lapsComplete + 1).ToString();
                if (CheckWaypoint(_waypoints[_curWayPoint]))
                {
                    // Clears the mark at once so the player can trigger the next waypoint; no
                    // ResetCircles runs in this mode.
                    _circleEntities[0].TaptitudeSprite.Tag = null;
                    // Touching the last waypoint completes a lap and wraps to the first, shrinking
                    // every waypoint by 0.125 units (8 pixels): 60 pixels is 0.9375 at first and
                    // 0.4375 after four laps.
                    bool nextIsStart = _curWayPoint == (_waypoints.Count - 1);
                    if (nextIsStart)
                    {
                        _lapsComplete++;
                        foreach (var w in _waypoints)
                        {
                            w.Radius -= 0.125f;
                        }
                    }

                    // The reached waypoint dims and the next one brightens, keeping one bright at
                    // a time.
                    DimWaypoint(_waypoints[_curWayPoint]);
                    _curWayPoint = nextIsStart ? 0 : _curWayPoint + 1;
                    UnDimWaypoint(_waypoints[_curWayPoint]);
                }

                // Five laps end the level and burst all waypoints.
                if (_lapsComplete >= 5)
                {
                    OnLevelComplete();
                    foreach (var w in _waypoints)
                        w.Explode(ClockManager, 8);
                }
            }

            // Base runs last, so this frame's time is added to _time after the lap check.
            base.OnUpdate(time);
        }

        protected void SpawnWaypoints()
        {

            float size = 60;

            var s1StrokeColor = _circleEntities[0].TaptitudeSprite.StrokeColor;
            var s1FillColor = _circleEntities[0].TaptitudeSprite.Color;
            // Even indices swap fill and stroke, so neighbouring waypoints alternate colours.
            for (int i = 0; i < 4; i++)
            {
                var waypoint = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                {
                    Radius = size / 64f,
                    Color = i % 2 == 0 ? s1StrokeColor : s1FillColor,
                    StrokeColor = i % 2 == 0 ? s1FillColor : s1StrokeColor,
                    StrokeThickness = (size / 10) / 64f,
                    Text = (i + 1).ToString(),
                    TextScale = new Vector2(0.02f)
                };
                _waypoints.Add(waypoint);
                _sensorLayer.SpriteManager.Root.Children.Add(waypoint);
                // Only the first waypoint starts bright. The pixel positions (110,210), (110,670),
                // (370,670), (370,210) form a rectangle visited in that order.
                switch (i)
                {
                    case 0:
                        waypoint.Position = new Vector2(110, 210) / 64f;
                        break;
                    case 1:
                        DimWaypoint(waypoint);
                        waypoint.Position = new Vector2(110, 670) / 64f;
                        break;
                    case 2:
                        DimWaypoint(waypoint);
                        waypoint.Position = new Vector2(370, 670) / 64f;
                        break;
                    case 3:
                        DimWaypoint(waypoint);
                        waypoint.Position = new Vector2(370, 210) / 64f;
                        break;
                }
            }
        }

        public override void UpdateScore()
        {
            // Score is elapsed play time in milliseconds, so a run finished in 95 s scores 95000.
            Score = (float)_time.TotalMilliseconds;
        }
    }
    
    public class MadRushScreen : RushScreen
    {
        /// <summary>
        /// Score: number of conversions.
        /// </summary>
        private int _convertedBallz;

        /// <summary>
        /// Time at which the sensor next moves.
        /// </summary>
        private TimeSpan _nextSpawnTime;

        private TaptitudeCircleSprite _sensorCircle;

        public MadRushScreen(ScreenManager manager, Descriptors.LevelDescriptor level) : base(manager, level) { }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Creates 75 circles of 15 pixels at random spots, x 15 to 465 and y 95 to 785 pixels,
            // added straight to _circleEntities as SpawnCircle would.
            for (int i = 0; i < 75; i++)
            {
                var size = 15f;
                var ent = CreateCircleEntity(size);
                ent.Position = new Vector2(MathUtil.RandomFloat(size, 480 - size) / 64f, MathUtil.RandomFloat(size + 80, 800 - size) / 64f);
                _circleEntities.Add(ent);
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (!IsComplete && !IsTransitioning)
            {
                // Each circle first touching the sensor scores once and is marked to survive the
                // next reset.
                UpdateSensorCollisions(_sensorCircle, (ent) => 
                { 
                    _convertedBallz++; 
                });

                //if the waypoint is ready to be replaced, replace it
                if (_time.TotalSeconds > 2 && _time >= _nextSpawnTime)
                {
                    // From 2 s on, the sensor moves each time its timer runs out; the first call
                    // only creates it.
                    ResetSensor();
                }

                if(_sensorCircle != null)
                    _sensorCircle.Text = (_nextSpawnTime - _time).Seconds.ToString();

                // ResetCircles removes burst circles from the list at once, so this fires right
                // after the last reset that leaves none marked.
                if (_circleEntities.Count == 0)
                    OnLevelComplete();
            }
            base.OnUpdate(time);
        }

        protected void ResetSensor()
        {   
            bool kill = false;
            if (_sensorCircle != null)
            {
                kill = true;
                _sensorCircle.Explode(ClockManager, 8);
                // Swapping the pair flips which colour the next sensor uses: the first sensor
                // fills with _colorB, the second with the original _colorA, and so on. Converted
                // circles keep the colours of the sensor that caught them.
                MathUtil.Swap(ref _colorA, ref _colorB);
            }

            float size = 80;

            // Same size rule as the interference sensor: 80 pixels, shrinking 2.5 per reset after
            // six, with a floor of 40.
            int resetCutOff = 6;
            if (_resetCount > resetCutOff)
            {
                size = Math.Max(40, size - (_resetCount - resetCutOff) * 2.5f);
            }

            _sensorCircle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
            {
                Radius = size / 64f,
                Color = _colorB,
                StrokeColor = _colorA,
                StrokeThickness = (size / 10) / 64f,
                Position = new Vector2(MathUtil.RandomFloat(size, 480 - size) / 64f, MathUtil.RandomFloat(size + 80, 800 - size) / 64f),
                Text = (_nextSpawnTime - _time).Seconds.ToString(),
                TextScale = new Vector2(0.02f)
            };
            _sensorLayer.SpriteManager.Root.Children.Add(_sensorCircle);
            // The timer is 6 s minus 0.25 s per reset, at least 2 s, so 8 resets give 4 s.
            // _resetCount is read before this call's ResetCircles raises it.
            _nextSpawnTime = _time + TimeSpan.FromSeconds(6.0 - Math.Min(4, _resetCount * .25));

            // ResetCircles runs only when a previous sensor existed.
            if (kill)
            {
                ResetCircles();
            }
        }

        public override void UpdateScore()
        {
            Score = _convertedBallz;
        }
    }
}
