/*
 * Fires a spell at a target mob as a moving aura effect. The constructor turns the attacker toward
 * the target, stops its walk, and picks an aura colour by damage type. Each Update moves the
 * effect toward the target's current tile location and updates its draw depth and visibility. Once
 * the effect arrives and the target has finished moving, it deals three times the damage
 * Statistics.CalculateDamage gives for the attacker's current intellect. The action completes on a
 * later Update at the target.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.UI;
using SelsaVik.Objects.Stats;

namespace SelsaVik.Actions

{
    public class SpellAttackAction : IGameAction
    {
        Mobile attacker;
        Mobile target;
        bool complete;
        Vector2 targetLocation;
        /// <summary>
        /// Effect speed per unit of elapsed time. An elapsed time of 0.05 gives a step of 12.8.
        /// </summary>
        float fxSpeed = 256;
        bool attacked;
        SpritePlayer player;
        Vector2 fxPosition;
        float visibility;
        Damage.DamageType damageType;
        protected bool soundStarted;

        public SpellAttackAction(Mobile attacker, Mobile target, Damage.DamageType damageType)
        {
            this.attacker = attacker;
            this.target = target;
            this.damageType = damageType;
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

            attacker.StandStill();
            fxPosition = attacker.Position;

            // Fire, Ice, Lightning and Acid each have their own aura. Any other damage type falls
            // back to red, like Fire.
            switch (damageType)
            {
                case Damage.DamageType.Fire:
                    player.PlaySprite(attacker.Level.FXContentLoader.RedAura, true);
                    break;
                case Damage.DamageType.Ice:
                    player.PlaySprite(attacker.Level.FXContentLoader.BlueAura, true);
                    break;
                case Damage.DamageType.Lightning:
                    player.PlaySprite(attacker.Level.FXContentLoader.YellowAura, true);
                    break;
                case Damage.DamageType.Acid:
                    player.PlaySprite(attacker.Level.FXContentLoader.GreenAura, true);
                    break;
                default:
                    player.PlaySprite(attacker.Level.FXContentLoader.RedAura, true);
                    break;
            }
        }

        public bool IsComplete { get { return complete; } }

        public void Update(float elapsedTime)
        {
            if (!soundStarted)
            {
                soundStarted = true;
                attacker.Level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.SpellEffect);
            }
            // Recomputed every Update, so the effect follows a target that moves while the spell
            // is in flight.
            targetLocation = attacker.Level.GetTileLocation(target.TileX, target.TileY);
            float maxDistance = fxSpeed * elapsedTime;
            Vector2 travel = targetLocation - fxPosition;
            // Unlike the tile moves, this clamps the whole vector and keeps its direction. A gap
            // of 64 with a step of 12.8 is scaled by 0.2.
            float length = travel.Length();
            if (length > maxDistance)
            {
                travel *= maxDistance / length;
            }
            fxPosition = new Vector2(fxPosition.X + travel.X, fxPosition.Y + travel.Y);
            // Dividing by 32 and flooring gives the tile under the effect. That tile's
            // PlayerVisibility fades the effect in Draw.
            int x = (int)Math.Floor(fxPosition.X / 32f);
            int y = (int)Math.Floor(fxPosition.Y / 32f);
            // Depth falls as the effect moves down the level. With a height of 20 tiles, a Y of
            // 320 gives 1 - 320/640 = 0.5.
            player.Layer = 1.0f - (fxPosition.Y / (32 * attacker.Level.Height));
            visibility = attacker.Level.Tiles[x, y].PlayerVisibility;

            if (fxPosition == targetLocation)
            {
                // The effect waits at the target until DoneMoving is true before hitting. The
                // attacked flag makes the damage apply only once, and completion needs one more
                // Update at the target after the hit.
                if (!attacked && target.DoneMoving)
                {
                    ApplyAttack();
                    attacker.Level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.Hurt);
                }
                else if (attacked)
                {
                    complete = true;
                }
            }
        }

        private void ApplyAttack()
        {
            attacked = true;
            target.TakeDamage(attacker, new Damage(Statistics.CalculateDamage(attacker, attacker.Statistics.Intellect.Current, target) * 3, damageType));
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
            player.Draw(elapsed, spriteBatch, fxPosition, SpriteEffects.None, Color.White * visibility);
        }
    }
}
