/*
 * Throwing Star's entities are built through AddEntity, which finishes them, puts them on
 * _mainLayer and registers them with EntityManager, while each kind is also kept in its own list
 * (_targets, _beams, _blackHoles, _loot, _throwingStars) that OnUpdate walks. Destroy only takes
 * an entity off the screen and out of _velocities, so callers remove it from its list first. Each
 * update counts down the throw block, moves body-less entities, expires or pins stars, breaks hit
 * targets through HitTarget, collects loot touched by flying stars, and lets black holes pull or
 * swallow stars. A single tracked touch throws a star toward the world point where it is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Entities;
using MiveNix.Graphics;
using Taptitude.Entities;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    /// <summary>
    /// Throwing Star's helpers: making and removing targets, beams, black holes and loot, moving
    /// them, throwing stars on touch, and breaking targets the stars hit. Sizes are in world units
    /// (pixels / _scale).
    /// </summary>
    public partial class ThrowingStarScreen
    {
        /// <summary>
        /// Velocities of entities without a physics body; OnUpdate applies them to Position each
        /// frame.
        /// </summary>
        private readonly Dictionary<Entity, Vector2> _velocities = new Dictionary<Entity, Vector2>();

        /// <summary>Set by the Finale; the level ends on the next update.</summary>
        public bool DemandLevelEnd { get; set; }

        /// <summary>
        /// Callers add the entity to its kind's list as well, since OnUpdate works from those lists
        /// rather than from EntityManager.
        /// </summary>
        private T AddEntity<T>(T entity) where T : Entity
        {
            entity.EndInit();
            entity.Layer = _mainLayer;
            EntityManager.Entities.Add(entity);
            return entity;
        }

        /// <summary>Removes the entity from the screen (its body goes with it); the lists keep it.</summary>
        private void Destroy(Entity entity)
        {
            // Dropping the entry stops OnUpdate moving an entity that is gone.
            _velocities.Remove(entity);
            // Removal happens only while IsAlive holds, so an entity destroyed twice, as a target
            // broken before its RemoveAfter timer fires, is not removed again.
            if (entity.IsAlive)
                EntityManager.Entities.Remove(entity);
        }

        private void DestroyBeam(ThrowingStarBeamEntity beam)
        {
            _beams.Remove(beam);
            Destroy(beam);
        }

        private void DestroyBlackHole(ThrowingStarBlackHole blackHole)
        {
            _blackHoles.Remove(blackHole);
            Destroy(blackHole);
        }

        /// <summary>A large (25 px) or small (15 px) target.</summary>
        private ThrowingStarTarget CreateTarget(bool large = false, bool breakable = true)
        {
            // Pixel radius over _scale gives world units: with a _scale of 50, a large target is
            // 0.5 and a small one 0.3.
            var target = AddEntity(new ThrowingStarTarget(EntityManager, TaptitudeGame.Content, (large ? 25f : 15f) / _scale, breakable));
            _targets.Add(target);
            return target;
        }

        /// <summary>The target of a named stream (SpawnStream): the primary stream's is large.</summary>
        private ThrowingStarTarget CreateTarget(string def)
        {
            // Any name other than "Primary", null included, gives a small target.
            return CreateTarget(def == "Primary");
        }

        /// <summary>
        /// One target per letter of the layout (T/B large, t/b small), laid out from origin (px) in
        /// cells of spacing px; other characters leave the cell empty.
        /// </summary>
        private List<ThrowingStarTarget> CreateTargets(string layout, Vector2 origin, float spacing)
        {
            var targets = new List<ThrowingStarTarget>();
            // Trailing '\r' is trimmed, so layouts written with either line ending place targets
            // in the same cells.
            var rows = layout.Split('\n').Select(r => r.TrimEnd('\r')).ToArray();
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                {
                    char c = rows[y][x];
                    // For "t T t" at (120, 250) with spacing 60, the letters at x 0, 2 and 4 give
                    // a small target at 120, a large one at 240 and a small one at 360 px; spaces
                    // are skipped but still advance x.
                    if ("TtBb".IndexOf(c) < 0)
                        continue;
                    var target = CreateTarget(char.IsUpper(c));
                    target.Position = (origin + new Vector2(x, y) * spacing) / _scale;
                    targets.Add(target);
                }
            return targets;
        }

        private ThrowingStarBeamEntity CreateBeam(float width, float height, ThrowingStarBeamType type)
        {
            // A kinematic body moves only by the velocity it is given and is not pushed by
            // collisions.
            var beam = AddEntity(new ThrowingStarBeamEntity(EntityManager, BodyType.Kinematic, 1f, 1f, 0f, this) { Width = width, Height = height, Type = type });
            _beams.Add(beam);
            return beam;
        }

        private ThrowingStarBlackHole CreateBlackHole(float radius)
        {
            var hole = AddEntity(new ThrowingStarBlackHole(EntityManager, TaptitudeGame, ClockManager, TaptitudeGame.Content) { Radius = radius, IsActive = true });
            _blackHoles.Add(hole);
            return hole;
        }

        private LootEntity CreateTimerLoot()
        {
            return CreateLoot(new TimerLoot(this, null, Vector2.Zero));
        }

        private LootEntity CreateExplosionLoot()
        {
            return CreateLoot(new ExplosionLoot(this, null, Vector2.Zero));
        }

        private LootEntity CreateLoot(Loot loot)
        {
            var entity = AddEntity(new LootEntity(EntityManager, loot));
            // The loot's scale is divided by _scale like the pixel sizes above.
            entity.Scale /= _scale;
            _loot.Add(entity);
            return entity;
        }

        /// <summary>Moves a body-less entity by hand each update; a body gets the velocity itself.</summary>
        private void SetVelocity(Entity entity, Vector2 velocity)
        {
            // For a body-less entity a velocity of (0, 2) at a frame of 0.016 s moves it 0.032 per
            // update.
            var physics = entity as PhysicsEntity;
            if (physics != null)
                physics.Body.SetLinearVelocity(velocity);
            else
                _velocities[entity] = velocity;
        }

        private Clock StartMoveToAnimation(Entity entity, Vector2 to, float duration = 1f, float delay = 0f)
        {
            // The start point is read now, so the move begins wherever the entity stands when this
            // is called.
            var from = entity.Position;
            return StartAnimation(new Vector2FromToAnimation(ClockManager) { From = from, To = to, Duration = duration, BeginOffset = delay, Apply = v => entity.Position = v });
        }

        private Clock StartRotateToAnimation(Entity entity, float rotation, float duration)
        {
            return StartAnimation(new FloatFromToAnimation(ClockManager) { From = entity.Rotation, To = rotation, Duration = duration, Apply = v => entity.Rotation = v });
        }

        private Clock StartAnimation(Clock clock)
        {
            // Tracked until it completes, so StopAnimations can halt every running move or
            // rotation.
            _animations.Add(clock);
            clock.Complete += (s, e) => _animations.Remove(clock);
            clock.Start();
            return clock;
        }

        private void StopAnimations()
        {
            // A copy is walked so Complete handlers removing clocks cannot change the list
            // mid-loop; Clear then drops any left.
            foreach (var a in _animations.ToList())
                a.Stop();
            _animations.Clear();
        }

        /// <summary>Takes the entity away after the time, flying it out first when asked.</summary>
        private Timer RemoveAfter(Entity entity, float removeAfterTime, bool flyOut)
        {
            // List.Remove of a null from a failed cast finds nothing, so a target or a loot leaves
            // only its own list.
            return new Timer(ClockManager, removeAfterTime, true, (s, e) =>
            {
                _targets.Remove(entity as ThrowingStarTarget);
                _loot.Remove(entity as LootEntity);
                if (!flyOut)
                {
                    Destroy(entity);
                    return;
                }
                // Already out of the lists, the entity can no longer be hit or collected while it
                // flies out; Destroy waits for the animation.
                var a = GetFlyInOutAnimation(entity, false, 0);
                a.Complete += (s2, e2) => Destroy(entity);
                a.Start();
            });
        }

        /// <summary>Flies both groups in at once; the name labels the group only.</summary>
        private void SpawnOnce(string name, IEnumerable<ThrowingStarTarget> first, IEnumerable<ThrowingStarTarget> second)
        {
            // Both groups are concatenated and flown in together by one parallel step.
            ExecuteSequence(new[] { BasicOps.Parallel(FlyInOutObjects(first.Concat(second), true)) });
        }

        private void SpawnOnce(string name, ThrowingStarTarget first, IEnumerable<ThrowingStarTarget> second)
        {
            SpawnOnce(name, new[] { first }, second);
        }

        private IOperation WaitSecondsOrUntilNoTargetsLeft(float seconds)
        {
            // Ends after the seconds or as soon as no target is left in _targets.
            return OperationHelper.WaitSecondsOrPredicate(seconds, () => _targets.Count == 0);
        }

        /// <summary>After the operation, Velranex throws a star at the point.</summary>
        private IOperation ThrowReadyStar(IOperation before, Vector2 aim)
        {
            // ReadyThrow clears the block first, so the scripted throw happens even right after
            // the player's.
            return before.Then(BasicOps.Action(() => { ReadyThrow(); ThrowStar(aim); }));
        }

        private void ReadyThrow()
        {
            _throwingStarBlockedRemaining = TimeSpan.Zero;
            // Clearing the tracked touch means a finger still down throws nothing when lifted.
            _touchId = -1;
        }

        /// <summary>Velranex swells over the last second.</summary>
        private void StartFinale()
        {
            // Kept in _animations, so StopAnimations can cut the swell short.
            StartAnimation(new FloatFromToAnimation(ClockManager) { From = 1f, To = 1.5f, Duration = 1, Apply = v => _velranex.Scale = new Vector2(v) });
        }

        private IOperation CleanupThrowingStar(ThrowingStarEntity star)
        {
            // The star is destroyed after the 0.25 s fade; it is not taken out of _throwingStars
            // here.
            var fade = new FloatFromToAnimation(ClockManager) { From = 1f, To = 0f, Duration = 0.25, Apply = v => star.Sprite.Color = Color.White * v };
            fade.Complete += (s, e) => Destroy(star);
            return BasicOps.RunClock(fade);
        }

        IEnumerable<IOperation> LevelBonusStage5()
        {
            // The targets are made and start flying in when the sequence first runs this step; the
            // stage then lasts up to 30 s or until every target is gone.
            SpawnOnce("Bonus Stage 5",
                CreateTargets("t T t", new Vector2(120, 250), 60),
                CreateTargets("T t T", new Vector2(120, 450), 60));

            yield return WaitSecondsOrUntilNoTargetsLeft(30);
        }

        /// <summary>Throws a star from Velranex toward the world point, unless throwing is blocked.</summary>
        private void ThrowStar(Vector2 aim)
        {
            // While the block remains or the level is complete the throw is dropped; otherwise the
            // block is reset to _throwingStarDelay, allowing one star per delay.
            if (_throwingStarBlockedRemaining > TimeSpan.Zero || IsComplete)
                return;
            _throwingStarBlockedRemaining = _throwingStarDelay;

            var star = AddEntity(new ThrowingStarEntity(EntityManager, BodyType.Dynamic, 1f, 1f, 0f, TaptitudeGame.Content) { Radius = 12f / _scale });
            star.Position = _velranex.Position;
            star.Throw(MiveNix.Util.MathUtil.UnitVectorToRotation(aim - _velranex.Position));
            _throwingStars.Add(star);
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
            // Only the first touch not taken by the upgrade hud is tracked; other fingers are
            // ignored until it ends.
            if (_touchId == -1 && !UpgradeHudHandledInput)
                _touchId = id;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            if (id != _touchId)
                return;
            _touchId = -1;
            // The inverse of the first camera's transform turns the screen point into the world
            // point the star is aimed at.
            var camera = (BasicCamera)_mainLayer.SpriteManager.CameraManager.Cameras[0];
            ThrowStar(Vector2.Transform(position, Matrix.Invert(camera.Transform)));
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);
            if (_mainLayer == null)
                return;
            float dt = (float)time.ElapsedGameTime.TotalSeconds;
            // The block may go below zero, which ThrowStar treats as unblocked.
            if (_throwingStarBlockedRemaining > TimeSpan.Zero)
                _throwingStarBlockedRemaining -= time.ElapsedGameTime;

            foreach (var kv in _velocities.ToList())
                kv.Key.Position += kv.Value * dt;

            foreach (var star in _throwingStars.ToList())
            {
                // Star age is measured with the wall clock, UtcNow, rather than game time.
                if (DateTime.UtcNow - star.CreateTime > ThrowingStarEntity.LifeSpan)
                {
                    _throwingStars.Remove(star);
                    Destroy(star);
                }
                else if (star.IsSpriteDetatched && star.Body.GetFixtureList() != null)
                {
                    // Caught in wood: the star stays on the beam and stops taking part.
                    star.Body.DestroyFixture(star.Body.GetFixtureList());
                    // Asleep, without its fixture, the star stays where it stuck.
                    star.Body.SetAwake(false);
                }
            }

            foreach (var target in _targets.ToList())
            {
                // Hits are copied and cleared before being handled, so each is handled once.
                var hits = target.PendingHits.ToList();
                target.PendingHits.Clear();
                foreach (var star in hits)
                    HitTarget(target, star);
            }

            // A target that was not breakable becomes breakable, while highlighted, once every
            // target in its TargetsToClear is gone.
            foreach (var target in _targets)
                if (target.HighlightTransition && !target.Breakable && IsCleared(target))
                    target.Breakable = true;

            // Only stars still flying and alive collect loot or feel black holes; both tests
            // compare a centre distance with summed radii or a hole radius.
            var flying = _throwingStars.Where(s => !s.IsSpriteDetatched && s.IsAlive).ToList();
            foreach (var loot in _loot.ToList())
            {
                if (flying.Any(s => Vector2.Distance(s.Position, loot.Position) < s.Radius + loot.Radius))
                {
                    _loot.Remove(loot);
                    Destroy(loot);
                    // The loot's sprite is put back on the layer after its entity is destroyed,
                    // and only then is Collect called.
                    _mainLayer.SpriteManager.Root.Children.Add(loot.Sprite);
                    loot.Loot.Collect();
                }
            }

            foreach (var hole in _blackHoles.Where(h => h.IsActive && h.IsAlive))
            {
                foreach (var star in flying)
                {
                    var d = hole.Position - star.Position;
                    float distance = d.Length();
                    // With a Radius of 1 and an EffectiveRadiusFactor of 3, a star 0.5 away is
                    // swallowed and one 2 away is pulled toward the centre with a force of Power.
                    if (distance < hole.Radius)
                    {
                        _throwingStars.Remove(star);
                        Destroy(star);
                    }
                    else if (distance < hole.Radius * hole.EffectiveRadiusFactor)
                        star.Body.ApplyForce(d / distance * hole.Power, star.Body.Position);
                }
            }

            // Checked after the frame's hits and scoring, so they count before the level ends.
            if (DemandLevelEnd && !IsComplete)
                OnLevelComplete();
        }

        private bool IsCleared(ThrowingStarTarget target)
        {
            // A target with an empty TargetsToClear counts as cleared.
            return target.TargetsToClear.All(t => !_targets.Contains(t));
        }

        /// <summary>
        /// A breakable target whose TargetsToClear are gone breaks: it scores one point more for
        /// each target the same star has broken, and hits its TargetsToHit in turn.
        /// </summary>
        private void HitTarget(ThrowingStarTarget target, ThrowingStarEntity star)
        {
            // A target already removed returns at once, so a TargetsToHit chain that leads back to
            // it ends there.
            if (!_targets.Contains(target) || !target.Breakable || !IsCleared(target))
                return;
            _targets.Remove(target);
            target.BreakReported = true;
            star.TargetsHit++;
            // TargetsHit rises first, so one star breaking three targets scores 1 + 2 + 3 = 6.
            _score += star.TargetsHit;
            Destroy(target);
            foreach (var other in target.TargetsToHit.ToList())
                HitTarget(other, star);
        }
    }
}
