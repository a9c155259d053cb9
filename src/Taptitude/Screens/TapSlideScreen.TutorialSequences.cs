/*
 * Builds the tutorial step sequences for the tap-and-slide screen as lazily yielded operations.
 * Each property computes positions from PlayArea (its centre, its quadrant centres, or the area
 * inset by 40 on each side) and wraps every numbered step from Tap, TapLine, Slide or DualSlide in
 * BasicOps.SubSequence. Because these are iterators, positions are computed only when a sequence
 * is enumerated, so they use PlayArea as it is at that moment. Enumerating again recomputes them,
 * and for the random sequence that means new points. Steps are numbered from 1 in the order they
 * are yielded.
 */
#region Using Statements

using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Input;
using MiveNix;





#endregion

namespace Taptitude.Screens
{
	/// <summary>
	/// A game screen that has its base as a tutorial screen
	/// </summary>
	public partial class TapSlideScreen : TaptitudeGameScreen
	{
		#region Tap and Slide sequences
		/// <summary>
		/// Sequence of level intro operations
		/// </summary>
		private IEnumerable<IOperation> TapIntroSeq {
			get {
				int index = 1;
				// The first tap is at the centre. The next four visit the quadrant centres in
				// turn: Min-to-Center, then Max.X/Min.Y, then Center-to-Max, then Min.X/Max.Y.
				yield return BasicOps.SubSequence(Tap(index++, PlayArea.Center, 40f));
				yield return BasicOps.SubSequence(Tap(index++, new BoundingRect(PlayArea.Min, PlayArea.Center).Center, 40f));
				yield return BasicOps.SubSequence(Tap(index++, new BoundingRect(new Vector2(PlayArea.Center.X, PlayArea.Min.Y), new Vector2(PlayArea.Max.X, PlayArea.Center.Y)).Center, 40f));
				yield return BasicOps.SubSequence(Tap(index++, new BoundingRect(PlayArea.Center, PlayArea.Max).Center, 40f));
				yield return BasicOps.SubSequence(Tap(index++, new BoundingRect(new Vector2(PlayArea.Min.X, PlayArea.Center.Y), new Vector2(PlayArea.Center.X, PlayArea.Max.Y)).Center, 40f));
				
				// x is one fifth of the width, for example 80 for a width of 400. It is used as
				// the X of both vectors passed to TapLine, whose five taps start at index 6.
				float x = PlayArea.Width / 5;
				yield return BasicOps.SubSequence(TapLine(index, 5, new Vector2(x, PlayArea.Center.Y), new Vector2(x, 0)));
				index += 5;
			}
		}
		
