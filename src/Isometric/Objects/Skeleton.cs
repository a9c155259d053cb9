/*
 * An enemy that falls in as a skull and bounces down the levels with SpinDownAction until it rests
 * at grid level 4. It then grows for one second and, as a skeleton, keeps planning a path to the
 * player's cell. Its Jump and Fall movement phases follow the ground state the same way a slime's
 * do. Touching a Slime destroys that slime and turns this enemy into a zombie, which halves its
 * pause multiplier.
 */
using MiveNix.Core;
using Isometric.Blocks;
using MiveNix.Animation;
using Isometric.Actions;

namespace Isometric.Objects
{
    public class Skeleton : Enemy
    {
        public enum SkeltonState { Initializing, Skull, Skeleton, Growing }
        public enum MovementState { Down, Jump, Fall }

        public Skeleton.SkeltonState State;
        public Skeleton.MovementState Movement = Skeleton.MovementState.Fall;

        public bool IsZombie = false;

        float waitTimer = 0;
        float waitSpeed = 0.005f;

        float growTimer = 0;
        float growSpeed = 1;

        float bounceSpeed = 0.2f;
        float bounceTimer = 0f;

        float moveSpeed = 1f;

        /// <summary>
        /// At level 1 the Enemy value is 1, so this gives 10, or 5 as a zombie.
        /// </summary>
        public override float PauseSpeed { get { return base.PauseSpeed * (this.IsZombie ? 5 : 10); } }

        public Skeleton(BlockWorld world, ClockManager clockManager)
            : base (world, clockManager)
        {
        }

        public override void Update(MiveNix.Core.GameEngineTime time)
        {
            base.Update(time);

            if (State == SkeltonState.Initializing)
            {
                if (!OnGround)
                {
                    // Each 0.005 s of accumulated time lowers z by one until it lands, and then it
                    // becomes a skull.
                    waitTimer += (float)time.ElapsedGameTime.TotalSeconds;

                    while (waitTimer > waitSpeed && !OnGround)
                    {
                        waitTimer -= waitSpeed;

                        z--;

                        UpdateOnGround();
                    }
                }
                else
                {
                    Movement = Skeleton.MovementState.Down;
                    State = SkeltonState.Skull;
                    waitSpeed = 0.5f;
                    waitTimer = 0;
                    world.SoundInterface.PlaySoundEffect("Sounds/Fish");
                }
            }
            else if (State == SkeltonState.Growing)
            {
                // Growing ends once just over growSpeed (1 s) of time has accumulated.
                growTimer += (float)time.ElapsedGameTime.TotalSeconds;

                if (growTimer > growSpeed)
                {
                    State = SkeltonState.Skeleton;
                }
            }
            else
            {
                if (!OnGround)
                {
                    if (Movement == MovementState.Down)
                    {
                        bounceTimer = 0;
                        Movement = Skeleton.MovementState.Jump;
                    }
                    else
                    {
                        bounceTimer += (float)time.ElapsedGameTime.TotalSeconds;

                        if (bounceTimer > moveSpeed)
                        {
                            Movement = Skeleton.MovementState.Fall;

                        }
                    }
                }
                else
                {
                    // Landing from Jump or Fall only resets to Down. The skull grows on a later
                    // frame while resting in Down, at exactly z = 32, because resting height is a
                    // multiple of 8.
                    if (Movement == Skeleton.MovementState.Jump || Movement == Skeleton.MovementState.Fall)
                    {
                        Movement = Skeleton.MovementState.Down;
                        world.SoundInterface.PlaySoundEffect("Sounds/Fish");
                    }
                    else if (State == SkeltonState.Skull && GridZ == 4)
                    {
                        State = SkeltonState.Growing;
                    }
                }
            }

            // Unlike the slimes, this also advances actions while Initializing or Growing.
            if (Alive)
                ActionManager.Update();

            // Nothing is queued while Initializing or Growing.
            if (!ActionManager.HasActions)
            {
                if (State == SkeltonState.Skull)
                    ActionManager.AddAction(new SpinDownAction(this));
                else if (State == SkeltonState.Skeleton)
                {
                    // The player's cell is captured when the plan is made, so the goal does not
                    // follow the player until the next plan is queued.
                    BlockWorld.WorldCoordinate target = new BlockWorld.WorldCoordinate(world, world.Player.GridX, world.Player.GridY, world.Player.GridZ);
                    ActionManager.AddAction(new PlanGoalAction(this, (wc) => wc.x == target.x && wc.y == target.y && wc.z == target.z, true));
                }
            }
        }

        public override void OnCollision(PhysicalObject other)
        {
            base.OnCollision(other);

            if (other is Slime)
            {
                other.Alive = false;

                IsZombie = true;

                world.SoundInterface.PlaySoundEffect("Sounds/Hurt");
            }
        }
    }
}
