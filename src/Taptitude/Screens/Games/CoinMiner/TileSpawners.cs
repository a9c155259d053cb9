/*
 * Builds blocks of mining-game terrain as sequences of rows, where each row is a sequence of
 * MinerTile objects made by RowSpawners. There are two kinds of generator. Start and Soft are
 * iterators that emit a random number of procedurally made rows. Each of the others fills in a
 * fixed character grid and passes it to FromString, which turns it into rows one line at a time.
 * Every generator has the same signature, so any of them can be put into the array that Random
 * chooses from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Util;
using Taptitude.Sprites;
using MiveNix.Input;

namespace Taptitude.Screens.Games.CoinMiner {
	/// <summary>
	/// Every public member takes the screen and returns rows top to bottom. The characters in each
	/// grid are read only by RowSpawners.FromString.
	/// </summary>
	public static class TileSpawners {
		/// <summary>
		/// As an iterator, none of this runs until a caller enumerates it. Each new enumeration
		/// calls RowSpawners again and can give a different row count.
		/// </summary>
		public static IEnumerable<IEnumerable<MinerTile>> Start(CoinMinerScreen screen) {
			yield return RowSpawners.AirRow(screen);
			yield return RowSpawners.AirRow(screen);
			yield return RowSpawners.AirRow(screen);
			yield return RowSpawners.AirRow(screen);
			yield return RowSpawners.AirRow(screen);
			yield return RowSpawners.SoftGrassRow(screen);
			yield return RowSpawners.SoftGrassRow(screen);
			// The condition calls MathUtil.RandomInt again on every test, so the grass row count
			// is not one fixed draw. The loop stops at the first i that is not below that test's
			// fresh value.
			for(int i = 0; i < MathUtil.RandomInt(5, 10); i++)
				yield return RowSpawners.GrassRow(screen);
		}
		/// <summary>
		/// Uses the same re-drawn loop bound as the grass rows in Start, so the number of SoftRow
		/// rows changes with each enumeration.
		/// </summary>
		public static IEnumerable<IEnumerable<MinerTile>> Soft(CoinMinerScreen screen) {
			for(int i = 0; i < MathUtil.RandomInt(5, 10); i++)
				yield return RowSpawners.SoftRow(screen);
		}

		/// <summary>
		/// The choice is made when Random itself is called, not when its result is enumerated. The
		/// index is valid only if MathUtil.RandomInt returns a value below options.Length, so an
		/// empty options array leaves no valid pick.
		/// </summary>
		public static IEnumerable<IEnumerable<MinerTile>> Random(Func<CoinMinerScreen, IEnumerable<IEnumerable<MinerTile>>>[] options, CoinMinerScreen screen) {
			return options[MathUtil.RandomInt(0, options.Length)](screen);
		}
		/// <summary>
		/// Every grid row in this class is ten characters wide. FromString does not check the
		/// width, so a new pattern should keep to that width.
		/// </summary>
		public static IEnumerable<IEnumerable<MinerTile>> DirtSeem(CoinMinerScreen screen) {
			// Five rows in which a run of three 'd' moves two columns right per row, from the left
			// edge to the right edge.
			string[] pattern = new string[]{
				"dddggggggg",
				"ggdddggggg",
				"ggggdddggg",
				"ggggggdddg",
				"ggggggggdd"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> DirtSeem2(CoinMinerScreen screen) {
			// Nine rows in which a pair of 'd' moves one column left per row, from the right edge
			// down to the left edge.
			string[] pattern = new string[]{
				"ggggggggdd",
				"gggggggddg",
				"ggggggddgg",
				"gggggddggg",
				"ggggddgggg",
				"gggddggggg",
				"ggddgggggg",
				"gddggggggg",
				"ddgggggggg"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> DirtWave(CoinMinerScreen screen) {
			// Five rows that start with a plain 'g' row and curve a 'd' band across the width.
			string[] pattern = new string[]{
				"gggggggggg",
				"gggddddggg",
				"gddddddddg",
				"ddgggggddd",
				"dddggggggg"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> DirtPatch(CoinMinerScreen screen) {
			// Ten rows that begin and end with all-'g' rows, so the patch touches neither
			// neighbouring block.
			string[] pattern = new string[]{
				"gggggggggg",
				"gddggggggg",
				"ddddgggggg",
				"ddddgggddg",
				"ddggggdddg",
				"gggggddddd",
				"gddgggddgg",
				"gdddggddgg",
				"gddggggggg",
				"gggggggggg"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> DirtPatch2(CoinMinerScreen screen) {
			// Eleven rows with a plain 'g' row above the first 'd' cluster.
			string[] pattern = new string[]{
				"gggggggggg",
				"dddggggddd",
				"dddddgggdd",
				"gddddggggg",
				"gggggggggg",
				"ggggdddggg",
				"ggggdddggg",
				"gggggggggg",
				"gggggggddd",
				"gggggddddd",
				"gggggggddd"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> SeperatorLeft(CoinMinerScreen screen) {
			// An 'r' column at indexes 4 and 5 runs down from the third row. In the last two rows
			// it widens to the left edge, making an L shape.
			string[] pattern = new string[]{
				"dddddddddd",
				"dddddddddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"rrrrrrdddd",
				"rrrrrrdddd"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> SeperatorRight(CoinMinerScreen screen) {
			// Mirrors SeperatorLeft: the last two rows extend the 'r' column to the right edge
			// instead.
			string[] pattern = new string[]{
				"dddddddddd",
				"dddddddddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrdddd",
				"ddddrrrrrr",
				"ddddrrrrrr"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> RockPatch(CoinMinerScreen screen) {
			// Eleven rows, starting with a full 'd' row, with two irregular 'r' clusters.
			string[] pattern = new string[]{
				"dddddddddd",
				"ddddddrrdd",
				"ddddrrrrdd",
				"ddddrrrrrd",
				"ddddrrrrdd",
				"rrdddddddd",
				"rrrddddddd",
				"rrrdddrrdd",
				"rdddrrrrdd",
				"ddddrrrrrd",
				"dddddrrrdd"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> RockPatch2(CoinMinerScreen screen) {
			// Eleven rows in which the 'r' clusters already touch the top row, so they can join
			// whatever block sits above.
			string[] pattern = new string[]{
				"dddddddrdd",
				"rdddddrrrd",
				"rrdddddrrd",
				"rrrddddddd",
				"rrrrddddrr",
				"rrrrdddddr",
				"rrrrdddddd",
				"rrrdddrrdd",
				"rddddrrrdd",
				"ddddrrrrrd",
				"ddddddrrdd"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> RockSeem(CoinMinerScreen screen) {
			// Twelve rows in which a three-wide 'r' band runs from the top-right to the
			// bottom-left. It narrows to one cell at both ends.
			string[] pattern = new string[]{
				"dddddddddr",
				"ddddddddrr",
				"dddddddrrr",
				"ddddddrrrd",
				"dddddrrrdd",
				"ddddrrrddd",
				"dddrrrdddd",
				"ddrrrddddd",
				"drrrdddddd",
				"rrrddddddd",
				"rrdddddddd",
				"rddddddddd"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> RockSeem2(CoinMinerScreen screen) {
			// Nine rows in which a two-wide 'r' band moves one column right per row, from the left
			// edge to the right edge.
			string[] pattern = new string[]{
				"rrdddddddd",
				"drrddddddd",
				"ddrrdddddd",
				"dddrrddddd",
				"ddddrrdddd",
				"dddddrrddd",
				"ddddddrrdd",
				"dddddddrrd",
				"ddddddddrr"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> GoldSeem(CoinMinerScreen screen) {
			// The GoldSeem grids put '$' cells on an 'r' background. This one has full 'r' rows
			// above and below the cells.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrrr$rrrrr",
				"rrr$$rrrrr",
				"rrrr$rrrrr",
				"rrrrr$rrrr",
				"rrrrrr$rrr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> GoldSeem2(CoinMinerScreen screen) {
			// Eight rows in which a '$' band moves down and to the left, ending in the bottom-left
			// corner.
			string[] pattern = new string[]{
				"rrrr$rrrrr",
				"rrrr$$rrrr",
				"rrrr$$rrrr",
				"rrr$$rrrrr",
				"rr$$rrrrrr",
				"rr$$rrrrrr",
				"r$$rrrrrrr",
				"$$rrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> GoldSeem3(CoinMinerScreen screen) {
			// Eight rows in which '$' pairs step down and right from the left edge to the
			// bottom-right corner.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"$$rrrrrrrr",
				"r$$rrrrrrr",
				"rrr$$rrrrr",
				"rrrr$$rrrr",
				"rrrrrr$$rr",
				"rrrrrrr$$r",
				"rrrrrrrr$$"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> GoldSeem4(CoinMinerScreen screen) {
			// Seven rows with a '$' cluster on the left-centre, widest (five cells) in the fourth
			// row.
			string[] pattern = new string[]{
				"r$rrrrrrrr",
				"r$$rrrrrrr",
				"rr$$$$rrrr",
				"rr$$$$$rrr",
				"rr$$$$rrrr",
				"rr$$rrrrrr",
				"rrr$rrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> GoldSeem5(CoinMinerScreen screen) {
			// Seven rows with a zig-zag '$' line on the left and a second '$' line along the right
			// edge.
			string[] pattern = new string[]{
				"rrrr$rrrrr",
				"rrr$rrrrrr",
				"rr$rrrrrr$",
				"r$rrrrrrr$",
				"rr$rrrrrr$",
				"rrr$rrr$$r",
				"rr$rrr$$rr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> GoldSeem6(CoinMinerScreen screen) {
			// Nine rows in which a '$' line goes right, then turns back toward the left edge.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"$$rrrrrrrr",
				"rr$$rrrrrr",
				"rrrr$$$rrr",
				"rrrrrrr$$r",
				"rrrrrrr$rr",
				"rrrrr$$rrr",
				"rrr$$rrrrr",
				"r$$rrrrrrr"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> Gem1(CoinMinerScreen screen) {
			// Eight rows with three separate 'G' pairs scattered in 'r'.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrrGGrrrrr",
				"rrrrrrrrrr",
				"rrrrrGGrrr",
				"rrrrrrrrrr",
				"rrrrrrrrrr",
				"rGGrrrrrrr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Gem2(CoinMinerScreen screen) {
			// Seven rows with a 'G' cluster on the right that is widest in its fifth row.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrrrrrGGrr",
				"rrrrrrGGrr",
				"rrrrrGGGrr",
				"rrrrrGGGGr",
				"rrrrrGGGrr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Gem3(CoinMinerScreen screen) {
			// Six rows with a 'G' cluster whose base is three cells wide.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrrrrGrrrr",
				"rrrrrGrrrr",
				"rrrrGGGrrr",
				"rrrrGGGrrr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Gem4(CoinMinerScreen screen) {
			// A 'G' pair enclosed in a ring of 'T' cells.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrTTTTTTrr",
				"rrTTGGTTrr",
				"rrTTTTTTrr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Gem5(CoinMinerScreen screen) {
			// Four rows of 'G' and 'T' alternating in a checkerboard, inside an 'r' border.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rGTGTGTGTr",
				"rTGTGTGTGr",
				"rGTGTGTGTr",
				"rTGTGTGTGr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Gem6(CoinMinerScreen screen) {
			// Full-width rows in 'G', 'T', 'G' order, with an 'r' row above and below.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"GGGGGGGGGG",
				"TTTTTTTTTT",
				"GGGGGGGGGG",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Gem7(CoinMinerScreen screen) {
			// Four full rows of 'G' with no border.
			string[] pattern = new string[]{
				"GGGGGGGGGG",
				"GGGGGGGGGG",
				"GGGGGGGGGG",
				"GGGGGGGGGG"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> Obsidian1(CoinMinerScreen screen) {
			// Eight rows with a 'U' shape of 'o' cells holding a 'T' row. The last row puts 'o' at
			// both edges.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrorrrrorr",
				"rrorrrrorr",
				"rrorrrrorr",
				"rroTTTTorr",
				"rroooooorr",
				"rrrrrrrrrr",
				"orrrrrrrro"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Obsidian2(CoinMinerScreen screen) {
			// A full 'o' row over a full 'T' row, then a tapering 'o' cluster below.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"oooooooooo",
				"TTTTTTTTTT",
				"rrrrrrrrrr",
				"rrroooorrr",
				"rrroooorrr",
				"rrrroorrrr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Obsidian3(CoinMinerScreen screen) {
			// Rows of 'o' and 'T' alternating, set between 'r' rows.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrrrrrrrrr",
				"roToToToTr",
				"rrorororor",
				"roToToToTr",
				"rrorororor",
				"roToToToTr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Obsidian4(CoinMinerScreen screen) {
			// The same layout as Gem4, with 'o' in place of the centre 'G' cells.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"rrTTTTTTrr",
				"rrTTooTTrr",
				"rrTTTTTTrr",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Obsidian5(CoinMinerScreen screen) {
			// Full-width rows in 'o', 'T', 'o' order, with an 'r' row above and below.
			string[] pattern = new string[]{
				"rrrrrrrrrr",
				"oooooooooo",
				"TTTTTTTTTT",
				"oooooooooo",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Obsidian6(CoinMinerScreen screen) {
			// Four full rows of 'o' with no border.
			string[] pattern = new string[]{
				"oooooooooo",
				"oooooooooo",
				"oooooooooo",
				"oooooooooo"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> Treasure1(CoinMinerScreen screen) {
			// Four full rows of 'c'.
			string[] pattern = new string[]{
				"cccccccccc",
				"cccccccccc",
				"cccccccccc",
				"cccccccccc"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Treasure2(CoinMinerScreen screen) {
			// Three rows of 'c' and 'G' alternating, offset by one column per row.
			string[] pattern = new string[]{
				"cGcGcGcGcG",
				"GcGcGcGcGc",
				"cGcGcGcGcG"
			};
			return FromString(pattern, screen);
		}
		public static IEnumerable<IEnumerable<MinerTile>> Treasure3(CoinMinerScreen screen) {
			// Four rows of 'c' with a repeating 'T' pattern.
			string[] pattern = new string[]{
				"cTccTccTcc",
				"TcTcTcTcTc",
				"cTccTccTcc",
				"cTcTcTcTcT"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> Tree(CoinMinerScreen screen) {
			// Nineteen entries. The blank lines only group them visually; they are not array
			// elements and add no rows.
			string[] pattern = new string[]{
				"aaaaaaaaaa",
				"aaaaaaaaaa",
				"aaaaaaaaaa",
				"aaaaaaaaaa",

				"aaaggggaaa",
				"aagTgggTaa",
				"agggggggga",
				"aaTgggTgaa",
				"aaaggggaaa",

				"aaaaddaaaa",
				"aaaaddaaaa",
				"aaaaddaaaa",
				"aaaaddaaaa",
				"aaaaddaaaa",

				"rrrrddrrrr",
				"rrrrdrdrrr",
				"drrdrrdddr",
				"rddrddrrrd",
				"rrrrrrrrrr"
			};
			return FromString(pattern, screen);
		}

		public static IEnumerable<IEnumerable<MinerTile>> Fish(CoinMinerScreen screen) {
			// Sixteen rows of an 's' shape drawn on an 'a' background.
			string[] pattern = new string[]{
				"aaaaaaaaaa",
				"aaaaaaaaaa",
				"aaaasasaaa",
				"aaassasaaa",
				"aassssssaa",
				"asssssssaa",
				"asssssssaa",
				"assssssssa",
				"assssssssa",
				"aasssssssa",
				"aassssssaa",
				"aaasssssaa",
				"aaassssaaa",
				"aaassssaaa",
				"aassaassaa",
				"asaaaaaasa"
			};
			return FromString(pattern, screen);
		}

		/// <summary>
		/// Select keeps the order of the lines, so the first string becomes the top row. Because
		/// Select is deferred, RowSpawners.FromString runs only as each row is enumerated, and it
		/// runs again on every new enumeration.
		/// </summary>
		private static IEnumerable<IEnumerable<MinerTile>> FromString(string[] pattern, CoinMinerScreen screen) {
			return pattern.Select(line => RowSpawners.FromString(line, screen));
		}
	}
}
