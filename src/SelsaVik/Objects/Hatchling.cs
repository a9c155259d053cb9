/*
 * A young dragon monster whose damage type decides both its resistances and the texture it is
 * drawn from. The constructor stores the type, sets an immunity and sometimes a weakness from it,
 * and gives every hatchling the same base stats. Initialize runs the base setup, then sets the
 * level one above the level's difficulty. LoadAnimations builds single-frame idle sprites and
 * two-frame walk sprites on a 32 by 48 sheet, sets 32 by 32 bounds and starts the idle sprite for
 * the current facing. OnKilled adds nothing to the base behaviour.
 */
using SelsaVik.AI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Objects
{
    /// <summary>
    /// Defines the young dragon monster.
    /// </summary>
    public class Hatchling : Monster
    {
        /// <summary>
        /// Used as the key into HatchlingTexture, so every type passed in needs a texture.
        /// </summary>
        protected Damage.DamageType damageType;

        /// <summary>
        /// Only Fire, Acid, Ice and Lightning change the resistances. Any other type keeps what
        /// Monster sets, but it still needs a HatchlingTexture entry.
        /// </summary>
        public Hatchling( Damage.DamageType damageType )
        {
            this.damageType = damageType;

            // Resistances
            switch ( damageType )
            {
                // A fire hatchling takes no fire damage and is weak to ice. The Ice case mirrors
                // this, while Acid and Lightning only gain an immunity.
                case Damage.DamageType.Fire:      
                    damageTypeImmune = (int)Damage.DamageType.Fire;
                    damageTypeWeakness = (int)Damage.DamageType.Ice;
                    break;
                case Damage.DamageType.Acid:    damageTypeImmune = (int)Damage.DamageType.Acid;    break;
                case Damage.DamageType.Ice:     damageTypeImmune = (int)Damage.DamageType.Ice;
                    damageTypeWeakness = (int)Damage.DamageType.Fire;
                    break;
                case Damage.DamageType.Lightning: damageTypeImmune = (int)Damage.DamageType.Lightning;   break;
            }

            // Stats
            Statistics.Speed.Base = 6;
            // These stats are the same for every element and lower than a grown Dragon's 8.
            Statistics.Vitality.Base = 5;
            Statistics.Defense.Base = 5;
            Statistics.Strength.Base = 5;
            Statistics.Luck.Base = 3;
        }

        /// <summary>
        /// Initializes this monster
        /// </summary>
        /// <param name="level">The level</param>
        /// <param name="x">The tile x</param>
        /// <param name="y">The tile y</param>
        public override void Initialize( Level level, int x, int y )
        {
            // The level is assigned after the base call, so this value is the one that stays. For
            // example, difficulty 2 gives level 3.
            base.Initialize(level, x, y);

            // Set the level
            Statistics.Level = level.Difficulty + 1;
        }

        protected override void LoadAnimations()
        {
            // A damage type with no entry in this lookup fails here, before any sprite is built.
            Texture2D texture = level.MobContentLoader.HatchlingTexture[damageType];

            List<Sprite.Frame> frames;
            frames = new List<Sprite.Frame>();
            // Idle poses are single frames on a sheet of 32 by 48 cells, one row per facing.
            frames.Add(new Sprite.Frame(new Rectangle(0, 0, 32, 48), 0.2f));
            spriteD = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 48, 32, 48), 0.2f));
            spriteU = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 96, 32, 48), 0.2f));
            spriteL = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            // The right-facing row starts at y 144, three rows of 48 down, so this sheet keeps a
            // strict 48-pixel grid.
            frames.Add(new Sprite.Frame(new Rectangle(0, 144, 32, 48), 0.2f));
            spriteR = new Sprite(texture, frames);


            frames = new List<Sprite.Frame>();
            // The walk cycle uses columns 1 and 2 of the facing row for 0.1 seconds each, so one
            // full step takes 0.2 seconds. It does not reuse the idle column.
            frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 0, 32, 48), 0.1f));
            spriteMoveD = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 48, 32, 48), 0.1f));
            spriteMoveU = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 96, 32, 48), 0.1f));
            spriteMoveL = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 144, 32, 48), 0.1f));
            spriteMoveR = new Sprite(texture, frames);

            // Bounds
            int width = 32;
            int offsetX = 0;

            // The bounds are 32 pixels tall, while each frame is 48, so the bounds start at the
            // frame's top-left corner and cover only its upper 32 rows.
            int height = 32;
            int offsetY = 0;

            // Set bounds
            localBounds = new Rectangle(offsetX, offsetY, width, height);

            // Any Direction value other than these four starts no sprite.
            switch (Direction)
            {
                case FaceDirection.Down: spritePlayer.PlaySprite(spriteD, true); break;
                case FaceDirection.Left: spritePlayer.PlaySprite(spriteL, true); break;
                case FaceDirection.Right: spritePlayer.PlaySprite(spriteR, true); break;
                case FaceDirection.Up: spritePlayer.PlaySprite(spriteU, true); break;
            }
        }

        /// <summary>
        /// Killing a hatchling adds no score and spawns no portal.
        /// </summary>
        public override void OnKilled()
        {
            base.OnKilled();
        }
    }
}
