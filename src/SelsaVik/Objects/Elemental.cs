/*
 * Builds an elemental monster from one of sixteen element kinds. The kind sets the base stats in
 * the constructor and the sheet and row used by LoadAnimations. Every kind gets the same collision
 * value and lightning immunity, and its level is the difficulty plus one. GetRandomType picks a
 * kind, and None can be chosen. All facings share one ping-pong animation, so an elemental looks
 * the same whichever way it faces.
 */
using SelsaVik.AI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Objects
{
    /// <summary>
    /// Defines a creature that has magical powers.
    /// </summary>
    public class Elemental : Monster
    {
        /// <summary>
        /// The different types of element
        /// </summary>
        public enum ElementalType
        {
            None = 0,   // No element
            Fire,       // Fire/Lava
            Lightning,  // Lightning/Electric
            Ice,        // Ice
            Acid,       // Acid/Slime
            Water,      // Water
            Dark,       // Dark
            Light,      // Light
            Poison,     // Poison/Venom
            Earth,      // Earth
            Air,        // Air
            Metal,
            Sand,
            Stone,
            Steam,
            Gold,
            /// <summary>
            /// Count is the exclusive upper bound for GetRandomType and must stay last, so new
            /// kinds go above it.
            /// </summary>
            Count       // Total number of elements
        }

        /// <summary>
        /// This is set once by the constructor and read again in LoadAnimations to pick the texture
        /// and row.
        /// </summary>
        private ElementalType type;

        /// <summary>
        /// Random.Next excludes its upper bound, so the result ranges over 0 to Count - 1. It never
        /// returns Count, but it can return None.
        /// </summary>
        public static ElementalType GetRandomType( System.Random random )
        {
            int type = random.Next( 0, (int)ElementalType.Count );
            return (ElementalType)type;
        }

        /// <summary>
        /// Creates a new elemental evil mobile
        /// </summary>
        public Elemental( ElementalType type )
        {
            this.type = type;           
            // These two values are the same for every kind; the switch below changes only the
            // stats.
            collidesWith = 1286;
            damageTypeImmune = (int)Damage.DamageType.Lightning;

            // Give the elementals some more statistics
            switch ( type )
            {
                // Fast, weak
                case ElementalType.Acid:
                case ElementalType.Poison:
                case ElementalType.Water:

                case ElementalType.Sand:
                case ElementalType.Stone:

                    // Each group below sets Speed, Vitality, Defense and Strength but not Luck.
                    // For example, Acid gets 6, 4, 4 and 4.
                    Statistics.Speed.Base = 6;
                    Statistics.Vitality.Base = 4;
                    Statistics.Defense.Base = 4;
                    Statistics.Strength.Base = 4;
                    break;

                // Faster, weakest
                case ElementalType.Light:
                case ElementalType.Dark:
                case ElementalType.Air:
                case ElementalType.Steam:

                    Statistics.Speed.Base = 7;
                    Statistics.Vitality.Base = 4;
                    Statistics.Defense.Base = 4;
                    Statistics.Strength.Base = 2;
                    break;

                // Strong, slow
                case ElementalType.Earth:
                case ElementalType.Ice:
                case ElementalType.Metal:
                case ElementalType.Gold:

                    Statistics.Speed.Base = 4;
                    Statistics.Vitality.Base = 5;
                    Statistics.Defense.Base = 5;
                    Statistics.Strength.Base = 6;
                    break;

                // Faster, weaker
                case ElementalType.Fire:
                case ElementalType.Lightning:

                    Statistics.Speed.Base = 7;
                    Statistics.Vitality.Base = 3;
                    Statistics.Defense.Base = 3;
                    Statistics.Strength.Base = 4;
                    break;

                // Elemental
                default:
                    // All fifteen named kinds are listed above, so only None, or a value cast
                    // outside the enum, reaches this branch. It is the only branch that sets Luck.
                    Statistics.Speed.Base = 6;
                    Statistics.Vitality.Base = 4;
                    Statistics.Defense.Base = 4;
                    Statistics.Strength.Base = 4;
                    Statistics.Luck.Base = 2;

                    break;
            }
        }

        /// <summary>
        /// Initializes the mobile
        /// </summary>
        /// <param name="level">The level</param>
        /// <param name="x">The tile x</param>
        /// <param name="y">The tile y</param>
        public override void Initialize( Level level, int x, int y )
        {
            // The level is set after the base call, so difficulty + 1 is the final value; for
            // example, difficulty 2 gives level 3.
            base.Initialize(level, x, y);

            // Set the level
            Statistics.Level = level.Difficulty + 1;
        }

        protected override void LoadAnimations()
        {
            // The switch picks a sheet and a row index. Each row is 48 pixels tall, so typeY 3
            // selects rows starting at y = 144.
            List<Sprite.Frame> frames = null;
            Texture2D texture = null;
            int typeY = 0;

            switch ( type )
            {
                // ElementalBlob
                case ElementalType.Acid:
                    // Acid, Fire, Ice, Lightning and Water share ElementalTexture, in rows 3, 0,
                    // 2, 1 and 4. Air, Dark, Light, Poison and Earth use ElementalTexture2 in rows
                    // 0 to 4.
                    texture = level.MobContentLoader.ElementalTexture;
                    typeY = 3;
                    break;

                case ElementalType.Air:
                    texture = level.MobContentLoader.ElementalTexture2;
                    typeY = 0;
                    break;

                case ElementalType.Dark:
                    texture = level.MobContentLoader.ElementalTexture2;
                    typeY = 1;
                    break;

                case ElementalType.Earth:
                    texture = level.MobContentLoader.ElementalTexture2;
                    typeY = 4;
                    break;

                case ElementalType.Fire:
                    texture = level.MobContentLoader.ElementalTexture;
                    typeY = 0;
                    break;

                case ElementalType.Ice:
                    texture = level.MobContentLoader.ElementalTexture;
                    typeY = 2;
                    break;

                case ElementalType.Light:
                    texture = level.MobContentLoader.ElementalTexture2;
                    typeY = 2;
                    break;

                case ElementalType.Lightning:
                    texture = level.MobContentLoader.ElementalTexture;
                    typeY = 1;
                    break;

                case ElementalType.Poison:
                    texture = level.MobContentLoader.ElementalTexture2;
                    typeY = 3;
                    break;

                case ElementalType.Water:
                    texture = level.MobContentLoader.ElementalTexture;
                    typeY = 4;
                    break;

                // Mechanical Blob
                case ElementalType.Metal:
                    // Sand, Stone, Steam and Metal take rows 0, 1, 2 and 4 of MaterialTexture,
                    // leaving row 3 for the default branch below.
                    texture = level.MobContentLoader.MaterialTexture;
                    typeY = 4;
                    break;

                case ElementalType.Sand:
                    texture = level.MobContentLoader.MaterialTexture;
                    typeY = 0;
                    break;

                case ElementalType.Steam:
                    texture = level.MobContentLoader.MaterialTexture;
                    typeY = 2;
                    break;

                case ElementalType.Stone:
                    texture = level.MobContentLoader.MaterialTexture;
                    typeY = 1;
                    break;

                case ElementalType.Gold:
                    // Gold is the only kind drawn from MaterialTexture2.
                    texture = level.MobContentLoader.MaterialTexture2;
                    typeY = 3;
                    break;

                // Generic Blob
                default:
                    // Only None, or an out-of-range value, gets here, and it draws the generic
                    // blob in row 3 of MaterialTexture.
                    texture = level.MobContentLoader.MaterialTexture;
                    typeY = 3;
                    break;
            }

            frames = new List<Sprite.Frame>();
            // The frames play columns 0, 32, 64 and 32, so the loop swings back and forth. The two
            // middle-column frames last MaxDamageTime instead of 0.2 seconds.
            frames.Add(new Sprite.Frame(new Rectangle(0, 48 * typeY, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 48 * typeY, 32, 48), MaxDamageTime));
            frames.Add(new Sprite.Frame(new Rectangle(64, 48 * typeY, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 48 * typeY, 32, 48), MaxDamageTime));
                        
            // All eight fields point to one Sprite instance, so switching facing or starting to
            // move plays the same animation.
            spriteD = spriteU = spriteL = spriteR = spriteMoveU = spriteMoveD = spriteMoveL = spriteMoveR = new Sprite(texture, frames);

            // Bounds
            int width = 32;
            // The collision box is the top 32 rows of the 32x48 cell.
            int offsetX = 0;

            int height = 32;
            int offsetY = 0;

            // Set bounds
            localBounds = new Rectangle(offsetX, offsetY, width, height);

            // A Direction outside these four values starts no sprite.
            switch ( Direction )
            {
                case FaceDirection.Down: spritePlayer.PlaySprite(spriteD, true); break;
                case FaceDirection.Left: spritePlayer.PlaySprite(spriteL, true); break;
                case FaceDirection.Right: spritePlayer.PlaySprite(spriteR, true); break;
                case FaceDirection.Up: spritePlayer.PlaySprite(spriteU, true); break;
            }
        }

        public override void OnKilled()
        {            
            // Unlike the dragon, an elemental death adds no score and spawns no portal beyond what
            // the base class does.
            base.OnKilled();
        }
    }
}
