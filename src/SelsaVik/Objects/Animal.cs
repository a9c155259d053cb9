/*
 * Defines two hostile creatures built on Monster: Animal, whose AnimalType picks its texture and
 * animation layout, and a separate Bat class. Each constructor sets damage weakness and immunity,
 * the tile collision mask and base statistics. Initialize defers to Monster and then scales
 * Statistics.Level to the level's difficulty. LoadAnimations slices a sprite sheet of 32x48 cells
 * into idle and walking sprites for four facings, sets a collision box and starts the idle sprite
 * for the current Direction. Bat adds its own score entry on death, on top of what Monster
 * records.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.AI;

namespace SelsaVik.Objects
{
    /// <summary>
    /// A generic creature selected by AnimalType. All animals are weak to blunt damage. Bats and
    /// birds also fly and cannot be hurt by sharp damage.
    /// </summary>
    public class Animal : Monster
    {
        /// <summary>
        /// By the language's default numbering Unknown is 0 and Count is 12, so the eleven real
        /// animals run from Bat (1) to Snake (11). Unknown is also the value an unset AnimalType
        /// takes.
        /// </summary>
        public enum AnimalType
        {
            Unknown,
            Bat,
            Bird,
            Cat,
            DireRat,
            Dog,
            Frog,
            Mouse,
            Pig,
            Rabbit,
            Rat,
            Snake,
            /// <summary>
            /// Count marks the number of kinds and is not a real animal.
            /// </summary>
            Count
        };
        /// <summary>
        /// Only Bat and Bird change anything in the constructor and in LoadAnimations. Every other
        /// value, Unknown included, takes the shared ground path, and this value is also the key
        /// into the animal texture dictionary.
        /// </summary>
        protected AnimalType type;
        public Animal( Animal.AnimalType type)
        {
            this.type = type;
            // Set before the switch, so flyers keep blunt weakness as well as gaining sharp
            // immunity.
            this.damageTypeWeakness = (int)Damage.DamageType.Blunt;
            switch (type)
            {
                case AnimalType.Bat:
                case AnimalType.Bird:
                    // The switch has no default, so ground types leave damageTypeImmune and
                    // collidesWith as Monster and its bases set them.
                    this.damageTypeImmune = (int)Damage.DamageType.Sharp;
                    // No CharacterWall in the mask, so these fly over character walls.
                    this.collidesWith = (int)(TileType.Wall | TileType.Ceiling | TileType.ClosedDoor | TileType.LockedDoor);
                    break;

            }

            // These stats are the same for every AnimalType. The standalone Bat class sets Speed 2
            // higher and Vitality 1 higher than these.
            Statistics.Speed.Base = 4;
            Statistics.Vitality.Base = 3;
            Statistics.Defense.Base = 4;
            Statistics.Strength.Base = 4;
            Statistics.Luck.Base = 2;
            
        }

        public override void Initialize(Level level, int x, int y)
        {
            base.Initialize(level, x, y);
            // Sets Statistics.Level from the level's difficulty plus one, so difficulty 0 gives
            // Level 1.
            Statistics.Level = level.Difficulty + 1;
        }

        #region GameObject Members

        /// <summary>
        /// The sheet holds one row per facing: y 0 is down, 48 up, 96 left and 144 right. Column x
        /// 0 is the idle frame, and walking alternates the cells at x 32 and x 64. For example,
        /// walking left uses (32,96) then (64,96).
        /// </summary>
        protected override void LoadAnimations()
        {
            // Needs a texture entry for this type, otherwise the dictionary lookup throws.
            Texture2D spriteSheet = level.MobContentLoader.AnimalTexture[type];
            List<Sprite.Frame> frames;
            switch (type)
            {
                case AnimalType.Bat:
                case AnimalType.Bird:
                    frames = new List<Sprite.Frame>();
                    // The second idle frame reuses the cell at x 32, which is also the first
                    // walking frame. Its duration comes from MaxDamageTime, so changing that
                    // member also changes the flyers' idle timing.
                    frames.Add(new Sprite.Frame(new Rectangle(0,   0, 32, 48), 0.2f));
                    // Flyers hold the second idle frame for 0.4 s after a 0.2 s first frame,
                    // giving a flapping loop in place.
                    frames.Add(new Sprite.Frame(new Rectangle(32,  0, 32, 48), MaxDamageTime));
                    this.spriteD = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(0, 48, 32, 48), 0.2f));
                    frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), MaxDamageTime));
                    this.spriteU = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(0, 96, 32, 48), 0.2f));
                    frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), MaxDamageTime));
                    this.spriteL = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(0, 144, 32, 48), 0.2f));
                    frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), MaxDamageTime));
                    this.spriteR = new Sprite(spriteSheet, frames);

                    //MOVEMENT
                    frames = new List<Sprite.Frame>();
                    // Walking frames are identical for flyers and ground animals; the branches
                    // differ only in the idle sprites.
                    frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 0, 32, 48), 0.1f));
                    this.spriteMoveD = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 48, 32, 48), 0.1f));
                    this.spriteMoveU = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 96, 32, 48), 0.1f));
                    this.spriteMoveL = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 144, 32, 48), 0.1f));
                    this.spriteMoveR = new Sprite(spriteSheet, frames);

                    break;

                // Ground animals use a single still idle frame. Walking uses two frames at 0.1 s
                // each, faster than the 0.2 s walk in Mobile.
                default:
                    frames = new List<Sprite.Frame>();
                    // With a single frame the idle sprite shows one still image, whatever its 0.2
                    // duration.
                    frames.Add(new Sprite.Frame(new Rectangle(0, 0, 32, 48), 0.2f));
                    this.spriteD = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(0, 48, 32, 48), 0.2f));
                    this.spriteU = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(0, 96, 32, 48), 0.2f));
                    this.spriteL = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(0, 144, 32, 48), 0.2f));
                    this.spriteR = new Sprite(spriteSheet, frames);

                    //MOVEMENT
                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 0, 32, 48), 0.1f));
                    this.spriteMoveD = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 48, 32, 48), 0.1f));
                    this.spriteMoveU = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 96, 32, 48), 0.1f));
                    this.spriteMoveL = new Sprite(spriteSheet, frames);

                    frames = new List<Sprite.Frame>();
                    frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), 0.1f));
                    frames.Add(new Sprite.Frame(new Rectangle(64, 144, 32, 48), 0.1f));
                    this.spriteMoveR = new Sprite(spriteSheet, frames);

                    break;
            }

            // The box is 32x32 while each drawn frame is 32x48, so collision covers 16 pixels less
            // height than the image.
            int width = 32;
            int left = 0;
            int height = 32;
            int top = 0;
            localBounds = new Rectangle(left, top, width, height);

            // Each idle sprite is passed true in PlaySprite. A Direction outside these four cases
            // starts no sprite here.
            switch (Direction)
            {
                case FaceDirection.Down:
                    spritePlayer.PlaySprite(spriteD, true);
                    break;
                case FaceDirection.Left:
                    spritePlayer.PlaySprite(spriteL, true);
                    break;
                case FaceDirection.Right:
                    spritePlayer.PlaySprite(spriteR, true);
                    break;
                case FaceDirection.Up:
                    spritePlayer.PlaySprite(spriteU, true);
                    break;
            }
        }

        /// <summary>
        /// Only forwards to base. Monster.OnKilled then asks the level to check for a clear. No bat
        /// score is added here, even for AnimalType.Bat.
        /// </summary>
        public override void OnKilled()
        {
            base.OnKilled();
        }
        #endregion
    }
    /// <summary>
    /// A standalone flyer, apart from Animal.Bat. It is faster (6 speed, 4 vitality), uses its own
    /// texture, and also counts toward the bat score.
    /// </summary>
    public class Bat : Monster
    {
         /// <summary>
         /// Unlike Animal, immunity and the flying collision mask are set unconditionally, because
         /// every instance of this class is a bat.
         /// </summary>
         public Bat()
        {
            // Leaving out CharacterWall lets bats pass over character walls.
            this.collidesWith = (int)(TileType.Wall | TileType.Ceiling | TileType.ClosedDoor | TileType.LockedDoor);
            this.damageTypeImmune = (int)Damage.DamageType.Sharp;
            this.damageTypeWeakness = (int)Damage.DamageType.Blunt;
            Statistics.Speed.Base = 6;
            Statistics.Vitality.Base = 4;
            Statistics.Defense.Base = 4;
            Statistics.Strength.Base = 4;
            Statistics.Luck.Base = 2;
        }

        public override void Initialize(Level level, int x, int y)
        {
            base.Initialize(level, x, y);
            // Sets Statistics.Level from the level's difficulty plus one, so difficulty 0 gives
            // Level 1.
            Statistics.Level = level.Difficulty + 1;
        }

        protected override void LoadAnimations()
        {
            // Uses one dedicated texture instead of the per-type dictionary. It is sliced with the
            // same cell layout as Animal's flyer branch, so the sheet must follow that format.
            Texture2D spriteSheet = level.MobContentLoader.BatTexture;
            List<Sprite.Frame> frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 0, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), MaxDamageTime));
            this.spriteD = new Sprite(spriteSheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 48, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), MaxDamageTime));
            this.spriteU = new Sprite(spriteSheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 96, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), MaxDamageTime));
            this.spriteL = new Sprite(spriteSheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 144, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), MaxDamageTime));
            this.spriteR = new Sprite(spriteSheet, frames);

            //MOVEMENT
            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 0, 32, 48), 0.1f));
            this.spriteMoveD = new Sprite(spriteSheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 48, 32, 48), 0.1f));
            this.spriteMoveU = new Sprite(spriteSheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 96, 32, 48), 0.1f));
            this.spriteMoveL = new Sprite(spriteSheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 144, 32, 48), 0.1f));
            this.spriteMoveR = new Sprite(spriteSheet, frames);

            int width = 32;
            int left = 0;
            int height = 32;
            int top = 0;
            localBounds = new Rectangle(left, top, width, height);

            switch (Direction)
            {
                case FaceDirection.Down:
                    spritePlayer.PlaySprite(spriteD, true);
                    break;
                case FaceDirection.Left:
                    spritePlayer.PlaySprite(spriteL, true);
                    break;
                case FaceDirection.Right:
                    spritePlayer.PlaySprite(spriteR, true);
                    break;
                case FaceDirection.Up:
                    spritePlayer.PlaySprite(spriteU, true);
                    break;
            }
        }
        #region GameObject Members

        /// <summary>
        /// Kill scoring is split between two places. Monster.TakeDamage adds MonstersKilled on the
        /// killing hit, and this override adds BatsKilled, so a hostile bat killed by damage raises
        /// both counts.
        /// </summary>
        public override void OnKilled()
        {
            // Runs first, so Monster.OnKilled's clear check happens before the bat score is added.
            // The ally test below uses the same exclusion as Monster.TakeDamage.
            base.OnKilled();
            // Counted in OnKilled rather than TakeDamage, so this runs for any cause of death that
            // calls OnKilled.
            if (!(Input is AllyInput))
                level.Game.Scoreboard.IncreaseScore(Score.Type.BatsKilled, 1);

        }
        #endregion

    }
}
