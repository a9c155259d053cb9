/*
 * Shows a purple aura on a mob while applying a spell effect. The first Update passes the effect
 * to the mob's SpellEffects and plays the spell sound. Later updates only keep the aura at the
 * mob's position, and the action completes when the aura's sprite player reports Complete.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.Actions.SpellEffects;
using SelsaVik.UI;

namespace SelsaVik.Actions
{
    public class SpellEffectAction : IGameAction
    {
        Mobile mob;
        bool complete;
        bool initialized = false;
        SpritePlayer player;
        Vector2 fxPosition;
        SpellEffect effect;
        float visibility = 1;

        public SpellEffectAction(Mobile target, SpellEffect effect)
        {
            mob = target;
            player.Layer = target.SpritePlayer.Layer;
            player.PlaySprite(mob.Level.FXContentLoader.PurpleAura, false);
            this.effect = effect;
        }

        public bool IsComplete { get { return complete; } }

        public void Update(float elapsedTime)
        {
            // The effect is added when the action first updates, not when it is created.
            if (!initialized)
            {
                mob.SpellEffects.AddEffect(effect);
                initialized = true;
                mob.Level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.SpellEffect);
            }
            fxPosition = mob.Position;

            complete = player.Complete;

        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
            player.Draw(elapsed, spriteBatch, fxPosition, SpriteEffects.None, Color.White * visibility);
        }
    }
}
