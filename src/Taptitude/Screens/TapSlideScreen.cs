using System;
using System.Collections.Generic;
using ApolloLauncher;
using Microsoft.Xna.Framework;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;
using System.Linq;

namespace Taptitude.Screens
{
    /// <summary>
    /// This is a game screen that uses Taptitude services.
    /// </summary>
    public partial class TapSlideScreen : TaptitudeGameScreen
    {
        private bool countingTime;
        private float _elapsedTime;

        private List<int> _touchCaptures = new List<int>();
        private Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();


        /// <summary>
        /// Time budget of 90 s. Bangs and clocks change it, and it never drops below zero.
        /// </summary>
        private TimeSpan _timeLeft = TimeSpan.FromSeconds(90);
        private List<Slider> _sliders = new List<Slider>();

        /// <summary>
        /// PlayArea is 400 x 500 at (40, 180). Random circle positions are drawn from it.
        /// </summary>
        private BoundingRect PlayArea = new BoundingRect(new Vector2(40, 180)) { Size = new Vector2(400, 500) };

        public TapSlideScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
        }

#if NOT_BUILT_TapSlide // uncalled (its one caller MainGame in .11 is kept out); its rounds Tutorial_DualWayTap, Single_Slide, VariedSlides, Single_Tap, VariedTaps, VariedMixed, VariedMixed2 and IsDemo exist nowhere
        /// <summary>
        /// Rounds run in order. Each round runs an intro, its text and pattern, then a completion
        /// summary.
        /// </summary>
        private IEnumerable<IOperation> MainGameSequence()
        {
            yield return RoundIntroSequence(1, "SLIDE RED TO RIGHT!\nSLIDE GREEN TO LEFT!");
            yield return Tutorial_DualWayTap();
            yield return RoundCompleteSequence();

            yield return RoundIntroSequence(2, "JUST NOW DO THE SWIPE\nDROW ERD ON THE GRREN CIRCLE.");
            yield return SlideText("JUST", false, 0.5f, 335, 700);
            yield return SlideText("SLIDE", false, 0.25f, 343, 770);
            yield return Single_Slide();
            yield return RoundCompleteSequence();

            yield return RoundIntroSequence(3, "WAAAIT...\n...I'M GOING THE WRONG WAY");
            yield return SlideText("WAAAIT", false, 0.5f, 260, 700);
            yield return SlideText("WRONG WAY", false, 0.25f, 280, 770);
            yield return VariedSlides();
            yield return RoundCompleteSequence();

            yield return RoundIntroSequence(4, "WAIT, TAP IS RIGHT ;D\nOK GET READY FOR LITTLE MORE WORK.\nJUST A LITLE.");
            yield return SlideText("WAIT", false, 0.5f, 395, 650); 
            yield return SlideText("TAP IS", false, 0.5f, 335, 710);
            yield return SlideText("RIGHT ;D", false, 0.5f, 293, 770);
            yield return Single_Tap();
            yield return RoundCompleteSequence();

            yield return RoundIntroSequence(5, "CHOOSE YOUR HAND. TWO WILL BE BETTER.\nBUT IT'S YOUR CHOICE.");
            yield return SlideText("CHOOSE", false, 0.5f, 323, 650);
            yield return SlideText("HAND.", false, 0.5f, 360, 710);
            yield return SlideText("TWO WILL", false, 0.5f, 313, 770);
            yield return VariedTaps();
            yield return RoundCompleteSequence();

            yield return RoundIntroSequence(6, "I HOPE YOU LIKE FLYING SHAPES! ;)\nFOR REAL NOW.");
            yield return SlideText("FOR", false, 0.5f, 265, 710);
            yield return SlideText("REAL", false, 0.5f, 328, 770);
            yield return VariedMixed();
            yield return RoundCompleteSequence();

            yield return RoundIntroSequence(7, "HA HA HA YOU\nTHOUGHT IT OVER?\nI HOPE YOU CAN KEEP UP!");
            yield return SlideText("HA HA HA YOU", false, 0.5f, 200, 600);
            yield return SlideText("THOUGHT IT", false, 0.5f, 318, 660);
            yield return SlideText("OVER?", false, 0.5f, 355, 720);
            yield return SlideText("I HOPE YOU", false, 0.5f, 300, 780);
            yield return SlideText("CAN KEEP UP!", false, 0.5f, 255, 840);
            yield return VariedMixed2();
            yield return RoundCompleteSequence();

            yield return RoundIntroSequence(7, IsDemo ? "OK, JEEZE!?\nYOU WON! I SLIPPED UP A BIT OK?!" : "HEY CHATTER\nWE ARE THROUGH WITH THAT LEVEL");

            yield return TheEndSequence();
        }
#endif


#if REPEAT_OF_TapSlideScreen_RoundSequences // TapSlideScreen.RoundSequences.cs holds RoundIntroSequence, RoundCompleteSequence, TheEndSequence and SlideText in the forms its callers use; these use TinyTownText/Delay, which exist nowhere
        private IEnumerable<IOperation> RoundIntroSequence(int round, string description)
        {
            yield return TinyTownText("ROUND " + round).NumClicks(1).ShowRevealAll().Atop(this);
            // The score sprite is shrunk away during the intro. RoundCompleteSequence adds it
            // back.
            yield return DoRemoveAnimation(ScoreSprite);
            yield return ParallelEnumerators(TinyTownText(description).ShowRevealAll().Atop(this),
                                                TapRectText("TAP ROUND NUMBER\nTO CONTINUE", 20).Atop(this, 0.5f));
        }

