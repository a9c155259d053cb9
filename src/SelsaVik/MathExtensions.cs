/*
 * Adds an int extension method that returns the value pinned into the inclusive range from min to
 * max.
 */
namespace SelsaVik
{
    public static class MathExtensions
    {
        public static int Clamp(this int value, int min, int max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }
    }
}
