namespace Taptitude.Screens
{
    /// <summary>
    /// Fixed sizes the mini-game screens lay out against: the 480 by 800 camera space, the 80 px
    /// header at its top, and 64 pixels to one physics world unit (camera zoom 64).
    /// </summary>
    public static class TaptitudeConstants
    {
        public const int ScreenWidth = 480;
        public const int ScreenHeight = 800;
        public const int ScreenOffset = 80;
        public const float PixelsPerMeter = 64f;
    }
}
