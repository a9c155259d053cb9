namespace Taptitude.Screens
{
    /// <summary>
    /// Sound cues for Hyper Hoops, from the throw and bounces through scoring to the timer and
    /// buzzer.
    /// </summary>
    public enum HyperHoopSound
    {
        Throw,
        Floor,
        Wall,
        Backboard,
        Rim,
        MakeBasket,
        BallOnBallAction,
        TimerCountDown,
        Buzzer

    }
}