        private IEnumerable<IOperation> RoundCompleteSequence()
        {
            DoAddAnimation(ScoreSprite);
            yield return TinyTownText("ROUND COMPLETE!")
                .Font("NarpassFill")
                .Position(new Vector2(20, 400))
                .NumClicks(1)
                .ShowRevealAll()
                .FadeOutTimed(1, 1)
                .Atop(this);
            // Score here is read when this step runs, which can be before flying points from the
            // round have landed.
            yield return TinyTownText("SCORE: " + Score)
                .Font("NarpassFill")
                .Position(new Vector2(20, 460))
                .NumClicks(1)
                .ShowRevealAll()
                .FadeOutTimed(1, 1)
                .Atop(this);
            yield return Delay(1.5);
        }
        private IEnumerable<IOperation> TheEndSequence()
        {
            yield return TheEnd;
            // Time is stopped on the score sprite while the screen fades and is popped, and
            // resumed after a 2 s wait.
            yield return ScoreSprite.StopTime();
            yield return FadeToBlack(1, 1) & new SoundControlOperation(SoundEffectControlFlags.FadeOut);
            yield return new DelegateOperation(() => Manager.PopScreen(this));
            yield return Delay(2);
            yield return ScoreSprite.ResumeTime();
        }
        private IEnumerable<IOperation> SlideText(string text, bool leftAlign, float scale, float x, float y)
        {
            yield return TinyTownText(text)
                .Position(new Vector2(x, y))
                .NumClicks(10).ShowRevealSequential().FadeIn(0.1)
                .TextColor(Color.DeepSkyBlue)
                .HorizontalTextAlignment(leftAlign ? TextHorizontalAlignment.Left : TextHorizontalAlignment.Center)
                .Scale(scale)
                .TargetAlpha(0.8f)
                .RevealTransform(t => 0.6f + (t * 0.4f))
                .ClickTransform(t => 0.6f + (t * 0.4f))
                .Atop(this);
            yield return Delay(1.8);
            yield return Delay(1.8);
        }
#endif
        private IEnumerable<IOperation> Dual_Slide()
        {
            {
                var start1 = new Vector2(120, 600);
                var end1 = new Vector2(120, 200);
                var start2 = new Vector2(280, 200);
                var end2 = new Vector2(280, 600);
                yield return SubSequence(DualSlide(1, start1, end1, start2, end2));
            }
        }
        private IEnumerable<IOperation> RightLeft_Slide()
        {
            {

                var start1 = new Vector2(180, 400);
                var end1 = new Vector2(90, 400);
                var start2 = new Vector2(220, 400);
                var end2 = new Vector2(310, 400);
                yield return SubSequence(DualSlide(1, start1, end1, start2, end2));
            }
        }

        private IEnumerable<IOperation> Lines_Tap()
        {
            yield return SubSequence(TapLine(1, 4, new Vector2(80, 600), new Vector2(0, -40)));
            yield return SubSequence(TapLine(5, 3, new Vector2(50, 200), new Vector2(40, 0)));
            yield return SubSequence(TapLine(8, 4, new Vector2(80, 600), new Vector2(0, 40)));
        }
        private IEnumerable<IOperation> Random_Tap20()
        {
            // Two groups of ten random taps run together, labelled 1 to 10 and 11 to 20.
            yield return ParallelEnumerators(RandomTap(1, 10), RandomTap(11, 10));
        }
        private IEnumerable<IOperation> RandomTap(int startIndex, int count)
        {
            var positions = GetRandomPositions(count);
            var enumerators = new List<IEnumerable<IOperation>>();
            for(int i = 0; i < count; i ++)
            {
                enumerators.Add(Tap(startIndex + i, positions[i]));
            }
            yield return ParallelEnumerators(enumerators);
        }
        private IEnumerable<IOperation> Spiral_Tap()
        {
            {

                var start1 = new Vector2(60, 200);
                var start2 = new Vector2(340, 200);
                var start3 = new Vector2(60, 400);
                var start4 = new Vector2(340, 400);
                var start5 = new Vector2(60, 600);
                var start6 = new Vector2(340, 600);
                yield return ParallelEnumerators(Tap(1, start1), Tap(0, start2));
                yield return ParallelEnumerators(Tap(3, start3), Tap(2, start4));
                yield return ParallelEnumerators(Tap(5, start5), Tap(4, start6));
            }
        }
        private IEnumerable<IOperation> Sequence_Tap10()
        {
            {
                var positions = GetRandomPositions(10);
                yield return SubSequence(TapSequence(1, positions));
            }
        }
        private IEnumerable<IOperation> Sequence_Slide28()
        {
            {
                var start1 = new List<Vector2>
                    {
                        new Vector2(320, 200),
                        new Vector2(320, 400),
                        new Vector2(320, 600),
                        new Vector2(70, 200),
                        new Vector2(70, 400),
                        new Vector2(70, 600),
                        new Vector2(170, 300),
                        new Vector2(70, 250)
                    };
                var end1 = new List<Vector2>
                    {
                        new Vector2(70, 200),
                        new Vector2(70, 400),
                        new Vector2(70, 600),
                        new Vector2(320, 200),
                        new Vector2(320, 400),
                        new Vector2(320, 600),
                        new Vector2(170, 500),
                        new Vector2(320, 200)
                    };
                yield return SubSequence(SlideSequence(1, start1, end1));
                // The second pass copies the first lists without their first entry, then removes
                // index 6 of what remains, which was index 7 originally.
                var start2 = new List<Vector2>(start1);
                start2.RemoveAt(0);
                start2.RemoveAt(6);
                var end2 = new List<Vector2>(end1);
                end2.RemoveAt(0);
                end2.RemoveAt(6);
                yield return SubSequence(SlideSequence(20, start2, end2));
            }
        }

