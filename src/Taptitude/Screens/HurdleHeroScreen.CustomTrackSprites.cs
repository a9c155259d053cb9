/*
 * Builds a fixed, scripted run for Hurdle Hero as a lazy sequence of track segments, 416 in all.
 * Each segment is one CombineTrackParts call that joins a floor piece, an optional hurdle set
 * (null when there is none) and a loot set. The run moves from dirt, health and stamina floors
 * into long boost stretches, where hurdle density rises and falls. It ends with oscillating single
 * super bombs and then two-sided gap groups. The getter is an iterator, so no sprites exist until
 * a caller pulls them, and every fresh enumeration builds new ones from the start.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using SelsaVik;

namespace Taptitude.Screens
{
	/// <summary>
	/// The screen that runs the game logic for 'Hurdle Hero'
	/// </summary>
	public partial class HurdleHeroScreen : RunnerSpriteScreen
	{

		#region Track Monk Hooks

		/// <summary>
		/// Generates a predefined custom map
		/// </summary>
		public IEnumerable<TrackSprite> GetCustomTrackSprites {
			// As an iterator getter, this body pauses at each yield, and the Create and Spawn
			// helpers run only when that segment is requested. A consumer that stops early never
			// builds the rest. Reordering blocks here changes the run's layout directly, because
			// segments come out strictly in code order.
			get 
			{	
				// Opening section of ten hurdle-free segments: 3 dirt, 2 health, 2 stamina and 3
				// more dirt. Every one carries MediumCoins loot at offset 0.
				for(int i = 0; i < 3; i++)
				{
					yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				}

				for(int i = 0; i < 2; i++)
				{
					yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				}

				for(int i = 0; i < 2; i++)
				{
					yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				}
				
				for(int i = 0; i < 3; i++)
				{
					yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				}
				
				// Runs twice, giving 46 boost segments (23 per pass). Each pass has 5 plain
				// segments, then 5 with hurdles, then 6 plain, then 7 with hurdles. The hurdle
				// counts climb and fall back: box 1, bombs 2, 3, 2, box 1 in the first group, and
				// box 2, bombs 3, 4, 5, 4, 3, box 2 in the second.
				for(int k = 0; k < 2; k++)
				{
					for(int i = 0; i < 5; i++)
					{
						yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					}
					// Hurdle segments pair their obstacles with richer loot. Concat joins a
					// MediumCoins set, given an extra 0.75f argument, with a HighCoins set at
					// offset 50. The plain segments around them carry only the single MediumCoins
					// set.
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBoxHurdle,1),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,2),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,3),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,2),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBoxHurdle,1),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					// Six plain boost segments separate the two rising-and-falling hurdle groups
					// within one pass.
					for(int i = 0; i < 6; i++)
					{
						yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					}
					yield return CombineTrackParts(	CreateBoostTrack(),
					                              	SpawnMany(CreateSuperBoxHurdle,2),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,3),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,4),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,5),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,4),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,3),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBoxHurdle,2),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
				}
				// Thirty repetitions of five plain boost segments followed by one segment with
				// three super bombs, 180 segments in total. This gives a steady rhythm of one
				// hurdle segment in every six.
				for(int i = 0; i < 30; i++)
				{
					yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					yield return CombineTrackParts(	CreateBoostTrack(),
					                               	SpawnMany(CreateSuperBombHurdle,3),
					                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
					                               	CreateLoot(50, LootType.HighCoins))); 
				}
				// Eight stamina segments with no hurdles sit between the boost rhythm block and
				// the oscillation blocks.
				for(int i = 0; i < 8; i++)
				{
					yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				}
				// First of three 30-segment oscillation blocks, each segment holding one super
				// bomb wrapped by ApplyOscillation. The fourth argument, i*π/7, advances by π/7
				// per segment: i = 7 gives π, and i = 14 gives 2π, so the value cycles roughly
				// twice across the 30 segments. This block passes 2 as the third argument.
				for(int i = 0; i < 30; i++)
				{
					yield return CombineTrackParts(CreateBoostTrack(), ApplyOscillation(SpawnMany(CreateSuperBombHurdle,1), 400,2,i*MathHelper.Pi/7),
				                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
				                               	CreateLoot(50, LootType.HighCoins))); 
				}
				// Two plain boost segments separate the first and second oscillation blocks.
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				// Same as the first oscillation block, with the same 400 and the same π/7 step,
				// but the third argument is 3.5f instead of 2.
				for(int i = 0; i < 30; i++)
				{
					yield return CombineTrackParts(CreateBoostTrack(), ApplyOscillation(SpawnMany(CreateSuperBombHurdle,1),400,3.5f,i*MathHelper.Pi/7),
				                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
				                               	CreateLoot(50, LootType.HighCoins))); 
				}
				// Two plain boost segments separate the second and third oscillation blocks.
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
				// Last oscillation block, identical to the other two except that the third
				// argument is 4.5f.
				for(int i = 0; i < 30; i++)
				{
					yield return CombineTrackParts(CreateBoostTrack(), ApplyOscillation(SpawnMany(CreateSuperBombHurdle,1), 400,4.5f ,i*MathHelper.Pi/7),
				                               	Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f),
				                               	CreateLoot(50, LootType.HighCoins))); 
				}
				// Three passes, each of 6 plain boost segments then 7 gap-group segments, 39
				// segments in all. Each gap group has two sides joined by SpawnGapGroup with 75 as
				// its last argument. The first side is boxes then one bomb, and the second side is
				// one bomb then boxes.
				for(int i = 0; i < 3; i++)
				{
					for(int j = 0; j < 6; j++)
					{
						yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					}
					// In every gap group of this pass, the box counts on the two sides add up to
					// 6. The first side goes 1, 2, 3, 3, 3, 2, 1 across the seven segments and the
					// second side goes 5, 4, 3, 3, 3, 4, 5. Unlike the earlier hurdle segments,
					// the HighCoins loot here is at offset 0 rather than 50.
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 5)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 4)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					// The middle segment of each pass swaps both bombs for super bombs, while the
					// box counts stay at 3 and 3.
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)), Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 4)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 5)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
				}
				
				// Final section repeats the previous three-pass gap-group pattern with the same 6
				// plain segments per pass, the same 75 argument and the same box counts summing to
				// 6 per segment. All boxes are super boxes here.
				for(int i = 0; i < 3; i++)
				{
					for(int j = 0; j < 6; j++)
					{
						yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins));
					}
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateSuperBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 5)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateSuperBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 4)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					// Here three segments in a row (3 and 3 super boxes) use super bombs on both
					// sides, where the previous section used one. The first two and last two
					// segments of each pass keep ordinary bombs.
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateSuperBoxHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)), Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 3)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateSuperBoxHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)), Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 3)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateSuperBoxHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)), Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 3)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateSuperBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 4)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
					// Last segment of each pass returns to one super box before and five after.
					// Once the third pass finishes, the iterator ends and the sequence has no
					// further segments.
					yield return CombineTrackParts(	CreateBoostTrack(),
						                               	SpawnGapGroup(Concat(SpawnMany(CreateSuperBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 5)), 75),
														Concat(CreateLoot(0f, LootType.MediumCoins,0.75f),
				                               			CreateLoot(0f, LootType.HighCoins)));
				}
			}
		}

		#endregion
    }
}
