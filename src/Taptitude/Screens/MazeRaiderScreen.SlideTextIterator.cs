/*
 * Runs one sliding text caption as a sequence of timed operations, with the class serving as both
 * the sequence and its own enumerator. The first MoveNext builds a text sprite placed off to one
 * side and adds it to the screen's text layer. It then yields three clock animations in turn:
 * slide in, drift and slide out. The integer state records which one was yielded last, and the
 * caller must finish each yielded operation before calling MoveNext again. Data.Condition is
 * checked again before each stage, and a false result skips every remaining stage. When the
 * sequence ends, by running out or by that skip, the sprite is removed from its parent.
 */
namespace Taptitude.Screens
{
    public partial class MazeRaiderScreen : TaptitudeGameScreen
    {
        private sealed partial class SlideTextIterator : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
        {
            /// <summary>
            /// Stage durations are a fifth, three fifths and a fifth of data.Duration, so their sum
            /// is Duration; Duration 5 gives 1, 3 and 1.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext()
            {
                // Holds the stage that comes next after a resume: 1 is drift, 2 is slide out and 3
                // is removal only.
                int stage;

                switch (state)
                {
                    case 0:
                        // The state is set to -1 before any work, so a call that comes in between
                        // stages returns false from the default case.
                        state = -1;
                        // The cached apply delegates are cleared, so each one binds to the new
                        // slideState created below.
                        applySlideIn = null;
                        applyDrift = null;
                        applySlideOut = null;

                        slideState = new Taptitude.Screens.MazeRaiderScreen.SlideTextState();
                        slideState.data = this.data;
                        // Right-aligned text starts 480 to the right of its target and
                        // left-aligned text starts 480 to the left, so the slide in arrives from
                        // that side.
                        entryOffset = 480f * ((!slideState.data.LeftAlign) ? 1 : -1);
                        Taptitude.Screens.MazeRaiderScreen.SlideTextState slide = slideState;
                        this.textSprite = new MiveNix.Graphics.TextSprite(this.screen.TaptitudeGame.ZoomUIFont);
                        this.textSprite.Position = new Microsoft.Xna.Framework.Vector2(slideState.data.Position.X + this.entryOffset, slideState.data.Position.Y);
                        this.textSprite.HorizontalAlignment = ((!slideState.data.LeftAlign) ? MiveNix.Graphics.TextHorizontalAlignment.Right : MiveNix.Graphics.TextHorizontalAlignment.Left);
                        this.textSprite.Text = slideState.data.Text;
                        this.textSprite.Scale = new Microsoft.Xna.Framework.Vector2(slideState.data.Scale);
                        // The shadow offset grows with scale; scale 2 gives a shadow of (6, 6).
                        this.textSprite.DropShadow = new Microsoft.Xna.Framework.Vector2(slideState.data.Scale) * 3f;
                        slide.textSprite = this.textSprite;
                        this.screen.TextLayer.SpriteManager.Root.Children.Add(slideState.textSprite);
                        // Min keeps the drift at 50 or more. A measured width of 400 at scale 1
                        // gives -100, so the text moves 100 inward. A width of 100 gives -25,
                        // which is raised to -50.
                        this.driftOffset = System.Math.Min(-slideState.textSprite.MeasureSize.X * slideState.data.Scale / 4f, -50f) * ((!slideState.data.LeftAlign) ? 1f : -1f);
                        // The exit moves 600 the other way from the entry, so the text leaves past
                        // the side opposite where it came in.
                        this.exitOffset = -600f * ((!slideState.data.LeftAlign) ? 1 : -1);
                        // When the condition fails here, stage becomes 1 and the same check runs
                        // again below, so Condition may be called several times in one MoveNext.
                        if (slideState.data.Condition == null || slideState.data.Condition())
                        {
                            this.slideInAnimation = new MiveNix.Animation.Vector2FromToAnimation(this.screen.ClockManager);
                            this.slideInAnimation.From = slideState.textSprite.Position;
                            this.slideInAnimation.To = new Microsoft.Xna.Framework.Vector2(slideState.data.Position.X, slideState.data.Position.Y);
                            this.slideInAnimation.Duration = (double)(slideState.data.Duration / 5f * 1f);
                            // Only slide in and slide out set a ProgressTransform: Accelerate on
                            // the way in and Decelerate on the way out.
                            this.slideInAnimation.ProgressTransform = MiveNix.Animation.ProgressTransforms.Accelerate(2f);
                            if (this.applySlideIn == null)
                            {
                                this.applySlideIn = new System.Action<Microsoft.Xna.Framework.Vector2>(slideState.ApplySlideInPosition);
                            }
                            this.slideInAnimation.Apply = this.applySlideIn;
                            this.current = MiveNix.BasicOps.RunClock(this.slideInAnimation);
                            state = 1;
                            return true;
                        }
                        stage = 1;
                        break;

                    // A resume after yielding slide in goes on to the drift stage.
                    case 1:
                        state = -1;
                        stage = 1;
                        break;

                    case 2:
                        state = -1;
                        stage = 2;
                        break;

                    case 3:
                        state = -1;
                        stage = 3;
                        break;

                    default:
                        return false;
                }

                if (stage <= 1 && (slideState.data.Condition == null || slideState.data.Condition()))
                {
                    this.driftAnimation = new MiveNix.Animation.Vector2FromToAnimation(this.screen.ClockManager);
                    // Each stage starts from the sprite's current position and not from a fixed
                    // point, so it continues from wherever the last stage left the sprite.
                    this.driftAnimation.From = slideState.textSprite.Position;
                    this.driftAnimation.To = new Microsoft.Xna.Framework.Vector2(slideState.data.Position.X + this.driftOffset, slideState.data.Position.Y);
                    this.driftAnimation.Duration = (double)(slideState.data.Duration / 5f * 3f);
                    if (this.applyDrift == null)
                    {
                        this.applyDrift = new System.Action<Microsoft.Xna.Framework.Vector2>(slideState.ApplyDriftPosition);
                    }
                    this.driftAnimation.Apply = this.applyDrift;
                    this.current = MiveNix.BasicOps.RunClock(this.driftAnimation);
                    state = 2;
                    return true;
                }

                if (stage <= 2 && (slideState.data.Condition == null || slideState.data.Condition()))
                {
                    this.slideOutAnimation = new MiveNix.Animation.Vector2FromToAnimation(this.screen.ClockManager);
                    this.slideOutAnimation.From = slideState.textSprite.Position;
                    this.slideOutAnimation.To = new Microsoft.Xna.Framework.Vector2(slideState.data.Position.X + this.exitOffset, slideState.data.Position.Y);
                    this.slideOutAnimation.Duration = (double)(slideState.data.Duration / 5f * 1f);
                    this.slideOutAnimation.ProgressTransform = MiveNix.Animation.ProgressTransforms.Decelerate(2f);
                    if (this.applySlideOut == null)
                    {
                        this.applySlideOut = new System.Action<Microsoft.Xna.Framework.Vector2>(slideState.ApplySlideOutPosition);
                    }
                    this.slideOutAnimation.Apply = this.applySlideOut;
                    this.current = MiveNix.BasicOps.RunClock(this.slideOutAnimation);
                    state = 3;
                    return true;
                }

                // The Parent check means the sprite is removed only if it is still attached.
                if (slideState.textSprite.Parent != null)
                {
                    slideState.textSprite.Parent.Children.Remove(slideState.textSprite);
                }
                return false;
            }

            /// <summary>
            /// Returns the operation from the latest MoveNext that returned true.
            /// </summary>
            MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
            {
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return current;
                }
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Collections.IEnumerator.Reset()
            {
                // The sequence can't be replayed; running the caption again takes a new instance.
                throw new System.NotSupportedException();
            }
            /// <summary>
            /// No cleanup happens here, and the sprite is removed only when MoveNext moves past the
            /// last stage.
            /// </summary>
            void System.IDisposable.Dispose()
            {
            }
            object System.Collections.IEnumerator.Current
            {
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return current;
                }
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            public SlideTextIterator(int state)
            {
                // The starting state is passed in; 0 makes the next MoveNext build the sprite and
                // start the slide in.
                this.state = state;
                initialThreadId = System.Environment.CurrentManagedThreadId;
            }
        };

    }
}
