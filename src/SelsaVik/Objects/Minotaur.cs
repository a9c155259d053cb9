/*
 * A minotaur monster with fixed base stats and a health potion as its reward. Initialize builds
 * the reward, runs the base setup and sets the level three above the level's difficulty.
 * LoadAnimations slices 64 by 64 frames into idle and walk sprites for each facing, sets 32 by 32
 * bounds and plays the idle sprite for the current direction. UpdateDepth orders it by its lower
 * edge, and OnKilled adds to the minotaur kill count unless an AllyInput controls it.
 */
using SelsaVik.AI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.Objects.Mobs;

namespace SelsaVik.Objects
{
    /// <summary>
    /// Defines the minotaur monster
    /// </summary>
    public class Minotaur : Monster
    {
        /// <summary>
        /// This has the highest luck base of the monsters here.
        /// </summary>
        public Minotaur()
        {
            // Defense 6 is the only base stat below a Dragon's. Luck here is 6.
            Statistics.Speed.Base = 6;
            Statistics.Vitality.Base = 8;
            Statistics.Defense.Base = 6;
            Statistics.Strength.Base = 8;
            Statistics.Luck.Base = 6;
        }

        public override void Initialize( Level level, int x, int y )
        {
            // Set the reward
            reward = new Item(Item.ItemType.PotionHealth, level.Game);

            // The reward is built from the level argument before the base call runs. After the
            // call, difficulty 2 gives level 5.
            base.Initialize(level, x, y);

            // Set the level
            Statistics.Level = level.Difficulty + 3;
        }

        protected override void LoadAnimations()
        {
            // This uses the same 64 by 64 sheet layout as Dragon, including the left/right row
            // offsets at y 128 and 196.
            Texture2D texture = level.MobContentLoader.MinotaurTexture;

            List<Sprite.Frame> frames;
            frames = new List<Sprite.Frame>();
            // Each idle sprite shows column 0 for 0.2 seconds, then holds column 1 for
            // MaxDamageTime.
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


            frames = new List<Sprite.Frame>();
            // The walk cycle starts on column 1, the idle sprite's second frame, and then moves to
            // column 2, at 0.1 seconds each.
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
            // The 32 by 32 bounds cover only the top-left quarter of a 64 by 64 frame.
            int offsetX = 0;

            int height = 32;
            int offsetY = 0;

            // Set bounds
            localBounds = new Rectangle(offsetX, offsetY, width, height);

            // Only these four directions start an idle sprite.
            switch (Direction)
            {
                case FaceDirection.Down: spritePlayer.PlaySprite(spriteD, true); break;
                case FaceDirection.Left: spritePlayer.PlaySprite(spriteL, true); break;
                case FaceDirection.Right: spritePlayer.PlaySprite(spriteR, true); break;
                case FaceDirection.Up: spritePlayer.PlaySprite(spriteU, true); break;
            }
        }


        /// <summary>
        /// For example, with Position.Y 64 and a level 20 tiles high, the layer is 1 - 72/640 =
        /// 0.8875.
        /// </summary>
        protected override void UpdateDepth()
        {
            // Same depth formula as Dragon, because the sprite is just as tall.
            spritePlayer.Layer = 1.0f - ( Position.Y + 8.0f ) / ( 32 * level.Height );
        }

        /// <summary>
        /// The base kill handling runs first, and then the score is counted.
        /// </summary>
        public override void OnKilled()
        {
            base.OnKilled();

            // Score
            if (!( Input is AllyInput ))
            {
                // A minotaur driven by AllyInput adds nothing to this count. Unlike the dragon,
                // its death spawns no portal.
                level.Game.Scoreboard.IncreaseScore(Score.Type.MinotaursKilled, 1L);
            }
        }
    }
}
