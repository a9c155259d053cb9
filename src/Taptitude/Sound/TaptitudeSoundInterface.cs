/*
 * Plays named sound effects through the game's SoundManager service, at full volume unless a
 * volume is passed.
 */
using MiveNix.Util;
using MiveNix.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Taptitude.Sound
{
    public class TaptitudeSoundInterface : SoundInterface
    {
        TaptitudeGame game;
        public TaptitudeSoundInterface(TaptitudeGame game)
        {
            this.game = game;
        }

        public void PlaySoundEffect(string effect)
        {
            PlaySoundEffect(effect, 1);
        }

        public void PlaySoundEffect(string effect, float volume)
        {
            // The manager is looked up on every call, and the effect plays with no flags.
            ServiceCache<SoundManager>.Get(game).PlayEffect(effect, SoundEffectPlayFlags.None, volume);
        }
    }
}
