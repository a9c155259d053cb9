using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Descriptors;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Graphics;
using Action = System.Action;

namespace Taptitude.Screens
{
	public partial class TapSlideScreen
	{
		public IEnumerable<IOperation> RoundSequence()
		{
			var rounds = new[]
				{
					new RoundInfo
					{
						Operation = () => TapIntroSeq,
#if WINDOWS
						Description = "Click the circles as fast as you can.",
#else
						Description = "Tap the circles as fast as you can.",
#endif
					},
					new RoundInfo
					{
						Operation = Lines_Tap,
#if WINDOWS
						Description = "Learn the pattern for faster times.",
#else
						Description = "Learn the pattern for faster times.",
#endif
					},
					new RoundInfo
					{
						Operation = () => OrderedSlideIntroSeq,
#if WINDOWS
						Description = "Find the targets and click them.",
#else
						Description = "Slide across the track. QUICK!",
#endif
					},
					new RoundInfo
					{
						Operation = Random_Tap20,
#if WINDOWS
						Description = "Sometimes there is no pattern.",
#else
						Description = "Sometimes there is no pattern.",
#endif
					},
					new RoundInfo
					{
						Operation = () => RandomSlideSeq,
#if WINDOWS
						Description = "We've hidden some more targets.",
#else
						Description = "What a mess...",
#endif
					},
					new RoundInfo
					{
						Operation = Sequence_Tap10,
#if WINDOWS
						Description = "Click the circles in order.",
#else
						Description = "Tap the circles in order.",
#endif
					},
					new RoundInfo
					{
						Operation = SpawnSpeeder,
#if WINDOWS
						Description = "Click both at once.",
#else
						Description = "Use two fingers to tap both at once.",
#endif
					},
					new RoundInfo
					{
						Operation = Dual_Slide,
#if WINDOWS
						Description = "Simultaneous slide show.",
#else
						Description = "Slide 'em both.",
#endif
					},
					new RoundInfo
					{
						Operation = SpawnArcs,
#if WINDOWS
						Description = "Watch out for bang-up action!",
#else
						Description = "Watch out for bangs!",
#endif
					},
					new RoundInfo
					{
						Operation = DoFunCircleTaps,
#if WINDOWS
						Description = "Click, or get clocked.",
#else
						Description = "Tap the clocks before you miss 'em.",
#endif
					},
					new RoundInfo
					{
						Operation = DoInverseRandomTaps,
#if WINDOWS
						Description = "Recharge your click badge.",
#else
						Description = "Recharge your time!",
#endif
					},
					new RoundInfo
					{
						Operation = DoOrbitTaps,
#if WINDOWS
						Description = "Back up with your fingers, don't turn around.",
#else
						Description = "Don't get your fingers twisted.",
#endif
					},
					new RoundInfo
					{
						Operation = RightLeft_Slide,
#if WINDOWS
						Description = "Mouse your way from one side to the other.",
#else
						Description = "Right, left, right, march on soldier!",
#endif
					},
					new RoundInfo
					{
						Operation = DoCircleTaps,
#if WINDOWS
						Description = "Get into a clicking rhythm.",
#else
						Description = "Get into the rhythm.",
#endif
					},
					new RoundInfo
					{
						Operation = Sequence_Slide28,
#if WINDOWS
						Description = "Slide around, reverse on the lap.",
#else
						Description = "Slide in order.",
#endif
					},
					new RoundInfo
					{
						Operation = DoRandomBang,
#if WINDOWS
						Description = "Copy that, rogger.",
#else
						Description = "Around and around we go.",
#endif
					},
					new RoundInfo
					{
						Operation = TwoFinger_TapSlide,
#if WINDOWS
						Description = "Even I can't keep that many cursors straight!",
#else
						Description = "Two fingers are better than one...",
#endif
					},
					new RoundInfo
					{
						Operation = LittleBitOfEach_Mixed,
#if WINDOWS
						Description = "Taste test your clicking muscles.",
#else
						Description = "Are you ready for this?",
#endif
					},
					new RoundInfo
					{
						Operation = Endurance_Tap,
#if WINDOWS
						Description = "Click 'em all and click 'em fast, we're timing you!",
#else
						Description = "I hope your finger isn't sore.",
#endif
					},
					new RoundInfo
					{
						Operation = Smile_Mixed,
#if WINDOWS
						Description = ":)",
#else
						Description = "Have a nice day!",
#endif
					},
					new RoundInfo
					{
						Operation = Pinch_Slide,
#if WINDOWS
						Description = "Reversals of fortune, qwop style!",
#else
						Description = "Oh you're still here?",
#endif
					},
					new RoundInfo
					{
						Operation = LoadUp_Bonus,
#if WINDOWS
						Description = "Everyone loves free stuff!",
#else
						Description = "Load up on loot!",
#endif
					},
					new RoundInfo
					{
						Operation = SequenceGrid_Tap,
#if WINDOWS
						Description = "5x5, you're still alive.",
#else
						Description = "5x5 and you're alive.",
#endif
					},
					new RoundInfo
					{
						Operation = RandomMoveSequence_Tap,
#if WINDOWS
						Description = "Click and move.",
#else
						Description = "Keep your eye on the ball.",
#endif
					},
					new RoundInfo
					{
						Operation = CrissCross_Slide,
#if WINDOWS
						Description = "Cha Cha Real Smooth.",
#else
						Description = "Criss-cross makes you wanna...",
#endif
					},
					new RoundInfo
					{
						Operation = HammerTime_TapSlide,
#if WINDOWS
						Description = "Hammer Time.",
#else
						Description = "It's Hammer Time...",
#endif
					},
					new RoundInfo
					{
						Operation = CobraTapTangle_Tap,
#if WINDOWS
						Description = "Cobra Tap Tangle.",
#else
						Description = "Cobra Tap Tangle",
#endif
					},
					new RoundInfo
					{
						Operation = WordGrid_Tap,
#if WINDOWS
						Description = "T is for Taptitude",
#else
						Description = "T is for Taptitude",
#endif
					},
				};
			for (var i = 0; i < rounds.Length; i++)
			{
				yield return SubSequence(RoundIntroSequence(i + 1, rounds[i].Description));

				countingTime = true;
				_roundScore = 0;
				_roundTime = TimeSpan.Zero;

				yield return SubSequence(rounds[i].Operation());

				countingTime = false;
				yield return SubSequence(RoundCompleteSequence());
			}
			yield return SubSequence(TheEndSequence());
		}

