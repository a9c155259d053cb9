/*
 * Builds a dragon monster whose damage type picks its resistances, its sprite sheet and the dragon
 * it looks like. The constructor sets the fixed stats and the immunity and weakness. Initialize
 * sets the reward and the level from the level's difficulty. LoadAnimations builds four idle and
 * four moving sprites from a 64-pixel grid. When a dragon that is not driven by AllyInput dies,
 * the scoreboard is bumped and a portal is placed on its tile.
 */
using SelsaVik.AI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SelsaVik.Objects
{
    /// <summary>
    /// Defines the dragon monster.
    /// </summary>
    public class Dragon : Monster
    {
        /// <summary>
        /// The constructor always overwrites this value. LoadAnimations then uses it as the key
        /// into MobContentLoader.DragonTexture, so every damage type passed in needs an entry
        /// there.
        /// </summary>
        private Damage.DamageType damageType = Damage.DamageType.Fire;

        /// <summary>
        /// Creates a new dragon
        /// </summary>
        /// <param name="type">The type of dragon</param>
        public Dragon( Damage.DamageType type )
        {
            damageType = type;

            // Resistances
            switch ( type )
            {
                // Only four types are matched here. Fire and Ice are each immune to themselves and
                // weak to the other, while Acid and Lightning are only immune to themselves.
                // Unknown and Weapon, which the factory passes for black and gray dragons, match
                // no case, so this constructor sets no immunity or weakness for them.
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
            // These are base values only; the effective strength also depends on Statistics.Level,
            // which Initialize sets.
            Statistics.Vitality.Base = 8;
            Statistics.Defense.Base = 8;
            Statistics.Strength.Base = 8;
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
            // Set the reward
            reward = new Item(Item.ItemType.Dragon, level.Game);

            // The reward is assigned before the base call. The level is assigned after it, so
            // difficulty + 5 is the value left in place whatever the base call writes; for
            // example, difficulty 3 gives level 8.
            base.Initialize(level, x, y);

            // Set the level
            Statistics.Level = level.Difficulty + 5;
        }

        /// <summary>
        /// The sheet is laid out in 64x64 cells with one row per facing. Idle sprites show column 0
        /// for 0.2 seconds, then hold column 64 for MaxDamageTime.
        /// </summary>
        protected override void LoadAnimations()
        {
            Texture2D texture = level.MobContentLoader.DragonTexture[damageType];

            List<Sprite.Frame> frames;
            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 0, 64, 64), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 0, 64, 64), MaxDamageTime));
            spriteD = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 64, 64, 64), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 64, 64, 64), MaxDamageTime));
            spriteU = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 128, 64, 64), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 128, 64, 64), MaxDamageTime));
            spriteL = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 196, 64, 64), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 196, 64, 64), MaxDamageTime));
            spriteR = new Sprite(texture, frames);


            // Moving sprites reuse the same rows but cycle columns 64 and 128 at 0.1 seconds each,
            // so the second idle frame is also the first walking frame.
            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(64, 0, 64, 64), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(128, 0, 64, 64), 0.1f));
            spriteMoveD = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(64, 64, 64, 64), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(128, 64, 64, 64), 0.1f));
            spriteMoveU = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(64, 128, 64, 64), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(128, 128, 64, 64), 0.1f));
            spriteMoveL = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(64, 196, 64, 64), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(128, 196, 64, 64), 0.1f));
            spriteMoveR = new Sprite(texture, frames);

            // Bounds
            int width = 32;
            // The collision box is 32x32 at the top-left of the 64x64 cell, so it covers a quarter
            // of the drawn area.
            int offsetX = 0;

            int height = 32;
            int offsetY = 0;

            // Set bounds
            localBounds = new Rectangle(offsetX, offsetY, width, height);

            // The sprite matching the current facing starts right away; a Direction outside these
            // four values starts no sprite.
            switch (Direction)
            {
                case FaceDirection.Down: spritePlayer.PlaySprite(spriteD, true); break;
                case FaceDirection.Left: spritePlayer.PlaySprite(spriteL, true); break;
                case FaceDirection.Right: spritePlayer.PlaySprite(spriteR, true); break;
                case FaceDirection.Up: spritePlayer.PlaySprite(spriteU, true); break;
            }
        }


        protected override void UpdateDepth()
        {
            // The layer falls from 1 toward 0 as the dragon moves down the level. For example,
            // with level.Height 20 the divisor is 640, and Position.Y 312 gives 1 - 320/640 = 0.5.
            spritePlayer.Layer = 1.0f - ( Position.Y + 8.0f ) / ( 32 * level.Height );
        }

        public override void OnKilled()
        {
            base.OnKilled();

            // Score
            if (!( Input is AllyInput ))
            {
                // The score and the portal only happen for dragons not driven by AllyInput. The
                // portal is initialized on the dragon's tile before it is added to the level.
                level.Game.Scoreboard.IncreaseScore(Score.Type.DragonsKilled, 1L);

                // Portal
                PortalObject portal = new PortalObject();
                portal.Initialize(level, TileX, TileY);
                level.AddObject(portal);
            }    
        }
    }
}
