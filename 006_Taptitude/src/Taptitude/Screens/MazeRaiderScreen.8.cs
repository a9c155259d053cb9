namespace Taptitude.Screens
{
    public partial class MazeRaiderScreen : TaptitudeGameScreen
    {
        private sealed partial class aaz : System.Collections.Generic.IEnumerable<MiveNix.IOperation>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<MiveNix.IOperation>, System.Collections.IEnumerator, System.IDisposable
        {
            /// <summary>
            /// Resumes the three-phase caption sequence; state 0 sets up the sprite, states 1 to 3
            /// resume after each phase's clock operation. Returning true hands Current to the
            /// caller to run; returning false ends the sequence.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext()
            {
                int stage;

                switch (hmn)
                {
                    case 0:
                        hmn = -1;
                        hmy = null;
                        hmz = null;
                        hna = null;

                        hnb = new Taptitude.Screens.MazeRaiderScreen.aay();
                        hnb.data = this.data;
                        // Start 480 units off to the right of the target, or to the left when
                        // LeftAlign is set, so the text enters from the side it is anchored to.
                        hmr = 480f * ((!hnb.data.LeftAlign) ? 1 : -1);
                        Taptitude.Screens.MazeRaiderScreen.aay slide = hnb;
                        this.hmx = new MiveNix.Graphics.TextSprite(this.hmp.TaptitudeGame.ZoomUIFont);
                        this.hmx.Position = new Microsoft.Xna.Framework.Vector2(hnb.data.Position.X + this.hmr, hnb.data.Position.Y);
                        this.hmx.HorizontalAlignment = ((!hnb.data.LeftAlign) ? MiveNix.Graphics.TextHorizontalAlignment.Right : MiveNix.Graphics.TextHorizontalAlignment.Left);
                        this.hmx.Text = hnb.data.Text;
                        this.hmx.Scale = new Microsoft.Xna.Framework.Vector2(hnb.data.Scale);
                        this.hmx.DropShadow = new Microsoft.Xna.Framework.Vector2(hnb.data.Scale) * 3f;
                        slide.textSprite = this.hmx;
                        this.hmp.TextLayer.SpriteManager.Root.Children.Add(hnb.textSprite);
                        // Drift offset is a quarter of the scaled text width, but at least 50
                        // units. With a 400-wide text at scale 1 this gives -100, moving
                        // right-aligned text left and left-aligned text right.
                        this.hms = System.Math.Min(-hnb.textSprite.MeasureSize.X * hnb.data.Scale / 4f, -50f) * ((!hnb.data.LeftAlign) ? 1f : -1f);
                        // Exit target lies 600 units past the anchor, beyond the 480 entry offset,
                        // so the text leaves the screen on the far side.
                        this.hmt = -600f * ((!hnb.data.LeftAlign) ? 1 : -1);
                        // Each phase runs only while Condition is null or returns true; a false
                        // result skips to the next check.
                        if (hnb.data.Condition == null || hnb.data.Condition())
                        {
                            this.hmu = new MiveNix.Animation.Vector2FromToAnimation(this.hmp.ClockManager);
                            this.hmu.From = hnb.textSprite.Position;
                            this.hmu.To = new Microsoft.Xna.Framework.Vector2(hnb.data.Position.X, hnb.data.Position.Y);
                            // Duration is split 1:3:1 between slide-in, drift and slide-out, so
                            // the three phases together take the full Duration.
                            this.hmu.Duration = (double)(hnb.data.Duration / 5f * 1f);
                            this.hmu.ProgressTransform = MiveNix.Animation.ProgressTransforms.Accelerate(2f);
                            if (this.hmy == null)
                            {
                                this.hmy = new System.Action<Microsoft.Xna.Framework.Vector2>(hnb.hmj);
                            }
                            this.hmu.Apply = this.hmy;
                            this.hmm = MiveNix.BasicOps.RunClock(this.hmu);
                            hmn = 1;
                            return true;
                        }
                        // When the slide-in is skipped, fall through to the drift check as if
                        // resuming from state 1.
                        stage = 1;
                        break;

                    case 1:
                        // State is set to -1 while running so a reentrant call cannot replay the
                        // same phase.
                        hmn = -1;
                        stage = 1;
                        break;

                    case 2:
                        hmn = -1;
                        stage = 2;
                        break;

                    case 3:
                        hmn = -1;
                        stage = 3;
                        break;

                    default:
                        return false;
                }

                // Stage limits which checks apply: resuming from state 2 skips the drift, from
                // state 3 skips every phase and goes straight to removal.
                if (stage <= 1 && (hnb.data.Condition == null || hnb.data.Condition()))
                {
                    this.hmv = new MiveNix.Animation.Vector2FromToAnimation(this.hmp.ClockManager);
                    // Each phase starts from the sprite's current position, so a skipped earlier
                    // phase leaves no jump.
                    this.hmv.From = hnb.textSprite.Position;
                    this.hmv.To = new Microsoft.Xna.Framework.Vector2(hnb.data.Position.X + this.hms, hnb.data.Position.Y);
                    this.hmv.Duration = (double)(hnb.data.Duration / 5f * 3f);
                    if (this.hmz == null)
                    {
                        this.hmz = new System.Action<Microsoft.Xna.Framework.Vector2>(hnb.hmk);
                    }
                    this.hmv.Apply = this.hmz;
                    this.hmm = MiveNix.BasicOps.RunClock(this.hmv);
                    hmn = 2;
                    return true;
                }

                if (stage <= 2 && (hnb.data.Condition == null || hnb.data.Condition()))
                {
                    this.hmw = new MiveNix.Animation.Vector2FromToAnimation(this.hmp.ClockManager);
                    this.hmw.From = hnb.textSprite.Position;
                    this.hmw.To = new Microsoft.Xna.Framework.Vector2(hnb.data.Position.X + this.hmt, hnb.data.Position.Y);
                    this.hmw.Duration = (double)(hnb.data.Duration / 5f * 1f);
                    this.hmw.ProgressTransform = MiveNix.Animation.ProgressTransforms.Decelerate(2f);
                    if (this.hna == null)
                    {
                        this.hna = new System.Action<Microsoft.Xna.Framework.Vector2>(hnb.hml);
                    }
                    this.hmw.Apply = this.hna;
                    this.hmm = MiveNix.BasicOps.RunClock(this.hmw);
                    hmn = 3;
                    return true;
                }

                // Runs once every enabled phase is done or skipped; the sprite is detached only if
                // it is still attached.
                if (hnb.textSprite.Parent != null)
                {
                    hnb.textSprite.Parent.Children.Remove(hnb.textSprite);
                }
                return false;
            }

            MiveNix.IOperation System.Collections.Generic.IEnumerator<MiveNix.IOperation>.Current
            {
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return hmm;
                }
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            void System.Collections.IEnumerator.Reset()
            {
                // The sequence cannot be restarted.
                throw new System.NotSupportedException();
            }
            void System.IDisposable.Dispose()
            {
            }
            object System.Collections.IEnumerator.Current
            {
                [System.Diagnostics.DebuggerHiddenAttribute]
                get
                {
                    return hmm;
                }
            }
            [System.Diagnostics.DebuggerHiddenAttribute]
            public aaz(int state)
            {
                hmn = state;
                // Records the creating thread.
                hmo = System.Environment.CurrentManagedThreadId;
            }
        };

    }
}
