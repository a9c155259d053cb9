/*
 * Exposes one shared Random through a static property, so callers draw from a single sequence
 * instead of creating their own generators.
 */
using System;


namespace SelsaVik
{
    public class Rng
    {
        // __ Singleton Members ______________________________________
        private static Random random = new Random();

        // __ Properties _____________________________________________
        public static Random Random
        {
            get
            {
                return random;
            }
        }
    }
}
