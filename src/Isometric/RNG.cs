/*
 * Holds one static Random shared by every caller in the program.
 */
using System;

namespace Isometric
{
    public class RNG
    {
        public static Random Random = new Random();
    }
}
