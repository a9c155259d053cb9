/*
 * Builds scripted tap-and-slide sequences for this screen as lazily enumerated operation lists,
 * where each yield hands the next step (a sub-sequence, a parallel group, a race or a wait) to
 * whatever drives the enumeration. The scripted methods number their prompts with a counter that
 * goes up once per prompt, so the numbers run on across a whole method. CharacterGrid turns
 * five-by-five text patterns into grid positions and races the taps for them against
 * ProcessSpawning, which spawns clocks on grid cells outside the pattern. ProcessFalling and
 * ProcessSpawning loop forever and pace their spawns with random waits, while SpawnEnergyBalls
 * issues corner-to-corner slides across an inset play area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Taptitude.Screens
{
	public partial class TapSlideScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Plays a fixed script around the centre point (240, 300): eight taps, a bang tap coming
		/// in from 100 px to the right, then four downward slides whose length grows by 50 px from
		/// 200 to 350.
		/// </summary>
		protected IEnumerable<IOperation> EmulateBuddyTutorial()
		{
			int tapIndex = 1;
			for (int i = 0; i < 8; i++)
			{
				yield return SubSequence(Tap(tapIndex++, new Vector2(240, 300), 40));
			}
			yield return SubSequence(BangTap(tapIndex++, new Vector2(240, 300) + new Vector2(100, 0), new Vector2(240, 300), 40));
			yield return SubSequence(Slide(tapIndex++, new Vector2(240, 300), new Vector2(240, 300) + new Vector2(0, 200 + 50 * 0)));
			yield return SubSequence(Slide(tapIndex++, new Vector2(240, 300), new Vector2(240, 300) + new Vector2(0, 200 + 50 * 1)));
			yield return SubSequence(Slide(tapIndex++, new Vector2(240, 300), new Vector2(240, 300) + new Vector2(0, 200 + 50 * 2)));
			yield return SubSequence(Slide(tapIndex++, new Vector2(240, 300), new Vector2(240, 300) + new Vector2(0, 200 + 50 * 3)));
			// The second phase starts at (140, 200). After six taps and a bang tap from (240,
			// 200), pos moves to (240, 200) for five more taps and a bang tap from (340, 200).
			Vector2 pos = new Vector2(240, 200) - new Vector2(100, 0);
			for (int i = 0; i < 6; i++)
			{
				yield return SubSequence(Tap(tapIndex++, pos, 40));
			}
			yield return SubSequence(BangTap(tapIndex++, pos + new Vector2(100, 0), pos, 40));
			pos += new Vector2(100, 0);
			for (int i = 0; i < 5; i++)
			{
				yield return SubSequence(Tap(tapIndex++, pos, 40));
			}
			yield return SubSequence(BangTap(tapIndex++, pos + new Vector2(100, 0), pos, 40));
			// Each dual slide runs two parallel columns 100 px apart, and the columns lengthen by
			// 50 px per step, as the single slides above do.
			yield return SubSequence(DualSlide(tapIndex++, pos, pos + new Vector2(0, 200 + 50 * 0), pos + new Vector2(100, 0), pos + new Vector2(100, 200 + 50 * 0)));
			yield return SubSequence(DualSlide(tapIndex++, pos, pos + new Vector2(0, 200 + 50 * 1), pos + new Vector2(100, 0), pos + new Vector2(100, 200 + 50 * 1)));
			yield return SubSequence(DualSlide(tapIndex++, pos, pos + new Vector2(0, 200 + 50 * 2), pos + new Vector2(100, 0), pos + new Vector2(100, 200 + 50 * 2)));
			yield return SubSequence(DualSlide(tapIndex++, pos, pos + new Vector2(0, 200 + 50 * 3), pos + new Vector2(100, 0), pos + new Vector2(100, 200 + 50 * 3)));
		}

		/// <summary>
		/// The first loop places two dual taps per row, with y1 used as an x offset. Row 0 gives
		/// (100,250)-&gt;(300,250) and then (200,250)-&gt;(400,250). Rows are 150 px apart and the
		/// prompts are numbered 1 to 8.
		/// </summary>
		protected IEnumerable<IOperation> DualSlideDemo()
		{
			int tapCount = 1;

			int x = 200;
			int y1 = 100;
			int y2 = 250;
			int dy = 150;

			for (int i = 0; i < 4; i++)
			{
				Vector2 initPos = new Vector2(y1, y2 + dy * i);
				Vector2 toPos = initPos + new Vector2(x, 0);
				yield return SubSequence(DualTap(tapCount++, initPos, toPos, 40));
				yield return SubSequence(DualTap(tapCount++, initPos + new Vector2(y1, 0), toPos + new Vector2(y1, 0), 40));
			}

			for (int i = 0; i < 4; i++)
			{
				Vector2 horInitPos = new Vector2(y1, y2 + dy * i);
				Vector2 horEndPos = horInitPos + new Vector2(x, 0);
				Vector2 vertInitPos = horInitPos + new Vector2(y1, 0);
				Vector2 vertEndPos = vertInitPos + new Vector2(x, 0);

				// The flag is declared inside the loop, so each iteration's pair of closures
				// shares its own flag and one row's gate never carries over to another row.
				bool isFinishedFirst = false;
				Func<bool> canHorMoveContinue = () => isFinishedFirst;
				Action horMoveFinishedAction = () => { isFinishedFirst = true; };

				// Row 1 swaps the two end points so the moves cross, and row 3 swaps the two start
				// points instead.
				if (i == 1)
				{
					Vector2 temp = horEndPos;
					horEndPos = vertEndPos;
					vertEndPos = temp;
				}

				if (i == 3)
				{
					Vector2 temp = horInitPos;
					horInitPos = vertInitPos;
					vertInitPos = temp;
				}

				// Both dual taps start together, but the second is gated by canHorMoveContinue.
				// That gate turns true only after the first tap's onFinished action runs, which
				// keeps the pair in order.
				yield return Parallel(new List<IOperation>
				                      	{
				                      		SubSequence(
				                      			DualTap(tapCount++, horInitPos, horEndPos, 40,
				                      			        onFinished: horMoveFinishedAction)),
				                      		SubSequence(
				                      			DualTap(tapCount++, vertInitPos, vertEndPos, 40,
				                      			        isExternalConditionMet: canHorMoveContinue))
				                      	});
			}
		}

		protected IEnumerable<IOperation> ExecuteCharacterGrid()
		{
			// Each entry is a five-row pattern in which any non-space character marks a cell to
			// tap.
			var charPatterns = new List<string[]>
				               	{
				               		new[] {"11111", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "  1  "},
				               		new[] {"  1  ", 
				               		       " 1 1 ", 
				               		       "1   1", 
				               		       "11111", 
				               		       "1   1"},
				               		new[] {"1111 ", 
				               		       "1   1", 
				               		       "1111 ", 
				               		       "1    ", 
				               		       "1    "},
				               		new[] {"11111", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "  1  "},
				               		new[] {"11111", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "11111"},
				               		new[] {"11111", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "  1  ", 
				               		       "  1  "},
				               		new[] {"1   1", 
				               		       "1   1", 
				               		       "1   1", 
				               		       "1   1", 
				               		       " 111 "},
				               		new[] {"1111 ", 
				               		       "1   1", 
				               		       "1   1", 
				               		       "1   1", 
				               		       "1111 "},
				               		new[] {"11111", 
				               		       "1    ", 
				               		       "11111", 
				               		       "1    ", 
				               		       "11111"}
				               	};
			yield return SubSequence(CharacterGrid(charPatterns));
		}

		/// <summary>
		/// Cell (i, j) maps to PlayArea.Min + (i, j) * Size / 4, so columns and rows 0 and 4 land
		/// on the edges of the play area. Rows or columns missing from a short pattern are simply
		/// skipped.
		/// </summary>
		protected IEnumerable<IOperation> CharacterGrid(List<string[]> chars)
		{
			int tapCount = 1;
			foreach (string[] charPattern in chars)
			{
				List<Vector2> positions = new List<Vector2>();
				for (int j = 0; j < 5; j++)
				{
					for (int i = 0; i < 5; i++)
					{
						if (charPattern.Length > j && charPattern[j].Length > i && !Char.IsWhiteSpace(charPattern[j][i]))
						{
							positions.Add(PlayArea.Min + new Vector2(i, j)*PlayArea.Size/4);
						}
					}
				}
				RandomSwaps(positions);

				List<IOperation> ops = new List<IOperation>();
				ops.Add(SubSequence(ProcessSpawning(positions)));
				// ProcessSpawning never ends by itself, so the tap sequence is the only entry in
				// this race that can finish.
				ops.Add(SubSequence(TapSequence(tapCount, positions, 40, false)));

				yield return BasicOps.Race(ops);
				// The numbering continues across characters. The first pattern has nine marked
				// cells, so the second pattern starts at 10.
				tapCount += positions.Count;
				yield return Wait(0.5f);
			}
		}

		/// <summary>
		/// Loops forever, starting a loot spawn on a random grid cell with a random value between 1
		/// and 4, then waiting 0.1 to 2 seconds. The spawn is passed to ExecuteSequence and not
		/// yielded, so the only thing this loop yields on is the Wait.
		/// </summary>
		protected IEnumerable<IOperation> ProcessFalling()
		{
			while (true)
			{
				ExecuteSequence(SpawnLoot(PlayArea.Min + new Vector2(MathUtil.RandomInt(0, 5), MathUtil.RandomInt(0, 5)) * PlayArea.Size / 4, MathUtil.RandomFloat(1f, 4f)));
				yield return Wait(MathUtil.RandomFloat(0.1f, 2f));
			}
		}

		protected IEnumerable<IOperation> ProcessSpawning(List<Vector2> excludePositions)
		{
			while (true)
			{
				Vector2 pos;
				// Uses the same grid formula as CharacterGrid, so exact Vector2 equality against
				// the pattern cells keeps clocks off those cells.
				do
				{
					pos = PlayArea.Min + new Vector2(MathUtil.RandomInt(0, 5), MathUtil.RandomInt(0, 5)) * PlayArea.Size / 4;
				} while (excludePositions.Contains(pos));
				ExecuteSequence(SpawnClock(pos, MathUtil.RandomFloat(1f, 3f)));
				yield return Wait(MathUtil.RandomFloat(1.5f, 5f));
			}
		}

		protected IEnumerable<IOperation> SpawnEnergyBalls(int count)
		{
			// Expand with negative amounts pulls each edge 40 px inward, which keeps the corner
			// start and end points away from the play area's border.
			BoundingRect rect = PlayArea;
			rect.Expand(-40, -40, -40, -40);
			Vector2 initPos1 = new Vector2(rect.Left, rect.Top);
			Vector2 initPos2 = new Vector2(rect.Right, rect.Bottom);
			Vector2 initPos3 = new Vector2(rect.Left, rect.Bottom);
			Vector2 initPos4 = new Vector2(rect.Right, rect.Top);
			for (int i = 0; i < count; i++)
			{
				Vector2 initPos = initPos1;
				Vector2 toPos = initPos2;
				// The first coin flip picks one of the two diagonals and the second reverses the
				// direction, which gives four equally likely corner-to-corner slides.
				if (MathUtil.RandomBool())
				{
					initPos = initPos3;
					toPos = initPos4;
				}
				if (MathUtil.RandomBool())
				{
					Vector2 temp = initPos;
					initPos = toPos;
					toPos = temp;
				}
				// Each slide is numbered i + 1, one number per ball.
				yield return SubSequence(SlideSequence(i + 1, new List<Vector2> {initPos}, new List<Vector2> {toPos}));
			}
		}
	}
}
