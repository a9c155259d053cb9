using System;
using Microsoft.Xna.Framework;

namespace MiveNix.Animation
{
    public static class ProgressTransforms
    {
        #region Static methods

        /// <summary>
        /// Powers 2 and 3 each return one cached delegate; any other power allocates a new closure
        /// per call. Example: power 2 maps 0.5 to 0.25.
        /// </summary>
        public static Func<float, float> Accelerate(float power)
        {
            if (power == 2f)
            {
                if (_accelerate2 == null)
                {
                    // p^2
                    _accelerate2 = (p) => (float)Math.Pow(p, power);
                }
                return _accelerate2;
            }
            
            if (power == 3f)
            {
                if (_accelerate3 == null)
                {
                    // p^3
                    _accelerate3 = (p) => (float)Math.Pow(p, power);
                }
                return _accelerate3;
            }
            
            return (p) => (float)Math.Pow(p, power);
        }

        /// <summary>
        /// Mirror of Accelerate, fast at the start and slow at the end. Power 2 maps 0.5 to 0.75.
        /// </summary>
        public static Func<float, float> Decelerate(float power)
        {
            if (power == 2f)
            {
                if (_decelerate2 == null)
                {
                    // 1-(1-p)^2
                    _decelerate2 = (p) => 1 - (float)Math.Pow(1 - p, power);
                }
                return _decelerate2;
            }
            
            if (power == 3f)
            {
                if (_decelerate3 == null)
                {
                    // Special case - cube
                    _decelerate3 = (p) => 1 - (float)Math.Pow(1 - p, power);
                }
                return _decelerate3;
            }
            
            return (p) => 1 - (float)Math.Pow(1 - p, power);
        }

        public static Func<float, float> Snake
        {
            get { return _snake ?? (_snake = SnakeImpl); }
        }

        /// <summary>
        /// Cosine ease in and out: 0 maps to 0, 0.5 to 0.5 and 1 to 1, with zero slope at both
        /// ends.
        /// </summary>
        public static float SnakeImpl(float progress)
        {
            return 1f - ((float)Math.Cos(progress*Math.PI)/2 + 0.5f);
        }

        /// <summary>
        /// Holds value gotten from transform at 0 untill the begin time is riched and at 1 from the end time
        /// </summary>
        /// <param name="beginRatio">Ratio (0,1) when the value jumps to 1 (for example 0.2)</param>
        /// <param name="transform">Base transformation function</param>
        /// <param name="endRatio">Ratio when the value is still 1 (for example 0.7)</param>
        /// <returns>Function</returns>
        public static Func<float, float> Hold(float beginRatio, Func<float, float> transform, float endRatio)
        {
            // endRatio is the length of the trailing hold: past 1 - endRatio the result is
            // transform(1). Example: begin 0.2, end 0.3, p 0.5 gives transform(0.6). The two
            // ratios must sum below 1.
            return (p) =>
                       {
                           if (p < beginRatio)
                               return transform(0);
                           if (p > (1 - endRatio))
                               return transform(1);

                           var len = 1 - beginRatio - endRatio; // length of medium part - part with transformed area
                           return transform((p - beginRatio)/len);
                       };
        }

        /// <summary>
        /// Splits the interval into several parts and interpolates it individually
        /// </summary>
        /// <param name="count">Count of parts</param>
        /// <param name="transform">Transformation for each part</param>
        public static Func<float, float> Replicate(int count, Func<float, float> transform)
        {
            // count must be positive. Example: count 4 and p 0.6 give segment 2 with local 0.4, so
            // 0.5 + 0.25 * transform(0.4). At p 1 the result is 1 + scale * transform(0).
            var scale = 1f/count; // length of one part
            return
                (p) =>
                    {
                        int segment;
                        float outp;
                        Chunk(p, scale, out segment, out outp);
                        return segment*scale + scale*transform(outp);
                    };
        }

        /// <summary>
        /// Bounce transformation
        /// </summary>
        /// <param name="pos"></param>
        public static float Bounce(float pos)
        {
            // Parabolic arcs split at 1, 2 and 2.5 over 2.75; each touches 1 at its ends and dips
            // to 3/4, 15/16 and 63/64. Example: 0.5 maps to 0.765625.
            const float n1 = 7.5625f;
            const float d1 = 2.75f;

            if (pos < 1f/d1)
            {
                return n1*pos*pos;
            }

            if (pos < 2f/d1)
            {
                // Evaluation runs left to right, so both factors are the shifted pos and it is
                // squared.
                return n1*(pos -= 1.5f/d1)*pos + 3/4f;
            }

            if (pos < 2.5f/d1)
            {
                return n1*(pos -= 2.25f/d1)*pos + 15/16f;
            }

            return n1*(pos -= 2.625f/d1)*pos + 63/64f;
        }

        /// <summary>
        /// Adds a sine wobble scaled by amplitude and damped by e^(-2f); it is zero at 0, and at 1
        /// for whole numCycles, so the middle overshoots.
        /// </summary>
        public static Func<float, float> Elastic(int numCycles, float amplitude)
        {
            return (f) => f + (float)Math.Pow(Math.E, -2*f) * amplitude * (float)Math.Sin(Math.PI*2*f*numCycles);
        }

        /// <summary>
        /// Splits segment to segments of length len and returns index of segment and a new progress
        /// </summary>
        /// <param name="p">Progress to be splitted: (0, 1)</param>
        /// <param name="len">Length of a segment: (0, 1)</param>
        /// <param name="segment">Index of a segment</param>
        /// <param name="outp">New progress PROGRESS MOD SEGMENT_LENGTH</param>
        private static void Chunk(float p, float len, out int segment, out float outp)
        {
            // Truncation and % agree only for p of zero or more.
            segment = (int)(p/len);
            outp = (p%len)/len;
        }

        /// <summary>
        /// Progress is used directly as the curve position, so keys should span 0 to 1; outside
        /// them the curve's loop settings decide.
        /// </summary>
        public static Func<float, float> FromCurve(Curve c)
        {
            return (f) => c.Evaluate(f);
        }

        #endregion

        #region Fields

        private static Func<float, float> _accelerate2;
        private static Func<float, float> _accelerate3;
        
        private static Func<float, float> _decelerate2;
        private static Func<float, float> _decelerate3;

        private static Func<float, float> _snake;

        #endregion
    }
}
