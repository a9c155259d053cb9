/*
 * Adds hero behavior on top of Mobile. On reset the player removes itself from the level's up and
 * down tiles. It detects level-ups caused by kills and signals them with a save, an aura, a score
 * and a flash. It flashes red on surviving damage and counts deaths on the scoreboard. A separate
 * fxPlayer is started in GainExperience and drawn by Draw on top of the normal sprite until it
 * completes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SelsaVik.Objects
{
    public class Player : Mobile
    {
        private string levelSound;
        private string spellSound;

        public override void LoadContent()
        {
            base.LoadContent();
            this.levelSound = @"Sounds\LevelUp";
            this.spellSound = @"Sounds\Spell";
        }

        public override void Reset(Vector2 position)
        {
            // Before the base reset moves the player, it is cleared from the Object slot of the up
            // tile and the down tile; a tile holding any other object keeps it. The down
            // coordinates are the ones PortalObject.Initialize writes.
            Tile t = this.Level.Tiles[level.UpX, level.UpY];

            if (t.Object == this)
                t.Object = null;

            t = this.Level.Tiles[level.DownX, level.DownY];

            if (t.Object == this)
                t.Object = null;

            base.Reset(position);
        }

        public void GainExperience(Mobile enemy)
        {
            // The level is read before experience is added so that a level-up caused by this kill
            // shows up as a difference. This local shadows the level field, which is why the field
            // is reached through this.level below.
            int level = Statistics.Level;
            Statistics.ExperiencePoints.Current += Statistics.GetExperienceFromEnemy(this, enemy);
            
            if (level != Statistics.Level)
            {
                this.level.Game.BeginSave();
                // The aura goes to fxPlayer rather than the main sprite player, so it overlays the
                // hero's current animation instead of replacing it.
                this.fxPlayer.PlaySprite(this.level.FXContentLoader.GreenAura, false);
                this.level.Game.Scoreboard.SetTotalScore(Score.Type.HeroLevels, Statistics.Level);
                this.level.Game.UserInterface.Flash(Color.Green);
            }
        }

        SpritePlayer fxPlayer = new SpritePlayer();
        public override void Draw(float gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            if (!fxPlayer.Complete)
                fxPlayer.Draw(gameTime, spriteBatch, Position, SpriteEffects.None, Color.White);
        }

        public override void TakeDamage(PhysicalObject other, Damage damage)
        {
            base.TakeDamage(other, damage);

            // Only a hit with a positive amount that leaves the player alive flashes red;
            // zero-damage hits and killing blows do not.
            if (IsAlive && damage.Amount > 0)
                this.level.Game.UserInterface.Flash(Color.Red);

        }

        public override void OnKilled()
        {
            base.OnKilled();
            level.Game.Scoreboard.IncreaseScore(Score.Type.HeroDeaths, 1f);
        }
    }
}