        /// <summary>
        /// Fifty random swaps of two indexes; a and b may be equal, which leaves the list as it
        /// was. Nothing happens on an empty list only if RandomInt(0) returns without an index
        /// being used.
        /// </summary>
        private static void RandomSwaps(List<Vector2> posiitons)
        {
            for (int i = 0; i < 50; ++i)
            {
                var a = MathUtil.RandomInt(posiitons.Count);
                var b = MathUtil.RandomInt(posiitons.Count);
                var temp = posiitons[a];
                posiitons[a] = posiitons[b];
                posiitons[b] = temp;
            }
        }
#if REPEAT_OF_TapSlideScreen_TapPatternsAndSpawns // TapSlideScreen.TapPatternsAndSpawns.cs holds DualTapSlide
        private IEnumerable<IOperation> DualTapSlide(int startIndex, Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
        {
            // The lock operation holds until DualTap's onFinished sets done.
            var done = false;
            var result = ParallelEnumerators(Slide(startIndex, start1, end1),
                Slide(startIndex + 1, start2, end2),
                new ImmediateLockOperation(() => done),
                DualTap(startIndex + 2, end1, end2, onFinished: () => done = true));
            // done is reset after the lambdas capture it, before the combined operation is
            // yielded.
            done = false;
            yield return result;
            yield return result;
        }
#endif
        private IEnumerable<IOperation> TwoFinger_TapSlide()
        {
            {
                yield return UseRandom(5, new Vector2(180, 600), new Vector2(90, 300), new Vector2(270, 300));
            }
            {
                // i is shared by the lambdas, so a choice made by UseRandom advances the labels
                // for later steps.
                int i = 1;
                yield return SubSequence(DualSlide(i++, new Vector2(190, 594), new Vector2(30, 480), new Vector2(170, 580), new Vector2(60, 470)));
                yield return UseRandom(2,
                    () => Slide(i++, new Vector2(120, 400), new Vector2(300, 400)),
                    () => Slide(i++, new Vector2(120, 500), new Vector2(250, 200)));
                {
                    yield return SubSequence(DualSlide(i++, new Vector2(140, 610), new Vector2(150, 300), new Vector2(210, 590), new Vector2(300, 300)));
                }
                {
                    yield return SubSequence(DualSlide(i++, new Vector2(50, 500), new Vector2(70, 400), new Vector2(320, 500), new Vector2(300, 400)));
                }
                // Two labels are skipped here.
                i += 2;
                yield return UseRandom(2,
                    () => Slide(i++, new Vector2(50, 170), new Vector2(130, 350)),
                    () => Slide(i++, new Vector2(170, 100), new Vector2(170, 460)));
                {
                    yield return SubSequence(DualSlide(i++, new Vector2(170, 450), new Vector2(20, 110), new Vector2(300, 180), new Vector2(290, 500)));
                }
                yield return UseRandom(2,
                    () => Slide(i++, new Vector2(170, 100), new Vector2(170, 460)),
                    () => Slide(i++, new Vector2(50, 170), new Vector2(130, 350)));

                {
                    yield return SubSequence(DualSlide(i++, new Vector2(150, 300), new Vector2(30, 130), new Vector2(180, 330), new Vector2(300, 150)));
                }
            }
        }

        private IEnumerable<IOperation> LittleBitOfEach_Mixed()
        {
            yield return ParallelEnumerators(
                DualTapSlide(1, new Vector2(60, 200), new Vector2(60, 600), new Vector2(340, 200), new Vector2(340, 600)),
                Tap(5, new Vector2(180, 300)),
                Slide(6, new Vector2(120, 300), new Vector2(280, 300)),
                DualTapSlide(7, new Vector2(60, 450), new Vector2(60, 250), new Vector2(340, 450), new Vector2(340, 250)),
                Tap(10, new Vector2(180, 656)),
                Slide(11, new Vector2(120, 656), new Vector2(280, 656)),
                DualTapSlide(12, new Vector2(60, 900), new Vector2(60, 600), new Vector2(340, 900), new Vector2(340, 600)),
                new[] { Wait(0.5f) }
            );
            yield return ParallelEnumerators(
                DualTapSlide(1, new Vector2(180, 100), new Vector2(60, 600), new Vector2(180, 100), new Vector2(340, 600)),
                Tap(9, new Vector2(120, 300)),
                Slide(11, new Vector2(120, 300), new Vector2(280, 300)),
                Slide(7, new Vector2(180, 600), new Vector2(180, 300)),
                Tap(5, new Vector2(60, 656)),
                Slide(6, new Vector2(120, 656), new Vector2(280, 656)),
                new[] { Wait(0.5f) }
            );
        }

        /// <summary>
        /// Each new point is picked again until it lies at least 80 units from every point already
        /// chosen. If count is too large for PlayArea, this loop may never end.
        /// </summary>
        private List<Vector2> GetRandomPositions(int count)
        {
            var positions = new List<Vector2>();
            for (int c = 0; c < count; c++)
            {
                Vector2 pos;
                do
                {
                    pos = MathUtil.RandomPointInRect(PlayArea);
                } while (positions.Count > 0 && positions.Select(p => (p - pos).Length()).Min() < 80);
                positions.Add(pos);
            }
            return positions;
        }

        private IEnumerable<IOperation> Endurance_Tap()
        {
            for (int i = 0; i < 10; i++)
            {
                var positions = GetRandomPositions(MathUtil.RandomInt(1, 5));
                // The two coin flips must both pass, so the swaps run on about a quarter of the
                // waves.
                if (MathUtil.RandomBool() && MathUtil.RandomBool())
                    RandomSwaps(positions);


                var enumerators = new List<IEnumerable<IOperation>>();
                var index = 1;
                foreach (var position in positions)
                {
                    enumerators.Add(Tap(index++, position));
                }
                yield return ParallelEnumerators(enumerators);
            }
        }

        private IEnumerable<IOperation> Smile_Mixed()
        {
            yield return ParallelEnumerators(
                Dual_Slide(),
                Pinch_Slide(),
                Slide(10, new Vector2(80, 400), new Vector2(160, 400)),
                Slide(11, new Vector2(320, 400), new Vector2(240, 400)),

                Tap(20, new Vector2(200, 180)),
                Tap(21, new Vector2(200, 620)),

                Tap(30, new Vector2(110, 210)),
                Tap(31, new Vector2(290, 210)),
                Tap(32, new Vector2(110, 610)),
                Tap(33, new Vector2(290, 610)));
            yield return ParallelEnumerators(
                Tap(40, new Vector2(130, 450), 60),
                Tap(41, new Vector2(160, 160)),

                Tap(42, new Vector2(270, 450), 60),
                Tap(43, new Vector2(240, 160)),

                Tap(44, new Vector2(200, 550), 90));
            yield return ParallelEnumerators(
                Tap(50, new Vector2(180, 300)),
                Tap(51, new Vector2(220, 300)),

                Slide(60, new Vector2(130, 480), new Vector2(70, 300)),
                Slide(61, new Vector2(270, 480), new Vector2(330, 300)));
        }

        private IEnumerable<IOperation> Pinch_Slide()
        {
            {
                yield return SubSequence(Pinch(1, new Vector2(60, 450), false, true, false));
                yield return SubSequence(Pinch(3, new Vector2(160, 150), true, true, true));
            }
            yield return UseRandom(3,
                () => DoPinchSlide(5, new Vector2(300, 350), new Vector2(150, 150), true, true, false),
                () => DoPinchSlide(10, new Vector2(200, 250), new Vector2(290, 130), true, true, true),
                () => DoPinchSlide(15, new Vector2(120, 150), new Vector2(270, 550), true, false, false),
                () => DoPinchSlide(20, new Vector2(340, 300), new Vector2(80, 200), false, true, false),
                () => DoPinchSlide(25, new Vector2(240, 230), new Vector2(260, 550), true, true, false),
                () => DoPinchSlide(30, new Vector2(120, 150), new Vector2(310, 200), false, true, false),
                () => DoPinchSlide(35, new Vector2(150, 300), new Vector2(280, 550), true, true, false),
                () => DoPinchSlide(40, new Vector2(100, 600), new Vector2(170, 220), false, true, false));
            {
                yield return SubSequence(Pinch(51, new Vector2(300, 250), false, true, true));
                yield return SubSequence(Pinch(53, new Vector2(70, 600), true, false, true));
            }
        }
        /// <summary>
        /// Each side uses an outer point 125 and an inner point 75 from the centre. An "in" flag
        /// keeps the slide moving outer to inner; false swaps the pair so it moves outward.
        /// </summary>
        private IEnumerable<IOperation> Pinch(int index, Vector2 position, bool horizontal, bool in1, bool in2)
        {
            var delta1 = new Vector2(125, 0f);
            var delta2 = new Vector2(75, 0f);
            if (!horizontal)
            {
                delta1 = new Vector2(0f, 125);
                delta2 = new Vector2(0f, 75);
            }
            var pos1 = position + delta1;
            var pos2 = position + delta2;
            var pos3 = position - delta1;
            var pos4 = position - delta2;
            if (!in1)
            {
                MathUtil.Swap(ref pos1, ref pos2);
            }
            if (!in2)
            {
                MathUtil.Swap(ref pos3, ref pos4);
            }
            return DualSlide(index, pos1, pos2, pos3, pos4);
        }

        private IEnumerable<IOperation> LoadUp_Bonus()
        {
            var positions = new List<Vector2>
            {
                new Vector2(72, 196),
                new Vector2(116, 196),
                new Vector2(160, 196),
                new Vector2(204, 196),
                new Vector2(248, 196),
                new Vector2(292, 196),
                new Vector2(336, 196),


                new Vector2(72, 240),
                new Vector2(116, 240),
                new Vector2(160, 240),
                new Vector2(204, 240),
                new Vector2(248, 240),
                new Vector2(292, 240),
                new Vector2(336, 240),


                new Vector2(72, 284),
                new Vector2(116, 284),
                new Vector2(160, 284),
                new Vector2(204, 284),
                new Vector2(248, 284),
                new Vector2(292, 284),
                new Vector2(336, 284),

                new Vector2(116, 372),
                new Vector2(160, 284),
                new Vector2(204, 372),

                new Vector2(116, 448),
                new Vector2(160, 328),
                new Vector2(204, 448),

                new Vector2(160, 500),

                new Vector2(80, 540),
                new Vector2(120, 620),
                new Vector2(200, 700),
                new Vector2(160, 780),

                new Vector2(360, 540),
                new Vector2(320, 620),
                new Vector2(240, 700),
                new Vector2(280, 780),
            };
            var tapCount = positions.Count();
            for (int index = 0; index < tapCount; index++)
            {
                var pos = positions[index];
                // The movement pattern repeats every 7 positions, matching the 7 columns of each
                // grid row.
                switch(index % 7)
                {
                    case 0: 
                        // Index * 2 leaves room for the two labels each DualSlide uses.
                        yield return SubSequence(DualSlide(index*2, pos, pos + new Vector2(0, 80),
                            pos + new Vector2(44, 0), pos + new Vector2(44, 80)));
                        break;
                    case 1:
                        yield return SubSequence(DualSlide(index * 2, pos + new Vector2(0, 80), pos,
                            pos + new Vector2(44, 80), pos + new Vector2(44, 0)));
                        break;
                    case 3:
                    case 5:
                        yield return SubSequence(DualSlide(index * 2, pos + new Vector2(0, 0), pos + new Vector2(0, 80),
                            pos + new Vector2(-44, 80), pos + new Vector2(-44, 0)));
                        break;
                    case 4:
                    case 2:
                        yield return SubSequence(DualSlide(index * 2, pos + new Vector2(0, 80), pos,
                            pos + new Vector2(-44, 0), pos + new Vector2(-44, 80)));
                        break;
                    case 6:
                        yield return SubSequence(DualSlide(index * 2, pos + new Vector2(-44, 80), pos - new Vector2(-44, 0),
                            pos + new Vector2(44, 80), pos + new Vector2(44, 0)));
                        break;
                }
            }
        }

        private IEnumerable<IOperation> SequenceGrid_Tap()
        {
            {
                var positions = new List<Vector2>
                {
                    new Vector2(72, 196),
                    new Vector2(116, 196),
                    new Vector2(160, 196),
                    new Vector2(204, 196),
                    new Vector2(248, 196),
                    new Vector2(292, 196),
                    new Vector2(336, 196),


                    new Vector2(72, 240),
                    new Vector2(116, 240),
                    new Vector2(160, 240),
                    new Vector2(204, 240),
                    new Vector2(248, 240),
                    new Vector2(292, 240),
                    new Vector2(336, 240),


                    new Vector2(72, 284),
                    new Vector2(116, 284),
                    new Vector2(160, 284),
                    new Vector2(204, 284),
                    new Vector2(248, 284),
                    new Vector2(292, 284),
                    new Vector2(336, 284),


                    new Vector2(22, 600),
                    new Vector2(70, 600),
                    new Vector2(116, 600),
                    new Vector2(160, 600),
                    new Vector2(204, 600),
                    new Vector2(248, 600),
                    new Vector2(292, 600),

                    new Vector2(22, 770),
                    new Vector2(70, 770),
                    new Vector2(116, 770),
                    new Vector2(160, 770),
                    new Vector2(204, 770),
                    new Vector2(248, 770),
                    new Vector2(292, 770),
                };
                yield return SubSequence(TapSequence(1, positions, 30));
            }
        }

        private IEnumerable<IOperation> RandomMoveSequence_Tap()
        {
            yield return SubSequence(DoFunCircleTaps());
            yield return SubSequence(TapSequence(1, GetRandomPositions(10), 30, true));
        }

        private IEnumerable<IOperation> CrissCross_Slide()
        {
            {
                yield return SubSequence(CrissCross(1));
                yield return SubSequence(CrissCross(20));
            }
        }
        private IEnumerable<IOperation> HammerTime_TapSlide()
        {
            {
                var start1 = new Vector2(80, 600);
                var end1 = new Vector2(80, 210);
                var start2 = new Vector2(240, 210);
                var end2 = new Vector2(240, 600);
                var start3 = new Vector2(450, 500);
                var end3 = new Vector2(590, 500);
                yield return ParallelEnumerators(
                    DualTap(1, new Vector2(100, 215), new Vector2(200, 215)),
                    Slide(3, start1, end1),
                    Tap(4, end1),
                    Slide(5, start2, end2),
                    Tap(6, end2),
                    Slide(7, start3, end3),
                    Slide(8, new Vector2(160, 600), new Vector2(160, 210)));
                yield return ParallelEnumerators(
                    Slide(1, start2, end2),
                    Tap(2, end2),
                    Slide(3, start1, end1),
                    Tap(4, end1),
                    Slide(5, start3, end3),
                    Tap(6, end3),
                    Slide(7, new Vector2(160, 600), new Vector2(160, 210)),
                    Tap(8, new Vector2(160, 210)));
                {
                    start1 = new Vector2(95, 600);
                    end1 = new Vector2(95, 0);
                    start2 = new Vector2(225, 0);
                    end2 = new Vector2(225, 600);
                    start3 = new Vector2(340, 390);
                    end3 = new Vector2(80, 210);
                    yield return ParallelEnumerators(
                        Slide(1, start2, end2),
                        Tap(2, end2),
                        Slide(3, start1, end1),
                        Tap(4, end1),
                        Slide(5, start3, end3),
                        Tap(6, new Vector2(340, 200)),
                        Slide(7, new Vector2(80, 600), new Vector2(340, 200)),
                        Tap(8, new Vector2(80, 210)));
                }
                yield return ParallelEnumerators(
                    DualTap(1, new Vector2(340, 200), new Vector2(80, 200)),
                    Slide(3, new Vector2(340, 600), new Vector2(340, 110)),
                    Tap(4, new Vector2(340, 110)),
                    Slide(5, new Vector2(80, 110), new Vector2(80, 600)),
                    Tap(6, new Vector2(80, 600)),
                    Slide(7, new Vector2(80, 600), new Vector2(340, 200)),
                    Tap(8, new Vector2(80, 210)));
                yield return ParallelEnumerators(
                    Slide(2, new Vector2(340, 200), new Vector2(80, 200)),
                    DualTap(5, new Vector2(340, 110), new Vector2(80, 110)),
                    Slide(3, new Vector2(80, 600), new Vector2(340, 600)),
                    Tap(1, new Vector2(340, 590)),
                    Slide(7, new Vector2(80, 600), new Vector2(340, 200)),
                    Tap(8, new Vector2(80, 210)));
            }
        }
        private IEnumerable<IOperation> CobraTapTangle_Tap()
        {
            {
                yield return ParallelEnumerators(
                    Tap(1, new Vector2(70, 630)),
                    Tap(2, new Vector2(240, 150)),
                    Tap(3, new Vector2(240, 130)),
                    Tap(4, new Vector2(240, 110)),
                    Tap(5, new Vector2(240, 90)),
                    Tap(6, new Vector2(240, 70)),
                    Tap(7, new Vector2(240, 50)),
                    Tap(8, new Vector2(240, 30)));
                yield return ParallelEnumerators(
                    Tap(11, new Vector2(300, 290)),
                    Tap(12, new Vector2(280, 270)),
                    Tap(13, new Vector2(260, 250)),
                    Tap(14, new Vector2(240, 230)),
                    Tap(15, new Vector2(220, 210)),
                    Tap(16, new Vector2(200, 190)),
                    Tap(17, new Vector2(180, 170)),
                    Tap(18, new Vector2(160, 150)),
                    Tap(21, new Vector2(140, 630)),
                    Tap(22, new Vector2(160, 60)),
                    Tap(23, new Vector2(140, 50)),
                    Tap(24, new Vector2(120, 40)),
                    Tap(25, new Vector2(100, 30)));
                yield return SubSequence(DualTap(31, new Vector2(70, 210), new Vector2(90, 230)));
                yield return SubSequence(DualTap(33, new Vector2(110, 250), new Vector2(130, 270)));
                yield return SubSequence(DualTap(35, new Vector2(150, 290), new Vector2(170, 310)));
                yield return SubSequence(DualTap(37, new Vector2(190, 330), new Vector2(210, 350)));
            }
        }
        private IEnumerable<IOperation> WordGrid_Tap()
        {
            {
                var char1 = new string[]
                {
                    "QWERTY",
                    "UIOPAS",
                    "DFGHJK",
                    "LZXCVB",
                    "NMASDF",
                    "GHJKLZ"
                };
                var char2 = new string[]
                {
                    "XCVBNM",
                    "ASDFGH",
                    "JKLZXC",
                    "VBNMQW",
                    "ERTYUI",
                    "OPQWER"
                };
                var char3 = new string[]
                {
                    "TYUIOP",
                    "QWERTY",
                    "ASDFGH",
                    "JKLZXC",
                    "VBNMQW",
                    "ERTYCB"
                };
                var char4 = new string[]
                {
                    "UIOPAS",
                    "DFGHJK",
                    "LMCVBN",
                    "MASDFG",
                    "HJKLZX",
                    "CVNMAS"
                };
                var char5 = new string[]
                {
                    "DFGHJK",
                    "LZXCVB",
                    "NMASDF",
                    "GHJKLZ",
                    "XCVBNM",
                    "ASDFGH"
                };
                var char6 = new string[]
                {
                    "JKLZXC",
                    "VBNMQW",
                    "ERTYUI",
                    "OPQWER",
                    "TYUIOP",
                    "QAZSEQ"
                };
                var char7 = new string[]
                {
                    "ERTYUI",
                    "OPQWER",
                    "TYUIOP",
                    "ASDFXC",
                    "JKLZXC",
                    "VNBMER"
                };
                var char8 = new string[]
                {
                    "ASDFGH",
                    "JKLZXC",
                    "VBNMQW",
                    "ERTYUI",
                    "OPQWER",
                    "TYUIOP"
                };
                var chars = new List<string[]>
                {
                    char3, char8, char6, char1, char5, char7, char2, char4
                };
                yield return SubSequence(CharacterGrid(chars));
                yield return SubSequence(CreateRandomLoot());
            }
        }
#if REPEAT_OF_TapSlideScreen_DemosAndSpawnLoops // TapSlideScreen.DemosAndSpawnLoops.cs holds CharacterGrid (taps the pattern, races clocks); this one uses TinyTownText, which exists nowhere
        private IEnumerable<IOperation> CharacterGrid(List<string[]> chars)
        {
            for (int c = 0; c < chars.Count; c++)
            {
                // Grids step 80 units down for each c, wrapping every 4, and the second set of
                // four is shifted 160 further down. Example: c = 5 gives 400 % 320 = 80, plus 160,
                // so y = 240, and x = (5 % 4) * 80 + 40 = 120.
                var yPos = ((c * 80) % 320);
                if (c >= 4)
                    yPos += 160;
                var xPos = (c % 4) * 80 + 40;
                var ch = chars[c];
                for (int x = 0; x < 6; x++)
                    for (int y = 0; y < 6; y++)
                    {
                        // The outer index x picks the row string and moves the glyph down. The
                        // inner y picks the character and moves it right, 43 units per cell.
                        var cell = ch[x][y];

                        Vector2 pos = new Vector2(xPos + (y * 43), yPos + (x * 43));
                        yield return TinyTownText(cell.ToString())
                            .NumClicks(1).ShowRevealAll().Atop(this)
                            .FontSize(14)
                            .Color(Color.DarkGreen)
                            .Position(pos);
                    }
            }
        }
#endif
        private IEnumerable<IOperation> CreateRandomLoot()
        {
            for (int i = 1; i < 20; i += 5)
            {
                // There is one clock slot per block of five indexes, so clocks can land at i + j
                // only inside the range checked below.
                var clockIndexes = new List<int> { MathUtil.RandomInt(1, 5), MathUtil.RandomInt(6, 10), MathUtil.RandomInt(11, 15), MathUtil.RandomInt(16, 20) };
                var clockCount = MathUtil.RandomInt(1, 3);
                var lootIndexes = new List<int>();
                var candidates = Enumerable.Range(i, 5).Where(v => !clockIndexes.Contains(v)).ToList();
                for (int c = 0; c < clockCount && candidates.Count - lootIndexes.Count >= 2; c++)
                {
                    int x, y;
                    // Loot indexes are drawn in pairs from the block's non-clock indexes: two
                    // distinct values that are not already loot.
                    do
                    {
                        x = candidates[MathUtil.RandomInt(candidates.Count)];
                        y = candidates[MathUtil.RandomInt(candidates.Count)];
                    } while (x == y || lootIndexes.Contains(x) || lootIndexes.Contains(y));
                    lootIndexes.Add(x);
                    lootIndexes.Add(y);
                }

                var enumerators = new List<IEnumerable<IOperation>>();
                for (int j = 0; j < 5; j++)
                {
                    if (clockIndexes.Contains(i + j))
                        enumerators.Add(SpawnClock(GetGridPosition(j, 5), MathUtil.RandomFloat(3f, 5f)));
                    else if (lootIndexes.Contains(i + j))
                        enumerators.Add(SpawnLoot(GetGridPosition(j, 5), MathUtil.RandomFloat(3f, 5f)));
                    else enumerators.Add(SpawnBang(GetGridPosition(j, 5), 2f));
                }
                do
                {
                    yield return Wait(0.5f);
                    yield return ParallelEnumerators(enumerators);
                } while (!_sliders.All(s => s.IsComplete));
                yield return Wait(0.5f);
            }
        }
        private IEnumerable<IOperation> CrissCross(int count)
        {
            var position = new Vector2(40, 180);
            var size = new Vector2(400, 600);
            var circle1 = new TaptitudeCircleSprite(Content);
            circle1.Position = new Vector2(150, 50);
            MainLayer.SpriteManager.Root.Children.Add(circle1);

            var circle2 = new TaptitudeCircleSprite(Content);
            circle2.Position = new Vector2(150, 150);
            MainLayer.SpriteManager.Root.Children.Add(circle2);

            var circle3 = new TaptitudeCircleSprite(Content);
            circle3.Position = new Vector2(50, 50);
            MainLayer.SpriteManager.Root.Children.Add(circle3);

            var circle4 = new TaptitudeCircleSprite(Content);
            circle4.Position = new Vector2(50, 150);
            MainLayer.SpriteManager.Root.Children.Add(circle4);

            yield return SubSequence(DualTapSlide(count, new Vector2(30, 200), new Vector2(340, 510), new Vector2(300, 200), new Vector2(30, 510)));

            yield return SubSequence(DualTapSlide(count, new Vector2(370, 200), new Vector2(360, 510), new Vector2(30, 200), new Vector2(40, 510)));


            yield return SubSequence(DualTapSlide(count, new Vector2(30, 200), new Vector2(340, 510), new Vector2(300, 200), new Vector2(30, 510)));
        }

        /// <summary>
        /// When each move completes it starts a new one toward a random point in PlayArea, so the
        /// circle keeps moving for as long as the clock manager runs it.
        /// </summary>
        private void AddRecursiveRandomMoveAnimation(Sprite circle)
        {
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                From = circle.Position,
                To = MathUtil.RandomPointInRect(PlayArea),
                Duration = MathUtil.RandomFloat(1,3),
                ProgressTransform = ProgressTransforms.Snake,
                Apply = v => circle.Position = v
            };
            // The running animation is kept in Tag so the current move can be reached from the
            // sprite.
            circle.Tag = animation;
            animation.Start();
            animation.Complete += (s, e) => AddRecursiveRandomMoveAnimation(circle);
        }

