/*
 * Game action that plays an aura animation on a mobile and adds a fixed amount of experience to
 * that mobile when the animation reports it is complete. The spell sound plays on the first
 * Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.UI;
using SelsaVik.Objects;

namespace SelsaVik.Actions
{
    public class AddXpAction : IGameAction
    {
        protected SpritePlayer player;

        public AddXpAction(Mobile mobile, int amount)
        {
            this.amount = amount;
            mob = mobile;
            player.Layer = mobile.SpritePlayer.Layer;
            player.PlaySprite(mob.Level.FXContentLoader.GreenAura, false);
        }

        protected bool complete;
        protected Mobile mob;
        protected int amount;

        public bool IsComplete
        {
            get { return complete; }
        }

        protected bool soundStarted;

        public void Update(float elapsedTime)
        {
            // The flag keeps the sound from replaying on later updates.
            if (!soundStarted)
            {
                soundStarted = true;
                mob.Level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.SpellEffect);
            }

            // Completion follows the sprite player, so the action lasts exactly as long as the
            // aura animation.
            complete = player.Complete;

            if (complete)
            {
                // This runs in every Update that finds the animation complete, so an owner that
                // keeps calling Update after IsComplete turns true adds the amount again.
                mob.Statistics.ExperiencePoints.Current += amount;
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
            player.Draw(elapsed, spriteBatch, mob.Position, SpriteEffects.None, Color.White);
        }
    }
}
