using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiveNix.Util {
    public static class MathUtil {
        /// <summary>
        /// Starts from a fixed seed, so the sequence repeats on every run until ResetRand(false).
        /// The generator is shared static state, and System.Random is not thread-safe.
        /// </summary>
        static Random s_rand = new Random (1234567);

        /// <summary>
        /// Resets the internal random number generator. It will be reinitialized to a random seed.
        /// </summary>
        /// <param name="fixedSeed">If set to <c>true</c> fixedSeed, reinitialize the generator with a fixed seed.</param>
        public static void ResetRand(bool fixedSeed) {
            if (fixedSeed) {
                s_rand = new Random (1234567);
            } else {
                s_rand = new Random ();
            }
        }

        /// <summary>
        /// Resets the internal random number generator. It will initialized with a fixed seed.
        /// </summary>
        public static void ResetRand() {
            ResetRand (fixedSeed: true);
        }

        public static Vector2 ToVector2(Point point) {
            return new Vector2 (point.X, point.Y);
        }

        /// <summary>
        /// Returns a quick approximation of the radians for some degree conversion
        /// </summary>
        public static float ToRadians(float degrees) {
            // Example: 90 gives Pi/2 and 180 gives Pi.
            return (degrees / 180.0f) * MathHelper.Pi;
        }

        /// <summary>
        /// Returns a quick approximation of the degrees for some radian
        /// </summary>
        public static float ToDegrees(float radians) {
            return (radians / MathHelper.Pi) * 180.0f;
        }

        /// <summary>
        /// Swaps values in two variables
        /// </summary>
        /// <typeparam name="T">The type of values to swap</typeparam>
        /// <param name="a">The first value to swap</param>
        /// <param name="b">The second value to swap</param>
        public static void Swap<T>(ref T a, ref T b) {
            T swap = a;
            a = b;
            b = swap;
        }

        /// <summary>
        /// Clamps a value between a minimum and maximum
        /// </summary>
        public static float Clamp(float p, float min, float max) {
            // If min is greater than max, the result is always max.
            return Math.Min (max, Math.Max (min, p));
        }

        /// <summary>
        /// Decides whether an angle is between two other angles
        /// </summary>
        /// <returns><c>true</c> if this instance is between the specified angle minAngle maxAngle; otherwise, <c>false</c>.</returns>
        /// <param name="angle">The angle in radians to check</param>
        /// <param name="minAngle">The first, less wise angle of the range in which the angle should be -- go mod PI and beyond!</param>
        /// <param name="maxAngle">The second angle of the range in which the angle should be -- probably large, so go mod PI and beyond!</param>
        public static bool BetweenRotation(float angle, float minAngle, float maxAngle) {
            // Both ends are exclusive. When normalized minAngle is not below maxAngle the range
            // wraps through Pi: min 3, max -3 accepts 3.1 and -3.1 but not 0. Equal ends accept
            // every angle except that one.
            angle = NormalizeRotation (angle);
            minAngle = NormalizeRotation (minAngle);
            maxAngle = NormalizeRotation (maxAngle);

            if (minAngle < maxAngle) {
                return (minAngle < angle && angle < maxAngle);
            } else {
                return (angle > minAngle || angle < maxAngle);
            }
        }

        /// <summary>
        /// Normalizes and angle so that it is between -Pi and Pi
        /// </summary>
        /// <returns>The angle within the range of -Pi to Pi</returns>
        /// <param name="angle">The angle to clean, just go mod it with like whatever!</param>
        public static float NormalizeRotation(float angle) {

            // C# % keeps the sign of the dividend, so each side first folds large values by 2Pi
            // and then shifts once into (-Pi, Pi]. Examples: -10 becomes -3.72 then 2.57; 10
            // becomes 3.72 then -2.57; 4 becomes -2.28.
            if (angle < -MathHelper.TwoPi) {
                angle %= MathHelper.TwoPi;
            }
            if (angle <= -MathHelper.Pi) {
                angle += MathHelper.TwoPi;
            }
            if (angle > MathHelper.TwoPi) {
                angle %= MathHelper.TwoPi;
            }
            if (angle > MathHelper.Pi) {
                angle -= MathHelper.TwoPi;
            }

            return angle;
        }

        /// <summary>
        /// Floors a Vector2
        /// </summary>
        /// <returns>The input floored</returns>
        /// <param name="v">An input Vector2</param>
        public static Vector2 Floor(Vector2 v) {
            return new Vector2 (
                (float)Math.Floor (v.X),
                (float)Math.Floor (v.Y)
            );
        }

        /// <summary>
        /// Wrap the specified value between min and max.
        /// </summary>
        /// <returns>The wrapped value</returns>
        /// <param name="value">A value you want wrapped</param>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        public static int Wrap(int value, int min, int max) {
            // The result lies in [min, max), e.g. Wrap(12, 0, 5) is 2 and Wrap(-1, 0, 5) is 4. The
            // loops step by one range at a time, so far-off values take many iterations.
            int range = max - min;
            if (range == 0) {
                return min;
            }
            while (value >= max) {
                value -= range;
            }
            while (value < min) {
                value += range;
            }
            return value;
        }

        /// <summary>
        /// Shuffles the specified array in place
        /// </summary>
        /// <param name="array">The array to shuffle.</param>
        /// <typeparam name="T">The type of values stored in the collection.</typeparam>
        public static void ShuffleInPlace<T>(T[] array) {
            var len = array.Length;
            for (int i = 0; i < len; i++) {
                // Position i swaps with a random position from i to the end, so each slot is
                // filled only from items not yet placed.
                Swap (ref array [i], ref array [s_rand.Next (i, len)]);
            }
        }

        /// <summary>
        /// Shuffles enumerable of items
        /// </summary>
        /// <param name="list">The enumerable to shuffle.</param>
        /// <typeparam name="T">The type of values stored in the collection.</typeparam>
        public static IEnumerable<T> Shuffle<T>(IEnumerable<T> list) {
            var newList = new List<T> ();

            int count = 0;
            foreach (var e in list) {
                // Each item goes into a random gap among the count + 1 gaps of the list built so
                // far. The source is read once and a new list is returned.
                newList.Insert (RandomInt (count + 1), e);
                count += 1;
            }

            return newList;
        }

        /// <summary>
        /// Picks a random item from the specified enumerable of items.
        /// </summary>
        /// <returns>The random item *default if empty collection.</returns>
        /// <param name="items">The items.</param>
        /// <typeparam name="T">The type of values stored in the collection.</typeparam>
        public static T RandomItem<T>(IEnumerable<T> items) {
            // items is enumerated twice, by Count and by Skip, so a sequence that changes between
            // passes can give default. Empty gives default because RandomInt(0) is 0.
            var len = items.Count ();
            return items.Skip (RandomInt(len)).FirstOrDefault ();
        }

        /// <summary>
        /// Picks a random item from the specified list of items.
        /// </summary>
        /// <returns>The random item *default if empty collection.</returns>
        /// <param name="items">The items.</param>
        /// <typeparam name="T">The type of values stored in the collection.</typeparam>
        public static T RandomItem<T>(IList<T> items) {
            if (items.Count > 0) {
                return items [RandomInt (items.Count)];
            }

            return default(T);
        }

        /// <summary>
        /// Gets a random boolean value.
        /// </summary>
        /// <returns><c>true</c>, or <c>false</c>.</returns>
        public static bool RandomBool() {
            return s_rand.Next () % 2 == 0;
        }

        /// <summary>
        /// Gets a random boolean value with the specified chance of returning true.
        /// </summary>
        /// <returns><c>true</c>, or <c>false</c>.</returns>
        public static bool RandomBool(float chance) {
            // NextDouble is in [0, 1), so chance 1 or more is always true, and chance 0 is true
            // only when NextDouble returns exactly 0.
            return s_rand.NextDouble () <= chance;
        }

        /// <summary>
        /// Gets a random integer between zero (inclusive) and the specified max value (exclusive).
        /// </summary>
        /// <returns>A random integer.</returns>
        /// <param name="higherExclusive">The exclusive max value.</param>
        public static int RandomInt(int higherExclusive) {
            return RandomInt (0, higherExclusive);
        }


        /// <summary>
        /// Gets a random integer between the specified min and max values.
        /// </summary>
        /// <returns>A random integer.</returns>
        /// <param name="lowerInclusive">The inclusive min value.</param>
        /// <param name="higherExclusive">The exclusive max value.</param>
        public static int RandomInt(int lowerInclusive, int higherExclusive) {
            var range = higherExclusive - lowerInclusive;
            // An empty or reversed range returns lowerInclusive instead of throwing, so
            // RandomInt(0) is 0 and RandomInt(5, 5) is 5.
            if (range < 1) {
                return lowerInclusive;
            }
            return lowerInclusive + (s_rand.Next () % range);
        }

        /// <summary>
        /// Gets a random float value between zero (inclusive) and one (exclusive)
        /// </summary>
        /// <returns></returns>
        public static float RandomFloat() {
            return (float)s_rand.NextDouble ();
        }

        /// <summary>
        /// Gets a random float value between the specified min and max values.
        /// </summary>
        /// <returns>A random float.</returns>
        /// <param name="lowerInclusive">The inclusive min value.</param>
        /// <param name="higherExclusive">The exclusive max value.</param>
        public static float RandomFloat(float lowerInclusive, float higherExclusive) {
            // Bounds are not ordered, so reversed bounds give a value in (higherExclusive,
            // lowerInclusive].
            var range = higherExclusive - lowerInclusive;

            return lowerInclusive + (float)s_rand.NextDouble () * range;
        }

        /// <summary>
        /// Returns a random color from values you pass in
        /// </summary>
        /// <param name="colors">You can pass in color, or not</param>
        /// <return>You're random color, good sir (white if you didn't put in colors)</return>
        public static Color RandomColor(params Color[] colors) {
            var len = colors.Length;
            if (len == 0) {
                return Color.White;
            }
            var choice = RandomInt (len);

            return colors [choice];
        }

        /// <summary>
        /// Return a random Vector2 where X and Y are float values between zero (inclusive) and one (exclusive)
        /// </summary>
        public static Vector2 RandomVector2() {
            return new Vector2 (
                (float)s_rand.NextDouble (),
                (float)s_rand.NextDouble ()
            );
        }

        /// <summary>
        /// Return a random Vector3 where X, Y, Z are float values between zero (inclusive) and one (exclusive)
        /// </summary>
        public static Vector3 RandomVector3() {
            return new Vector3 (
                (float)s_rand.NextDouble (),
                (float)s_rand.NextDouble (),
                (float)s_rand.NextDouble ()
            );
        }

        /// <summary>
        /// Gets a random vector2 within the inclusive/exclusive radius parameters of the circle.
        /// </summary>
        /// <param name="minRadiusInclusive">The minimum inclusive radius.</param>
        /// <param name="maxRadiusExclusive">The maximum exclusive radius.</param>
        /// <returns>A random vector2.</returns>
        public static Vector2 RandomCircularVector2(float minRadiusInclusive, float maxRadiusExclusive) {
            return RandomCircularVector2 (minRadiusInclusive, maxRadiusExclusive, 0.0f, MathHelper.TwoPi);
        } 

        /// <summary>
        /// Gets a random vector2 within the inclusive/exclusive radius/angle parameters of the circle.
        /// </summary>
        /// <param name="minRadiusInclusive">The minimum inclusive radius of the source circle.</param>
        /// <param name="maxRadiusExclusive">The maximum exclusive radius of the source circle.</param>
        /// <param name="minAngle">The minimum inclusive angle of the source circle.</param>
        /// <param name="maxAngle">The maximum exclusive angle of the source circle.</param>
        /// <returns>A random vector2.</returns>
        public static Vector2 RandomCircularVector2(float minRadiusInclusive, float maxRadiusExclusive, float minAngle, float maxAngle) {
            // The radius is drawn evenly rather than by area, so points are denser toward the
            // inner radius.
            var m = RandomFloat (minRadiusInclusive, maxRadiusExclusive);
            var a = RandomFloat (minAngle, maxAngle);

            return RotationToUnitVector (a) * m;
        }

        /// <summary>
        /// Gets a random vector2 within the inclusive/exclusive parameters of the vector rectangle.
        /// </summary>
        /// <param name="lowerInclusive">The lower inclusive vector.</param>
        /// <param name="higherExclusive">The higher exclusive vector.</param>
        /// <returns>A random vector2.</returns>
        public static Vector2 RandomVector2(Vector2 lowerInclusive, Vector2 higherExclusive) {
            var range = higherExclusive - lowerInclusive;

            return lowerInclusive + new Vector2 (
                (float)s_rand.NextDouble (),
                (float)s_rand.NextDouble ()
            ) * range;
        }

        /// <summary>
        /// Returns a random point within an area.
        /// </summary>
        /// <param name="area">The rectangular area from which the point must be drawn.</param>
        /// <returns>The newly drawn point.</returns>
        public static Vector2 RandomPointInRect(BoundingRect area) {
            // An empty area yields NaN coordinates.
            return new Vector2 (
                RandomFloat (area.Left, area.Right),
                RandomFloat (area.Top, area.Bottom)
            );
        }

        /// <summary>
        /// Converts the rotation in radians, to a unit vector, representing the direction of the unit circle point.
        /// </summary>
        /// <returns>The to unit vector.</returns>
        /// <param name="rotation">The rotation in radians.</param>
        public static Vector2 RotationToUnitVector(float rotation) {
            // Exact matches return exact axis vectors instead of cos/sin results with small float
            // errors. Only these exact float values match; -PiOver2, for one, takes the cos/sin
            // path.
            if (rotation == 0.0) {
                return Vector2.UnitX;
            } else if (rotation == MathHelper.PiOver2) {
                return Vector2.UnitY;
            } else if (rotation == MathHelper.Pi) {
                return -Vector2.UnitX;
            } else if (rotation == MathHelper.Pi + MathHelper.PiOver2) {
                return -Vector2.UnitY;
            } else {
                return new Vector2 (
                    (float)Math.Cos (rotation),
                    (float)Math.Sin (rotation)
                );
            }
        }

        /// <summary>
        /// Converts a unit vector to a rotation in radians representing the rotation of the unit circle point.
        /// </summary>
        /// <returns>The to rotation.</returns>
        /// <param name="direction">The unit vector direction</param>
        public static float UnitVectorToRotation(Vector2 direction) {
            // Atan2 gives a result in (-Pi, Pi], the same range as NormalizeRotation, and needs no
            // unit length; a zero vector gives 0.
            var rot = Math.Atan2 (
                direction.Y, direction.X
            );

            return (float)rot;
        }

        public static void DecomposeMatrix(ref Matrix matrix, out Vector2 position, out float rotation, out Vector2 scale) {
            Vector3 pos;
            Vector3 scl;
            Quaternion q;

            // Rotation is read as the angle of UnitX after the quaternion, so only rotation about
            // Z is kept; Z translation and Z scale are dropped.
            matrix.Decompose (out scl, out q, out pos);


            var dir = Vector2.Transform (Vector2.UnitX, q);
            rotation = UnitVectorToRotation (dir);
            position = new Vector2 (pos.X, pos.Y);
            scale = new Vector2 (scl.X, scl.Y);
        }
    }
}