        private void HandleTappedCircle(Sprite circle)
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\pop1", "Sounds\\pop2");
            DoRemoveAnimation(circle);
        }
        private void HandleTappedBang(Sprite bang)
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                From = bang.Position,
                To = ReasonText.Position,
                Duration = 0.5f,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = v => bang.Position = v
            };
            animation.Start();
            animation.Complete += (e, a) =>
                                      {
                                          // A bang costs 5 s once it reaches the reason text, and
                                          // the time left never drops below zero.
                                          _timeLeft -= TimeSpan.FromSeconds(5);
                                        if(_timeLeft < TimeSpan.Zero)
                                        {
                                           _timeLeft = TimeSpan.Zero;
                                        }
                                         // The sprite may already have been detached, so removal
                                         // is guarded.
                                         if (bang.Parent != null)
                                         {
                                             bang.Parent.Children.Remove(bang);
                                         }
                                      };
            
        }
        private void HandleTappedClock(Sprite clock)
        {
            if (MathUtil.RandomBool())
            {
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\clockloot", SoundEffectPlayFlags.None);
            }
            else
            {
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\clockloot2", SoundEffectPlayFlags.None);
            }
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                From = clock.Position,
                To = ReasonText.Position,
                Duration = 0.5f,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = v => clock.Position = v
            };
            animation.Start();
            animation.Complete += (e, a) =>
            {
                // A clock adds 2.5 s when its flight ends.
                _timeLeft += TimeSpan.FromSeconds(2.5f);
                if(_timeLeft < TimeSpan.Zero)
                {
                    _timeLeft = TimeSpan.Zero;
                }
                if (clock.Parent != null)
                {
                    clock.Parent.Children.Remove(clock);
                }
            };
        }

        private void DoThrobAnimation(TaptitudeCircleSprite circle)
        {
            // Scale goes from 1 to 1.2 and back over 0.1 s each way.
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                From = Vector2.One,
                To = Vector2.One * 1.2f,
                Duration = 0.1f,
                ProgressTransform = ProgressTransforms.Snake,
                AutoReverse = true,
                Apply = v => circle.Scale = v
            };
            animation.Start();
        }

        private void DoAddAnimation(Sprite sprite)
        {
            // The sprite grows from zero scale to full with a bounce over 0.2 s.
            var animation = new Vector2FromToAnimation(ClockManager)
                                {
                                    From = Vector2.Zero,
                                    To = Vector2.One,
                                    Duration = 0.2,
                                    ProgressTransform = ProgressTransforms.Bounce,
                                    Apply = v => sprite.Scale = v,
                                };
            animation.Start();
        }


