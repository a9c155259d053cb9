/*
 * Simulates a five-reel slot machine. The constructor fills each reel with 256 random symbol
 * indices weighted by SymbolPropability, defines nine paylines and a payout table, and sets every
 * reel offset to zero. Spin picks new offsets. ComputePayout then reads each line's symbols
 * through those offsets and multiplies that line's bet, as split by GetBetsPerLine, by the line's
 * win.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taptitude.Screens {
	public class SlotMachine {
		public int ReelCount = 5;
		public int SymbolCount = 5;
		public int SymbolsPerReel = 256;
		public double[] SymbolPropability = new[] { 0.1, 0.15, 0.2, 0.25, 0.3 };

		private Random rand = new Random();
		public SlotMachine() {
			if (SymbolPropability.Sum() - 1 < 0 || SymbolPropability.Sum() > 1)
				throw new Exception();

			Reels = new List<List<int>>();
			for (int i = 0; i < ReelCount; i++) {
				var reel = new List<int>(SymbolsPerReel);
				for (int j = 0; j < SymbolsPerReel; j++) {
					// Subtracts the weights in order until r fits one: r = 0.3 drops to 0.2 after
					// symbol 0 and to 0.05 after symbol 1, then stops at symbol 2.
					var r = rand.NextDouble();
					int symbol = 0;
					while (r > SymbolPropability[symbol]) {
						r -= SymbolPropability[symbol++];
					}

					reel.Add(symbol);
				}

				Reels.Add(reel);
			}


			Lines = new List<IEnumerable<int>>();
			// Each entry is a row offset per reel, added to that reel's offset when the line is
			// read.
			Lines.Add(new[] { 1, 1, 1, 1, 1 });
			Lines.Add(new[] { 2, 2, 2, 2, 2 });
			Lines.Add(new[] { 0, 0, 0, 0, 0 });
			Lines.Add(new[] { 2, 1, 0, 1, 2 });
			Lines.Add(new[] { 0, 1, 2, 1, 0 });
			Lines.Add(new[] { 2, 1, 2, 1, 2 });
			Lines.Add(new[] { 0, 1, 0, 1, 0 });
			Lines.Add(new[] { 1, 2, 1, 2, 1 });
			Lines.Add(new[] { 1, 0, 1, 0, 1 });

			Offsets = new List<int>(ReelCount);
			for (int i = 0; i < ReelCount; i++)
				Offsets.Add(0);

			Payouts = new List<List<int>>();
			Payouts.Add(new List<int> { 0,0,3,18,100,1000 });
			Payouts.Add(new List<int> { 0,0,1,9,27,250 });
			Payouts.Add(new List<int> { 0,0,1,6,20,150 });
			Payouts.Add(new List<int> { 0,0,1,5,16,100 });
			Payouts.Add(new List<int> { 0,0,1,3,12,50 });
		}

		public int[] GetBetsPerLine(int totalBet) {
			// The remainder goes one unit each to the first lines, so 20 over 9 lines gives 3, 3,
			// 2, 2, 2, 2, 2, 2, 2.
			var betPerLine = totalBet / Lines.Count;
			var rest = totalBet - (betPerLine * Lines.Count);
			var bets = new int[Lines.Count];
			for (int i = 0; i < Lines.Count; i++) {
				bets[i] = betPerLine;
				if (rest > 0) {
					bets[i]++;
					rest--;
				}
			}

			return bets;
		}

		public void Spin() {
			for (int i = 0; i < ReelCount; i++)
				Offsets[i] = rand.Next(SymbolsPerReel);
		}

		public IEnumerable<int> ComputePayout(IEnumerable<int> betsPerLines) {
			int i = 0;
			// Evaluated lazily, and bets past the last line yield 0.
			foreach (int betPerLine in betsPerLines) {
				if (i >= Lines.Count)
					yield return 0;
				else
					yield return betPerLine * ComputeLinePayout(Lines[i]);
				i++;
			}
		}

		private int ComputeLinePayout(IEnumerable<int> line) {
			var first = true;
			var streakLength = 0;
			var sym = 0;
			var payout = 0;
			foreach (var symbol in GetReelSymbols(line)) {
				if (first) {
					sym = symbol;
					first = false;
				}

				if (symbol != sym)
					break;

				// Only the leftmost run of one symbol counts, and the payout adds every step of
				// it: three of symbol 0 give 0 + 3 + 18 = 21.
				streakLength++;
				payout += Payouts[symbol][streakLength];
			}

			return payout;
		}

		private IEnumerable<int> GetReelSymbols(IEnumerable<int> line) {
			var i = 0;
			foreach (var symbolOffset in line) {
				// The modulo wraps a row past the reel's end back to its start.
				var symbol = Reels[i][(Offsets[i] + symbolOffset) % SymbolsPerReel];
				yield return symbol;
				i++;
			}
		}

		public List<List<int>> Reels { get; private set; }
		public List<List<int>> Payouts { get; private set; }
		public List<IEnumerable<int>> Lines { get; private set; }
		public List<int> Offsets { get; private set; }
	}
}
