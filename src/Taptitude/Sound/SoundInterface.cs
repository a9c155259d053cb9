/*
 * Plays a sound effect by name, optionally at a given volume.
 */
using System;


namespace Taptitude.Sound
{
    public interface SoundInterface
    {
        void PlaySoundEffect(String effect);
        void PlaySoundEffect(String effect, float volume);
    }


}