#if REPEAT_OF_TapSlideScreen_TapPatternsAndSpawns // a slide is built by SlideSequence (TapSlideScreen.TapPatternsAndSpawns.cs) with one start and end; this copy uses TapArea, SlideTo, OnClick, BeforeDraw and circle beacons, which exist nowhere
        private IEnumerable<IOperation> Slide(int index, Vector2 start, Vector2 end)
        {
            {
                var target = new TaptitudeCircleSprite
                             {
                                 Position = start,
                                 IsHiglightBeaconEnabled = true,
                             };
                // This check runs before every draw, so highlights are switched off in demo mode
                // even after the setup lines below turn the beacon on.
                target.BeforeDraw(new DelegateOperation(() =>
                                                            {
                                                                if (IsDemo)
                                                                {
                                                                    target.IsHiglightBeaconEnabled = false;
                                                                    target.HideHighlights();
                                                                }
                                                            }));
                target.IsHiglightBeaconEnabled = true;
                target.IsFlashingBeaconCurrent = true;
                target.Label = "TaptitudeCircle-" + index;
                // The score for a slide target is added when it is clicked, with _elapsedTime as
                // the start time.
                target.OnClick(e => AddScore(e.Sprite.Position, _elapsedTime, 2f));
                target.Parent = TapArea;
                // The slide lasts the distance divided by 200, so it moves at 200 units per
                // second. Example: 400 units take 2 s.
                yield return target.SlideTo(end, (float)(end - start).Length() / 200);
            }
        }
