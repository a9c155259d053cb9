/*
 * Joiners line shapes: a plain circle and four directed circle variants, horizontal and vertical
 * lines, four corners, and four partial pieces, one per direction.
 */
namespace Taptitude.Screens
{
    public enum JoinersLineType
    {
        Circle,
        CircleRight,
        CircleLeft,
        CircleUp,
        CircleDown,
        LineHorizontal,
        LineVertical,
        CornerLeftUp,
        CornerLeftDown,
        CornerRightUp,
        CornerRightDown,
        PartialUp,
        PartialRight,
        PartialDown,
        PartialLeft
    }
}
