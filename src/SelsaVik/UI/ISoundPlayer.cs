/*
 * Declares playback of a sound effect, named by a string, at a given volume.
 */
namespace SelsaVik.UI
{
    public interface ISoundPlayer
    {
        void PlaySound(string effect, float volume);
    }
}
