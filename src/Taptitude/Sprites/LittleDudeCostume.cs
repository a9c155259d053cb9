/*
 * One frame for each little dude part: foot, hand, body and head.
 */
using MiveNix.Graphics;

namespace Taptitude.Sprites
{
    public struct LittleDudeCostume
    {
        public Frame Foot;
        public Frame Hand;
        public Frame Body;
        public Frame Head;
    }
}
