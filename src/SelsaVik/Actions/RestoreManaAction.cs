/*
 * Plays a blue aura on a mob and, once the aura's sprite player reports Complete, sets the mob's
 * current skill points to their maximum. The spell sound starts on the first Update, and Draw
 * renders the aura at the mob's position every frame, so the mana is restored at the end of the
 * effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.UI;

namespace SelsaVik.Actions
{
    public class RestoreManaAction : IGameAction
    {
        protected SpritePlayer player; // for flair 
        protected bool complete;
        protected Mobile mob;
        protected bool soundStarted;

        public RestoreManaAction(Mobile mobile)
        {
            mob = mobile;
            // Uses the mob's own sprite layer so the aura draws at the same depth as the mob.
            player.Layer = mobile.SpritePlayer.Layer;
            player.PlaySprite(mob.Level.FXContentLoader.BlueAura, false);
        }

        public bool IsComplete { get { return complete; } }

        public void Update(float elapsedTime)
        {
            if (!soundStarted)
            {
                soundStarted = true;
                mob.Level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.SpellEffect);
            }
            complete = player.Complete;
            if (complete)
            {
                mob.Statistics.SkillPoints.Current = mob.Statistics.SkillPoints.Max;
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
            player.Draw(elapsed, spriteBatch, mob.Position, SpriteEffects.None, Color.White);
        }
    }
}
