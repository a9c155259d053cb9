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
		private sealed partial class aaq : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			bool System.Collections.IEnumerator.MoveNext()
			{
				switch (this.hkk)
				{
				case 0:
					this.hkk = -1;
					this.hkp = null;
					this.hkq = null;
					break;
				case 1:
					this.hkk = -1;
					// Fades back from White to Transparent over 0.25 s after the fade-in, which
					// makes a full cycle 0.5 s.
					this.hko = new MiveNix.Animation.ColorFromToAnimation(this.hkm.ClockManager);
					this.hko.Duration = 0.25;
					this.hko.From = Microsoft.Xna.Framework.Color.White;
					this.hko.To = Microsoft.Xna.Framework.Color.Transparent;
					// The delegate is created once and cached, so repeated cycles reuse the same
					// Apply target.
					if (this.hkq == null)
					{
						this.hkq = new System.Action<Microsoft.Xna.Framework.Color>(this.hkm.SetLoadingSpriteFadeColor);
					}
					this.hko.Apply = this.hkq;
					this.hkj = MiveNix.BasicOps.RunClock(this.hko);
					this.hkk = 2;
					return true;
				case 2:
					this.hkk = -1;
					break;
				default:
					return false;
				}
				// After the fade-out, the sequence ends if the maze is now loaded. Otherwise it
				// fades in again, so the fade keeps cycling for as long as loading continues.
				if (this.hkm._isCurrentMazeLoaded)
				{
					return false;
				}
				this.hkn = new MiveNix.Animation.ColorFromToAnimation(this.hkm.ClockManager);
				this.hkn.Duration = 0.25;
				this.hkn.From = Microsoft.Xna.Framework.Color.Transparent;
				this.hkn.To = Microsoft.Xna.Framework.Color.White;
				if (this.hkp == null)
				{
					this.hkp = new System.Action<Microsoft.Xna.Framework.Color>(this.hkm.SetLoadingSpriteColor);
				}
				this.hkn.Apply = this.hkp;
				this.hkj = MiveNix.BasicOps.RunClock(this.hkn);
				this.hkk = 1;
				return true;
			}
			MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
			{
				[System.Diagnostics.DebuggerHidden]
				get
				{
					return this.hkj;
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
					return this.hkj;
				}
			}
			
			[System.Diagnostics.DebuggerHidden]
			public aaq(int a)
			{
				this.hkk = a;
				this.hkl = System.Environment.CurrentManagedThreadId;
			}
		}
		private sealed class aar : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen hku;
			
			public System.Func<float, bool> waitCondition;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> onMoved;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.aar result;
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.aar(0);
					result.hku = this.hku;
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
					this.onMoved = null;
					break;
				case 1:
				{
					this.state = -1;
					MazeRaiderScreen mazeRaiderScreen = this.hku;
					MiveNix.Graphics.CircleSprite[] bullets = new MiveNix.Graphics.CircleSprite[] { this.hku._bullet };
					if (this.getMoveTo == null)
					{
						this.getMoveTo = new System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2>(this.hku.GetMovePosition);
					}
					if (MazeRaiderScreen.cef == null)
					{
						MazeRaiderScreen.cef = new System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point>(MazeRaiderScreen.NotifyBulletMove);
					}
					if (this.onMoved == null)
					{
						this.onMoved = new System.Action<MiveNix.Graphics.Sprite, bool>(this.hku.NotifyBulletMoved);
					}
					// The bullet steps every 0.1 s, five times faster than skeletons. This call
					// passes no direction callback of its own but the shared static cfg instead.
					this.current = MiveNix.BasicOps.Parallel(mazeRaiderScreen.MoveSprites(bullets, this.getMoveTo, MazeRaiderScreen.cef, this.onMoved, 0.1f));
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
					this.waitCondition = new System.Func<float, bool>(this.hku.IsBulletActive);
				}
				// Each loop first waits until cfe reports true, then moves the bullet one cell.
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
			public aar(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		private sealed class aas : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen hlb;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> onChangeDirection;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.aas result;
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.aas(0);
					result.hlb = this.hlb;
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
					// When the maze has no skeletons, this pass just waits again, so the loop
					// keeps running and picks up skeletons if they appear later.
					if (this.hlb._currentMazeData.Skeletons != null)
					{
						MazeRaiderScreen mazeRaiderScreen = this.hlb;
						MiveNix.Graphics.FrameSprite[] skeletons = this.hlb._currentMazeData.Skeletons;
						if (this.getMoveTo == null)
						{
							this.getMoveTo = new System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2>(this.hlb.MoveSkeleton);
						}
						if (this.onChangeDirection == null)
						{
							this.onChangeDirection = new System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point>(this.hlb.NotifySkeletonMove);
						}
						if (MazeRaiderScreen.ceg == null)
						{
							MazeRaiderScreen.ceg = new System.Action<MiveNix.Graphics.Sprite, bool>(MazeRaiderScreen.NotifySkeletonMoved);
						}
						// Skeleton steps take 0.5 s each. Because MoveSprites moves the sprites
						// one at a time, every skeleton finishes its step before the next one
						// starts.
						this.current = MiveNix.BasicOps.Parallel(mazeRaiderScreen.MoveSprites(skeletons, this.getMoveTo, this.onChangeDirection, MazeRaiderScreen.ceg, 0.5f));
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
				// The random 0.25 to 0.5 s pause between skeleton steps keeps their movement from
				// falling into a fixed rhythm.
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
			public aas(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		private sealed class aat
		{
			public StatsService statService;
			
			public MazeRaiderScreen screen;
			
			public aat()
			{
			}
			
			public void OnPlayerMoved(MiveNix.Graphics.Sprite s, bool moved)
			{
				// Every finished player step is counted, including blocked ones. Only steps that
				// actually changed cell add to the Maze_TilesTraveled stat.
				this.screen._moveCounter++;
				if (moved)
				{
					this.statService.AddStatValue("Maze_TilesTraveled", 1.0);
				}
			}
		}
		private sealed class aau : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen hlj;
			
			public System.Func<float, bool> waitCondition;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> onChangeDirection;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> onMoved;
			
			public MazeRaiderScreen.aat moveTracker;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.aau result;
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.aau(0);
					result.hlj = this.hlj;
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
					// A single aat object is created per enumeration, so the move counter and the
					// stat service are resolved once and then shared by every step of the player
					// loop.
					this.moveTracker = new MazeRaiderScreen.aat();
					this.moveTracker.screen = this.hlj;
					this.moveTracker.statService = MiveNix.Util.ServiceCache<StatsService>.Get(this.hlj.TaptitudeGame);
					break;
				case 1:
				{
					this.state = -1;
					MazeRaiderScreen mazeRaiderScreen = this.hlj;
					MiveNix.Graphics.FrameSprite[] players = new MiveNix.Graphics.FrameSprite[] { this.hlj._currentMazeData.Player };
					if (this.getMoveTo == null)
					{
						this.getMoveTo = new System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2>(this.hlj.GetPlayerMoveTarget);
					}
					if (this.onChangeDirection == null)
					{
						this.onChangeDirection = new System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point>(this.hlj.NotifyMoveMaze);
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
					this.waitCondition = new System.Func<float, bool>(this.hlj.ShouldPlayerMove);
				}
				// The player loop waits for cfl before each one-cell step of 0.1 s.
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
			public aau(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		private sealed class aav
		{
			public System.Action<MiveNix.Graphics.Sprite, bool> onComplete;
			
			public aav()
			{
			}
		}
		private sealed class aaw
		{
			public MazeRaiderScreen.aav shared;
			
			public MiveNix.Graphics.Sprite sprite;
			
			public bool moved;
			
			public aaw()
			{
			}
			
			public void ApplyPosition(Microsoft.Xna.Framework.Vector2 f)
			{
				this.sprite.Position = f;
			}
			
			public void OnMoveComplete(object s, System.EventArgs e)
			{
				if (this.shared.onComplete != null)
				{
					this.shared.onComplete.Invoke(this.sprite, this.moved);
				}
			}
		}
		private sealed class aax : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation current;
			
			private int state;
			
			private int initialThreadId;
			
			public MazeRaiderScreen hlv;
			
			public MiveNix.Graphics.Sprite[] spritesToProcess;
			
			public MiveNix.Graphics.Sprite[] hlw;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> getMoveTo;
			
			public System.Func<MiveNix.Graphics.Sprite, Microsoft.Xna.Framework.Vector2> hlx;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> onChangeDirection;
			
			public System.Action<MiveNix.Graphics.Sprite, int, bool, Microsoft.Xna.Framework.Point> hly;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> onComplete;
			
			public System.Action<MiveNix.Graphics.Sprite, bool> hlz;
			
			public float duration;
			
			public float hma;
			
			public int index;
			
			public Microsoft.Xna.Framework.Point cell;
			
			public int targetX;
			
			public int targetY;
			
			public MiveNix.Animation.Vector2FromToAnimation runningAnimation;
			
			public MiveNix.Animation.Vector2FromToAnimation moveAnimation;
			
			public MazeRaiderScreen.aaw spriteState;
			
			public MazeRaiderScreen.aav completeState;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.aax result;
				// The instance reuses itself only for the first enumeration on the thread that
				// created it (state -2). Every other enumeration gets a fresh copy, so concurrent
				// or repeated enumerations never share a cursor.
				if (System.Environment.CurrentManagedThreadId == this.initialThreadId && this.state == -2)
				{
					this.state = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.aax(0);
					result.hlv = this.hlv;
				}
				// Arguments are copied from the hl* fields into the working fields on every
				// enumeration, so each enumerator starts from the values originally passed in.
				result.spritesToProcess = this.hlw;
				result.getMoveTo = this.hlx;
				result.onChangeDirection = this.hly;
				result.onComplete = this.hlz;
				result.duration = this.hma;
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
					this.completeState = new MazeRaiderScreen.aav();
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
				// Sprites are handled one after another: each yields its own move animation, and
				// the next sprite starts only after that animation completes. An empty array
				// yields nothing and the sequence ends at once.
				if (this.index >= this.spritesToProcess.Length)
				{
					return false;
				}
				this.spriteState = new MazeRaiderScreen.aaw();
				this.spriteState.shared = this.completeState;
				this.spriteState.sprite = this.spritesToProcess[this.index];
				// The sprite's current cell is the default target, so a sprite with no requested
				// move, or one blocked by a wall, still runs an animation back to the snapped
				// centre of its own cell.
				this.cell = this.hlv.GetIndex(this.spriteState.sprite.Position);
				this.targetX = this.cell.X;
				this.targetY = this.cell.Y;
				this.spriteState.moved = false;
				// While no maze is loaded, or when no target function is supplied, no direction is
				// chosen and onChangeDirection is never called.
				if (this.hlv._isCurrentMazeLoaded && this.getMoveTo != null)
				{
					Microsoft.Xna.Framework.Vector2 vector = this.getMoveTo.Invoke(this.spriteState.sprite);
					// A target equal to the current position means "stay put": no direction is
					// picked and onChangeDirection is not called.
					if (vector != this.spriteState.sprite.Position)
					{
						Microsoft.Xna.Framework.Vector2 vector2 = vector - this.spriteState.sprite.Position;
						vector2.Normalize();
						// Direction codes used below are 0 = north, 1 = east, 2 = south, 3 = west.
						// The value 2 is kept when no branch matches, which happens when |X|
						// equals |Y| (an exact diagonal).
						int num = 2;
						// The move follows the larger component of the normalized delta. For
						// example, a delta of (-3, 1) normalizes to about (-0.95, 0.32), which
						// chooses west.
						if (vector2.X < 0f && System.Math.Abs((double)vector2.X) > System.Math.Abs((double)vector2.Y))
						{
							if (!this.hlv._currentMazeData.Maze.HasWestWall(this.cell.X, this.cell.Y))
							{
								this.targetX--;
								this.spriteState.moved = true;
							}
							num = 3;
						}
						else
						{
							if (vector2.X >= 0f && System.Math.Abs((double)vector2.X) > System.Math.Abs((double)vector2.Y))
							{
								// The maze stores only west and north walls, so the east edge of
								// cell X is read as the west wall of cell X + 1.
								if (!this.hlv._currentMazeData.Maze.HasWestWall(this.cell.X + 1, this.cell.Y))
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
									if (!this.hlv._currentMazeData.Maze.HasNorthWall(this.cell.X, this.cell.Y))
									{
										this.targetY--;
										this.spriteState.moved = true;
									}
									// The direction is set even when a wall blocks the step, so a
									// blocked sprite still turns to face the way it tried to go.
									num = 0;
								}
								else
								{
									if (vector2.Y >= 0f && System.Math.Abs((double)vector2.Y) > System.Math.Abs((double)vector2.X))
									{
										// The south edge of cell Y is read as the north wall of
										// cell Y + 1.
										if (!this.hlv._currentMazeData.Maze.HasNorthWall(this.cell.X, this.cell.Y + 1))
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
							// The callback receives the cell the sprite will end in. When the move
							// is blocked, this is the sprite's own cell, and moved is false.
							this.onChangeDirection.Invoke(this.spriteState.sprite, num, this.spriteState.moved, new Microsoft.Xna.Framework.Point(this.targetX, this.targetY));
						}
					}
				}
				this.moveAnimation = new MiveNix.Animation.Vector2FromToAnimation(this.hlv.ClockManager);
				this.moveAnimation.From = this.spriteState.sprite.Position;
				// The target position comes from cell indices, so each step snaps the sprite to a
				// cell position even if it started slightly off-centre.
				this.moveAnimation.To = this.hlv.GetPosition(this.targetX, this.targetY, true);
				this.moveAnimation.Duration = (double)this.duration;
				this.moveAnimation.Apply = new System.Action<Microsoft.Xna.Framework.Vector2>(this.spriteState.ApplyPosition);
				this.runningAnimation = this.moveAnimation;
				// onComplete fires from the animation's Complete event and receives the moved flag
				// captured for this sprite. Each sprite gets its own aaw object, so one sprite's
				// flag cannot leak to another.
				this.runningAnimation.Complete += new System.EventHandler(this.spriteState.OnMoveComplete);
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
			public aax(int a)
			{
				this.state = a;
				this.initialThreadId = System.Environment.CurrentManagedThreadId;
			}
		}
		private sealed class aay
		{
			public MiveNix.Graphics.TextSprite textSprite;
			
			public MazeRaiderScreen.TextSlideData data;
			
			public aay()
			{
			}
			
			public void hmj(Microsoft.Xna.Framework.Vector2 v)
			{
				// Once the slide condition turns false, the text is removed from its parent. The
				// position is still written afterward, and the Parent check stops the removal from
				// being attempted again.
				if (this.data.Condition != null && this.textSprite.Parent != null && !this.data.Condition.Invoke())
				{
					this.textSprite.Parent.Children.Remove(this.textSprite);
				}
				this.textSprite.Position = v;
			}
			
			public void hmk(Microsoft.Xna.Framework.Vector2 v)
			{
				if (this.data.Condition != null && this.textSprite.Parent != null && !this.data.Condition.Invoke())
				{
					this.textSprite.Parent.Children.Remove(this.textSprite);
				}
				this.textSprite.Position = v;
			}
			
			public void hml(Microsoft.Xna.Framework.Vector2 v)
			{
				if (this.data.Condition != null && this.textSprite.Parent != null && !this.data.Condition.Invoke())
				{
					this.textSprite.Parent.Children.Remove(this.textSprite);
				}
				this.textSprite.Position = v;
			}
		}
		private sealed partial class aaz : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
		{
			private MiveNix.IOperation hmm;
			
			private int hmn;
			
			private int hmo;
			
			public MazeRaiderScreen hmp;
			
			public MazeRaiderScreen.TextSlideData data;
			
			public MazeRaiderScreen.TextSlideData hmq;
			
			public float hmr;
			
			public float hms;
			
			public float hmt;
			
			public MiveNix.Animation.Vector2FromToAnimation hmu;
			
			public MiveNix.Animation.Vector2FromToAnimation hmv;
			
			public MiveNix.Animation.Vector2FromToAnimation hmw;
			
			public MiveNix.Graphics.TextSprite hmx;
			
			public System.Action<Microsoft.Xna.Framework.Vector2> hmy;
			
			public System.Action<Microsoft.Xna.Framework.Vector2> hmz;
			
			public System.Action<Microsoft.Xna.Framework.Vector2> hna;
			
			public MazeRaiderScreen.aay hnb;
			
			[System.Diagnostics.DebuggerHidden]
			System.Collections.Generic.IEnumerator<MiveNix.IOperation> System.Collections.Generic.IEnumerable<MiveNix.IOperation>.GetEnumerator()
			{
				MazeRaiderScreen.aaz result;
				// The instance reuses itself only for the first enumeration on its own thread; any
				// other enumeration gets a new instance that takes its data from hmq.
				if (System.Environment.CurrentManagedThreadId == this.hmo && this.hmn == -2)
				{
					this.hmn = 0;
					result = this;
				}
				else
				{
					result = new MazeRaiderScreen.aaz(0);
					result.hmp = this.hmp;
				}
				result.data = this.hmq;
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
