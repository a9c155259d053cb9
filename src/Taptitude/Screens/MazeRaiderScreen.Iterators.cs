/*
 * Coroutine-style sequences for the maze screen: the iterator classes yield MiveNix operations one
 * at a time, and an integer state field records which step to resume on the next MoveNext. The
 * loading sequence fades the loading sprite in and out until the maze is loaded. The player,
 * bullet and skeleton loops each wait and then pass one-cell moves built by MoveSpritesIterator to
 * BasicOps.Parallel, forever. MoveSpritesIterator turns a target position into a single step in
 * one of four directions, stops at maze walls, animates the sprite to the chosen cell, and reports
 * back through SpriteMoveState and PlayerMoveTracker callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Stats;

namespace Taptitude.Screens {
	public partial class MazeRaiderScreen : TaptitudeGameScreen
	{
		private sealed partial class LoadingScreenIterator : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			/// <summary>
			/// Resumes by state: 0 is the start, 1 means a fade-in was just yielded, 2 means a
			/// fade-out was just yielded, and any other value ends the sequence. The start and the
			/// end of a fade-out both fall through to the loaded check below. So the loading sprite
			/// pulses transparent to white to transparent, 0.25 s each way, and the check runs only
			/// between full pulses.
			/// </summary>
			bool System.Collections.IEnumerator.MoveNext()
			{
				switch (this.state)
				{
				case 0:
					// State is set to -1 before any work. A MoveNext called again after the
					// sequence ends, or after a step throws, then hits the default case and
					// returns false instead of repeating a step.
					this.state = -1;
					this.applyFadeIn = null;
					this.applyFadeOut = null;
					break;
				case 1:
					this.state = -1;
					// The fade-out goes from white to transparent and writes through
					// SetLoadingSpriteFadeColor, not the SetLoadingSpriteColor setter that the
					// fade-in uses.
					this.fadeOutAnimation = new MiveNix.Animation.ColorFromToAnimation(this.screen.ClockManager);
					this.fadeOutAnimation.Duration = 0.25;
					this.fadeOutAnimation.From = Microsoft.Xna.Framework.Color.White;
					this.fadeOutAnimation.To = Microsoft.Xna.Framework.Color.Transparent;
					// Each fade delegate is created once per enumerator and reused on later
					// pulses.
					if (this.applyFadeOut == null)
					{
						this.applyFadeOut = new System.Action<Microsoft.Xna.Framework.Color>(this.screen.SetLoadingSpriteFadeColor);
					}
					this.fadeOutAnimation.Apply = this.applyFadeOut;
					this.current = MiveNix.BasicOps.RunClock(this.fadeOutAnimation);
					this.state = 2;
					return true;
				case 2:
					this.state = -1;
					break;
				default:
					return false;
				}
				// When the screen reports the maze loaded, the sequence ends here. A load that
				// finishes in the middle of a fade-in is seen only after that fade-in and the
				// following fade-out have both run.
				if (this.screen._isCurrentMazeLoaded)
				{
					return false;
				}
				this.fadeInAnimation = new MiveNix.Animation.ColorFromToAnimation(this.screen.ClockManager);
				this.fadeInAnimation.Duration = 0.25;
				this.fadeInAnimation.From = Microsoft.Xna.Framework.Color.Transparent;
				this.fadeInAnimation.To = Microsoft.Xna.Framework.Color.White;
				if (this.applyFadeIn == null)
				{
					this.applyFadeIn = new System.Action<Microsoft.Xna.Framework.Color>(this.screen.SetLoadingSpriteColor);
				}
				this.fadeInAnimation.Apply = this.applyFadeIn;
				this.current = MiveNix.BasicOps.RunClock(this.fadeInAnimation);
				this.state = 1;
				return true;
			}
			MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			/// <summary>
			/// Rewinding is not supported; a fresh run needs a new enumerator from GetEnumerator.
			/// </summary>
			[System.Diagnostics.DebuggerHidden]
			void System.Collections.IEnumerator.Reset()
			{
				throw new System.NotSupportedException();
			}
			
			void System.IDisposable.Dispose()
			{
			}
			
			object System.Collections.IEnumerator.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			public LoadingScreenIterator(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		/// <summary>
		/// Endless bullet loop: wait until IsBulletActive, move the screen's single _bullet one
		/// cell toward GetMovePosition, report the finished step through NotifyBulletMoved, then
		/// wait again.
		/// </summary>
		private sealed class MoveBulletsIterator : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			/// <summary>
			/// The operation returned by Current; it stays null until the first MoveNext that
			/// returns true.
			/// </summary>
			private MiveNix.IOperation current;
			
			/// <summary>
			/// -2 marks an enumerable not yet claimed by GetEnumerator, 0 is ready to start, 1 and
			/// 2 are resume points, and -1 means running or finished.
			/// </summary>
			private int state;
			
			/// <summary>
			/// The thread that constructed the instance; GetEnumerator compares it with the calling
			/// thread.
			/// </summary>
			private int initialThreadId;
			
			public MazeRaiderScreen screen;
			
			/// <summary>
			/// The callback fields are bound to screen methods on first use and then reused on
			/// every later loop.
			/// </summary>
			public System.Func<float, bool> waitCondition;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> onMoved;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				// This same object is returned only for the first enumeration from the
				// constructing thread while it is still in state -2. Any other enumeration gets a
				// new instance in state 0 with the same screen, so two enumerations never share
				// state.
				MazeRaiderScreen.MoveBulletsIterator result;
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.MoveBulletsIterator(0);
					result.screen = this.screen;
				}
				return result;
			}
			
			/// <summary>
			/// The non-generic form calls the generic one, so both follow the same reuse rule.
			/// </summary>
			[System.Diagnostics.DebuggerHidden]
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((System.Collections.Generic.IEnumerable<MiveNix.IOperation>)this).GetEnumerator();
			}
			
			bool System.Collections.IEnumerator.MoveNext()
			{
				switch (this.state)
				{
				case 0:
					this.state = -1;
					this.waitCondition = null;
					this.getMoveTo = null;
					this.onMoved = null;
					break;
				case 1:
				{
					this.state = -1;
					MazeRaiderScreen mazeRaiderScreen = this.screen;
					// The bullet goes into a one-element array because MoveSprites works on arrays
					// of sprites.
					MiveNix.Graphics.CircleSprite[] bullets = new MiveNix.Graphics.CircleSprite[] { this.screen._bullet };
					if (this.getMoveTo == null)
					{
						this.getMoveTo = new System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2>(this.screen.GetMovePosition);
					}
					// cachedNotifyBulletMove is static. Once it is created, one delegate is shared
					// by every instance of every screen.
					if (MazeRaiderScreen.cachedNotifyBulletMove == null)
					{
						MazeRaiderScreen.cachedNotifyBulletMove = new System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point>(MazeRaiderScreen.NotifyBulletMove);
					}
					if (this.onMoved == null)
					{
						this.onMoved = new System.Action<MiveNix.Graphics.Sprite, bool>(this.screen.NotifyBulletMoved);
					}
					// The bullet steps every 0.1 s, five times faster than skeletons. This call
					// passes no direction callback of its own but the shared static cachedNotifyBulletMove instead.
					this.current = MiveNix.BasicOps.Parallel(mazeRaiderScreen.MoveSprites(bullets, this.getMoveTo, MazeRaiderScreen.cachedNotifyBulletMove, this.onMoved, 0.1f));
					this.state = 2;
					return true;
				}
				case 2:
					this.state = -1;
					break;
				default:
					return false;
				}
				// The wait condition is bound once and reused on every pass.
				if (this.waitCondition == null)
				{
					this.waitCondition = new System.Func<float, bool>(this.screen.IsBulletActive);
				}
				// Each loop first waits until IsBulletActive reports true, then moves the bullet one cell.
				// The sequence never ends by itself, because state 2 always falls through to
				// another wait.
				this.current = MiveNix.BasicOps.WaitUntil(this.waitCondition);
				this.state = 1;
				return true;
			}
			MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			void System.Collections.IEnumerator.Reset()
			{
				throw new System.NotSupportedException();
			}
			
			/// <summary>
			/// Dispose does nothing, so an abandoned enumerator keeps the state it had.
			/// </summary>
			void System.IDisposable.Dispose()
			{
			}
			
			object System.Collections.IEnumerator.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			/// <summary>
			/// Stores the starting state and the constructing thread. GetEnumerator treats state -2
			/// on that thread as an unclaimed enumerable that it may hand out as itself.
			/// </summary>
			[System.Diagnostics.DebuggerHidden]
			public MoveBulletsIterator(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		/// <summary>
		/// Endless skeleton loop: wait a random 0.25 to 0.5 s. If the current maze has a skeleton
		/// array, step every skeleton one cell toward MoveSkeleton's target using 0.5 s animations.
		/// Then wait again.
		/// </summary>
		private sealed class MoveSkeletonsIterator : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen screen;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> onChangeDirection;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.MoveSkeletonsIterator result;
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.MoveSkeletonsIterator(0);
					// Only screen is copied to a new instance; the callback fields start null and
					// are bound when first needed.
					result.screen = this.screen;
				}
				return result;
			}
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((System.Collections.Generic.IEnumerable<MiveNix.IOperation>)this).GetEnumerator();
			}
			
			bool System.Collections.IEnumerator.MoveNext()
			{
				switch (this.state)
				{
				case 0:
					this.state = -1;
					this.getMoveTo = null;
					this.onChangeDirection = null;
					break;
				case 1:
				{
					this.state = -1;
					// With no skeleton array, no move is yielded and control goes straight to the
					// next random wait, so the loop keeps checking on each pass until skeletons
					// exist.
					if (this.screen._currentMazeData.Skeletons != null)
					{
						MazeRaiderScreen mazeRaiderScreen = this.screen;
						MiveNix.Graphics.FrameSprite[] skeletons = this.screen._currentMazeData.Skeletons;
						if (this.getMoveTo == null)
						{
							this.getMoveTo = new System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2>(this.screen.MoveSkeleton);
						}
						if (this.onChangeDirection == null)
						{
							this.onChangeDirection = new System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point>(this.screen.NotifySkeletonMove);
						}
						// The moved-callback delegate is static and shared, like the bullet's
						// direction callback.
						if (MazeRaiderScreen.cachedNotifySkeletonMoved == null)
						{
							MazeRaiderScreen.cachedNotifySkeletonMoved = new System.Action<MiveNix.Graphics.Sprite, bool>(MazeRaiderScreen.NotifySkeletonMoved);
						}
						this.current = MiveNix.BasicOps.Parallel(mazeRaiderScreen.MoveSprites(skeletons, this.getMoveTo, this.onChangeDirection, MazeRaiderScreen.cachedNotifySkeletonMoved, 0.5f));
						this.state = 2;
						return true;
					}
					break;
				}
				case 2:
					this.state = -1;
					break;
				default:
					return false;
				}
				// The pause is drawn fresh on every pass, so skeleton steps are spaced unevenly
				// rather than on a fixed beat.
				this.current = MiveNix.BasicOps.Wait(MiveNix.Util.MathUtil.RandomFloat(0.25f, 0.5f));
				this.state = 1;
				return true;
			}
			MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			void System.Collections.IEnumerator.Reset()
			{
				throw new System.NotSupportedException();
			}
			
			void System.IDisposable.Dispose()
			{
			}
			
			object System.Collections.IEnumerator.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			public MoveSkeletonsIterator(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		/// <summary>
		/// Holds what the player's step-complete callback needs: the screen whose counter it bumps
		/// and the stats service it reports to.
		/// </summary>
		private sealed class PlayerMoveTracker
		{
			public StatsService statService;
			
			public MazeRaiderScreen screen;
			
			public PlayerMoveTracker()
			{
			}
			
			/// <summary>
			/// Every finished player step increments the screen's _moveCounter, whether or not the
			/// player changed cell.
			/// </summary>
			public void OnPlayerMoved(MiveNix.Graphics.Sprite s, bool moved)
			{
				this.screen._moveCounter++;
				// moved is false when a wall blocked the step or no direction was chosen. Bumping
				// into a wall therefore counts toward _moveCounter but adds nothing to
				// Maze_TilesTraveled.
				if (moved)
				{
					this.statService.AddStatValue("Maze_TilesTraveled", 1.0);
				}
			}
		}
		/// <summary>
		/// Endless player loop: wait for ShouldPlayerMove, then animate the maze's Player one cell
		/// toward GetPlayerMoveTarget over 0.1 s. NotifyMoveMaze receives the chosen direction, and
		/// PlayerMoveTracker is called when the step finishes.
		/// </summary>
		private sealed class MovePlayerIterator : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen screen;
			
			public System.Func<float, bool> waitCondition;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> onChangeDirection;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> onMoved;
			
			public MazeRaiderScreen.PlayerMoveTracker moveTracker;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.MovePlayerIterator result;
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.MovePlayerIterator(0);
					result.screen = this.screen;
				}
				return result;
			}
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((System.Collections.Generic.IEnumerable<MiveNix.IOperation>)this).GetEnumerator();
			}
			
			bool System.Collections.IEnumerator.MoveNext()
			{
				switch (this.state)
				{
				case 0:
					this.state = -1;
					this.waitCondition = null;
					this.getMoveTo = null;
					this.onChangeDirection = null;
					this.onMoved = null;
					// A single PlayerMoveTracker object is created per enumeration, so the move counter and the
					// stat service are resolved once and then shared by every step of the player
					// loop.
					this.moveTracker = new MazeRaiderScreen.PlayerMoveTracker();
					this.moveTracker.screen = this.screen;
					// The stats service is looked up through ServiceCache, keyed by the screen's
					// TaptitudeGame.
					this.moveTracker.statService = MiveNix.Util.ServiceCache<StatsService>.Get(this.screen.TaptitudeGame);
					break;
				case 1:
				{
					this.state = -1;
					MazeRaiderScreen mazeRaiderScreen = this.screen;
					// Player is read again at the start of each step, so a Player replaced on the
					// maze data is used from the next step on.
					MiveNix.Graphics.FrameSprite[] players = new MiveNix.Graphics.FrameSprite[] { this.screen._currentMazeData.Player };
					if (this.getMoveTo == null)
					{
						this.getMoveTo = new System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2>(this.screen.GetPlayerMoveTarget);
					}
					if (this.onChangeDirection == null)
					{
						this.onChangeDirection = new System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point>(this.screen.NotifyMoveMaze);
					}
					if (this.onMoved == null)
					{
						this.onMoved = new System.Action<MiveNix.Graphics.Sprite, bool>(this.moveTracker.OnPlayerMoved);
					}
					this.current = MiveNix.BasicOps.Parallel(mazeRaiderScreen.MoveSprites(players, this.getMoveTo, this.onChangeDirection, this.onMoved, 0.1f));
					this.state = 2;
					return true;
				}
				case 2:
					this.state = -1;
					break;
				default:
					return false;
				}
				if (this.waitCondition == null)
				{
					this.waitCondition = new System.Func<float, bool>(this.screen.ShouldPlayerMove);
				}
				// The player loop waits for ShouldPlayerMove before each one-cell step of 0.1 s.
				this.current = MiveNix.BasicOps.WaitUntil(this.waitCondition);
				this.state = 1;
				return true;
			}
			MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			void System.Collections.IEnumerator.Reset()
			{
				throw new System.NotSupportedException();
			}
			
			void System.IDisposable.Dispose()
			{
			}
			
			object System.Collections.IEnumerator.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			public MovePlayerIterator(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		/// <summary>
		/// Holds the onComplete callback once per MoveSprites run, so every SpriteMoveState in that
		/// run reads the same delegate.
		/// </summary>
		private sealed class MoveSpritesSharedState
		{
			public System.Action<MiveNix.Graphics.Sprite, bool> onComplete;
			
			public MoveSpritesSharedState()
			{
			}
		}
		/// <summary>
		/// Per-sprite record for one step: the sprite, whether it changed cell, and the run's
		/// shared completion state.
		/// </summary>
		private sealed class SpriteMoveState
		{
			public MazeRaiderScreen.MoveSpritesSharedState shared;
			
			public MiveNix.Graphics.Sprite sprite;
			
			public bool moved;
			
			public SpriteMoveState()
			{
			}
			
			/// <summary>
			/// The animation's Apply target; each interpolated position is written straight to the
			/// sprite.
			/// </summary>
			public void ApplyPosition(Microsoft.Xna.Framework.Vector2 f)
			{
				this.sprite.Position = f;
			}
			
			/// <summary>
			/// The Complete handler. A null onComplete is skipped, so callers may pass no callback.
			/// </summary>
			public void OnMoveComplete(object s, System.EventArgs e)
			{
				if (this.shared.onComplete != null)
				{
					this.shared.onComplete.Invoke(this.sprite, this.moved);
				}
			}
		}
		/// <summary>
		/// Yields one move animation per sprite in array order, each tied to its own
		/// SpriteMoveState.
		/// </summary>
		private sealed class MoveSpritesIterator : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen screen;
			
			/// <summary>
			/// MoveNext reads only the working fields, never their Argument counterparts.
			/// </summary>
			public MiveNix.Graphics.Sprite[] spritesToProcess;
			
			public MiveNix.Graphics.Sprite[] spritesArgument;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveToArgument;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> onChangeDirection;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> onChangeDirectionArgument;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> onComplete;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> onCompleteArgument;
			
			public float duration;
			
			public float durationArgument;
			
			/// <summary>
			/// Index into spritesToProcess of the sprite whose animation was yielded last.
			/// </summary>
			public int index;
			
			/// <summary>
			/// The sprite's grid cell before the step. targetX and targetY start equal to it and
			/// change by at most one, on one axis.
			/// </summary>
			public Microsoft.Xna.Framework.Point cell;
			
			public int targetX;
			
			public int targetY;
			
			/// <summary>
			/// runningAnimation and moveAnimation refer to the same animation object.
			/// </summary>
			public MiveNix.Animation.Vector2FromToAnimation runningAnimation;
			
			public MiveNix.Animation.Vector2FromToAnimation moveAnimation;
			
			public MazeRaiderScreen.SpriteMoveState spriteState;
			
			public MazeRaiderScreen.MoveSpritesSharedState completeState;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.MoveSpritesIterator result;
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.MoveSpritesIterator(0);
					result.screen = this.screen;
				}
				// Arguments are copied from the *Argument fields into the working fields on every
				// enumeration, so each enumerator starts from the values originally passed in.
				result.spritesToProcess = this.spritesArgument;
				result.getMoveTo = this.getMoveToArgument;
				result.onChangeDirection = this.onChangeDirectionArgument;
				result.onComplete = this.onCompleteArgument;
				result.duration = this.durationArgument;
				return result;
			}
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((System.Collections.Generic.IEnumerable<MiveNix.IOperation>)this).GetEnumerator();
			}
			
			/// <summary>
			/// State 0 creates the shared completion record and starts at index 0. State 1 moves on
			/// to the next sprite after the previous animation was yielded. An empty array yields
			/// nothing, and a null array makes the Length read throw.
			/// </summary>
			bool System.Collections.IEnumerator.MoveNext()
			{
				switch (this.state)
				{
				case 0:
					this.state = -1;
					this.completeState = new MazeRaiderScreen.MoveSpritesSharedState();
					this.completeState.onComplete = this.onComplete;
					this.index = 0;
					break;
				case 1:
					this.state = -1;
					this.index++;
					break;
				default:
					return false;
				}
				if (this.index >= this.spritesToProcess.Length)
				{
					return false;
				}
				this.spriteState = new MazeRaiderScreen.SpriteMoveState();
				this.spriteState.shared = this.completeState;
				this.spriteState.sprite = this.spritesToProcess[this.index];
				// GetIndex converts the sprite's pixel position into its grid cell.
				this.cell = this.screen.GetIndex(this.spriteState.sprite.Position);
				this.targetX = this.cell.X;
				this.targetY = this.cell.Y;
				this.spriteState.moved = false;
				// If the maze is not loaded or no getMoveTo was given, no direction is chosen and
				// onChangeDirection is not called. The sprite is still animated to the position of
				// its current cell.
				if (this.screen._isCurrentMazeLoaded && this.getMoveTo != null)
				{
					Microsoft.Xna.Framework.Vector2 vector = this.getMoveTo.Invoke(this.spriteState.sprite);
					// A target equal to the current position also skips choosing a direction and
					// calling the callback.
					if (vector != this.spriteState.sprite.Position)
					{
						// The offset is normalized and the larger axis decides the direction.
						// Direction codes: 0 for Y decreasing, 1 for X increasing, 2 for Y
						// increasing, 3 for X decreasing. Example: offset (-30, 10) normalizes to
						// about (-0.95, 0.32); since |X| > |Y| and X < 0, the west branch runs and
						// the direction is 3.
						Microsoft.Xna.Framework.Vector2 vector2 = vector - this.spriteState.sprite.Position;
						vector2.Normalize();
						// 2 is the fallback. An exact diagonal such as (0.707, 0.707) fails every
						// strict comparison, so the sprite stays in its cell and reports direction
						// 2.
						int num = 2;
						if (vector2.X < 0f && System.Math.Abs((double)vector2.X) > System.Math.Abs((double)vector2.Y))
						{
							// Walls are stored as west and north walls of each cell. Moving west
							// checks this cell's west wall; moving east checks the west wall of
							// the cell at X + 1.
							if (!this.screen._currentMazeData.Maze.HasWestWall(this.cell.X, this.cell.Y))
							{
								this.targetX--;
								this.spriteState.moved = true;
							}
							// The direction is recorded even when a wall blocks the step, so the
							// callback still learns which way the sprite tried to go, with moved
							// false.
							num = 3;
						}
						else
						{
							if (vector2.X >= 0f && System.Math.Abs((double)vector2.X) > System.Math.Abs((double)vector2.Y))
							{
								if (!this.screen._currentMazeData.Maze.HasWestWall(this.cell.X + 1, this.cell.Y))
								{
									this.targetX++;
									this.spriteState.moved = true;
								}
								num = 1;
							}
							else
							{
								if (vector2.Y < 0f && System.Math.Abs((double)vector2.Y) > System.Math.Abs((double)vector2.X))
								{
									// Moving north checks this cell's north wall; moving south
									// checks the north wall of the cell at Y + 1.
									if (!this.screen._currentMazeData.Maze.HasNorthWall(this.cell.X, this.cell.Y))
									{
										this.targetY--;
										this.spriteState.moved = true;
									}
									num = 0;
								}
								else
								{
									if (vector2.Y >= 0f && System.Math.Abs((double)vector2.Y) > System.Math.Abs((double)vector2.X))
									{
										if (!this.screen._currentMazeData.Maze.HasNorthWall(this.cell.X, this.cell.Y + 1))
										{
											this.targetY++;
											this.spriteState.moved = true;
										}
										num = 2;
									}
								}
							}
						}
						if (this.onChangeDirection != null)
						{
							// onChangeDirection receives the sprite, the direction code, the moved
							// flag and the target cell. When the step was blocked, the target cell
							// equals the current cell.
							this.onChangeDirection.Invoke(this.spriteState.sprite, num, this.spriteState.moved, new Microsoft.Xna.Framework.Point(this.targetX, this.targetY));
						}
					}
				}
				// A new animation runs from the sprite's current pixel position to GetPosition of
				// the target cell over duration seconds. A sprite that did not move is still
				// animated back onto its cell's position.
				this.moveAnimation = new MiveNix.Animation.Vector2FromToAnimation(this.screen.ClockManager);
				this.moveAnimation.From = this.spriteState.sprite.Position;
				this.moveAnimation.To = this.screen.GetPosition(this.targetX, this.targetY, true);
				this.moveAnimation.Duration = (double)this.duration;
				this.moveAnimation.Apply = new System.Action<Microsoft.Xna.Framework.Vector2>(this.spriteState.ApplyPosition);
				this.runningAnimation = this.moveAnimation;
				// onComplete fires from the animation's Complete event and receives the moved flag
				// captured for this sprite. Each sprite gets its own SpriteMoveState object, so one sprite's
				// flag cannot leak to another.
				this.runningAnimation.Complete += new System.EventHandler(this.spriteState.OnMoveComplete);
				// The callers in this file pass the whole sequence to BasicOps.Parallel rather
				// than running these operations one by one themselves.
				this.current = MiveNix.BasicOps.RunClock(this.runningAnimation);
				this.state = 1;
				return true;
			}
			MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			void System.Collections.IEnumerator.Reset()
			{
				throw new System.NotSupportedException();
			}
			
			void System.IDisposable.Dispose()
			{
			}
			
			object System.Collections.IEnumerator.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.current;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			public MoveSpritesIterator(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		/// <summary>
		/// Position callbacks for a sliding text sprite. The three Apply methods behave the same:
		/// if data.Condition is set, the sprite still has a parent, and the condition now returns
		/// false, the sprite is removed from its parent's children. The position is written either
		/// way.
		/// </summary>
		private sealed class SlideTextState
		{
			public MiveNix.Graphics.TextSprite textSprite;
			
			public MazeRaiderScreen.TextSlideData data;
			
			public SlideTextState()
			{
			}
			
			public void ApplySlideInPosition(Microsoft.Xna.Framework.Vector2 v)
			{
				// Parent is checked first, so removal is attempted only while the sprite is
				// attached to a parent.
				if (this.data.Condition != null && this.textSprite.Parent != null && !this.data.Condition.Invoke())
				{
					this.textSprite.Parent.Children.Remove(this.textSprite);
				}
				this.textSprite.Position = v;
			}
			
			public void ApplyDriftPosition(Microsoft.Xna.Framework.Vector2 v)
			{
				if (this.data.Condition != null && this.textSprite.Parent != null && !this.data.Condition.Invoke())
				{
					this.textSprite.Parent.Children.Remove(this.textSprite);
				}
				this.textSprite.Position = v;
			}
			
			public void ApplySlideOutPosition(Microsoft.Xna.Framework.Vector2 v)
			{
				if (this.data.Condition != null && this.textSprite.Parent != null && !this.data.Condition.Invoke())
				{
					this.textSprite.Parent.Children.Remove(this.textSprite);
				}
				this.textSprite.Position = v;
			}
		}
		private sealed partial class SlideTextIterator : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen screen;
			
			/// <summary>
			/// data is the working copy. GetEnumerator fills it from dataArgument for every
			/// enumerator it returns.
			/// </summary>
			public MazeRaiderScreen.TextSlideData data;
			
			public MazeRaiderScreen.TextSlideData dataArgument;
			
			public float entryOffset;
			
			public float driftOffset;
			
			public float exitOffset;
			
			public MiveNix.Animation.Vector2FromToAnimation slideInAnimation;
			
			public MiveNix.Animation.Vector2FromToAnimation driftAnimation;
			
			public MiveNix.Animation.Vector2FromToAnimation slideOutAnimation;
			
			public MiveNix.Graphics.TextSprite textSprite;
			
			public System.Action<Microsoft.Xna.Framework.Vector2> applySlideIn;
			
			public System.Action<Microsoft.Xna.Framework.Vector2> applyDrift;
			
			public System.Action<Microsoft.Xna.Framework.Vector2> applySlideOut;
			
			public MazeRaiderScreen.SlideTextState slideState;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.SlideTextIterator result;
				// The instance reuses itself only for the first enumeration on its own thread; any
				// other enumeration gets a new instance that takes its data from dataArgument.
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.SlideTextIterator(0);
					result.screen = this.screen;
				}
				// data is assigned on both branches, while screen is copied only to new instances.
				result.data = this.dataArgument;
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
