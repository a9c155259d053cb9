/*
 * Runs a memory game in rounds: a few randomly chosen icon cards are shown, flipped, flipped back
 * and slid away, then a four-column grid of 20 cards that hides those icons among decoys is dealt,
 * and the player must tap each remembered icon. An endless coroutine sequence drives the rounds.
 * It waits on the _animationTimeOver and _sleepOver flags, which animation and timer callbacks
 * set. Touch handling acts on card taps only while _canPlay is set. A bonus counts down from 100
 * during play, and each cleared round adds 100 plus the bonus to points and bonus coins. A wrong
 * tap reveals the answer and ends the level, unless an upgrade forgives it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Audio;
using MiveNix.Util;
using MiveNix;
using MiveNix.Core;
using Taptitude.Sprites;
using Taptitude.Descriptors;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Stats;

namespace Taptitude.Screens
{
    public class RememboryScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Holds the single pending sleep timer. Sleep replaces it, and a touch stops it.
        /// </summary>
        private Timer _sleepTimer;
        private ScreenLayer _effectsLayer;
        private ScreenLayer _cardLayer;
        private ScreenLayer _bonusLayer;

        private TextSprite _bonusSprite;

        private float _bonus;
        private bool _bonusCounting;

        /// <summary>
        /// Handshake flags: a sequence clears one, starts an animation or timer whose callback sets
        /// it, then waits until it is true again.
        /// </summary>
        private bool _animationTimeOver = true;
        private bool _sleepOver = true;

        /// <summary>
        /// Total cards in the dealt grid, remembered ones included, since those overwrite decoy
        /// slots rather than adding to them.
        /// </summary>
        private int _cardCount = 20;
        private int _rememberCardCount = 1;

        /// <summary>
        /// Set once an Oopsie forgiveness is spent. Nothing here clears it, so at most one miss is
        /// forgiven per screen instance.
        /// </summary>
        private bool _usedOopsie;

        /// <summary>
        /// True only between the grid flip and the round being cleared or lost. Card taps are
        /// ignored at other times.
        /// </summary>
        private bool _canPlay;

        private bool _isGameOver;

        private float _points;
        
        /// <summary>
        /// Every icon available for cards. A card's Tag is the index of its frame in this list, and
        /// matching compares Tags.
        /// </summary>
        private List<Frame> _frames;

        /// <summary>
        /// Remembered icons hit in the current round. The round ends when this count reaches the
        /// number of remembered cards.
        /// </summary>
        private List<MemoryMatchCard> _currentGuessedCards = new List<MemoryMatchCard>();
        private List<MemoryMatchCard> _rememberCards = new List<MemoryMatchCard>();
        private List<MemoryMatchCard> _gameCards = new List<MemoryMatchCard>();

        public RememboryScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
        {
        }

        /// <summary>
        /// Converts money loot into bonus coins (coin 1, dollar 5, stack 25, diamond 100) and
        /// passes upgrade loot to the upgrade reward. Other loot gets only the base handling.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (loot is CoinLoot)
            {
                BonusCoins += 1;
            }
            else if (loot is DollarLoot)
            {
                BonusCoins += 5;
            }
            else if (loot is DollarStackLoot)
            {
                BonusCoins += 25;
            }
            else if (loot is DiamondLoot)
            {
                BonusCoins += 100;
            }
            else if (loot is UpgradeLoot)
            {
                CollectUpgradeReward(loot as UpgradeLoot);
            }

        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // All three layers share the overlay's camera manager, so cards, bonus text and
            // particles use the same coordinates.
            _bonusLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            _effectsLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            _cardLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);

            _bonusSprite = new TextSprite(TaptitudeGame.ZoomUIFont);
            _bonusSprite.HorizontalAlignment = TextHorizontalAlignment.Center;
            _bonusLayer.SpriteManager.Root.Children.Add(_bonusSprite);

            InitCardFrames();
        }

        /// <summary>
        /// Fixed x of 50 at the score's height.
        /// </summary>
        public override Vector2 CoinPositionInCameraSpace
        {
            get
            {
                return new Vector2(50, ScoreSprite.Position.Y);
            }
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // A touch consumed by the upgrade HUD is swallowed here. The flag is cleared so that
            // only that one touch is lost.
            if (IsComplete || IsPaused || _isGameOver || UpgradeHudHandledInput)
            {
                UpgradeHudHandledInput = false;
                return;
            }

            // Any tap cuts short a pending sleep, such as the two-second look at the remembered
            // cards. Setting _sleepOver releases the sequence waiting on it, and stopping the
            // timer keeps its callback from firing later.
            _sleepOver = true;

            if (_sleepTimer != null)
            {
                _sleepTimer.Stop();
                _sleepTimer = null;
            }

            if (_canPlay)
            {
                var card = _cardLayer.SpriteManager.Root.HitTestPoint(position) as MemoryMatchCard;

                if (card != null && !card.IsFacingDown)
                {
                    // A hit is any remembered card with the same Tag, that is the same frame
                    // index, because the grid holds its own card object for that icon.
                    var matches = _rememberCards.Where(r => (int)r.Tag == (int)card.Tag);

                    if (matches.Count() > 0 && !_currentGuessedCards.Contains(card))
                    {
                        card.Explode(TaptitudeGame.Content, ClockManager);
                        card.DoGleam(ClockManager, 0);
                        card.Flip(ClockManager);
                        ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
                        _currentGuessedCards.Add(card);

                        // Reaching the count clears the round, and the waiting
                        // ShowGameCardsSequence resumes on its next check.
                        if (_currentGuessedCards.Count == _rememberCards.Count)
                        {
                            // When both upgrades are enabled, IceBling wins because it is checked
                            // first. The loot spawns on the last hit card and is collected at
                            // once.
                            bool bling = EnabledUpgrades.ContainsKey("Bling");
                            bool iceBling = EnabledUpgrades.ContainsKey("IceBling");

                            if(bling || iceBling)
                            {
                                var pos = card.Position;
                                Loot loot = null;

                                if(iceBling)
                                {
                                    loot = new DiamondLoot(this, _bonusLayer.SpriteManager.Root, pos);
                                }
                                else if(bling)
                                {
                                    loot = new CoinLoot(this, _bonusLayer.SpriteManager.Root, pos, 0f);
                                }

                                if(loot != null)
                                {
                                    loot.Collect();
                                }
                            }
                        }
                    }
                    else
                    {
                        card.DoGleam(ClockManager, 0, Color.Red);

                        // The first miss under Oopsie only plays a warning sound, and play
                        // continues.
                        if (EnabledUpgrades.ContainsKey("Oopsie") && !_usedOopsie)
                        {
                            ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect("Sounds\\oopsie", SoundEffectPlayFlags.None);
                            _usedOopsie = true;
                        }
                        else
                        {
                            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
                            // Clearing _canPlay leaves ShowGameCardsSequence waiting forever, so
                            // the level ends through the animation chain below and not through the
                            // sequence.
                            _isGameOver = true;
                            _canPlay = false;
                            ReasonText.Text = "Incorrect!";

                            HideBonus();

                            // Every grid card except the wrong one slides out. After that, the
                            // wrong card flies under the score, the remembered cards are flipped
                            // and slid back in to show the answer, and the level completes half a
                            // second later.
                            var rest = new List<MemoryMatchCard>(_gameCards.Where(c => !(c == card)));

                            float delay = 1;
                            Action exit = () =>
                            {
                                Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager);
                                anim.Duration = 0.25;
                                anim.From = card.Position;
                                anim.To = ScoreSprite.Position + new Vector2(0, 80);
                                anim.Apply = v =>
                                {
                                    card.Position = v;
                                };
                                anim.Complete += (object e, EventArgs s) =>
                                {
                                    FlipCards(_rememberCards, null);
                                    MoveCardsIn(_rememberCards, 1, () =>
                                    {
                                        Sleep(0.5f, () => OnLevelComplete());
                                    });
                                };
                                anim.Start();
                            };
                            MoveCardsOut(rest, delay, exit);
                        }
                    }
                }
            }
            UpgradeHudHandledInput = false;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Starts the endless round loop. It yields operations that the base screen runs over
            // time.
            ExecuteSequence(StartRememborySequence());
        }

        #region Animation

        private IEnumerable<IOperation> StartRememborySequence()
        {
            int round = 0;

            while (true)
            {
                // Last round's cards are still children of the card layer after sliding out, so
                // they are detached before new ones are made.
                RemoveRememberCards();
                RemoveGameCards();

                yield return BasicOps.SubSequence(ShowRememberSequence());
                yield return BasicOps.SubSequence(ShowGameCardsSequence());

                round++;

                // Integer division raises the remembered count every five rounds: rounds 1 to 4
                // give 1, round 5 gives 2, round 10 gives 3, and round 35 reaches the cap of 8 set
                // below.
                _rememberCardCount = (5 + round)/5;

                if (_rememberCardCount <= 0)
                {
                    _rememberCardCount = 1;
                }

                if (_rememberCardCount >= 9)
                {
                    _rememberCardCount = 8;
                }

                _cardCount = 20;
            }
        }

        private IEnumerable<IOperation> ShowRememberSequence()
        {
            InitRememberCards();

            if (_rememberCards.Count == 1)
            {
                ReasonText.Text = "Remember This!";
            }
            else
            {
                ReasonText.Text = "Remember These!";
            }

            // Each step clears the flag, starts animations whose completion sets it, and waits.
            // The second flip below reverses this one before the cards leave.
            _animationTimeOver = false;
            MoveCardsIn(_rememberCards, 1, () => _animationTimeOver = true);
            yield return BasicOps.WaitUntil(v => _animationTimeOver);

            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
            _animationTimeOver = false;
            FlipCards(_rememberCards, () => _animationTimeOver = true);
            yield return BasicOps.WaitUntil(v => _animationTimeOver);

            _sleepOver = false;
            // A tap can end this two-second look early (see OnTouchBegin).
            Sleep(2, () => _sleepOver = true);
            yield return BasicOps.WaitUntil(v => _sleepOver);

            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
            _animationTimeOver = false;
            FlipCards(_rememberCards, () => _animationTimeOver = true);
            yield return BasicOps.WaitUntil(v => _animationTimeOver);

            _animationTimeOver = false;
            MoveCardsOut(_rememberCards, 1, () => _animationTimeOver = true);
            yield return BasicOps.WaitUntil(v => _animationTimeOver);

            ReasonText.Text = "";
        }

        private IEnumerable<IOperation> ShowGameCardsSequence()
        {
            InitGameCards();
            // Hits from the previous round are cleared before taps become possible.
            _currentGuessedCards.Clear();

            _animationTimeOver = false;
            MoveCardsIn(_gameCards, 1, () => _animationTimeOver = true);
            yield return BasicOps.WaitUntil(v => _animationTimeOver);

            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
            _animationTimeOver = false;
            FlipCards(_gameCards, () => _animationTimeOver = true);
            yield return BasicOps.WaitUntil(v => _animationTimeOver);

            ShowBonus();
            _canPlay = true;

            // Reached only once every remembered card is hit. A wrong tap leaves the sequence
            // stuck here.
            yield return BasicOps.WaitUntil(v => _currentGuessedCards.Count == _rememberCards.Count);

            _canPlay = false;
            _bonusCounting = false;

            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("TotalBonusRemembory", (int)(_bonus));

            // A bonus of 85 or more means the round was cleared within the first 15 percent of the
            // countdown, for example 0.75 seconds with one remembered card.
            if(_bonus >= 85)
            {
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("FastBrainRemembory", 1d);
            }

            // Example: a bonus of 62.4 adds 162.4 to points but only 162 to bonus coins after
            // truncation.
            float sum = 100 + _bonus;
            _points += sum;
            BonusCoins += (int)sum;

            yield return AnimateBonus();
            _sleepOver = false;
            Sleep(1, () => _sleepOver = true);
            yield return BasicOps.WaitUntil(v => _sleepOver);

            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\Shuffle", SoundEffectPlayFlags.None);
            _animationTimeOver = false;
            MoveCardsOut(_gameCards, 1, () => _animationTimeOver = true);
            yield return BasicOps.WaitUntil(v => _animationTimeOver);

            HideBonus();
        }

        /// <summary>
        /// Only one sleep runs at a time. Starting a new one stops the old timer, and the old
        /// finish action then never runs.
        /// </summary>
        private void Sleep(float time, Action finish)
        {
            if (_sleepTimer != null)
            {
                _sleepTimer.Stop();
                _sleepTimer = null;
            }

            _sleepTimer = new Timer(ClockManager);
            _sleepTimer.Duration = time;
            _sleepTimer.Complete += (object e, EventArgs s) => finish();
            _sleepTimer.Start();
        }
        #endregion

        #region Card Animation & Init Funcs

        /// <summary>
        /// The finish action is attached only to the last card's flip. With an empty list it is
        /// never called.
        /// </summary>
        private void FlipCards(List<MemoryMatchCard> cards, Action finish)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (i == cards.Count - 1)
                {
                    cards[i].Flip(ClockManager, finish);
                }
                else
                {
                    cards[i].Flip(ClockManager);
                }
            }
        }

        /// <summary>
        /// Lays cards in rows of four, with a gap of 25 on both axes. index % 4 picks the column
        /// and index / 4 picks the row, and the returned point is the card centre.
        /// </summary>
        private Vector2 GetCardPosition(MemoryMatchCard card, int index, int total)
        {
            float xSpacing = 25;
            float xStart = 57;

            float yStart = 190;

            var boundingRect = card.BoundingRectangle(1);

            // Fewer than four cards are centred across the four columns. One card moves the start
            // right by 1.5 pitches, and two cards by 1 pitch.
            if (total < 4)
            {
                xStart += (boundingRect.Width + xSpacing) * (2 - (0.5f * total));
            }

            // Vertical centring counts only full rows and uses card width as the pitch. Twenty
            // cards give 5 rows and shift the start up half a pitch. One to three cards give 0
            // rows and shift it down two pitches.
            int rows = total / 4;
            yStart += (boundingRect.Width + xSpacing) * (2 - (0.5f * rows));

            return new Vector2(xStart + (index % 4) * (boundingRect.Width + xSpacing) + boundingRect.Width / 2,
                yStart + (index / 4) * (boundingRect.Height + xSpacing) + boundingRect.Height / 2);
        }

        private void MoveCardsIn(List<MemoryMatchCard> cards, float time, Action finish)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                _animationTimeOver = false;

                var card = cards[i];

                // Column 0 starts 0.3 seconds late and column 3 starts at once, so cards sweep in
                // with the right-hand column first.
                float delay = (3 - (i % 4)) * 0.1f;
                var pos = GetCardPosition(card, i, cards.Count);

                var anim = new Vector2FromToAnimation(ClockManager);
                // Cards enter from x = -480 at their target row.
                anim.From = new Vector2(-480, pos.Y);
                anim.To = pos;
                anim.Duration = 0.5;
                anim.BeginOffset = delay;
                anim.ProgressTransform = ProgressTransforms.Snake;
                anim.Apply = v => card.Position = v;

                // Every animation lasts 0.5 seconds and card 0 has the longest delay, so its
                // completion means every card has arrived. With an empty list, finish is never
                // called.
                if (finish != null && i == 0)
                {
                    anim.Complete += (object anims, EventArgs anime) => { finish.Invoke(); };
                }

                anim.Start();
            }
        }

        private void MoveCardsOut(List<MemoryMatchCard> cards, float time, Action finish)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                _animationTimeOver = false;

                var card = cards[i];

                float delay = (3 - (i % 4)) * 0.1f;
                var pos = GetCardPosition(card, i, cards.Count);

                var anim = new Vector2FromToAnimation(ClockManager);
                anim.From = card.Position;
                // Cards leave toward x = 720, past the 480-wide area used for particles, keeping
                // their row and starting from wherever they are now.
                anim.To = new Vector2(720, pos.Y);
                anim.Duration = 0.5;
                anim.BeginOffset = delay;
                anim.Apply = v => card.Position = v;

                if (finish != null && i == 0)
                {
                    anim.Complete += (object e, EventArgs s) => { finish.Invoke(); };
                }

                anim.Start();
            }
        }

        /// <summary>
        /// Builds one frame per level in the release's volumes, plus three extra icons. Every card
        /// in a round uses a distinct frame, so this list needs at least 20 entries plus the
        /// remembered count.
        /// </summary>
        private void InitCardFrames()
        {
            _frames = new List<Frame>();

            var descriptor = (ScreenManager.Game as TaptitudeGame).LevelManager.GetGameReleaseDescriptor("taptitude_unlimited");

            foreach (VolumeDescriptor volume in descriptor.Volumes)
            {
                foreach (LevelDescriptor level in volume.Levels)
                {
                    _frames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\Levels\\" + level.ID)));
                }
            }

            _frames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\jordanicon")));
            _frames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\caseyicon")));
            _frames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\rileyicon")));
        }

        private void InitRememberCards()
        {
            _rememberCards = new List<MemoryMatchCard>();

            // Drawing from a copy without replacement keeps the remembered icons distinct, while
            // Tag still records the index in the master list.
            var frames = new List<Frame>(_frames);

            for (int i = 0; i < _rememberCardCount; i++)
            {
                int ind = MathUtil.RandomInt(frames.Count);
                var source = frames[ind];

                frames.Remove(source);

                var card = new MemoryMatchCard(ScreenManager.Game.Content, source);
                // Parked far off screen until MoveCardsIn places it.
                card.Position = new Vector2(-10000, -10000);
                card.Tag = _frames.IndexOf(source);
                _rememberCards.Add(card);

                _cardLayer.SpriteManager.Root.Children.Add(card);
            }
        }

        private void RemoveRememberCards()
        {
            for (int i = 0; i < _rememberCards.Count; i++)
            {
                var card = _rememberCards[i];
                _cardLayer.SpriteManager.Root.Children.Remove(card);
            }
        }

        private void InitGameCards()
        {
            _gameCards = new List<MemoryMatchCard>();

            var rememberFrames = _rememberCards.Select(r => (int)r.Tag);

            // Decoys come from a pool without the remembered frames, so no decoy can match by Tag.
            var frames = new List<Frame>(_frames.Where(f => !rememberFrames.Contains(_frames.IndexOf(f))));

            for (int i = 0; i < _cardCount; i++)
            {
                int ind = MathUtil.RandomInt(frames.Count);
                var source = frames[ind];

                frames.Remove(source);

                var card = new MemoryMatchCard(ScreenManager.Game.Content, source);
                card.Position = new Vector2(-10000, -10000);
                card.Tag = _frames.IndexOf(source);
                _gameCards.Add(card);
            }

            // Holds the grid slots already given to remembered cards, and its count also picks the
            // next remembered card to place. A slot drawn twice is retried. For example, with tags
            // 7 and 12 and draws 5, 5, 14, tag 7 lands in slot 5 and tag 12 in slot 14.
            var unmadeIndices = new List<int>();

            while(unmadeIndices.Count < _rememberCards.Count)
            {
                int t = (int)_rememberCards[unmadeIndices.Count].Tag;
                int ind = MathUtil.RandomInt(_gameCards.Count);

                if(!unmadeIndices.Contains(ind))
                {
                    // The decoy in that slot is replaced, so the grid keeps _cardCount cards with
                    // exactly one card per remembered icon.
                    _gameCards[ind] = new MemoryMatchCard(ScreenManager.Game.Content, _frames[t]);
                    _gameCards[ind].Position = new Vector2(-10000, -10000);
                    _gameCards[ind].Tag = t;

                    unmadeIndices.Add(ind);
                }
            }

            // Cards join the layer only now, so overwritten decoys are never shown.
            for (int i = 0; i < _gameCards.Count; i++)
            {
                _cardLayer.SpriteManager.Root.Children.Add(_gameCards[i]);
            }
        }

        private void RemoveGameCards()
        {
            for (int i = 0; i < _gameCards.Count; i++)
            {
                var card = _gameCards[i];
                _cardLayer.SpriteManager.Root.Children.Remove(card);
            }
        }

        #endregion

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsComplete)
            {
                if (_bonusCounting)
                {
                    if (_bonus > 0)
                    {
                        // Decays at 100 / (5 × remembered count) per scaled second, so the
                        // countdown from 100 lasts 5 seconds per remembered card. With two cards
                        // it falls by 10 a second.
                        _bonus -= (float)(time.ElapsedGameTime.TotalSeconds * ElapsedTimeScale * (100f / (5f * _rememberCards.Count)));
                    }
                    else
                    {
                        // Once the bonus reaches zero or below, the next update pins it at 0.
                        _bonus = 0;
                    }

                    _bonusSprite.Text = "+" + ((int)_bonus).ToString();
                }
            }
            else
            {
                // After completion, three white particles per update are scattered over a 480 by
                // 800 area.
                for (int i = 0; i < 3; i++)
                {
                    AddParticle(_effectsLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Color.White);
                }
            }
        }

        public override void UpdateScore()
        {
            // The score reflects accumulated round points, not bonus coins.
            Score = _points;
        }

        /// <summary>
        /// Returned as an operation, so the calling sequence waits for the 0.75-second flight.
        /// </summary>
        private IOperation AnimateBonus()
        {
            var anim = new Vector2FromToAnimation(ClockManager);
            anim.From = _bonusSprite.Position;
            anim.To = ScoreSprite.Position + new Vector2(0, 50);
            anim.Duration = 0.75;
            anim.ProgressTransform = ProgressTransforms.Snake;
            anim.Apply = v =>
            {
                _bonusSprite.Position = v;
            };
            return BasicOps.RunClock(anim);
        }

        private void ShowBonus()
        {
            // Each round restarts at 100 with the text at the bottom centre. HideBonus only makes
            // the text transparent, so the sprite stays in its layer.
            _bonusCounting = true;
            _bonus = 100;
            _bonusSprite.Color = Color.Teal;
            _bonusSprite.Position = new Vector2(240, 750);
        }

        private void HideBonus()
        {
            _bonusSprite.Color = Color.Transparent;
        }
    }
}
