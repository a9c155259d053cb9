using System;
using Microsoft.Xna.Framework;

namespace XNAEngine
{
    static class MathUtils
    {
        public static Vector2 RotateVector(Vector2 vector, float angle)
        {
            return new Vector2(
                vector.X * (float)Math.Cos(angle) - vector.Y * (float)Math.Sin(angle),
                vector.Y * (float)Math.Cos(angle) + vector.X * (float)Math.Sin(angle));
        }

        /// <summary>
        /// A shared buffer, so RandomUInt is not safe to call from several threads at once.
        /// </summary>
        private static byte[] bytes = new byte[4];

        public static float Between(this Random r, float lower, float upper)
        {
            return (float)(r.NextDouble() * (upper - lower) + lower);
        }

        public static uint RandomUInt(this Random r)
        {
            r.NextBytes(bytes);
            // Assembles four random bytes into a 32-bit value, least significant byte first.
            uint b = (uint)bytes[0] + ((uint)bytes[1] << 8) + ((uint)bytes[2] << 16) + ((uint)bytes[3] << 24);
            return b;
        }

        public static float GetAngle(Vector2 from, Vector2 to)
        {
            Vector2 rel = new Vector2(to.X - from.X, to.Y - from.Y);
            // Its important to note we are passing in relative X and Y for Atan2.
            return GetAngle(rel);
        }

        public static float GetAngle(Vector2 vector)
        {
            // Zero points up the screen (negative Y), and angles grow clockwise.
            float angle = (float)Math.Atan2(vector.X, -vector.Y);
            return angle;
        }

        /// <summary>
        /// Gives the signed difference from angle1 to angle2, folded into the range -Pi to Pi when
        /// the inputs are themselves within that range.
        /// </summary>
        public static float GetAngleBetween(float angle1, float angle2)
        {
            float angleDiff = angle2 - angle1;
            if (angleDiff > MathHelper.Pi)
            {
                angleDiff = -MathHelper.Pi + (angleDiff - MathHelper.Pi);
            }
            else if (angleDiff < -MathHelper.Pi)
            {
                angleDiff = MathHelper.Pi + (angleDiff + MathHelper.Pi);
            }
            return angleDiff;
        }

        /// <summary>
        /// Turns the current angle towards the point to face, by at most turnSpeed.
        /// </summary>
        /// <param name="position">The position being rotated</param>
        /// <param name="faceThis">The point to rotate towards</param>
        /// <param name="currentAngle">The current angle being rotated</param>
        /// <param name="turnSpeed">The largest step to turn by</param>
        /// <returns>The new angle, turned along the shortest arc</returns>
        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            float x = faceThis.X - position.X;
            float y = faceThis.Y - position.Y;
            float desiredAngle = (float)Math.Atan2(x, -y);
            // Atan2 of (x, -y) gives angles like this:
            //             0
            //             |
            //             |
            //     -90 ------- 90
            //             |
            //             |
            //             180/-180

            return TurnToFace(desiredAngle, currentAngle, turnSpeed);
        }

        public static float TurnToFace(float desiredAngle, float currentAngle, float turnSpeed)
        {
            // If that angle gets greater than 180 or less than - 180
            // TurnToward awill turn -360 to +5 instead of +345
            // It assumes that the current angle makes a full rotation
            // So we have to normalize the angle
            float toTurn = WrapAngle(desiredAngle - currentAngle);
            // Normally Wouldn't use a clamp, but if we overshoot
            // the angle it begins to ocillate
            toTurn = MathHelper.Clamp(toTurn, -turnSpeed, turnSpeed);
            // We only want to rotate the desired angle we changed
            return WrapAngle(currentAngle + toTurn);
        }

        /// <summary>
        /// Loops instead of using a modulo, so very large inputs take many iterations.
        /// </summary>
        public static float WrapAngle(float radians)
        {
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }
            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }
            return radians;
        }
    }
}