		/// <summary>
		/// Preliminary tutorial. Does ten slides between the centers
		/// of the quadrants of the play area
		/// </summary>
		private IEnumerable<IOperation> OrderedSlideIntroSeq {
			get {
				int index = 1;
				// Ten slides between quadrant centres. The first three start from the
				// Min-to-Center quadrant and go to each of the other quadrants.
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Min, PlayArea.Center).Center, new BoundingRect(new Vector2(PlayArea.Center.X, PlayArea.Min.Y), new Vector2(PlayArea.Max.X, PlayArea.Center.Y)).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Min, PlayArea.Center).Center, new BoundingRect(PlayArea.Center, PlayArea.Max).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Min, PlayArea.Center).Center, new BoundingRect(new Vector2(PlayArea.Min.X, PlayArea.Center.Y), new Vector2(PlayArea.Center.X, PlayArea.Max.Y)).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Center, PlayArea.Max).Center, new BoundingRect(new Vector2(PlayArea.Min.X, PlayArea.Center.Y), new Vector2(PlayArea.Center.X, PlayArea.Max.Y)).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Center, PlayArea.Max).Center, new BoundingRect(PlayArea.Min, PlayArea.Center).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Center, PlayArea.Max).Center, new BoundingRect(new Vector2(PlayArea.Center.X, PlayArea.Min.Y), new Vector2(PlayArea.Max.X, PlayArea.Center.Y)).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Min, PlayArea.Center).Center, new BoundingRect(new Vector2(PlayArea.Center.X, PlayArea.Min.Y), new Vector2(PlayArea.Max.X, PlayArea.Center.Y)).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(new Vector2(PlayArea.Center.X, PlayArea.Min.Y), new Vector2(PlayArea.Max.X, PlayArea.Center.Y)).Center, new BoundingRect(PlayArea.Center, PlayArea.Max).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(PlayArea.Center, PlayArea.Max).Center, new BoundingRect(new Vector2(PlayArea.Min.X, PlayArea.Center.Y), new Vector2(PlayArea.Center.X, PlayArea.Max.Y)).Center));
				yield return BasicOps.SubSequence(Slide(index++, new BoundingRect(new Vector2(PlayArea.Min.X, PlayArea.Center.Y), new Vector2(PlayArea.Center.X, PlayArea.Max.Y)).Center, new BoundingRect(PlayArea.Min, PlayArea.Center).Center));
			}
		}
		
		/// <summary>
		/// Sequence of dual operations moving inward to outward
		/// </summary>
		private IEnumerable<IOperation> DualSlideOutSeq {
			get {
				int index = 1;
				BoundingRect area = PlayArea;
				// Negative values inset the area by 40 on every side, so endpoints stay away from
				// the edges.
				area.Expand(-40, -40, -40, -40);
				for (int i = 0; i < 4; i++) {
					// Rows sit at fifths of the inset height. With a height of 500, row i is at
					// Top + 100·i, and each slide ends two rows lower. When i is 3, the slide ends
					// at Top + 500, the bottom edge, so i + 2 never passes row 5.
					Vector2 lStart = new Vector2(area.Left, area.Top + area.Height / 5.0f * i);
					Vector2 rStart = new Vector2(area.Right, area.Top + area.Height / 5.0f * i);
					
					Vector2 lEnd = new Vector2(area.Left, area.Top + area.Height / 5.0f * (i + 2));
					Vector2 rEnd = new Vector2(area.Right, area.Top + area.Height / 5.0f * (i + 2));
					
					// The left and right edges slide down two rows together as one dual step.
					yield return BasicOps.SubSequence(DualSlide(index++, lStart, lEnd, rStart, rEnd));
				}
				
				// The second pass walks the same row pairs back up from row 3 to row 0, with each
				// pair crossing to the opposite side.
				for (int i = 3; i >= 0; i--) {
					Vector2 lStart = new Vector2(area.Left, area.Top + area.Height / 5.0f * i);
					Vector2 rStart = new Vector2(area.Right, area.Top + area.Height / 5.0f * i);
					
					Vector2 lEnd = new Vector2(area.Left, area.Top + area.Height / 5.0f * (i + 2));
					Vector2 rEnd = new Vector2(area.Right, area.Top + area.Height / 5.0f * (i + 2));
					
					// Both branches cross diagonally: one finger goes from each side to the other.
					// Odd rows swap which slide is given to DualSlide first.
					if (i % 2 == 0) {
						yield return BasicOps.SubSequence(DualSlide(index++, lStart, rEnd, rStart, lEnd));
					} else {
						yield return BasicOps.SubSequence(DualSlide(index++, rStart, lEnd, lStart, rEnd));
					}
				}
			}
		}
		
		/// <summary>
		/// Sequence of horizontal slides moving down and back up the play area
		/// </summary>
		private IEnumerable<IOperation> DualSlideInSeq {
			get {
				int index = 1;
				BoundingRect area = PlayArea;
				area.Expand(-40, -40, -40, -40);
				// Rows 0 to 5 reach from Top down to Top + Height. Even rows slide left to right
				// and odd rows right to left, so each slide starts where the previous one ended.
				for (int i = 0; i < 6; i++) {
					Vector2 lStart = new Vector2(area.Left, area.Top + area.Height / 5.0f * i);
					Vector2 rStart = new Vector2(area.Right, area.Top + area.Height / 5.0f * i);
					
					if (i % 2 == 0) {
						yield return BasicOps.SubSequence(Slide(index++, lStart, rStart));
					} else {
						yield return BasicOps.SubSequence(Slide(index++, rStart, lStart));
					}
				}
				
				// Going back up from row 5, the parity is reversed. Row 5 is repeated left to
				// right, starting from the left end where the downward pass finished, so the path
				// stays continuous over all 12 slides.
				for (int i = 5; i >= 0; i--) {
					Vector2 lStart = new Vector2(area.Left, area.Top + area.Height / 5.0f * i);
					Vector2 rStart = new Vector2(area.Right, area.Top + area.Height / 5.0f * i);
					
					if (i % 2 == 1) {
						yield return BasicOps.SubSequence(Slide(index++, lStart, rStart));
					} else {
						yield return BasicOps.SubSequence(Slide(index++, rStart, lStart));
					}
				}
			}
		}
		
		/// <summary>
		/// Sequence of instructions to slide randomly
		/// </summary>
		     private IEnumerable<IOperation> RandomSlideSeq {
		        	get {
		            		// Twenty slides numbered 1 to 20. Each enumeration picks new random
		            		// points.
		            		for (int i = 0; i < 20; i++) {
		                    		yield return BasicOps.SubSequence(RandomSlide(i + 1));
		            		}
		         }
		     }
		     
		     /// <summary>
		     /// Slide between two random points at least 200 apart
		     /// </summary>
		     private IEnumerable<IOperation> RandomSlide(int index) {
		     	// Both points start at zero, so the loop runs at least once before the distance
		     	// check can pass.
		     	Vector2 start = Vector2.Zero;
		     	Vector2 end = Vector2.Zero;
		     	BoundingRect area = PlayArea;
		     	area.Expand(-40, -40, -40, -40);
		     	// Both points are redrawn together until they are at least 200 apart. This needs
		     	// an inset area large enough for such a pair; otherwise the loop does not end.
		     	while ((start - end).Length() < 200) {
		     		start = MathUtil.RandomPointInRect(area);
		     		end = MathUtil.RandomPointInRect(area);
		     	}
		     	
		     	// A single step is yielded, and RandomSlideSeq wraps it again in another
		     	// SubSequence.
		     	yield return BasicOps.SubSequence(Slide(index, start, end));
		     }
		     #endregion
	}
}
