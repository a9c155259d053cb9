/*
 * Builds the screen's basic tap and slide patterns as lazy sequences of IOperation, with each step
 * wrapped by BasicOps.SubSequence around a lower-level tap or slide generator. Every position is
 * derived from PlayArea, so the patterns scale with the play field. Where a pattern is split into
 * several sub-sequences, a running start index is passed on so the targets stay numbered
 * consecutively from 1.
 */
using System;
using System.Collections.Generic;
using MiveNix;
using MiveNix.Util;
using Microsoft.Xna.Framework;

namespace Taptitude.Screens
{
    public partial class TapSlideScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Four columns of five taps at x = stepX, 2·stepX, 3·stepX and 4·stepX. The columns
        /// alternate between walking down from Top + stepY and walking up from Bottom − stepY, so
        /// consecutive columns snake up and down the area.
        /// </summary>
        IEnumerable<IOperation> TapLines()
        {
            int startIndex = 1;
            float stepX = PlayArea.Width / 4f;
            float stepY = PlayArea.Height / 5f;

            {
                float x = stepX;
                yield return BasicOps.SubSequence(TapLine(startIndex, 5, new Vector2(x, PlayArea.Top + stepY), new Vector2(0, stepY)));
                // Bumping by 5 after each column gives start indices 1, 6, 11 and 16, which
                // numbers the taps 1 to 20 with no gaps.
                startIndex += 5;
            }
            {
                float x = stepX * 2;

                yield return BasicOps.SubSequence(TapLine(startIndex, 5, new Vector2(x, PlayArea.Bottom - stepY), new Vector2(0, -stepY)));
                startIndex += 5;
            }
            {
                float x = stepX * 3;
                yield return BasicOps.SubSequence(TapLine(startIndex, 5, new Vector2(x, PlayArea.Top + stepY), new Vector2(0, stepY)));
                startIndex += 5;
            }
            {
                float x = stepX * 4;
                yield return BasicOps.SubSequence(TapLine(startIndex, 5, new Vector2(x, PlayArea.Bottom - stepY), new Vector2(0, -stepY)));
                startIndex += 5;
            }
        }

        IEnumerable<IOperation> RandomTaps()
        {
            yield return BasicOps.SubSequence(RandomTap(1, 20));
        }

