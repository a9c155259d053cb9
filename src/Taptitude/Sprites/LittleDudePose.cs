/*
 * A little dude pose: a head offset plus one angle for each foot and each hand.
 */
using Microsoft.Xna.Framework;

namespace Taptitude.Sprites
{
    public struct LittleDudePose
    {
        public Vector2 HeadOffset;

        public float LeftFootAngle;
        public float RightFootAngle;

        public float LeftHandAngle;
        public float RightHandAngle;
    }
}
