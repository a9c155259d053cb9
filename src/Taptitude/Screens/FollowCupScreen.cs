/*
 * Runs a cup-shuffle game as one coroutine loop. Each round, loot slides in under three raised
 * cups, the cups come down over it, and a run of randomly chosen swap, slide, rotate and fake-swap
 * moves reorders them before the player taps one. FollowCups yields the operations built by the
 * raise/lower, enter/exit-loot and shuffle helpers, while OnTap records the tapped slot and
 * OnUpdate drains a timed bonus and applies the slow-motion time scale. Every real shuffle ends in
 * SwapCups, so array index i again means whatever rests at slot i and _winningLoot follows the
 * diamond. A correct pick pays coins and makes the next round longer and quicker, and a wrong pick
 * completes the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Animation;
using MiveNix.Graphics;
using Taptitude.Sprites;
using MiveNix.Layout;
using MiveNix.Util;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Screens;
using Taptitude.Upgrades;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
    /// <summary>
    /// Slots 0, 1 and 2 run left to right along one row, and every per-cup array below is indexed
    /// by slot.
    /// </summary>
    public class FollowCupScreen : TaptitudeGameScreen
    {
        private int mode;

        /// <summary>
        /// All three layers share the overlay layer's camera manager; EnterLoot clears and rebuilds
        /// the children of _lootLayer every round.
        /// </summary>
        private ScreenLayer _bonusLayer;
        private ScreenLayer _cupLayer;
        private ScreenLayer _lootLayer;

        /// <summary>
        /// Shows the draining bonus as "+N"; it is hidden by setting its colour to Transparent
        /// rather than by removing it.
        /// </summary>
        private TextSprite _bonusSprite;

        /// <summary>
        /// Indexed by slot, not by cup identity: after each shuffle SwapCups reorders the entries
        /// so _cups[i] is the sprite resting at _cupPositions[i], which lets OnTap, LowerCups and
        /// ShowLoot use the index directly.
        /// </summary>
        private FrameSprite[] _cups = new FrameSprite[3];
        /// <summary>
        /// Swapped in step with _cups, so _loot[i] stays the prize under _cups[i]. The entries stay
        /// null until the first EnterLoot fills them, so HideLoot and ShowLoot must not run before
        /// that.
        /// </summary>
        private Sprite[] _loot = new Sprite[3];
        /// <summary>
        /// Resting points of slots 0 to 2, 160 px apart. A raised cup sits 75 px above its point,
        /// and loot sits 20 px below it.
        /// </summary>
        private Vector2[] _cupPositions = new Vector2[] { new Vector2(80, 400), new Vector2(240, 400), new Vector2(400, 400) };

        /// <summary>
        /// Set to 100 by ShowBonus. While _bonusCounting is set, OnUpdate lowers it by 100 per
        /// scaled second, so at normal speed it reaches 0 after about one second.
        /// </summary>
        private float _bonus;
        private bool _bonusCounting;
        /// <summary>
        /// Slot from 0 to 2 that currently holds the diamond; chosen in EnterLoot and remapped by
        /// SwapCups whenever two slots exchange contents.
        /// </summary>
        private int _winningLoot;
        /// <summary>
        /// A value of -1 means no cup has been tapped. WaitForCupSelection resets it, and OnTap
        /// writes the slot of the tapped cup.
        /// </summary>
        private int _selectedCup;
        /// <summary>
        /// While this is set, OnUpdate scales elapsed time to 0.25 and counts _slowMotionDuration
        /// down to zero.
        /// </summary>
        private bool _slowMotionOn;
        private TimeSpan _slowMotionDuration;

        /// <summary>
        /// Shows the upgrade HUD as a vertical, bottom-aligned strip with its inventory enabled.
        /// </summary>
        public FollowCupScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Left margin of 10 and a top margin 30 below the default HUD top.
        /// </summary>
        protected override void SetUpgradeHudMargin()
        {
            UpgradeHud.Margin = new Thickness(10f, GetDefaultHudTopMargin() + 30, 0f, 0f);
        }

        /// <summary>
        /// The base handler always runs first. Slow motion starts only when none is active and one
        /// SlowMo upgrade can be consumed for this level, so selecting it again during the 2.5
        /// seconds spends nothing.
        /// </summary>
        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);

            if (!_slowMotionOn && upgrade.SerializeName == "SlowMo")
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    _slowMotionOn = true;
                    _slowMotionDuration = TimeSpan.FromSeconds(2.5);
                }
            }
        }
        /// <summary>
        /// Diamond loot adds 100 bonus coins and upgrade loot goes to CollectUpgradeReward; any
        /// other loot type gets only the base handling.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (loot is DiamondLoot)
            {
                BonusCoins += 100;
            }
            else if (loot is UpgradeLoot)
            {
                CollectUpgradeReward(loot as UpgradeLoot);
            }
        }
        /// <summary>
        /// Layers are added in the order bonus, cups, loot. All three cups share one Frame made
        /// from a single loaded texture and start at their resting slots.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            _bonusLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            _bonusSprite = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                HorizontalAlignment = TextHorizontalAlignment.Left
            };

            _bonusLayer.SpriteManager.Root.Children.Add(_bonusSprite);

            _cupLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            var cupFrame = new Frame(Content.Load<Texture2D>("Images\\cup"));

            // Cups are added in slot order, which is also the first child order that
            // MoveCupToFront later changes.
            for (int i = 0; i < 3; i++)
            {
                _cups[i] = new FrameSprite(cupFrame) { Position = _cupPositions[i] };
                _cupLayer.SpriteManager.Root.Children.Add(_cups[i]);
            }

            _lootLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
        }

        /// <summary>
        /// Starts the round coroutine every time the screen is activated.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            ExecuteSequence(FollowCups());
        }

        /// <summary>
        /// Hit-tests cups in slot order and keeps the first hit. A tap that misses every cup leaves
        /// _selectedCup unchanged. Every tap is passed on to the base handler afterwards.
        /// </summary>
        protected override void OnTap(Vector2 position, TimeSpan timeStamp)
        {
            for (int i = 0; i < 3; i++)
                if (_cups[i].HitTestPoint(position) != null)
                {
                    _selectedCup = i;
                    break;
                }
            base.OnTap(position, timeStamp);
        }

        /// <summary>
        /// Statements between yields run only when the enumerator is advanced again, so state
        /// changes such as resetting the bonus or reading the selection happen in order with the
        /// animations around them.
        /// </summary>
        private IEnumerable<IOperation> FollowCups()
        {
            // Difficulty state that grows with each correct pick. freePlays is how many leading
            // entries of animations can be drawn, animationSequenceLength is the number of moves
            // per round, tempo is the base move time in seconds, and ghostLatency is the base
            // pause after a move.
            int freePlays = 4;
            int animationSequenceLength = 5;
            float tempo = 0.4f;
            float ghostLatency = 0.4f;
            // Twenty-two moves in all. The first four are the adjacent swaps, so early rounds use
            // only those; as freePlays rises, the rest open two at a time in list order.
            var animations = new Func<float, IEnumerable<IOperation>>[]
                {
                    Swap0Over1, Swap1Over2, Swap1Over0, Swap2Over1, Swap0Over2, Swap2Over0,
                    Slide0Over12, Slide0Under12, Slide2Over01, Slide2Under01,
                    Rotate0InFrontOf1, Rotate1InFrontOf2, Rotate1InFrontOf0, Rotate2InFrontOf1, Rotate0InFrontOf2, Rotate2InFrontOf0,
                    FakeSwap0Over1, FakeSwap1Over2, FakeSwap1Over0, FakeSwap2Over1, FakeSwap0Over2, FakeSwap2Over0,
                };

            // The cups start at rest, so they are raised once here. LowerCups in every round
            // animates down from the raised pose.
            yield return RaiseCups();

            // Kept across moves and rounds; while it is positive, the next moves are forced to be
            // quick ones.
            int countdown = 0;
            while (true)
            {
                // Picks the winning slot and slides the loot in under the raised cups.
                yield return BasicOps.SubSequence(EnterLoot());
                yield return LowerCups();

                // The loot turns transparent only after the cups have covered it, and it stays
                // hidden through the shuffle.
                HideLoot();
                yield return BasicOps.Wait(0.75f);

                for (int i = 0; i < animationSequenceLength; ++i)
                {
                    // Worked example: with countdown at 0, if the 20% draw hits and RandomInt(3)
                    // gives 2, this move and the next two are quick. With no draw, countdown just
                    // decreases and may go below zero, which still counts as not quick.
                    bool slow = countdown > 0;

                    if (!slow && MathUtil.RandomBool(.2f))
                    {
                        countdown = MathUtil.RandomInt(3);
                        slow = true;
                    }
                    else
                    {
                        countdown--;
                    }

                    // Only the first freePlays moves can be drawn.
                    var animation = animations[MathUtil.RandomInt(freePlays)];
                    // The duration is tempo jittered by up to ±20%, times 0.75 on a quick move.
                    // With tempo 0.4 that is 0.32 to 0.48 s, or 0.24 to 0.36 s when quick.
                    yield return BasicOps.SubSequence(animation((slow ? .75f : 1f) * (tempo + MathUtil.RandomFloat(-tempo * .2f, tempo * .2f))));
                    // Pause after the move: ghostLatency ±20% normally, or a fixed quarter of
                    // ghostLatency (0.1 s at the start) on a quick move.
                    yield return BasicOps.Wait(slow ? ghostLatency * .25f : ghostLatency + MathUtil.RandomFloat(-ghostLatency * .2f, ghostLatency * .2f));
                }

                // The bonus starts draining only now, so a faster pick after the shuffle pays
                // more.
                ShowBonus();
                ReasonText.Text = "Pick a cup";

                // Resumes only once a tap after this point lands on a cup.
                yield return WaitForCupSelection();

                // Copied to a local because later taps can overwrite _selectedCup while the
                // following animations run.
                int selectedCup = _selectedCup;
                // Stops the drain, so the amount paid is the bonus left when the pick was seen.
                _bonusCounting = false;
                ReasonText.Text = string.Empty;

                // All loot is made visible under the cups before the chosen cup lifts.
                ShowLoot();

                yield return RaiseCup(selectedCup);

                // _winningLoot has been kept in step by every SwapCups, so it names the slot that
                // now holds the diamond.
                if (selectedCup == _winningLoot)
                {
                    // Each win unlocks two more moves (4, 6, … reaching all 22 after nine wins),
                    // adds five moves per round, shortens the pause by 10% and shortens move time
                    // by 5%.
                    freePlays = Math.Min(freePlays + 2, animations.Length);
                    animationSequenceLength += 5;
                    ghostLatency *= .9f;
                    tempo *= .95f;

                    // Pays a flat 100 plus the whole part of the remaining bonus.
                    BonusCoins += 100;
                    BonusCoins += (int)_bonus;

                    ReasonText.Text = "Correct!";
                    yield return AnimateBonus();

                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\Coin", SoundEffectPlayFlags.None);
                }
                else
                {
                    // On a miss the bonus text is hidden at once, so no reward is shown.
                    HideBonus();
                    ReasonText.Text = "Fail";
                    yield return BasicOps.Wait(.75f);

                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
                }
                // Lifts the other two cups together so that all three end raised, the pose that
                // LowerCups expects at the start of the next round.
                yield return BasicOps.Parallel(new IOperation[] { RaiseCup((selectedCup + 1) % 3), RaiseCup((selectedCup + 2) % 3) });
                HideBonus();

                // After a win the loot slides off to the right and the loop starts a new round;
                // after a miss the level completes and the coroutine ends.
                if (selectedCup == _winningLoot)
                {
                    ReasonText.Text = string.Empty;
                    yield return BasicOps.SubSequence(ExitLoot());
                }
                else
                {
                    OnLevelComplete();
                    break;
                }
            }
        }
        /// <summary>
        /// Moves the bonus text 550 px up over 0.75 s, from the (240, 700) set by ShowBonus to
        /// (240, 150).
        /// </summary>
        private IOperation AnimateBonus()
        {
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                From = _bonusSprite.Position,
                To = _bonusSprite.Position - new Vector2(0, 550),
                Duration = 0.75f,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = v => _bonusSprite.Position = v
            };

            return BasicOps.RunClock(animation);
        }

        /// <summary>
        /// Resets the bonus to 100 and turns the drain on; OnUpdate refreshes the text from then
        /// on.
        /// </summary>
        private void ShowBonus()
        {
            _bonusCounting = true;
            _bonus = 100;

            _bonusSprite.Color = Color.Teal;
            _bonusSprite.Position = new Vector2(240, 700);
        }
        /// <summary>
        /// Hides the bonus by colour only, so its position and value are kept.
        /// </summary>
        private void HideBonus()
        {
            _bonusSprite.Color = Color.Transparent;
        }
        /// <summary>
        /// Turns every loot sprite transparent; EnterLoot must already have filled _loot.
        /// </summary>
        private void HideLoot()
        {
            for (int i = 0; i < 3; i++)
                _loot[i].Color = Color.Transparent;
        }
        /// <summary>
        /// Places each loot sprite 20 px below its cup's current position, which matches the slot
        /// point because every shuffle has ended with its cup back at a slot.
        /// </summary>
        private void ShowLoot()
        {
            for (int i = 0; i < 3; i++)
            {
                _loot[i].Position = _cups[i].Position + new Vector2(0, 20);
                _loot[i].Color = Color.White;
            }
        }
        private IEnumerable<IOperation> EnterLoot()
        {
            // The random value is used directly as the diamond's slot index.
            _winningLoot = MathUtil.RandomInt(3);

            // Removes the previous round's sprites so the layer holds exactly the three new ones.
            _lootLayer.SpriteManager.Root.Children.Clear();
            for (int i = 0; i < 3; ++i)
            {
                if (i == _winningLoot)
                {
                   _loot[i] = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\CoinMiner\\diamond"))); 
                }
                else
                {
                    _loot[i] = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\CoinMiner\\bang")));
                }
                _lootLayer.SpriteManager.Root.Children.Add(_loot[i]);
            }

            // All three pieces move together over one second, from 480 px left of their slots to
            // 20 px below them.
            float d = 1f;
            yield return BasicOps.Parallel(new IOperation[] {
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[0] + new Vector2(-480, 20),
                    To = _cupPositions[0] + new Vector2(0, 20),
                    Duration = d,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => { _loot[0].Position = v; }
                }),
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[1] + new Vector2(-480, 20),
                    To = _cupPositions[1] + new Vector2(0, 20),
                    Duration = d,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => { _loot[1].Position = v; }
                }),
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[2] + new Vector2(-480, 20),
                    To = _cupPositions[2] + new Vector2(0, 20),
                    Duration = d,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => { _loot[2].Position = v; }
                })
            });
        }
        /// <summary>
        /// Mirror of EnterLoot: moves the loot from under the slots to 480 px right of them in one
        /// second.
        /// </summary>
        private IEnumerable<IOperation> ExitLoot()
        {
             float d = 1f;
             yield return BasicOps.Parallel(new IOperation[] {
                 BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                 {
                     From = _cupPositions[0] + new Vector2(0, 20),
                     To = _cupPositions[0] + new Vector2(480, 20),
                     Duration = d,
                     ProgressTransform = ProgressTransforms.Snake,
                     Apply = v => { _loot[0].Position = v; }
                 }),
                 BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                 {
                     From = _cupPositions[1] + new Vector2(0, 20),
                     To = _cupPositions[1] + new Vector2(480, 20),
                     Duration = d,
                     ProgressTransform = ProgressTransforms.Snake,
                     Apply = v => { _loot[1].Position = v; }
                 }),
                 BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                 {
                     From = _cupPositions[2] + new Vector2(0, 20),
                     To = _cupPositions[2] + new Vector2(480, 20),
                     Duration = d,
                     ProgressTransform = ProgressTransforms.Snake,
                     Apply = v => { _loot[2].Position = v; }
                 })
             });
        }
        /// <summary>
        /// The reset comes first so that taps made during the shuffle do not count. The wait then
        /// ends once OnTap stores a slot of 0 or more.
        /// </summary>
        private IOperation WaitForCupSelection()
        {
            _selectedCup = -1;
            return BasicOps.WaitUntil(t => _selectedCup >= 0);
        }
        /// <summary>
        /// Lifts all three cups at the same time.
        /// </summary>
        private IOperation RaiseCups()
        {
            return BasicOps.Parallel(new IOperation[] { RaiseCup(0), RaiseCup(1), RaiseCup(2) });
        }
        /// <summary>
        /// The two empty cups come down at once, while the diamond's cup starts half a second later
        /// and lands last.
        /// </summary>
        private IOperation LowerCups()
        {
            return BasicOps.Parallel(new IOperation[] {
                BasicOps.SubSequence(new IOperation[] { BasicOps.Wait(.5f), LowerCup(_winningLoot) }),
                LowerCup((_winningLoot + 1) % 3),
                LowerCup((_winningLoot + 2) % 3) });
        }
        /// <summary>
        /// Raises the cup at a slot by 75 px over 0.75 s while tilting it to π/8 radians. The Apply
        /// lambdas read _cups[indexCup] each time they run.
        /// </summary>
        private IOperation RaiseCup(int indexCup)
        {
            return BasicOps.Parallel(new IOperation[] {
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[indexCup],
                    To = _cupPositions[indexCup] + new Vector2(0, -75),
                    Duration = 0.75f,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[indexCup].Position = v
                }),
                BasicOps.RunClock(new FloatFromToAnimation(ClockManager)
                {
                    From = 0,
                    To = MathHelper.PiOver4 / 2,
                    Duration = 0.75f,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[indexCup].Rotation = v
                })
                });
        }
        /// <summary>
        /// Reverse of RaiseCup: moves from the raised, tilted pose back to rest with rotation 0, so
        /// the cup is assumed to start raised.
        /// </summary>
        private IOperation LowerCup(int indexCup)
        {
            return BasicOps.Parallel(new IOperation[] {
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[indexCup] + new Vector2(0, -75),
                    To = _cupPositions[indexCup],
                    Duration = 0.75f,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[indexCup].Position = v
                }),
                BasicOps.RunClock(new FloatFromToAnimation(ClockManager)
                {
                    From = MathHelper.PiOver4 / 2,
                    To = 0,
                    Duration = 0.75f,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[indexCup].Rotation = v
                })
                });
        }

        /// <summary>
        /// Waypoints for arcs. The between points lie halfway between neighbouring slots, 100 px
        /// above or below the row, and the above and below points lie 150 px from a slot.
        /// </summary>
        private readonly Vector2 _between0And1Above = new Vector2(160, 300), _between0And1Below = new Vector2(160, 500);
        private readonly Vector2 _between1And2Above = new Vector2(320, 300), _between1And2Below = new Vector2(320, 500);
        private readonly Vector2 _above0 = new Vector2(80, 250), _below0 = new Vector2(80, 550);
        private readonly Vector2 _above1 = new Vector2(240, 250), _below1 = new Vector2(240, 550);
        private readonly Vector2 _above2 = new Vector2(400, 250), _below2 = new Vector2(400, 550);

        /// <summary>
        /// Adjacent swaps pass the two cups over and under the point between them; the 0–2 swaps
        /// route around slot 1's above and below points.
        /// </summary>
        private IEnumerable<IOperation> Swap0Over1(float duration) { return SwapXOverY(false, 0, 1, _between0And1Above, _between0And1Below, duration); }
        private IEnumerable<IOperation> Swap1Over0(float duration) { return SwapXOverY(false, 1, 0, _between0And1Above, _between0And1Below, duration); }
        private IEnumerable<IOperation> Swap1Over2(float duration) { return SwapXOverY(false, 1, 2, _between1And2Above, _between1And2Below, duration); }
        private IEnumerable<IOperation> Swap2Over1(float duration) { return SwapXOverY(false, 2, 1, _between1And2Above, _between1And2Below, duration); }
        private IEnumerable<IOperation> Swap0Over2(float duration) { return SwapXOverY(false, 0, 2, _above1, _below1, duration); }
        private IEnumerable<IOperation> Swap2Over0(float duration) { return SwapXOverY(false, 2, 0, _above1, _below1, duration); }

        /// <summary>
        /// Same paths as the real swaps, but both cups return to where they began and the arrays
        /// are left unchanged.
        /// </summary>
        private IEnumerable<IOperation> FakeSwap0Over1(float duration) { return SwapXOverY(true, 0, 1, _between0And1Above, _between0And1Below, duration); }
        private IEnumerable<IOperation> FakeSwap1Over0(float duration) { return SwapXOverY(true, 1, 0, _between0And1Above, _between0And1Below, duration); }
        private IEnumerable<IOperation> FakeSwap1Over2(float duration) { return SwapXOverY(true, 1, 2, _between1And2Above, _between1And2Below, duration); }
        private IEnumerable<IOperation> FakeSwap2Over1(float duration) { return SwapXOverY(true, 2, 1, _between1And2Above, _between1And2Below, duration); }
        private IEnumerable<IOperation> FakeSwap0Over2(float duration) { return SwapXOverY(true, 0, 2, _above1, _below1, duration); }
        private IEnumerable<IOperation> FakeSwap2Over0(float duration) { return SwapXOverY(true, 2, 0, _above1, _below1, duration); }

        /// <summary>
        /// The cup at indexFrom travels through midpointAbove and the cup at indexTo through
        /// midpointBelow. Each takes two legs of duration/2, with IsBackwards set on the second
        /// leg.
        /// </summary>
        private IEnumerable<IOperation> SwapXOverY(bool fake, int indexFrom, int indexTo, Vector2 midpointAbove, Vector2 midpointBelow, float duration)
        {
            yield return BasicOps.Parallel(new IOperation[] {
                BasicOps.SubSequence(new IOperation[] {
                    BasicOps.RunClock(new Vector2Arc90Animation(ClockManager)
                    {
                        From = _cupPositions[indexFrom],
                        To = midpointAbove,
                        Duration = duration / 2,
                        Apply = v => _cups[indexFrom].Position = v
                    }),
                    BasicOps.RunClock(new Vector2Arc90Animation(ClockManager)
                    {
                        From = midpointAbove,
                        To = fake ? _cupPositions[indexFrom] : _cupPositions[indexTo],
                        Duration = duration / 2,
                        Apply = v => _cups[indexFrom].Position = v,
                        IsBackwards = true
                    })
                }),
                BasicOps.SubSequence(new IOperation[] {
                    BasicOps.RunClock(new Vector2Arc90Animation(ClockManager)
                    {
                        From = _cupPositions[indexTo],
                        To = midpointBelow,
                        Duration = duration / 2,
                        Apply = v => _cups[indexTo].Position = v
                    }),
                    BasicOps.RunClock(new Vector2Arc90Animation(ClockManager)
                    {
                        From = midpointBelow,
                        To = fake ? _cupPositions[indexTo] : _cupPositions[indexFrom],
                        Duration = duration / 2,
                        Apply = v => _cups[indexTo].Position = v,
                        IsBackwards = true
                    })
                })
            });
            // Reached when the enumerator resumes after the move; a real swap then exchanges the
            // two slots' cup, loot and winning index.
            if (!fake)
                SwapCups(indexTo, indexFrom);
        }

        /// <summary>
        /// Slide0 moves cup 0 to slot 2 while the others shift left, and Slide2 moves cup 2 to slot
        /// 0 while the others shift right. The midpoint sends the arc over or under slot 1.
        /// </summary>
        private IEnumerable<IOperation> Slide0Over12(float duration) { return SlideXPastYZ(false, _above1, duration); }
        private IEnumerable<IOperation> Slide0Under12(float duration) { return SlideXPastYZ(false, _below1, duration); }
        private IEnumerable<IOperation> Slide2Over01(float duration) { return SlideXPastYZ(true, _above1, duration); }
        private IEnumerable<IOperation> Slide2Under01(float duration) { return SlideXPastYZ(true, _below1, duration); }

        private IEnumerable<IOperation> SlideXPastYZ(bool oddCupOnRight, Vector2 midpoint, float duration)
        {
            // Default case: x arcs from 0 to 2, while y moves 1 to 0 and z moves 2 to 1 in
            // straight lines.
            int xFromIndex = 0, yFromIndex = 1, zFromIndex = 2, xToIndex = 2, yToIndex = 0, zToIndex = 1;
            // Mirrored case: x arcs from 2 to 0, y moves 1 to 2 and z moves 0 to 1.
            if (oddCupOnRight)
            {
                xFromIndex = 2; xToIndex = 0;
                yFromIndex = 1; yToIndex = 2;
                zFromIndex = 0; zToIndex = 1;
            }
            yield return BasicOps.Parallel(new IOperation[] {
                BasicOps.SubSequence(new IOperation[] {
                    BasicOps.RunClock(new Vector2Arc90Animation(ClockManager)
                    {
                        From = _cupPositions[xFromIndex],
                        To = midpoint,
                        Duration = duration / 2,
                        Apply = v => _cups[xFromIndex].Position = v
                    }),
                    BasicOps.RunClock(new Vector2Arc90Animation(ClockManager)
                    {
                        From = midpoint,
                        To = _cupPositions[xToIndex],
                        Duration = duration / 2,
                        Apply = v => _cups[xFromIndex].Position = v,
                        IsBackwards = true
                    })
                }),
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[yFromIndex],
                    To = _cupPositions[yToIndex],
                    Duration = duration,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[yFromIndex].Position = v
                }),
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[zFromIndex],
                    To = _cupPositions[zToIndex],
                    Duration = duration,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[zFromIndex].Position = v
                })
            });
            // Two swaps produce the three-way rotation. Default: [a, b, c] becomes [c, b, a] and
            // then [b, c, a]. Mirrored: [a, b, c] becomes [c, b, a] and then [c, a, b]. Each
            // matches where the cups ended.
            SwapCups(xFromIndex, zFromIndex);
            SwapCups(xFromIndex, yFromIndex);
        }

        private IEnumerable<IOperation> Rotate0InFrontOf1(float duration) { return RotateXInFrontOfY(0, 1, duration); }
        private IEnumerable<IOperation> Rotate1InFrontOf0(float duration) { return RotateXInFrontOfY(1, 0, duration); }
        private IEnumerable<IOperation> Rotate1InFrontOf2(float duration) { return RotateXInFrontOfY(1, 2, duration); }
        private IEnumerable<IOperation> Rotate2InFrontOf1(float duration) { return RotateXInFrontOfY(2, 1, duration); }
        private IEnumerable<IOperation> Rotate0InFrontOf2(float duration) { return RotateXInFrontOfY(0, 2, duration); }
        private IEnumerable<IOperation> Rotate2InFrontOf0(float duration) { return RotateXInFrontOfY(2, 0, duration); }

        /// <summary>
        /// A straight exchange of two slots in which one cup scales up and the other scales down;
        /// the child order is set before anything moves.
        /// </summary>
        private IEnumerable<IOperation> RotateXInFrontOfY(int indexFrom, int indexTo, float duration)
        {
            // Three minus both indices gives the third slot because 0+1+2 = 3; for example, 0 and
            // 2 give 1. The call order leaves the indexFrom cup last among the children and the
            // indexTo cup before the other two.
            MoveCupToFront(indexTo);
            MoveCupToFront(3 - indexTo - indexFrom);
            MoveCupToFront(indexFrom);
            // Positions swap over the full duration. For scale, the indexFrom cup goes toward 1.5
            // and the indexTo cup toward 0.5, each with AutoReverse, half the duration and a
            // Decelerate(2) transform.
            yield return BasicOps.Parallel(new IOperation[] {
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[indexFrom],
                    To = _cupPositions[indexTo],
                    Duration = duration,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[indexFrom].Position = v
                }),
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _cupPositions[indexTo],
                    To = _cupPositions[indexFrom],
                    Duration = duration,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => _cups[indexTo].Position = v
                }),
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = Vector2.One,
                    To = Vector2.One * 1.5f,
                    AutoReverse = true,
                    Duration = duration / 2,
                    ProgressTransform = ProgressTransforms.Decelerate(2),
                    Apply = v => _cups[indexFrom].Scale = v
                }),
                BasicOps.RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = Vector2.One,
                    To = Vector2.One * .5f,
                    AutoReverse = true,
                    Duration = duration / 2,
                    ProgressTransform = ProgressTransforms.Decelerate(2),
                    Apply = v => _cups[indexTo].Scale = v
                })
            });
            // Exchanges the array entries after the move so that indexing still follows slots.
            SwapCups(indexTo, indexFrom);
        }
        /// <summary>
        /// Removing and re-adding the sprite leaves it last in the layer root's children.
        /// </summary>
        private void MoveCupToFront(int indexCup)
        {
            _cupLayer.SpriteManager.Root.Children.Remove(_cups[indexCup]);
            _cupLayer.SpriteManager.Root.Children.Add(_cups[indexCup]);
        }

        /// <summary>
        /// Exchanges the cup and loot entries of two slots and remaps _winningLoot if it was either
        /// one. For example, with the winner at 1, SwapCups(1, 2) moves it to 2, and a winner at 0
        /// stays at 0.
        /// </summary>
        private void SwapCups(int cup1, int cup2)
        {
            var tmp = _cups[cup1];
            _cups[cup1] = _cups[cup2];
            _cups[cup2] = tmp;

            var tmp2 = _loot[cup1];
            _loot[cup1] = _loot[cup2];
            _loot[cup2] = tmp2;

            if (_winningLoot == cup1)
                _winningLoot = cup2;
            else if (_winningLoot == cup2)
                _winningLoot = cup1;
        }

        protected override void OnUpdate(MiveNix.Core.GameEngineTime time)
        {
            base.OnUpdate(time);

            // The countdown uses ElapsedGameTime as received. The frame that reaches zero still
            // sets the 0.25 scale, and the next frame restores 1.
            if (_slowMotionOn)
            {
                _slowMotionDuration -= time.ElapsedGameTime;
                if (_slowMotionDuration <= TimeSpan.Zero)
                {
                    _slowMotionOn = false;
                }
                ElapsedTimeScale = 0.25f;
            }
            else
            {
                ElapsedTimeScale = 1f;
            }

            // Once the level is complete, three particles per frame appear at random points in a
            // 480 × 800 area and the bonus logic is skipped.
            if (IsComplete)
            {
                for (int i = 0; i < 3; ++i)
                {
                    AddParticle(_lootLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Color.White);
                }
                return;
            }

            // The drain is 100 per second times ElapsedTimeScale, so under the 0.25 scale the
            // 100-point bonus lasts about four seconds instead of one. Once the bonus is no longer
            // positive, it is set to 0.
            if (_bonusCounting)
            {
                if (_bonus > 0f)
                    _bonus -= (float)(time.ElapsedGameTime.TotalSeconds * ElapsedTimeScale * 100);
                else
                    _bonus = 0;

                // The text shows only the whole part of the bonus.
                _bonusSprite.Text = "+" + ((int)_bonus).ToString();
            }
        }

        /// <summary>
        /// Pausing ends slow motion at once and restores normal time. The remaining part of the 2.5
        /// seconds is dropped, and the consumed upgrade is not returned.
        /// </summary>
        protected override void OnPaused()
        {
            _slowMotionOn = false;
            ElapsedTimeScale = 1;

            base.OnPaused();
        }

        /// <summary>
        /// Score is the bonus coin total, which includes diamond loot plus each correct pick's 100
        /// and leftover bonus.
        /// </summary>
        public override void UpdateScore()
        {
            Score = BonusCoins;
        }

        /// <summary>
        /// These touch handlers forward each event unchanged to the base screen.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
        }
    }
}
