/*
 * Holds the loading-text flash sequence's running state and hands it out as an enumerator. The
 * first GetEnumerator call on the creating thread reuses this object; any later call gets a fresh
 * copy starting at state 0 that shares the same screen.
 */
namespace Taptitude.Screens {
	public partial class MazeRaiderScreen
	{
		/// <summary>
		/// The rest of the flash iterator in MazeRaiderScreen.Iterators.cs: its state fields and the
		/// enumerator hand-out, in the same form as the iterators beside it.
		/// </summary>
		private sealed partial class LoadingScreenIterator
		{
			private MiveNix.IOperation current;

			/// <summary>
			/// -2 means handed out but not yet enumerated; GetEnumerator moves it to 0 when it
			/// reuses this object.
			/// </summary>
			private int state;

			private int initialThreadId;

			public MazeRaiderScreen screen;

			private MiveNix.Animation.ColorFromToAnimation fadeInAnimation;

			private MiveNix.Animation.ColorFromToAnimation fadeOutAnimation;

			private System.Action<Microsoft.Xna.Framework.Color> applyFadeIn;

			private System.Action<Microsoft.Xna.Framework.Color> applyFadeOut;

			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.LoadingScreenIterator result;
				// Reuse happens only once and only on the creating thread, so two enumerations
				// never share state and current.
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					// A fresh iterator copies screen, its only argument.
					result = new MazeRaiderScreen.LoadingScreenIterator(0);
					result.screen = this.screen;
				}
				return result;
			}

			[System.Diagnostics.DebuggerHidden]
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				// Routes through the generic method so both paths follow the same reuse rule.
				return ((System.Collections.Generic.IEnumerable<MiveNix.IOperation>)this).GetEnumerator();
			}
		}
	}
}
