/*
 * Hit test outcome: None, or the axis of a hit, horizontal or vertical.
 */
namespace Taptitude.Screens
{
    public enum HitTestResult
    {
        None,
        Horizontal,
        Vertical,
    }
}
