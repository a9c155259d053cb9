/*
 * An Elematch explosion at an integer Point, with horizontal and vertical flags, a flag for
 * awarding points, and a delay.
 */
using System;
using Microsoft.Xna.Framework;




namespace Taptitude.Source.Screens.Games.Elematch
{
    public struct Explosion
    {
        public Point Position;
        public Boolean Horizontal;
        public Boolean Vertical;
        public Boolean AwardPoints;
        public Single Delay;
    }

}
