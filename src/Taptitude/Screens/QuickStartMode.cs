/*
 * Quick start choices; None is the zero value and so the default.
 */
namespace Taptitude.Screens
{
    public enum QuickStartMode
    {
        None,
        TwentyFiveThousand,
    }
}
