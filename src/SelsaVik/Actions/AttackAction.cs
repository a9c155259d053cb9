/*
 * Melee attack shown as a short lunge: the attacker turns toward the target, moves a quarter of
 * the way to it, deals weapon damage, then moves back to its own tile and stands still. Skill
 * points are deducted up front; if the attacker lacks them the action is complete at once and
 * nothing else happens. Damage lands at construction when the target is stationary, otherwise when
 * the lunge point is reached and the target has finished moving.
 */
using SelsaVik.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.Objects.Mobs;
using SelsaVik.Objects.Stats;

namespace SelsaVik.Actions
{
    public class AttackAction : IGameAction
    {
        Mobile attacker;
        Mobile target;
        int spCost;
        bool complete;

        public AttackAction(Mobile attacker, Mobile target, int spCost = 0)
        {
            this.attacker = attacker;
            this.target = target;
            this.spCost = spCost;

            // Equal points pass: a cost of 3 with 3 skill points leaves 0.
            if (attacker.Statistics.SkillPoints.Current >= spCost)
            {
                attacker.Statistics.SkillPoints.Current -= spCost;

                // X is tested before Y, so a diagonal target sets a horizontal facing; a target on
                // the same tile leaves the facing unchanged.
                if (target.TileX > attacker.TileX)
                {
                    attacker.SetDirection(Mobile.FaceDirection.Right);
                }
                else if (target.TileX < attacker.TileX)
                {
                    attacker.SetDirection(Mobile.FaceDirection.Left);
                }
                else if (target.TileY > attacker.TileY)
                {
                    attacker.SetDirection(Mobile.FaceDirection.Down);
                }
                else if (target.TileY < attacker.TileY)
                {
                    attacker.SetDirection(Mobile.FaceDirection.Up);
                }

                attacker.StartMoving();
                // Weighted blend of the two tile locations: attacker at (0,0) and target at (32,0)
                // give a lunge point of (8,0).
                targetLocation = attacker.Level.GetTileLocation(attacker.TileX, attacker.TileY) * 0.75f + attacker.Level.GetTileLocation(target.TileX, target.TileY) * 0.25f;

                if (!target.OnTheMove)
                {
                    // Hitting now sets attacked, so Update turns back at the first arrival at the
                    // lunge point.
                    ApplyAttack();
                    attacker.Level.Game.SoundFXPlayer.Play(UI.SoundFXPlayer.Audio.Hurt);
                }
            }
            else
            {
                complete = true;
            }
        }

        public bool IsComplete
        {
            get { return complete; }
        }

        Vector2 targetLocation;
        bool attacked;
        bool returning;
        /// <summary>
        /// Step per update in world units; it ignores elapsedTime, so the lunge speed depends on
        /// the update rate.
        /// </summary>
        float speed = 4;

        public void Update(float elapsedTime)
        {
            float dx = targetLocation.X - attacker.Position.X;
            float dy = targetLocation.Y - attacker.Position.Y;

            // Each axis is clamped to plus or minus speed; within range the step is the full
            // remaining distance, which lands on targetLocation. Example: 6 units away gives a
            // step of 4, then 2.
            if (dx > speed)
                dx = speed;
            else if (dx < -speed)
                dx = -speed;
            if (dy > speed)
                dy = speed;
            else if (dy < -speed)
                dy = -speed;

            attacker.Position = new Vector2(attacker.Position.X + dx, attacker.Position.Y + dy);

            if (attacker.Position == targetLocation)
            {
                if (!attacked)
                {
                    // While the target is still moving, the attacker waits at the lunge point and
                    // retries on each update.
                    if (target.DoneMoving)
                    {
                        ApplyAttack();
                        attacker.Level.Game.SoundFXPlayer.Play(UI.SoundFXPlayer.Audio.Hurt);
                    }
                }
                else
                {
                    if (!returning)
                    {
                        // Second leg: head back to the location of the attacker's own tile.
                        targetLocation = attacker.Level.GetTileLocation(attacker.TileX, attacker.TileY);
                        returning = true;
                    }
                    else
                    {
                        // Reaching home ends the action and drops the moving animation.
                        complete = true;
                        attacker.StandStill();
                    }
                }
            }
        }

        private void ApplyAttack()
        {
            attacked = true;
            // Damage is computed from the attacker's current Strength against the target.
            target.TakeDamage(attacker, new Damage(Statistics.CalculateDamage(attacker, attacker.Statistics.Strength.Current, target), Damage.DamageType.Weapon));
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
        
        }
    }
}
