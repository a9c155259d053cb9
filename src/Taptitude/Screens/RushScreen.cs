/*
 * Provides the shared base for tilt-controlled circle levels. LoadLevel switches off world
 * gravity, picks the physics step, adds a main layer and a sensor layer on one camera showing a
 * 7.5 by 12.5 world-unit area at 64 pixels per unit, and builds the walls; subclasses call it
 * before spawning, since entities are placed on _mainLayer. While play is active, each update adds
 * to _time and points world gravity along the accelerometer. Circles made through SpawnCircle are
 * tracked in _circleEntities. UpdateSensorCollisions marks the ones that touch a sensor, and
 * ResetCircles explodes every unmarked one and clears the marks on the rest.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Entities;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Entities;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public abstract class RushScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Dimming multiplies colours by this and UnDimWaypoint multiplies by its inverse (4), so
        /// an undim only restores a waypoint that was dimmed once before.
        /// </summary>
        const float c_waypointTransparency = 0.25f;

        protected List<TaptitudeCirclePhysicsEntity> _circleEntities = new List<TaptitudeCirclePhysicsEntity>();

        protected Color _colorA = Theme.CircleColor;

        protected Color _colorB = Theme.SecondaryCircleColor;

        /// <summary>
        /// Sentinel stored in a sprite's Tag to mark a circle converted since the last
        /// ResetCircles; only whether Tag is null is ever checked.
        /// </summary>
        private object _keepAlive = new object();

        protected ScreenLayer _mainLayer;

        /// <summary>
        /// Scale applied to the accelerometer gravity vector: 90 by default, 145 with the BlackHole
        /// upgrade.
        /// </summary>
        protected float _gravityAffect = 90;

        /// <summary>
        /// Counts ResetCircles calls; subclasses use it to shrink their sensor and shorten its
        /// timer.
        /// </summary>
        protected int _resetCount = 0;

        protected ScreenLayer _sensorLayer;

        /// <summary>
        /// Play time, advanced only while the level is neither complete nor transitioning.
        /// </summary>
        protected TimeSpan _time;

        public RushScreen(ScreenManager manager, Descriptors.LevelDescriptor level) : base(manager, level)
        {
            RequiresCalibration = true;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            bool blackHole = inventory.IsUpgradeEnabled("BlackHole", LevelDescriptor.ID);
            // Both branches assign, so a value left by an earlier upgrade state does not carry
            // over.
            if(blackHole)
            {
                _gravityAffect = 145;
            }
            else
            {
                _gravityAffect = 90;
            }
        }

        protected TaptitudeCirclePhysicsEntity CloneEntity(TaptitudeCirclePhysicsEntity e)
        {
            // Radius is kept in world units, so it is scaled back to pixels for SpawnCircle, which
            // divides by 64 again: 0.25 becomes 16 and then 0.25. Tag is copied so a conversion
            // mark survives the clone.
            var newE = SpawnCircle(e.Radius * 64, e.Position);
            newE.TaptitudeSprite.Tag = e.TaptitudeSprite.Tag;
            newE.TaptitudeSprite.Color = e.TaptitudeSprite.Color;
            newE.TaptitudeSprite.StrokeColor = e.TaptitudeSprite.StrokeColor;
            newE.Body.SetLinearVelocity(e.Body.GetLinearVelocity());
            return newE;
        }

        protected TaptitudeCirclePhysicsEntity CreateCircleEntity(float radius)
        {
            var ent = new TaptitudeCirclePhysicsEntity(EntityManager, Box2D.XNA.BodyType.Dynamic, 0.3f, .15f, .5f, ScreenManager.Game.Content);
            // Converts pixels to world units at 64 per unit, e.g. 20 becomes 0.3125.
            ent.Radius = radius / 64f;
            ent.EndInit();
            ent.Layer = _mainLayer;
            EntityManager.Entities.Add(ent);
            (ent.Sprite as TaptitudeCircleSprite).Color = _colorA;
            (ent.Sprite as TaptitudeCircleSprite).StrokeColor = _colorB;
            // Sleeping is turned off so a resting body keeps reacting when tilt changes the world
            // gravity.
            ent.Body.AllowSleeping(false);
            return ent;
        }

        void InitWalls()
        {
            // Walls are sized in world units around a 7.5 by 12.5 play area (480 by 800 pixels).
            // Taking positions as centres, the left and right walls have inner faces at x 0 and
            // 7.5 and the bottom at y 12.5, while the top reaches down to y 1.25, which matches
            // the 80-pixel margin that spawn ranges leave at the top.
            var l = new WallPhysicsEntity(EntityManager);
            l.Size = new Microsoft.Xna.Framework.Vector2(2, 12.5f);
            l.EndInit();
            l.Layer = _mainLayer;
            l.Position = new Microsoft.Xna.Framework.Vector2(-1f, 6.25f);
            EntityManager.Entities.Add(l);
            var r = new WallPhysicsEntity(EntityManager);
            r.Size = new Microsoft.Xna.Framework.Vector2(2, 12.5f);
            r.EndInit();
            r.Layer = _mainLayer;
            r.Position = new Microsoft.Xna.Framework.Vector2(8.5f, 6.25f);
            EntityManager.Entities.Add(r);
            var t = new WallPhysicsEntity(EntityManager);
            t.Size = new Microsoft.Xna.Framework.Vector2(7.5f, 2);
            t.EndInit();
            t.Layer = _mainLayer;
            t.Position = new Microsoft.Xna.Framework.Vector2(3.75f, 0.25f);
            EntityManager.Entities.Add(t);
            var b = new WallPhysicsEntity(EntityManager);
            b.Size = new Microsoft.Xna.Framework.Vector2(12.5f, 2);
            b.EndInit();
            b.Layer = _mainLayer;
            b.Position = new Microsoft.Xna.Framework.Vector2(3.75f, 13.5f);
            EntityManager.Entities.Add(b);
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            bool hasHackSpeed = ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.SixtyFPS);
            // With the SixtyFPS feature the step is halved to 1/120 second.
            PhysicsManager.TimeStep = hasHackSpeed ? (1f / 60f) * 0.5f : (1f / 60f);

            // Stays zero until UpdateGravity runs on the first active update.
            PhysicsManager.World.Gravity = new Microsoft.Xna.Framework.Vector2(0, 0);

            var cameraManager = CameraManager.CreateBasic(ScreenManager.Game.GraphicsDevice.PresentationParameters);

            _mainLayer = AddLayer(cameraManager);

            _sensorLayer = AddLayer(cameraManager);

            var camera = _mainLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;

            // Zoom 64 matches the pixels-per-unit scale; the position works out to (3.75, 6.25),
            // the middle of the 480 by 800 area.
            camera.Zoom = new Microsoft.Xna.Framework.Vector2(64, 64);

            camera.Position = new Microsoft.Xna.Framework.Vector2(240, 400) / 64f;

            InitWalls();
        }

        protected override void OnGotFocus()
        {
            var manager = MiveNix.Util.ServiceCache<MiveNix.Input.IInputManager>.Get(ScreenManager.Game);
            // The accelerometer may be absent; it runs only while the screen has focus.
            if (manager.Accelerometer != null)
                manager.Accelerometer.Start();
            base.OnGotFocus();
        }

        protected override void OnLostFocus()
        {
            var manager = MiveNix.Util.ServiceCache<MiveNix.Input.IInputManager>.Get(ScreenManager.Game);
            if (manager.Accelerometer != null)
                manager.Accelerometer.Stop();
            base.OnLostFocus();
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            // Freezing _time here also freezes any score or countdown derived from it once the
            // level ends.
            if (!IsComplete && !IsTransitioning)
            {
                _time += time.ElapsedGameTime;
                UpdateGravity();
            }
            base.OnUpdate(time);
        }

        protected void ResetCircles()
        {
            _resetCount++;
            //have the circles explode out
            float totalDelay = 0f;
            // Walks backwards because unmarked circles are removed from the list inside the loop.
            for (int i = _circleEntities.Count - 1; i >= 0; i--)
            {
                var ent = _circleEntities[i];
                var s = ent.Sprite as TaptitudeCircleSprite;

                //already marked, continue
                if(s.Tag != null)
                {
                    s.Tag = null;
                    continue;
                }

                _circleEntities.Remove(ent);

                // Scaling an XNA Color scales all four channels, so the circle fades before it
                // bursts.
                s.Color *= 0.35f;
                s.StrokeColor *= 0.35f;
                // Explosions are staggered 0.025 s apart, so the third removed circle goes at 0.05
                // s. The sprite's parent is read before the entity is removed, and the sprite is
                // added back to it so the explosion stays on screen.
                new Timer(ClockManager, totalDelay, true, (se, e) =>
                {
                    var parent = s.Parent;
                    EntityManager.Entities.Remove(ent);
                    parent.Children.Add(s);
                    ent.TaptitudeSprite.Explode(ClockManager, 4);
                });

                totalDelay += 0.025f;
            }
        }

        protected TaptitudeCirclePhysicsEntity SpawnCircle(float radius, Microsoft.Xna.Framework.Vector2 pos)
        {
            var ent = CreateCircleEntity(radius);
            ent.Position = pos;
            _circleEntities.Add(ent);
            return ent;
        }

        protected void UpdateGravity()
        {
            var manager = MiveNix.Util.ServiceCache<MiveNix.Input.IInputManager>.Get(ScreenManager.Game);
            // Without an accelerometer, gravity falls back to Vector3.Up, giving (0, -90) at the
            // default scale; Y is negated when copied into the 2D world.
            var g = Microsoft.Xna.Framework.Vector3.Up;
            if (manager.Accelerometer != null)
                g = manager.Accelerometer.Gravity;
            PhysicsManager.World.Gravity = new Microsoft.Xna.Framework.Vector2(g.X, -g.Y) * _gravityAffect;
        }

        protected void UpdateSensorCollisions(TaptitudeCircleSprite sensorCircle, Action<TaptitudeCirclePhysicsEntity> conversionAction)
        {
            // Does nothing for a null sensor. Overlap means the centre distance is below the sum
            // of the radii. Only unmarked circles are handled, so each circle fires the particle,
            // recolour and conversionAction once until ResetCircles clears its mark. The count is
            // read once, so the callback is expected to keep the list's length, as later indices
            // would otherwise pass its end.
            if (sensorCircle != null)
            {
                int circleCount = _circleEntities.Count;
                for (int i = 0; i < circleCount; i++)
                {
                    var circle = _circleEntities[i].Sprite as TaptitudeCircleSprite;
                    if (System.Math.Abs((circle.Position - sensorCircle.Position).Length()) < circle.Radius + sensorCircle.Radius)
                    {
                        if (circle.Tag == null)
                        {
                            AddParticle(_sensorLayer, circle.Position, circle.Color);
                            circle.Tag = _keepAlive;
                            circle.Color = sensorCircle.Color;
                            circle.StrokeColor = sensorCircle.StrokeColor;
                            conversionAction(_circleEntities[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same fade and staggered burst as ResetCircles, but to every entity given,
        /// regardless of marks, and without removing them from the passed list.
        /// </summary>
        protected void ExplodeBalls(List<TaptitudeCirclePhysicsEntity> entities)
        {
            float totalDelay = 0f;
            for (int i = entities.Count - 1; i >= 0; i--)
            {
                var ent = entities[i];
                var s = ent.Sprite as TaptitudeCircleSprite;
                s.Color *= 0.35f;
                s.StrokeColor *= 0.35f;
                new Timer(ClockManager, totalDelay, true, (se, e) =>
                {
                    var parent = s.Parent;
                    EntityManager.Entities.Remove(ent);
                    parent.Children.Add(s);
                    ent.TaptitudeSprite.Explode(ClockManager, 4);
                });

                totalDelay += 0.025f;
            }
        }

        protected void DimWaypoint(TaptitudeCircleSprite waypoint)
        {
            // Multiplies colour, stroke and text by 0.25 on each call, so repeated dims compound.
            waypoint.Color *= c_waypointTransparency;
            waypoint.StrokeColor *= c_waypointTransparency;
            waypoint.TextColor *= c_waypointTransparency;
        }

        protected void UnDimWaypoint(TaptitudeCircleSprite waypoint)
        {
            waypoint.Color *= (1 / c_waypointTransparency);
            waypoint.StrokeColor *= (1 / c_waypointTransparency);
            waypoint.TextColor *= (1 / c_waypointTransparency);
        }
    }
}
