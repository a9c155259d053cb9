/*
 * Names the three states a clock can be in: playing, paused or stopped.
 */
namespace MiveNix.Animation
{
    public enum ClockState
    {
        Playing,
        Paused,
        Stopped
    };
}
