/*
 * Six battle slots in three rows, each row with a left and a right slot.
 */
namespace Taptitude.Screens
{
    public enum BattlePosition
    {
        TopLeft,
        TopRight,
        MidLeft,
        MidRight,
        BottomLeft,
        BottomRight
    }

}