        /// <summary>
        /// Each tap is a separate sub-sequence at a fresh random point inside PlayArea, numbered
        /// startIndex through startIndex + count − 1. A count of zero or less yields nothing.
        /// </summary>
        IEnumerable<IOperation> RandomTaps1(int startIndex, int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return BasicOps.SubSequence(Tap(startIndex + i, MathUtil.RandomPointInRect(PlayArea), 40));
            }
        }

        /// <summary>
        /// Places 30 taps on an outward spiral around PlayArea.Center, numbered 1 to 30.
        /// </summary>
        IEnumerable<IOperation> CircleSequence()
        {
            for (int i = 0; i < 30; i++)
            {
                // The radius grows linearly from 0 toward half the width. For example, i = 15
                // gives Width/4, and the last tap (i = 29) sits at 29/60 of the width.
                float distance = i / 30.0f * PlayArea.Width / 2;
                // The angle sweeps 4.65 turns per 30 steps, so the 30 taps wind about 4.5 times
                // around the center. For example, i = 15 gives 4.65π radians.
                double angle = i / 30.0f * MathHelper.TwoPi * 4.65;

                var v = distance * new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

                yield return BasicOps.SubSequence(Tap(i + 1, PlayArea.Center + v, 40));
            }
        }

        IEnumerable<IOperation> TapSequence()
        {
            // A single sub-sequence of 10 positions from GetRandomPositions, numbered from 1.
            yield return BasicOps.SubSequence(TapSequence(1, GetRandomPositions(10), 40, false));
        }

        /// <summary>
        /// Seven slides, each running from source[k] to target[k], are played in four rounds.
        /// Before each later round the same pairs are reordered and some are reversed.
        /// </summary>
        IEnumerable<IOperation> SlideSequence()
        {
            {
                var source = new List<Vector2>();
                var target = new List<Vector2>();
                BoundingRect rect = this.PlayArea;
                rect.Expand(-40, -40, -40, -40);

                // 100 is the inset used to push the inner slides away from the rect's edges and
                // corners.
                int offset = 100;

                source.Add(rect.Min);
                target.Add(new Vector2(rect.Right, rect.Top));

                source.Add(rect.Min + new Vector2(0, offset));
                target.Add(new Vector2(rect.Left, rect.Bottom));

                source.Add(rect.Max);
                target.Add(new Vector2(rect.Left, rect.Bottom) + new Vector2(offset, 0));

                source.Add(new Vector2(rect.Right, rect.Top) + new Vector2(0, offset));
                target.Add(rect.Max + new Vector2(0, -offset));

                source.Add(rect.Max + new Vector2(-offset, -offset));
                target.Add(new Vector2(rect.Left, rect.Bottom) + new Vector2(offset, -offset));

                source.Add(rect.Min + new Vector2(offset, offset));
                target.Add(new Vector2(rect.Right, rect.Top) + new Vector2(-offset, offset));

                // 2.1 × 100 = 210, which places this horizontal slide below the two diagonal ones
                // that start at offset 100.
                source.Add(new Vector2(rect.Right, rect.Top) + new Vector2(-offset, 2.1f * offset));
                target.Add(rect.Min + new Vector2(offset, 2.1f * offset));


                for (int j = 0; j < 4; j++)
                {

                    // The rounds start at indices 1, 8, 15 and 22 (1 + j × 7), so numbering
                    // continues across rounds.
                    yield return BasicOps.SubSequence(SlideSequence(1 + j * source.Count, source, target));

                    // Swaps whole pairs, keeping each source with its own target, so the slides
                    // themselves are unchanged and only their order changes. A draw where outIndex
                    // equals inIndex leaves the lists as they were.
                    for (int i = 0; i < 30; i++)
                    {
                        int outIndex = MathUtil.RandomInt(source.Count);
                        int inIndex = MathUtil.RandomInt(source.Count);
                        Vector2 temp = source[outIndex];
                        Vector2 targetTemp = target[outIndex];
                        source[outIndex] = source[inIndex];
                        target[outIndex] = target[inIndex];
                        source[inIndex] = temp;
                        target[inIndex] = targetTemp;
                    }

                    // Swaps source and target at a random index, reversing that slide's direction.
                    // An index drawn an even number of times ends up in its original direction.
                    for (int i = 0; i < 30; i++)
                    {
                        int index = MathUtil.RandomInt(source.Count);
                        Vector2 temp = source[index];
                        source[index] = target[index];
                        target[index] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Sixteen two-finger slides, each using two indices, so they are numbered 1, 3, …, 31. The
        /// four quads are paired cyclically: r1 with r2, r2 with r3, r3 with r4, and r4 with r1.
        /// For each pair, four slides walk both rects around their corners and return to the
        /// starting corner.
        /// </summary>
        IEnumerable<IOperation> DualSlideSequence()
        {
            BoundingRect r = PlayArea;
            r.Expand(-40, -40, -40, -40);
            int margin = 50;
            // Each quad is expanded by −margin on a different pair of sides, the two arguments
            // that are zero differing from quad to quad.
            BoundingRect[] quads = r.GetQuads();

            BoundingRect r1 = quads[0];
            r1.Expand(0, 0, -margin, -margin);

            BoundingRect r2 = quads[1];
            r2.Expand(-margin, 0, 0, -margin);

            BoundingRect r3 = quads[2];
            r3.Expand(-margin, -margin, 0, 0);

            BoundingRect r4 = quads[3];
            r4.Expand(0, -margin, -margin, 0);

            int index = 1;
            // The first rect goes from UpperRight to Max while the second goes from LowerLeft to
            // Max. Each call's end corners become the next call's start corners.
            yield return BasicOps.SubSequence(DualTapSlide(index, r1.UpperRight, r1.Max, r2.LowerLeft, r2.Max));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r1.Max, r1.LowerLeft, r2.Max, r2.UpperRight));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r1.LowerLeft, r1.Min, r2.UpperRight, r2.Min));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r1.Min, r1.UpperRight, r2.Min, r2.LowerLeft));
            index += 2;

            yield return BasicOps.SubSequence(DualTapSlide(index, r2.UpperRight, r2.Max, r3.LowerLeft, r3.Max));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r2.Max, r2.LowerLeft, r3.Max, r3.UpperRight));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r2.LowerLeft, r2.Min, r3.UpperRight, r3.Min));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r2.Min, r2.UpperRight, r3.Min, r3.LowerLeft));
            index += 2;

            yield return BasicOps.SubSequence(DualTapSlide(index, r3.UpperRight, r3.Max, r4.LowerLeft, r4.Max));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r3.Max, r3.LowerLeft, r4.Max, r4.UpperRight));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r3.LowerLeft, r3.Min, r4.UpperRight, r4.Min));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r3.Min, r3.UpperRight, r4.Min, r4.LowerLeft));
            index += 2;

            yield return BasicOps.SubSequence(DualTapSlide(index, r4.UpperRight, r4.Max, r1.LowerLeft, r1.Max));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r4.Max, r4.LowerLeft, r1.Max, r1.UpperRight));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r4.LowerLeft, r4.Min, r1.UpperRight, r1.Min));
            index += 2;
            yield return BasicOps.SubSequence(DualTapSlide(index, r4.Min, r4.UpperRight, r1.Min, r1.LowerLeft));
            // This final step leaves index at 33, and that value is not used afterwards.
            index += 2;
        }
    }
}