#endif

#if REPEAT_OF_TapSlideScreen_DualTapsAndDrags // TapSlideScreen.DualTapsAndDrags.cs holds DualSlide (two touch-driven Sliders); this copy uses a Slider API (Start, Sprite, StoppedMoving, RemoveSprite), TapArea and SlideTo, which exist nowhere
        private IEnumerable<IOperation> DualSlide(int index, Vector2 start1, Vector2 end1, Vector2 start2,
                                                  Vector2 end2)
        {
            {
                var slider1 = new Slider();
                slider1.Start(new TaptitudeCircleSprite()
                {
                    Position = start1,
                    IsHiglightBeaconEnabled = false,
                    IsFlashingBeaconEnabled = false,
                }, index);
                slider1.Sprite.Label = "Slider-" + index;
                slider1.Sprite.Parent = TapArea;
                _sliders.Add(slider1);

                var slider2 = new Slider();
                slider2.Start(new TaptitudeCircleSprite()
                                  {
                                      Position = start2,
                                      IsHiglightBeaconEnabled = false,
                                      IsFlashingBeaconEnabled = false,
                                  }, index);
                // The second sprite is labelled index + 1, but both sliders start with the same
                // index.
                slider2.Sprite.Label = "Slider-" + (index + 1);
                slider2.Sprite.Parent = TapArea;
                _sliders.Add(slider2);

                // Both circles move at 200 units per second, so the longer path ends later. Each
                // slider is told it stopped as soon as its own move ends.
                var result = ParallelEnumerators(
                    slider1.Sprite.SlideTo(end1, (float)(end1 - start1).Length() / 200).Do(() => slider1.StoppedMoving()),
                    slider2.Sprite.SlideTo(end2, (float)(end2 - start2).Length() / 200).Do(() => slider2.StoppedMoving()));
                yield return result;
                // Sprites are removed only after both slides finish. The sliders then leave
                // _sliders, which CreateRandomLoot polls through IsEmpty.
                yield return slider1.RemoveSprite();
                yield return slider2.RemoveSprite();
                _sliders.Remove(slider1);
                _sliders.Remove(slider2);
            }
        }