		public IEnumerable<IOperation> RoundIntroSequence(int round, string description)
		{
			yield return BasicOps.Parallel(new IOperation[]
				{
					SubSequence(SlideText("Round " + round, true, 1.25f, 60, 250)),
					SubSequence(new IOperation[]
						{
							BasicOps.Wait(0.75f),
							SubSequence(SlideText(description, false, 0.65f, 510, 650))
						})
				});
		}

		public IEnumerable<IOperation> RoundCompleteSequence()
		{
			yield return BasicOps.Parallel(new IOperation[]
				{
					SubSequence(SlideText("Round Complete", false, 1.25f, 490, 250)),
					SubSequence(new IOperation[]
						{
							BasicOps.Wait(0.75f),
							BasicOps.Parallel(new IOperation[]
								{
									SubSequence(SlideText("Round Score: " + _roundScore, true, 0.75f, 60, 650)),
									SubSequence(new IOperation[]
									{
										BasicOps.Wait(0.25f),
										SubSequence(SlideText("Round Time: " + LevelManager.TimeConverter((float) Math.Max(0, _roundTime.TotalMilliseconds)), true, 0.75f,  70, 700))
									})
								})
						})
				});
		}

		public IEnumerable<IOperation> TheEndSequence()
		{
			yield return BasicOps.Parallel(new IOperation[]
				{
					SubSequence(SlideText("You Win!", true, 1.25f, 60, 250)),
					SubSequence(new IOperation[]
						{
							BasicOps.Wait(0.75f),
							BasicOps.Parallel(new IOperation[]
								{
									SubSequence(SlideText("To be continued...", false, 0.65f, 510, 650)),
									SubSequence(new IOperation[]
									{
										BasicOps.Wait(0.25f),
										SubSequence(SlideText("...more rounds coming soon.", false, 0.65f, 510, 700))
									})
								})
						})
				});
		}

		public IEnumerable<IOperation> SlideText(string text, bool leftAlign, float scale, float x, float y)
		{
			var xDelta = (480f)*(leftAlign ? -1 : 1);

			var textSprite = new TextSprite(TaptitudeGame.ZoomUIFont)
			{
				Position = new Vector2(x + xDelta, y),
				HorizontalAlignment = leftAlign ? TextHorizontalAlignment.Left : TextHorizontalAlignment.Right,
				Text = text,
				Scale = new Vector2(scale),
				DropShadow = new Vector2(scale) * 3
			};
			MainLayer.SpriteManager.Root.Children.Add(textSprite);
			{
				var xMid = Math.Min(-textSprite.MeasureSize.X*scale/4, -50)*(leftAlign ? -1 : 1);
				var xEnd = (-600)*(leftAlign ? -1 : 1);
				{
					yield return
						RunClock(new Vector2FromToAnimation(ClockManager)
							{
								From = textSprite.Position,
								To = new Vector2(x, y),
								Duration = 0.5f,
								ProgressTransform = ProgressTransforms.Accelerate(2),
								Apply = v => textSprite.Position = v
							});
					{
						yield return
							RunClock(new Vector2FromToAnimation(ClockManager)
								{
									From = textSprite.Position,
									To = new Vector2(x+xMid, y),
									Duration = 1.5f,
									Apply = v => textSprite.Position = v
								});
										
										
						yield return
							RunClock(new Vector2FromToAnimation(ClockManager)
								{
									From = textSprite.Position,
									To = new Vector2(x+xEnd, y),
									Duration = 0.5f,
									ProgressTransform = ProgressTransforms.Decelerate(2),
									Apply = v => textSprite.Position = v
								});
						if (textSprite.Parent != null)
						{
							textSprite.Parent.Children.Remove(textSprite);
						}
						
					}
				}
			}
		}
	}
}
