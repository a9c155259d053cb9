namespace Taptitude.Screens {
	public partial class MazeRaiderScreen
	{
		/// <summary>
		/// The rest of the flash iterator in MazeRaiderScreen.7.cs: its state fields and the
		/// enumerator hand-out, in the same form as the iterators beside it.
		/// </summary>
		private sealed partial class aaq
		{
			private MiveNix.IOperation hkj;

			private int hkk;

			private int hkl;

			public MazeRaiderScreen hkm;

			private MiveNix.Animation.ColorFromToAnimation hkn;

			private MiveNix.Animation.ColorFromToAnimation hko;

			private System.Action<Microsoft.Xna.Framework.Color> hkp;

			private System.Action<Microsoft.Xna.Framework.Color> hkq;

			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.aaq result;
				if (System.Environment.CurrentManagedThreadId == this.hkl && this.hkk == -2)
				{
					this.hkk = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.aaq(0);
					result.hkm = this.hkm;
				}
				return result;
			}

			[System.Diagnostics.DebuggerHidden]
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((System.Collections.Generic.IEnumerable<MiveNix.IOperation>)this).GetEnumerator();
			}
		}
	}
}
