/*
 * A slime monster that resists piercing and bludgeoning and is weak to fire and slashing. Its
 * level is one above the level's Difficulty. LoadAnimations builds four idle and four moving
 * two-frame sprites from the slime sheet, one per facing direction. It then starts the idle sprite
 * matching the current Direction. Kills are scored unless the slime is under AllyInput.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.AI;

namespace SelsaVik.Objects
{
    public class Slime : Monster
    {
        public Slime()
        {
            // Resistance and weakness are separate bit masks, each made by ORing the damage-type
            // flags.
            this.damageTypeResistant = (int)(Damage.DamageType.Piercing | Damage.DamageType.Bludgeoning);
            this.damageTypeWeakness = (int)(Damage.DamageType.Fire | Damage.DamageType.Slashing);
            this.Statistics.Speed.Base = 4;
            this.Statistics.Vitality.Base = 4;
            this.Statistics.Defense.Base = 4;
            this.Statistics.Strength.Base = 4;
            this.Statistics.Luck.Base = 2;
        }

        public override void Initialize(Level level, int x, int y)
        {
            base.Initialize(level, x, y);
            // Set after base.Initialize. With Difficulty 4, the slime is level 5, one below a
            // normal skeleton or zombie.
            this.Statistics.Level = level.Difficulty + 1;
        }
        
        protected override void LoadAnimations()
        {
            Texture2D sheet = level.MobContentLoader.SlimeTexture;

            // Sheet rows at y 0, 48, 96 and 144 hold the down, up, left and right poses, each
            // frame being a 32x48 cell. The idle sprites show column 0 for 0.2 seconds and then
            // column 1 for MaxDamageTime.
            List<Sprite.Frame> frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 0, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), MaxDamageTime));

            this.spriteD = new Sprite(sheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 48, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), MaxDamageTime));

            this.spriteU = new Sprite(sheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 96, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), MaxDamageTime));
            this.spriteL = new Sprite(sheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(0, 144, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), MaxDamageTime));
            this.spriteR = new Sprite(sheet, frames);

            // The moving sprites use columns 1 and 2 of the same rows, alternating every 0.1
            // seconds, so they share their first frame with the idle sprite's second frame.
            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 0, 32, 48), 0.1f));
            this.spriteMoveD = new Sprite(sheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 48, 32, 48), 0.1f));
            this.spriteMoveU = new Sprite(sheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 96, 32, 48), 0.1f));
            this.spriteMoveL = new Sprite(sheet, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 144, 32, 48), 0.1f));
            this.spriteMoveR = new Sprite(sheet, frames);

            // The collision bounds are 32x32, shorter than the 48-pixel frames, so only the top 32
            // rows of a frame count for bounds.
            localBounds = new Rectangle(0, 0, 32, 32);

            // A Direction other than the four listed reaches the default case, which starts no
            // sprite.
            switch (this.Direction)
            {
                default:
                    break;
                case Mobile.FaceDirection.Down:
                    this.spritePlayer.PlaySprite(this.spriteD, true);
                    break;
                case Mobile.FaceDirection.Left:
                    this.spritePlayer.PlaySprite(this.spriteL, true);
                    break;
                case Mobile.FaceDirection.Right:
                    this.spritePlayer.PlaySprite(this.spriteR, true);
                    break;
                case Mobile.FaceDirection.Up:
                    this.spritePlayer.PlaySprite(this.spriteU, true);
                    break;
            }
        }

        public override void OnKilled()
        {
            base.OnKilled();
            // Slimes under AllyInput are left out of the SlimesKilled count.
            if (!(this.Input is AllyInput))
                level.Game.Scoreboard.IncreaseScore(Score.Type.SlimesKilled, 1f);
        }
    }
}
