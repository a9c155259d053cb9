namespace Taptitude.Screens {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Taptitude.Descriptors;
    using Taptitude.Sprites;
    using MiveNix;
    using MiveNix.Animation;
    using MiveNix.Audio;
    using MiveNix.Core;
    using MiveNix.Graphics;
    using MiveNix.Screens;
    using MiveNix.Util;
    using Microsoft.Xna.Framework.Input.Touch;
    using Taptitude.Upgrades;

    public partial class TapSlideScreen : TaptitudeGameScreen {
        public float _roundScore { get; set; }

        public TimeSpan _roundTime { get; set; }

        private void DoRemoveAnimation(Sprite sprite) {
            Vector2FromToAnimation animation = new Vector2FromToAnimation(ClockManager) {
                From = sprite.Scale,
                To = Vector2.Zero,
                Duration = 0.2,
                ProgressTransform = ProgressTransforms.Bounce,
                Apply = (v) => {
                    sprite.Scale = v;
                }
            };
            animation.Start();
            // The sprite is detached only after the shrink animation finishes. The parent check
            // covers a sprite that was already removed.
            animation.Complete += (e, a) => {
                if (sprite.Parent != null) {
                    sprite.Parent.Children.Remove(sprite);
                }
            };
        }

        private ScreenLayer MainLayer {
            get;
            set;
        }

        private ScreenLayer BGLayer {
            get;
            set;
        }
        
        public override void LoadLevel() {
            base.LoadLevel();
            this.BGLayer = this.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            this.MainLayer = this.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
        }

        public override void OnLoadComplete() {
            base.OnLoadComplete();
            this.Score = 0;
            this.IsScoreEnabled = true;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory) {
            base.ResetUpgrades(inventory);
        }

        public override void OnLootCollected(Loot loot) {
            base.OnLootCollected(loot);
            if(!this.IsComplete) {
                if(loot is CoinLoot) {
                    this.BonusCoins += 1;
                } else if(loot is DollarLoot) {
                    this.BonusCoins += 5;
                } else if(loot is DollarStackLoot) {
                    this.BonusCoins += 25;
                } else if(loot is DiamondLoot) {
                    this.BonusCoins += 100;
                } else if(loot is UpgradeLoot) {
                    this.CollectUpgradeReward(loot as UpgradeLoot);
                }
            }
        }

        protected override void OnActivated() {
            base.OnActivated();
            this.ExecuteSequence(this.DoGame());
        }

        private IEnumerable<IOperation> DoGame() {
            // The scoring tap rounds (RoundSequence) run first, until their clock runs out.
            yield return BasicOps.Race(new[] { BasicOps.SubSequence(RoundSequence()), BasicOps.WaitUntil(this.IsTimeUp) });
            RoundInfo[] rounds = new RoundInfo[] {
                new RoundInfo() {
                    Name = "round1",
                    Seconds = 30,
                    Sliders = new RoundInfo.SliderInfo[] {
                        new RoundInfo.SliderInfo() {
                            Desc = "WALK",
                            Start = new Vector2(40, 120),
                            End = new Vector2(440, 120)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "RUN",
                            Start = new Vector2(40, 200),
                            End = new Vector2(440, 200)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "SLEEP",
                            Start = new Vector2(40, 280),
                            End = new Vector2(440, 280)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "LIE",
                            Start = new Vector2(40, 360),
                            End = new Vector2(440, 360)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "TELL TALES",
                            Start = new Vector2(40, 440),
                            End = new Vector2(440, 440)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "BET",
                            Start = new Vector2(40, 520),
                            End = new Vector2(440, 520)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "FIGHT",
                            Start = new Vector2(40, 600),
                            End = new Vector2(440, 600)
                        }
                    }
                },
                new RoundInfo() {
                    Name = "round2",
                    Seconds = 30,
                    Sliders = new RoundInfo.SliderInfo[] {
                        new RoundInfo.SliderInfo() {
                            Desc = "WALK",
                            Start = new Vector2(240, 120),
                            End = new Vector2(40, 120)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "RUN",
                            Start = new Vector2(240, 200),
                            End = new Vector2(40, 200)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "SLEEP",
                            Start = new Vector2(240, 280),
                            End = new Vector2(40, 280)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "LIE",
                            Start = new Vector2(240, 360),
                            End = new Vector2(40, 360)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "TELL TALES",
                            Start = new Vector2(240, 440),
                            End = new Vector2(40, 440)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "BET",
                            Start = new Vector2(240, 520),
                            End = new Vector2(40, 520)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "FIGHT",
                            Start = new Vector2(240, 600),
                            End = new Vector2(40, 600)
                        }
                    }
                },
                new RoundInfo() {
                    Name = "round2",
                    Seconds = 30,
                    Sliders = new RoundInfo.SliderInfo[] {
                        new RoundInfo.SliderInfo() {
                            Desc = "WALK",
                            Start = new Vector2(40, 120),
                            End = new Vector2(440, 120)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "RUN",
                            Start = new Vector2(40, 200),
                            End = new Vector2(440, 200)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "SLEEP",
                            Start = new Vector2(40, 280),
                            End = new Vector2(440, 280)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "LIE",
                            Start = new Vector2(40, 360),
                            End = new Vector2(440, 360)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "TELL TALES",
                            Start = new Vector2(40, 440),
                            End = new Vector2(440, 440)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "BET",
                            Start = new Vector2(40, 520),
                            End = new Vector2(440, 520)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "FIGHT",
                            Start = new Vector2(40, 600),
                            End = new Vector2(440, 600)
                        }
                    }
                },
                new RoundInfo() {
                    Name = "round2",
                    Seconds = 30,
                    Sliders = new RoundInfo.SliderInfo[] {
                        new RoundInfo.SliderInfo() {
                            Desc = "WALK",
                            Start = new Vector2(240, 120),
                            End = new Vector2(40, 120)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "RUN",
                            Start = new Vector2(240, 200),
                            End = new Vector2(40, 200)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "SLEEP",
                            Start = new Vector2(240, 280),
                            End = new Vector2(40, 280)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "LIE",
                            Start = new Vector2(240, 360),
                            End = new Vector2(40, 360)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "TELL TALES",
                            Start = new Vector2(240, 440),
                            End = new Vector2(40, 440)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "BET",
                            Start = new Vector2(240, 520),
                            End = new Vector2(40, 520)
                        },
                        new RoundInfo.SliderInfo() {
                            Desc = "FIGHT",
                            Start = new Vector2(240, 600),
                            End = new Vector2(40, 600)
                        }
                    }
                }
            };

            for(int i = 0; i < rounds.Length; ++i) {
                RoundInfo info = rounds[i];
                
                this.ReasonText.Text = info.Name;
                var slideInText = new TextSprite(this.Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("fonts\\TaptitudeMedium")) {
                    Color = Color.White,
                    Text = "Slide the circles!"
                };
                this.DoAddAnimation(slideInText);
                this.MainLayer.SpriteManager.Root.Children.Add(slideInText);

                DoAddCircleStartup(info.Name);
                yield return this.Wait(2f);

                slideInText.Text = "GO!";
                // The "GO!" text is removed half a second later, without blocking the sequence.
                this.ExecuteSequence(new[] { this.Wait(0.5f), BasicOps.Action(() => {
                    this.MainLayer.SpriteManager.Root.Children.Remove(slideInText);
                }) });

                // Sliders from the previous round are dropped from the list before new ones are
                // built. Each Slider adds itself to _sliders in its own constructor, so the result
                // of new is not kept.
                _sliders.ToList().ForEach(slider => slider.Remove());
                _sliders.Clear();
                // The clock is reset to the round's length before the sliders exist, so IsTimeUp
                // does not see the time left over from the previous round.
                _timeLeft = TimeSpan.FromSeconds(info.Seconds);
                foreach (var sliderInfo in info.Sliders) {
                    new Slider(this, sliderInfo.Desc, sliderInfo.Start, sliderInfo.End);
                }
                // Turns on the countdown and waits until the time runs out. countingTime is never
                // set back to false here, so the clock keeps counting during later rounds and
                // windows.
                yield return BasicOps.SubSequence(new[] {
                    BasicOps.Action(() => countingTime = true),
                    BasicOps.WaitUntil(
                        this.IsTimeUp
                    )}
                );
                // Locking freezes each circle's progress, so the completion count below reflects
                // where the circles stood when time expired.
                _sliders.ForEach(slider => slider.Lock());

                // see how many are slid all the way
                int finishedCount = _sliders.Count(s => s.IsComplete);
                int totalCount = _sliders.Count;
                bool complete = finishedCount == totalCount;

                // Finishing every slider in any round ends the game at once. Only a failure in the
                // last round leads to a window.
                if(complete) {
                    // player is done
                    break;
                } else {
#if NOT_BUILT_TapSlide // the fail/win windows of another framework (ResultIcon, HasAnyCoins, DoHasCompleteActivityAchievement, ActivityAchievement, TaptitudeMinigameWinType, TaptitudeResultsWindow, DoShowWindow, DoShowWinWindow) exist nowhere; the level ends through OnLevelComplete below
                    ResultIcon.Cell = 0;
                    if(i + 1 == rounds.Length) {
                        // failed
                        TaptitudeMinigameWinType winType;
                        // The fail window is shown when there are no coins, or when the
                        // achievement check succeeds. Otherwise the win window is shown using the
                        // winType that the check produced.
                        if(!this.HasAnyCoins || this.DoHasCompleteActivityAchievement(ActivityAchievement.TapToBoast, finishedCount, out winType)) {
                            // show fail window
                            var window = new TaptitudeResultsWindow(this) {
                                Text = finishedCount == 0 ? "You slid only, " + finishedCount.ToString() + " out of " + totalCount.ToString() : "You slid only " + finishedCount.ToString() + " out of " + totalCount.ToString()
                            };
                            yield return this.DoShowWindow(window);
                        } else {
                            yield return this.DoShowWinWindow(winType);
                            break;
                        }
                    }
#endif
                }
            }
            // The level ends (score, rewards, results) once every round has run or a round is done.
            this.OnLevelComplete();
        }

        public override void UpdateScore() {
        }

        protected override void OnTouchBegin(int id, Vector2 position) {
            base.OnTouchBegin(id, position);
            if (!IsPaused && !IsComplete) {
                _touchBegins[id] = position;
                _touchLocations[id] = position;

                foreach (var slider in _sliders) {
                    slider.OnTouchBegin(id, position);
                }
            }
        }

        private class Slider {
            TapSlideScreen _screen;

            const float trackRadius = 48;

            Sprite[] _arrows = new Sprite[3];
            Vector2 _start;
            Vector2 _end;
            TaptitudeCircleSprite _circle;

            int _captureId = -1;

            bool _isLocked;
            Sprite _track;
            NineGridSprite _background;

            public Slider(TapSlideScreen screen, string text, Vector2 start, Vector2 end) {
                _screen = screen;
                _start = start;
                _end = end;

                _circle = new TaptitudeCircleSprite(screen.Content) {
                    Text = text,
                    Radius = 40,
                    StrokeThickness = 3,
                    Position = start
                };

                Vector2 track = end - start;
                track.Normalize();

                float unit = MathUtil.UnitVectorToRotation(track);
                _track = new Sprite() { Position = start, Rotation = unit };
                screen.MainLayer.SpriteManager.Root.Children.Add(_track);

                // The background starts as a circle of trackRadius around the track's origin.
                // DoAddTrack then widens it to cover the full track length plus both end caps.
                _background = new NineGridSprite(screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/borderRound85x85"), new Thickness(47)) {
                    Position = new Vector2(-trackRadius),
                    Height = trackRadius * 2,
                    Width = trackRadius * 2,
                };
                _track.Children.Add(_background);

                for (int i = 0; i < 3; i++) {
                    _arrows[i] = new FrameSprite(
                        new Frame(screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("PageArrow"),
                        new Vector2(13, 32),
                        Microsoft.Xna.Framework.Graphics.SpriteEffects.None)
                    ) {
                        // The three arrows sit at 1/4, 2/4 and 3/4 of the way from start to end.
                        // For example, on the track from 40 to 440 they are at x = 140, 240 and
                        // 340.
                        Position = start + (end - start) / 4 * (i + 1),
                        Rotation = unit,
                        Color = Color.Black
                    };
                    screen.MainLayer.SpriteManager.Root.Children.Add(_arrows[i]);
                }

                screen.MainLayer.SpriteManager.Root.Children.Add(_circle);

                DoAddTrack();
                _screen.DoAddAnimation(_circle);
                _screen._sliders.Add(this);
            }

            private void DoAddTrack() {
                // The target width is two radii plus the track length. For a 400-pixel track that
                // is 96 + 400 = 496.
                var widthGrow = new FloatFromToAnimation(_screen.ClockManager) {
                    From = _background.Width,
                    To = trackRadius * 2 + (_end - _start).Length(),
                    Duration = 0.2,
                    ProgressTransform = ProgressTransforms.Decelerate(2),
                    Apply = (v) => {
                        _background.Width = v;
                    }
                };
                widthGrow.Start();
                for (int i = 0; i < 3; i++) {
                    int index = i;
                    var colorFlash = new ColorFromToAnimation(_screen.ClockManager) {
                        From = _arrows[i].Color,
                        To = Color.Black,
                        Duration = 0.1,
                        BeginOffset = 0.05 * i,
                        Apply = (v) => {
                            _arrows[index].Color = v;
                        }
                    };
                    colorFlash.Start();
                }
            }

            private void DoRemoveTrack() {
                var widthGrow = new FloatFromToAnimation(_screen.ClockManager) {
                    From = _background.Width,
                    To = _background.Height,
                    Duration = 0.2,
                    ProgressTransform = ProgressTransforms.Decelerate(2),
                    Apply = (v) => {
                        _background.Width = v;
                    }
                };
                widthGrow.Start();

                // The background moves forward by the extra width while shrinking, so it closes
                // toward the far end of the track.
                var moveBack = new Vector2FromToAnimation(_screen.ClockManager) {
                    From = _background.Position,
                    To = _background.Position + new Vector2(_background.Width - _background.Height, 0),
                    Duration = 0.2,
                    ProgressTransform = ProgressTransforms.Decelerate(2),
                    Apply = (v) => {
                        _background.Position = v;
                    }
                };
                moveBack.Start();

                for (int i = 0; i < 3; i++) {
                    int index = i;
                    var colorFlash = new ColorFromToAnimation(_screen.ClockManager) {
                        From = _arrows[i].Color,
                        To = Color.Transparent,
                        Duration = 0.1,
                        BeginOffset = 0.05 * i,
                        Apply = (v) => {
                            _arrows[index].Color = v;
                        }
                    };
                    colorFlash.Start();
                }

                // The background and arrows are detached only after the width animation ends, so
                // the shrink stays visible.
                widthGrow.Complete += (e, a) => {
                    if (_background.Parent != null) {
                        _background.Parent.Children.Remove(_background);
                    }
                    for (int i = 0; i < 3; i++) {
                        if (_arrows[i].Parent != null) {
                            _arrows[i].Parent.Children.Remove(_arrows[i]);
                        }
                    }
                };
            }

            public bool IsComplete { get; private set; }

            public Vector2 Position { get { return _circle.Position; } }

            /// <summary>Moves the circle to the track point nearest to point.</summary>
            public void SnapTo(Vector2 point) {
                Progress = GetProgressFromPoint(point);
            }

            public float Progress {
                get {
                    return GetProgressFromPoint(_circle.Position);
                }
                // Once the slider is locked, writes are ignored, so IsComplete and the circle's
                // position stay fixed at the moment the round's time ran out. Completion means
                // reaching 1. Each arrow turns white once progress passes its own quarter mark
                // (0.25, 0.5 or 0.75).
                set {
                    if (!_isLocked) {
                        IsComplete = value >= 1;

                        _circle.Position = _start + value * (_end - _start);
                        for (int i = 0; i < 3; i++) {
                            _arrows[i].Color = value > .25f * (i + 1) ? Color.White : Color.Black;
                        }
                    }
                }
            }

            /// <summary>
            /// Projects the point onto the track and divides by the track length, so the start maps
            /// to 0 and the end to 1, clamped to [0, 1]. For a track from (40,120) to (440,120),
            /// the point (240,150) gives 200/400 = 0.5. A track whose start equals its end has zero
            /// length and would divide by zero.
            /// </summary>
            public float GetProgressFromPoint(Vector2 point) {
                Vector2 unit = _end - _start;
                float length = unit.Length();
                unit /= length;

                Vector2 touch = point - _start;
                float proj = Vector2.Dot(unit, touch) / length;

                return Math.Max(0, Math.Min(1, proj));
            }

            /// <summary>
            /// With no finger on the circle, progress shrinks by 20% each update, so a released
            /// circle slides back toward the start: 1.0, then 0.8, then 0.64. This runs every
            /// frame, so how fast it returns depends on the frame rate.
            /// </summary>
            public void OnUpdate() {
                if(_captureId == -1) {
                    Progress *= 0.8f;
                }
            }

            public void OnTouchBegin(int id, Vector2 position) {
                if (_captureId == -1) {
                    // A touch can only grab a circle if it lands within the circle's radius and is
                    // not already holding another circle. The screen-wide _touchCaptures set stops
                    // one finger from dragging two circles at once.
                    if ((position - _circle.Position).Length() <= _circle.Radius && !_screen._touchCaptures.Contains(id)) {
                        _captureId = id;
                        _screen._touchCaptures.Add(id);
                    }
                }
            }

            /// <summary>
            /// A finger that is already down can pick up a circle by sliding onto it, not only by
            /// starting on it. Capture is checked before the progress update, so the move that
            /// captures the circle also moves it.
            /// </summary>
            public void OnTouchMove(int id, Vector2 position) {
                if (_captureId == -1) {
                    if ((position - _circle.Position).Length() <= _circle.Radius && !_screen._touchCaptures.Contains(id)) {
                        _captureId = id;
                        _screen._touchCaptures.Add(id);
                    }
                }

                if (_captureId == id) {
                    Progress = GetProgressFromPoint(position);
                }
            }

            public void OnTouchEnd(int id, Vector2 position) {
                if (id == _captureId) {
                    _captureId = -1;
                }
            }

            public void OnTouchClear() {
                _captureId = -1;
            }

            internal void Lock() {
                _isLocked = true;
            }

            /// <summary>
            /// The slider is removed from the screen's list right away, so it gets no further touch
            /// or update calls while its removal animations play.
            /// </summary>
            internal void Remove() {
                ServiceCache<SoundManager>.Get(_screen.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
                _screen._sliders.Remove(this);
                _screen.DoRemoveAnimation(_circle);
                DoRemoveTrack();
            }
        }

        protected override void OnTouchMove(int id, Vector2 position) {
            base.OnTouchMove(id, position);
            if (!IsPaused && !IsComplete) {
                // If this id has no recorded location, the move is treated as starting where it
                // ends, so it becomes a single zero-length step.
                Vector2 last = position;
                if (_touchLocations.ContainsKey(id)) {
                    last = _touchLocations[id];
                    _touchLocations[id] = position;
                }

                Vector2 movement = position - last;
                float length = movement.Length();
                const float MIN_MOVEMENT = 40;

                // Long moves are split into steps of at most 40 pixels, so a fast swipe still
                // passes over a circle it crosses and can capture it. For example, a 100-pixel
                // move gives ceil(100/40) = 3 steps of about 33 pixels. A zero-length move still
                // runs once, because of the Math.Max.
                int divs = Math.Max(1, (int)Math.Ceiling(length / MIN_MOVEMENT));
                movement /= divs;

                for (int i = 0; i < divs; i++) {
                    position = last + movement * (i + 1);
                    foreach (var slider in _sliders) {
                        slider.OnTouchMove(id, position);
                    }
                }
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position) {
            base.OnTouchEnd(id, position);

            // The last location is dropped even while paused or complete, so a later touch that
            // reuses this id does not split its moves from a stale point.
            if (_touchLocations.ContainsKey(id)) {
                _touchLocations.Remove(id);
            }

            if (!IsPaused && !IsComplete) {
                _touchEnds[id] = position;

                // The capture is released here at the screen level. Each slider clears only its
                // own _captureId in OnTouchEnd.
                if (_touchCaptures.Contains(id)) {
                    _touchCaptures.Remove(id);
                }

                foreach (var slider in _sliders) {
                    slider.OnTouchEnd(id, position);
                }
            }
        }

        protected override void OnUpdate(GameEngineTime time) {
            base.OnUpdate(time);

            // The displayed time never goes below zero, even when _timeLeft overshoots it on the
            // last frame.
            if(countingTime) {
                _timeLeft -= time.ElapsedGameTime;
                ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0d, _timeLeft.TotalMilliseconds));
            }

            // Sliders update only while the game is running. Once it is complete, particles are
            // spawned over an area 480 by 800 around the camera.
            if (!IsPaused && !IsComplete) {
                if (countingTime) {
                    this._roundTime = this._roundTime + time.ElapsedGameTime;
                }
                _elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;
                foreach (var slider in this._sliders) {
                    slider.OnUpdate();
                }
            } else if(IsComplete) {
                BasicCamera cam = MainLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;
                for(int i = 0; i < 5; i++) {
                    AddParticle(MainLayer, MathUtil.RandomVector2(
                        new Vector2(cam.DesiredPosition.X - 240, cam.DesiredPosition.Y - 400),
                        new Vector2(cam.DesiredPosition.X + 240, cam.DesiredPosition.Y + 400)
                    ), Theme.ParticleColor);
                }
            }

            // The begin and end touch records are only meant to last for a single frame.
            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        /// <summary>
        /// When the app is deactivated, all touch state is dropped and every slider lets go.
        /// Touch-end events may not arrive in that case, and a stuck capture would stop a circle
        /// from ever sliding back.
        /// </summary>
        public override void OnPhoneDeactivated() {
            base.OnPhoneDeactivated();
            _touchBegins.Clear();
            _touchEnds.Clear();

            _touchCaptures.Clear();
            _touchLocations.Clear();

            foreach (var slider in _sliders) {
                slider.OnTouchClear();
            }
        }

        /// <summary>
        /// The parameter is ignored. The condition is based only on the time that remains.
        /// </summary>
        private bool IsTimeUp(float t) {
            return _timeLeft <= TimeSpan.Zero;
        }
    }
}