#endif

#if REPEAT_OF_TapSlideScreen_MainGameAndTapSequence // TapSlideScreen.MainGameAndTapSequence.cs holds TapSequence (numbered circles tapped in order); this copy hands out to DoTap, which exists nowhere
        private IEnumerable<IOperation> TapSequence(int startIndex, List<Vector2> positions, float radius = 40, bool randomlyMove = false)
        {
            for (int i = 0; i < positions.Count; i++)
            {
                // pos cycles 0, 1, 2 across the positions.
                var pos = i % 3;
                // Every position except the last two uses the default flags. The last two go
                // through the switch, which sets flags for indexes 10 to 14 and uses the default
                // flags for other indexes.
                if(i < positions.Count - 2)
                {
                    DoTap(startIndex, radius, positions, randomlyMove, i, true, true, pos);
                }
                else
                {
                    switch(i)
                    {
                        case 10: DoTap(startIndex, radius, positions, randomlyMove, 10, true, false, pos);
                            break;
                        case 11: DoTap(startIndex, radius, positions, randomlyMove, 11, false, true, pos);
                            break;
                        case 12: DoTap(startIndex, radius, positions, randomlyMove, 12, true, false, pos);
                            break;
                        case 13: DoTap(startIndex, radius, positions, randomlyMove, 13, true, true, pos);
                            break;
                        case 14: DoTap(startIndex, radius, positions, randomlyMove, 14, true, true, pos);
                            break;
                        default: DoTap(startIndex, radius, positions, randomlyMove, i, true, true, pos);
                            break;
                    }
                }
            }
            yield break;
        }
#endif
        private IEnumerable<IOperation> TapLine(int startIndex, int count, Vector2 startPos, Vector2 delta)
        {
            for (int i = 0; i < count; i++)
            {
                yield return SubSequence(Tap(startIndex + i, startPos + (delta * i)));
            }
        }

#if REPEAT_OF_TapSlideScreen_Spawners // TapSlideScreen.Spawners.cs holds Tap (a numbered circle scored when touched); this copy uses TapArea, ScaleTimed and circle beacons, which exist nowhere
        private IEnumerable<IOperation> Tap(int index, Vector2 position, float radius = 40)
        {
            var target = new TaptitudeCircleSprite
            {
                Position = position,
                Radius = radius,
                IsHiglightBeaconEnabled = true,
            };
            // The position is clamped to x 16..360 and y 300..(TapArea height - 160) before it is
            // passed to AddScore, so the "+N" text starts inside that band even when the circle
            // sits elsewhere.
            position = Vector2.Clamp(position, new Vector2(16, 300), new Vector2(360, TapArea.Size.Y - 160));
            // The circle scales up from 0 to 1 over 0.3 s before its label, parent and click
            // handler are set.
            yield return (target.ScaleTimed(1, 0.3f).FromValue(0f));
            target.IsHiglightBeaconEnabled = false;
            target.IsFlashingBeaconCurrent = true;
            target.Label = "TaptitudeCircle-" + index;
            target.Parent = TapArea;
            // The score is added when the circle is clicked. The start time passed is
            // _elapsedTime itself, so timePassed in AddScore is zero and the bonus is 200.
            target.OnClick(e => AddScore(position, _elapsedTime, 2f));
        }
#endif

        private void AddScore(Vector2 position, float startTime, float bonusTime)
        {


            // Points decay with how long the touch took against bonusTime. Example: bonusTime 2
            // and 0.5 s passed gives timeLeft 1.5, scalar 0.75, bonus round(100 + 75) = 175.
            var timePassed = _elapsedTime - startTime;
            var timeLeft = bonusTime - timePassed;
            // The scalar is clamped to 0..1, so a touch is always worth between 100 and 200
            // points, even when more than bonusTime has passed.
            var timeScalar = Math.Max(0, Math.Min(1, timeLeft / bonusTime));
            var bonus = (float)Math.Round(100 + timeScalar * 100);
            // The round score grows at once, while Score only grows when the flying "+N" text
            // reaches the score sprite.
            _roundScore += bonus;
            var text = new TextSprite(ScoreSprite._text.Font)
                           {
                               Position = position,
                               HorizontalAlignment = TextHorizontalAlignment.Left,
                               VerticalAlignment = TextVerticalAlignment.Top,
                               Scale = new Vector2(0.5f),
                               Text = "+" + bonus
                           };
            BGLayer.SpriteManager.Root.Children.Add(text);
            var animation = new Vector2FromToAnimation(ClockManager)
                                {
                                    From = text.Position,
                                    To = ScoreSprite.Position + new Vector2(0,30),
                                    Duration = 1.0f,
                                    ProgressTransform = ProgressTransforms.Snake,
                                    Apply = v => text.Position = v
                                };
            animation.Start();
            // Score is added on arrival so the visible total changes as the text lands; the text
            // removes itself only if it still has a parent.
            animation.Complete += (s, e) =>
                                      {
                                          Score += bonus;
                                          if (text.Parent != null)
                                          {
                                              text.Parent.Children.Remove(text);
                                          }
                                      };
            
        }
    }
}
