/*
 * Runs a timed crafting quiz in which each round shows a product and a scattered set of ingredient
 * icons, and the player judges whether those ingredients really make it. MainGameSequence walks
 * the recipe graph upward from raw materials through EnumRecipesByDepth. DoRound builds a recipe
 * tree for each product with GetRecipeTree and tampers with one leaf when the hidden answer is
 * false. A correct answer scores points plus a speed bonus; a wrong one triggers
 * ShowWhyTheyGuessedWrong, which rebuilds the tree on screen, and then a Credits continue menu
 * decides whether play goes on. Round state sits in shared fields (_partSprites, _productLoot,
 * _equalsSign, the buttons) that each round's intro creates and its exit tears down, and each part
 * sprite placed in the intro carries a Box2D body in its Tag that must be destroyed with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using MiveNix.Graphics;
using Taptitude.Upgrades;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Descriptors;
using MiveNix.Animation;
using Taptitude.Crafting;
using MiveNix;
using MiveNix.Layout;
using Taptitude.Layout;
using MiveNix.Audio;
using Taptitude.Stats;
using MiveNix.Core;

namespace Taptitude.Screens
{
    public partial class CraftQuizScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Banner that AddScore and the recipe-unlock step write messages to; the floating score
        /// text in AddScore starts at its height.
        /// </summary>
        NotificationSprite _notification;
        /// <summary>
        /// Decision from the continue page: true only after a Credits purchase goes through, false
        /// after End Game. MainGameSequence reads it once the menu wait ends and resets it to false
        /// after a continue.
        /// </summary>
        bool _canContinue;
        /// <summary>
        /// One-based round number; it appears in the round banner, sets the Credits price of a
        /// continue and picks which race stat (20, 50, 100) is recorded.
        /// </summary>
        int _round = 1;
        /// <summary>
        /// True while the continue page is up; OnZoomUIExit clears it, which releases the wait in
        /// ShowContinueMenu.
        /// </summary>
        bool _menuShowing;
        /// <summary>
        /// Result of the latest DoRound. After a paid continue MainGameSequence sets it back to
        /// true so the round counts as passed.
        /// </summary>
        bool _answeredCorrect;
        /// <summary>
        /// Seconds of unpaused play between the end of the intro and the answer, measured from
        /// _elapsedTime; DoRoundExitCorrect turns it into the time bonus.
        /// </summary>
        float _answeredTime;
        /// <summary>
        /// The player's verdict for the round, compared with the hidden answer; true pairs with the
        /// check button, as DoRoundExitCorrect shows when it picks the pressed button.
        /// </summary>
        bool _roundAnswer;
        /// <summary>
        /// Product of the current round shown in the header; collected after a correct answer,
        /// removed by MainGameSequence after a paid continue.
        /// </summary>
        UpgradeLoot _productLoot;
        Sprite _equalsSign;
        Sprite _border;

        Sprite _correctButton;
        Sprite _question;
        Sprite _incorrectButton;

        /// <summary>
        /// Sprites currently standing for visible tree nodes. The replay steps add and remove
        /// entries as nodes collapse, appear or vanish, and the list is set to null once a round is
        /// cleared away.
        /// </summary>
        List<Sprite> _partSprites;

        /// <summary>
        /// Layout regions computed by SetUpgradeHudMargin; they must be set before LoadLevel clips
        /// PartLayer and builds the physics walls from PlayArea.
        /// </summary>
        BoundingRect PlayArea;
        BoundingRect HeaderArea;
        BoundingRect FooterArea;

        /// <summary>
        /// Gate for OnUpdate copying Box2D body positions onto their sprites.
        /// </summary>
        bool _syncPhysics;

        public CraftQuizScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Physics is turned off here; part bodies are still created, and sprites follow them
            // only when _syncPhysics is set.
            BackgroundOpacityMultiplier = 0.5f;
            UpgradeHud.Orientation = Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
            UpgradeHud.ShowInventoryButtonOnly = true;
            PhysicsManager.IsEnabled = false;
        }
        /// <summary>
        /// Splits the screen into three stacked regions below the HUD top margin. With border 16,
        /// header 100 and footer 100, the header spans top to top+100, the play area top+100 to
        /// H-100, and the footer H-92 to H-8, so the footer is 84 px tall and the two answer
        /// buttons become 84 px squares. All three keep 16 px side margins.
        /// </summary>
        protected override void SetUpgradeHudMargin()
        {
            UpgradeHud.Margin = new Thickness(400, GetDefaultHudTopMargin(), 0, 0);
            float border = 16;
            float headerHeight = 100;
            float footerHeight = 100;

            HeaderArea = new BoundingRect(
                new Vector2(border, GetDefaultHudTopMargin()),
                new Vector2(TAPTITUDE_SCREEN_WIDTH - border, GetDefaultHudTopMargin() + headerHeight));
            PlayArea = new BoundingRect(
                new Vector2(border, GetDefaultHudTopMargin() + headerHeight),
                new Vector2(TAPTITUDE_SCREEN_WIDTH - border, TAPTITUDE_SCREEN_HEIGHT - footerHeight));

            FooterArea = new BoundingRect(
                new Vector2(border, TAPTITUDE_SCREEN_HEIGHT - footerHeight + border / 2),
                new Vector2(TAPTITUDE_SCREEN_WIDTH - border, TAPTITUDE_SCREEN_HEIGHT - border / 2));
        }

        ScreenLayer ForegroundLayer { get; set; }

        ScreenLayer MiddleLayer { get; set; }

        ScreenLayer PartLayer { get; set; }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Three overlay layers: ForegroundLayer holds the notification and floating score
            // text, MiddleLayer the header, border, question mark and buttons, PartLayer the
            // ingredient sprites.
            ForegroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            MiddleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            PartLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // Clipping PartLayer to the play area hides parts while they fly in and out along the
            // 400 px radial offsets of GetPartTransitionOffset.
            PartLayer.SpriteManager.Root.ClipRect = new Rectangle(
                (int)PlayArea.Left, (int)PlayArea.Top, (int)PlayArea.Width, (int)PlayArea.Height);

            _notification = new NotificationSprite(Content)
            {
                Color = Theme.CircleColor * 0.3f,
                StrokeColor = Color.White * 0.5f,
                Position = new Vector2(TAPTITUDE_SCREEN_WIDTH, 650),
            };
            ForegroundLayer.SpriteManager.Root.Children.Add(_notification);

            // No gravity, so bodies only move through contact and never by falling.
            PhysicsManager.World.Gravity = new Vector2(0);

            // One static body with four edge fixtures walls in the play area: top (Min to
            // UpperRight), right, bottom, then left back to Min, all converted to physics units.
            var staticBody = PhysicsManager.World.CreateBody(new Box2D.XNA.BodyDef());

            var edge1 = new Box2D.XNA.EdgeShape();

            // Set up two vertices
            edge1.Set(ToPhysics(PlayArea.Min), ToPhysics(PlayArea.UpperRight));
            staticBody.CreateFixture(edge1, 0.0f);

            var edge2 = new Box2D.XNA.EdgeShape();

            // Set up two vertices
            edge2.Set(ToPhysics(PlayArea.UpperRight), ToPhysics(PlayArea.Max));
            staticBody.CreateFixture(edge2, 0.0f);

            var edge3 = new Box2D.XNA.EdgeShape();

            // Set up two vertices
            edge3.Set(ToPhysics(PlayArea.Max), ToPhysics(PlayArea.LowerLeft));
            staticBody.CreateFixture(edge3, 0.0f);

            var edge4 = new Box2D.XNA.EdgeShape();

            // Set up two vertices
            edge4.Set(ToPhysics(PlayArea.LowerLeft), ToPhysics(PlayArea.Min));
            staticBody.CreateFixture(edge4, 0.0f);
        }

        /// <summary>
        /// World scale is 100 px per physics unit, so the 28 px part radius becomes 0.28;
        /// FromPhysics is the exact inverse.
        /// </summary>
        private Vector2 ToPhysics(Vector2 vector2)
        {
            return vector2 / 100f;
        }

        private Vector2 FromPhysics(Vector2 vector2)
        {
            return vector2 * 100f;
        }
        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete;
            }
        }

        /// <summary>
        /// Score starts at 0 on every load; UpdateScore is overridden to do nothing, so only
        /// AddScore changes it afterwards.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = true;

            ScoreSprite.Position = ScoreSprite.Position;

            Score = 0;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        /// <summary>
        /// While the level runs, collected loot becomes BonusCoins: coin 1, dollar 5, dollar stack
        /// 25, diamond 100. Upgrade loot goes to CollectUpgradeReward instead, and other loot types
        /// only get the base handling.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (!IsComplete)
            {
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
        }

        /// <summary>
        /// Starts the whole game as one operation sequence each time the screen is activated.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            ExecuteSequence(DoGame());
        }

        /// <summary>
        /// OnLevelComplete runs however MainGameSequence ends: victory, a declined continue, or a
        /// wrong answer on the last product.
        /// </summary>
        IEnumerable<IOperation> DoGame()
        {
            yield return SubSequence(MainGameSequence());
            OnLevelComplete();
        }

        /// <summary>
        /// Drives the game round by round. Each product from EnumRecipesByDepth is one DoRound; a
        /// wrong answer ends the game unless a continue is bought, in which case a 5% penalty is
        /// charged and the round's leftovers are cleared before the next product. Stats are written
        /// after each round that play survives.
        /// </summary>
        IEnumerable<IOperation> MainGameSequence()
        {
            AddPersistentSprites();

            var stats = ServiceCache<StatsService>.Get(TaptitudeGame);

            foreach (var upgradeLevel in EnumRecipesByDepth())
            {
                yield return SubSequence(DoRound(upgradeLevel));

                if (!_answeredCorrect)
                {
                    // A continue is offered only while another product is pending; after the last
                    // product a wrong answer leaves _canContinue false and ends the game.
                    if (_moreRoundsPending)
                    {
                        yield return SubSequence(ShowContinueMenu());
                    }

                    // we lost!
                    if (!_canContinue)
                    {
                        // ShowContinueMenu also leaves _canContinue false without showing anything
                        // when the game is already paused or a ZoomUI page is open, so those cases
                        // end the game too.
                        _partSprites = null;
                        yield break;
                    }

                    // Marking the round as answered and clearing the menu state lets a later wrong
                    // answer go through the continue flow again from scratch.
                    _answeredCorrect = true;
                    _canContinue = false;
                    _menuShowing = false;

                    // The penalty is 5% of the current score and is skipped when it rounds to 0.
                    // Score 1234 gives -61.7, shown as -62; score 10 gives -0.5, which
                    // Math.Round's half-to-even rule turns into 0, so nothing is charged.
                    float penalty = -(Score * 0.05f);
                    if ((int)Math.Round(penalty) != 0)
                        yield return SubSequence(AddScore("Continue Penalty", penalty));

                    // The wrong-answer replay leaves its sprites on screen; here they fly out
                    // radially before the product and equals sign are taken away.
                    yield return Parallel(_partSprites.Select(PartTransitionOut));

                    _partSprites = null;
                    _productLoot.Remove();
                    if (_equalsSign != null && _equalsSign.Parent != null)
                    {
                        MiddleLayer.SpriteManager.Root.Children.Remove(_equalsSign);
                        _equalsSign = null;
                    }
                }

                // Time from the first update to the latest one, paused updates included; race
                // stats store its reciprocal so a faster run gives a larger value.
                var time = _lastGameTime - _firstGameTime;
                // Race stats are taken at the end of rounds 20, 50 and 100, whether that round was
                // answered correctly or continued.
                if (_round == 20)
                {
                    stats.SetValueIfBetter("CraftQuiz_Race_20", 1.0 / time.TotalSeconds);
                }
                else if (_round == 50)
                {
                    stats.SetValueIfBetter("CraftQuiz_Race_50", 1.0 / time.TotalSeconds);
                }
                else if (_round == 100)
                {
                    stats.SetValueIfBetter("CraftQuiz_Race_100", 1.0 / time.TotalSeconds);
                }

                stats.SetValueIfBetter("CraftQuiz_Furthest_Round", _round);

                _round++;
            }

            // victory!
            yield return SubSequence(DoVictory());
        }

        /// <summary>
        /// Shows the continue page and blocks until it closes. _canContinue is cleared first so a
        /// stale value never counts as a purchase; if the screen is already paused, the menu flag
        /// is set or another ZoomUI page is open, nothing is shown and the method returns at once
        /// with _canContinue false.
        /// </summary>
        IEnumerable<IOperation> ShowContinueMenu()
        {
            _canContinue = false;
            if (!_menuShowing && !IsPaused && ZoomUI.Parent == null)
            {
                _menuShowing = true;
                IsPaused = true;
                OnPaused();
                BeginShowZoomUI();
                var page = BuildContinuePage(OverlayLayer);

                ZoomUI.PushPage(page);
                FinishShowZoomUI();
                yield return WaitUntil(f => !_menuShowing);
            }
        }

        /// <summary>
        /// Two groups: the explanation text, including the 5% penalty notice, and the choice
        /// buttons. Both buttons record the decision in _canContinue and close the ZoomUI; the wait
        /// in ShowContinueMenu ends only once OnZoomUIExit clears _menuShowing.
        /// </summary>
        Page BuildContinuePage(ScreenLayer layer)
        {
            var page = new Page(layer, "Continue?");

            var group1 = new Group(layer, TaptitudeGame.ZoomUIFont);

            var description = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[]{
                "You lost for now, but you can keep going by spending Credits."});
            group1.AddItem(description);

            var description2 = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[]{
                "Continuing will incur a 5% penalty on your current score."}, Color.Gold);
            group1.AddItem(description2);

            page.AddGroup(group1);

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);

            var button1 = TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "craftquiz_continue",
                () =>
                {
                    // Price in Credits follows the round, clamped to 1..100: round 7 costs 7,
                    // round 150 costs 100.
                    return Math.Max(1, Math.Min(100, _round));
                },
                new Frame(Content.Load<Texture2D>("Icons\\Levels\\craftquiz")), null, () =>
                {
                    // Runs after a purchase goes through; this is the only place _canContinue
                    // becomes true.
                    _canContinue = true;
                    page.LastFocusItem = null;
                    ZoomUI.HasFocus = true;
                    ZoomUI.Close();
                });
            button1.Text = "Continue with Credits";

            group.AddItem(button1);

            var quit = new ZoomUIButton(layer, "End Game", TaptitudeGame.ZoomUIFont);
            quit.Icon = new Frame(Content.Load<Texture2D>("Icons\\quit"));
            // End Game records a refusal, so MainGameSequence stops once the menu wait ends.
            quit.Pressed += (s, e) =>
            {
                _canContinue = false;
                page.LastFocusItem = null;
                ZoomUI.HasFocus = true;
                ZoomUI.Close();
            };
            group.AddItem(quit);

            page.AddGroup(group);
            return page;
        }

        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            // Clearing _menuShowing here releases the WaitUntil in ShowContinueMenu.
            _menuShowing = false;
            base.OnZoomUIExit(sender, e);
        }


        /// <summary>
        /// Adds the 25%-white frame around the play area once per game; nothing removes it between
        /// rounds.
        /// </summary>
        void AddPersistentSprites()
        {
            _border = new NineGridSprite(Content.Load<Texture2D>("Images\\border"), new Thickness(4))
            {
                Position = PlayArea.Min,
                Width = PlayArea.Width,
                Height = PlayArea.Height,
                Color = Color.White * 0.25f,
            };

            MiddleLayer.SpriteManager.Root.Children.Add(_border);
        }

        IEnumerable<IOperation> DoVictory()
        {
            yield return SubSequence(AddScore("You win!", 0));
        }

        /// <summary>
        /// Yields products in crafting order. Roots are upgrades that no recipe makes but some
        /// recipe uses; they count as known at level 0 without being asked. A product becomes
        /// pending once every input of its recipe is known, at its parent's level plus one, and
        /// each step picks at random among the lowest-level pending products. For example, if
        /// planks need wood and a table needs planks and nails, planks (level 1) is asked before
        /// the table (level 2).
        /// </summary>
        IEnumerable<UpgradeLevel> EnumRecipesByDepth()
        {
            var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

            var rootUpgrades = upgrades.Upgrades
                .Where(u => u.RecipesThatProduceThis.Count == 0 && u.RecipesThatRequireThis.Count != 0).ToArray();

            var pending = new List<UpgradeLevel>();
            var visited = new List<UpgradeLevel>();
            foreach (var upgrade in rootUpgrades)
            {
                var upgradeLevel = new UpgradeLevel()
                {
                    Level = 0,
                    Upgrade = upgrade,
                };
                visited.Add(upgradeLevel);
                ExpandToPending(pending, visited, upgradeLevel);
            }

            while (pending.Count > 0)
            {
                var minLevel = pending.Min(u => u.Level);
                var options = pending.Where(p => p.Level == minLevel).ToArray();
                var next = options[MathUtil.RandomInt(options.Length)];
                pending.Remove(next);
                visited.Add(next);

                ExpandToPending(pending, visited, next);

                // Set before yielding so MainGameSequence knows, while handling this round,
                // whether any product is left to play.
                _moreRoundsPending = pending.Count > 0;

                yield return next;
            }
        }

        /// <summary>
        /// Adds every output of a recipe that uses u, once all of that recipe's inputs are visited
        /// and the output is not already pending. Contains relies on UpgradeLevel equality, which
        /// ignores Level, so the probe with only Upgrade set matches a visited entry at any level.
        /// </summary>
        private void ExpandToPending(List<UpgradeLevel> pending, List<UpgradeLevel> visited, UpgradeLevel u)
        {
            // add all next ups
            foreach (var recipe in u.Upgrade.RecipesThatRequireThis)
            {
                var option = new UpgradeLevel()
                {
                    Level = u.Level + 1,
                    Upgrade = recipe.Output,
                };

                // if we don't already have them pending,
                // and we have them all visited
                // (whether as rootUpgrade or pending)
                if (!pending.Contains(option))
                {
                    if (recipe.Inputs.All(up => visited.Contains(new UpgradeLevel { Upgrade = up })))
                    {
                        pending.Add(option);
                    }
                }
            }
        }

        bool _moreRoundsPending = true;

        /// <summary>
        /// Pairs an upgrade with its depth in the crafting order. Equality and hashing use only
        /// Upgrade, so two entries for the same upgrade at different levels compare equal.
        /// </summary>
        public class UpgradeLevel
        {
            public Upgrade Upgrade;
            public int Level;

            public override int GetHashCode()
            {
                return Upgrade.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return GetHashCode().Equals(obj.GetHashCode());
            }
        }

        IEnumerable<IOperation> DoRound(UpgradeLevel upgradeLevel)
        {
            // roundAnswer is the hidden truth: true means the tree shows a real recipe, false
            // means GetRecipeTree tampered with one leaf. The product's level sets the tree size,
            // with minimum leaves equal to the level and a maximum of twice the level clamped to
            // 2..20, so level 3 asks for 3 to 6 leaves and level 15 for 15 to 20.
            bool roundAnswer = MathUtil.RandomBool();
            var rootPart = GetRecipeTree(
                    upgradeLevel.Upgrade,
                    upgradeLevel.Level,
                    Math.Max(2, Math.Min(20, upgradeLevel.Level * 2)),
                    roundAnswer);

            yield return SubSequence(DoRoundIntro(rootPart));

            // _elapsedTime advances only while unpaused, so the answer time excludes pauses.
            var start = _elapsedTime;
            yield return SubSequence(WaitForAnswer(rootPart));
            var end = _elapsedTime;

            // The answer is correct when the player's verdict matches the hidden truth, whichever
            // button that is.
            _answeredCorrect = _roundAnswer == roundAnswer;
            _answeredTime = end - start;

            if (_answeredCorrect)
            {
                yield return SubSequence(DoRoundExitCorrect(rootPart));
            }
            else
            {
                yield return SubSequence(DoRoundExitIncorrect(rootPart));
            }
        }

        /// <summary>
        /// Builds one round's scene: announcement, product and "=" in the header, one sprite and
        /// physics body per visible leaf, the question mark and the two answer buttons, then
        /// animates them all in together.
        /// </summary>
        IEnumerable<IOperation> DoRoundIntro(RecipePart rootPart)
        {
            yield return SubSequence(AddScore("Round: " + _round, 0));

            _productLoot = new UpgradeLoot(this, rootPart.Upgrade, MiddleLayer.SpriteManager.Root,
                new Vector2(HeaderArea.Left, HeaderArea.Center.Y));
            _productLoot.Sprite.Scale = new Vector2(1.5f);
            var productWidth = _productLoot.Sprite.GetCoreBoundingRect().Size * 1.5f;
            _productLoot.Sprite.Position = _productLoot.Sprite.Position + new Vector2(productWidth.X / 2, 0);
            _equalsSign = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                Position = _productLoot.Sprite.Position + new Vector2(64, 0),
                VerticalAlignment = TextVerticalAlignment.Center,
                HorizontalAlignment = TextHorizontalAlignment.Right,
                Scale = new Vector2(1.5f),
                DropShadow = new Vector2(3, 3),
                DropShadowColor = Color.Black,
                Text = "=",
            };
            MiddleLayer.SpriteManager.Root.Children.Add(_equalsSign);

            // draw my children
            var nodes = rootPart.VisitSubtree()
                .Where(p => p.IsLeaf && !p.IsRemoved)
                .ToArray();

            // Only leaves not marked removed get sprites, so a removed ingredient is simply
            // missing and a fake one appears as an extra copy of a real ingredient.
            _partSprites = new List<Sprite>();

            var positions = GetRandomPositions(nodes.Length);


            // The random positions are centred as a group: delta moves the centre of their
            // bounding box onto the play-area centre and is added to every point.
            var totalBounds = positions.Aggregate(BoundingRect.Empty,
                (r, v) => BoundingRect.CreateMerged(r, new BoundingRect(v)));

            var delta = PlayArea.Center - totalBounds.Center;

            for (int i = 0; i < nodes.Length; i++)
            {
                var p = CreateUpgradeSprite(nodes[i].Upgrade);
                nodes[i].UpgradeSprite = p;
                _partSprites.Add(p);
                p.Position = positions[i] + delta;
                PartLayer.SpriteManager.Root.Children.Add(p);

                // Each part gets a dynamic Box2D circle of radius 28 px (0.28 units), density 1,
                // that never sleeps. The body's user data points back at the sprite for the sync
                // loop in OnUpdate, and the sprite's Tag points at the body so round teardown can
                // destroy it.
                var physicsBody = PhysicsManager.World.CreateBody(
                    new Box2D.XNA.BodyDef() { type = Box2D.XNA.BodyType.Dynamic });

                physicsBody.AllowSleeping(false);

                var circle = new Box2D.XNA.CircleShape();
                circle._radius = ToPhysics(new Vector2(28)).X;

                var fixture = physicsBody.CreateFixture(circle, 1.0f);

                physicsBody.Position = ToPhysics(p.Position);
                physicsBody.SetUserData(p);

                p.Tag = physicsBody;
            }

            _question = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                Position = FooterArea.Center,
                VerticalAlignment = TextVerticalAlignment.Center,
                HorizontalAlignment = TextHorizontalAlignment.Center,
                Scale = new Vector2(1.5f),
                DropShadow = new Vector2(3, 3),
                DropShadowColor = Color.Black,
                Color = Color.White,
                Text = "?",
            };
            MiddleLayer.SpriteManager.Root.Children.Add(_question);

            // Buttons are footer-height squares (84 px with the default sizes), placed half a side
            // in from the footer's ends: the check at the left, the cross at the right.
            _correctButton = new TaptitudeRectangleSprite(Content)
            {
                Position = FooterArea.Min
                    + new Vector2(FooterArea.Height / 2, FooterArea.Height / 2),
                Width = FooterArea.Height,
                Height = FooterArea.Height,
            };
            _correctButton.Children.Add(new FrameSprite(new Frame(Content.Load<Texture2D>("Icons\\check"))));
            MiddleLayer.SpriteManager.Root.Children.Add(_correctButton);

            _incorrectButton = new TaptitudeRectangleSprite(Content)
            {
                Position = FooterArea.UpperRight - new Vector2(FooterArea.Height, 0)
                    + new Vector2(FooterArea.Height / 2, FooterArea.Height / 2),
                Width = FooterArea.Height,
                Height = FooterArea.Height,
            };
            _incorrectButton.Children.Add(new FrameSprite(new Frame(Content.Load<Texture2D>("Icons\\x"))));
            MiddleLayer.SpriteManager.Root.Children.Add(_incorrectButton);


            // Product and "=" are moved 200 px left here so the animation below can slide them
            // back into place; at the same time the buttons slide in from 200 px outside, the
            // question mark rises 100 px and the parts fly in radially.
            _productLoot.Sprite.Position = _productLoot.Sprite.Position + new Vector2(-200, 0);
            _equalsSign.Position = _equalsSign.Position + new Vector2(-200, 0);

            // do a little animation action
            float duration = 0.5f;
            // The product starts 0.15 s after the equals sign, and the sequence continues only
            // once every animation has finished, the slowest part taking up to 1 s.
            yield return Parallel(new[]
            {
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _productLoot.Sprite.Position,
                    To = _productLoot.Sprite.Position + new Vector2(200, 0),
                    Duration = duration,
                    BeginOffset = 0.15f,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = v => _productLoot.Sprite.Position = v,
                }),
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _equalsSign.Position,
                    To = _equalsSign.Position + new Vector2(200, 0),
                    Duration = duration,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = v => _equalsSign.Position = v,
                }),
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _correctButton.Position + new Vector2(-200, 0),
                    To = _correctButton.Position,
                    Duration = 1.0f,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = v => _correctButton.Position = v,
                }),
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _incorrectButton.Position + new Vector2(200, 0),
                    To = _incorrectButton.Position,
                    Duration = 1.0f,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = v => _incorrectButton.Position = v,
                }),
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _question.Position + new Vector2(0, 100),
                    To = _question.Position,
                    Duration = 0.25f,
                    Apply = v => _question.Position = v,
                }),
                Parallel(_partSprites.Select(PartTransitionIn)),
            });
        }

        /// <summary>
        /// Flies a part 400 px outward after a random 0 to 0.5 s delay; the sprite stays in its
        /// layer at the new position.
        /// </summary>
        IOperation PartTransitionOut(Sprite p)
        {
            return RunClock(new Vector2FromToAnimation(ClockManager)
            {
                From = p.Position,
                To = p.Position + GetPartTransitionOffset(p),
                BeginOffset = MathUtil.RandomFloat(0, 0.5f),
                Duration = 0.5f,
                ProgressTransform = ProgressTransforms.Decelerate(3),
                Apply = v => p.Position = v,
            });
        }

        /// <summary>
        /// Mirror of PartTransitionOut without a delay: the part starts 400 px out and lands in
        /// place over 0.5 to 1 s, so parts arrive staggered.
        /// </summary>
        IOperation PartTransitionIn(Sprite p)
        {
            return RunClock(new Vector2FromToAnimation(ClockManager)
            {
                From = p.Position + GetPartTransitionOffset(p),
                To = p.Position,
                Duration = 0.5f + MathUtil.RandomFloat(0, 0.5f),
                ProgressTransform = ProgressTransforms.Decelerate(3),
                Apply = v => p.Position = v,
            });
        }

        /// <summary>
        /// Offsets 400 px along the line from the play-area center through the sprite, so parts fly
        /// in and out radially. A part on the center itself (the product a wrong answer's replay
        /// merges two mirrored parts into) goes right.
        /// </summary>
        Vector2 GetPartTransitionOffset(Sprite p)
        {
            var v = MathUtil.RotationToUnitVector(MathUtil.UnitVectorToRotation(p.Position - PlayArea.Center));
            return v * 400;
        }

        /// <summary>
        /// Rejection sampling: points are drawn inside the play area shrunk by 32 px per side and
        /// redrawn until each lies at least 64 px from every earlier point. A count of 0 returns an
        /// empty list.
        /// </summary>
        List<Vector2> GetRandomPositions(int count)
        {
            var positions = new List<Vector2>();
            float minSpacing = 32;
            var bounds = PlayArea;
            bounds.Expand(-minSpacing, -minSpacing, -minSpacing, -minSpacing);

            for (int i = 0; i < count; i++)
            {
                Vector2 pos;
                do
                {
                    pos = MathUtil.RandomPointInRect(bounds);
                }
                while (positions.Count > 0 &&
                       positions
                        .Select(v => (v - pos).Length()).Min() < minSpacing * 2);

                positions.Add(pos);
            }

            return positions;
        }

        /// <summary>
        /// Two copies of the icon: the black-tinted parent acts as a shadow and the untinted child
        /// sits 2 px up and left of it. HitTestSkipChildren keeps hit testing on the parent.
        /// </summary>
        Sprite CreateUpgradeSprite(Upgrade upgrade)
        {
            var sprite = new FrameSprite(new Frame(Content.Load<Texture2D>(upgrade.IconPath)))
            {
                HitTestSkipChildren = true,
            };
            sprite.Color = Color.Black;

            sprite.Children.Add(new FrameSprite(new Frame(Content.Load<Texture2D>(upgrade.IconPath)))
            {
                Position = new Vector2(-2),
            });

            return sprite;
        }

        /// <summary>
        /// Touch ids captured by this screen; a touch end while running, or phone deactivation,
        /// releases them.
        /// </summary>
        List<int> _touchCaptures = new List<int>();

        /// <summary>
        /// Pauses the game and opens the page for recipe in the ZoomUI.
        /// </summary>
        void ShowRecipe(Recipe recipe)
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            var page = BuildRecipePage(OverlayLayer, recipe);

            ZoomUI.PushPage(page);
            FinishShowZoomUI();
        }

        /// <summary>
        /// A page with the recipe's own button at the top and one group listing its ingredients.
        /// </summary>
        Page BuildRecipePage(ScreenLayer layer, Recipe recipe)
        {
            var page = new Page(layer, "Recipe");

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);

            var header = TaptitudeGame.ZoomUiBuilder.BuildRecipeButton(layer, recipe);

            group.AddItem(header);

            page.AddGroup(group);

            BuildRecipeIngredientsPartial(layer, page, recipe);

            return page;
        }

        /// <summary>
        /// Counts repeated inputs so each ingredient gets one button with its count: inputs (plank,
        /// plank, nail) give plank 2 and nail 1. Ingredients that some recipe makes open a sub-page
        /// for their first producing recipe, built when the button is pressed; raw ingredients hide
        /// the arrow.
        /// </summary>
        void BuildRecipeIngredientsPartial(ScreenLayer layer, Page page, Recipe recipe)
        {
            var materialsGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            var ingredients = new Dictionary<Upgrade, int>();
            foreach (var ingredient in recipe.Inputs)
            {
                if (!ingredients.ContainsKey(ingredient))
                {
                    ingredients[ingredient] = 1;
                }
                else
                {
                    (ingredients[ingredient])++;
                }
            }

            foreach (var ingredient in ingredients.Keys)
            {
                EventHandler onUpgradePressed = null;

                var ingredientButton = TaptitudeGame.ZoomUiBuilder.BuildIngredientButton(layer, ingredient, ingredients[ingredient]);

                ingredientButton.SetValue1("Requires:  " + LevelManager.CountConverter(ingredients[ingredient]));

                if (ingredient.RecipesThatProduceThis != null && ingredient.RecipesThatProduceThis.Count > 0)
                {
                    ingredientButton.Pressed += onUpgradePressed ?? (onUpgradePressed = (s, e) =>
                    {
                        ingredientButton.SubPage = BuildRecipePage(layer, ingredient.RecipesThatProduceThis.First());
                    });
                }
                else
                {
                    ingredientButton.HideArrow = true;
                }
                materialsGroup.AddItem(ingredientButton);
            }

            page.AddGroup(materialsGroup);
        }


        /// <summary>
        /// Scores a correct answer: the pressed button glides onto the question mark while the
        /// other leaves, the parts fly out and the product is collected. Points are the product's
        /// sell value times the output quantity of its first recipe. A first success unlocks that
        /// recipe, then all round sprites and part bodies are torn down, and any time bonus comes
        /// last.
        /// </summary>
        IEnumerable<IOperation> DoRoundExitCorrect(RecipePart rootPart)
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("menuButton", SoundEffectPlayFlags.None, 0.5f);

            var pressedButton = _roundAnswer ? _correctButton : _incorrectButton;
            var otherButton = _roundAnswer ? _incorrectButton : _correctButton;
            // The unpressed button leaves toward its own side: the cross, on the right, moves
            // right, and the check, on the left, moves left.
            var otherOffset = _roundAnswer ? new Vector2(200, 0) : new Vector2(-200, 0);

            var points = rootPart.Upgrade.SellValue * rootPart.Upgrade.RecipesThatProduceThis.First().OutputQuantity;

            int timePenaltyStart = 30;
            // Time bonus falls linearly from 1000 at 0 s to 0 at 30 s: an answer in 6 s gives 1000
            // * 24 / 30 = 800, and 30 s or more gives nothing.
            var x = 1000 * Math.Max(0, timePenaltyStart - _answeredTime) / timePenaltyStart;

            yield return Parallel(new[]
            {
                SubSequence(AddScore("Correct Answer!", points)),
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = pressedButton.Position,
                    To = _question.Position,
                    Duration = 1.0f,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = v => pressedButton.Position = v,
                }),
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = otherButton.Position,
                    To = otherButton.Position + otherOffset,
                    Duration = 1.0f,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = v => otherButton.Position = v,
                }),
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = _question.Position,
                    To = _question.Position + new Vector2(0, 100),
                    Duration = 0.25f,
                    Apply = v => _question.Position = v,
                }),
                Parallel(_partSprites.Select(PartTransitionOut)),
            });

            _productLoot.Collect();
            _productLoot = null;

            var recipe = rootPart.Upgrade.RecipesThatProduceThis.First();
            // Only the first recipe that makes the product is checked; if it is still locked it is
            // rewarded, with a one-second "Recipe Unlocked!" pause.
            if (!recipe.Unlocked)
            {
                CollectRecipeReward(recipe);
                _notification.SetText("Recipe Unlocked!", 1, ClockManager);
                yield return Wait(1);
            }

            MiddleLayer.SpriteManager.Root.Children.Remove(_equalsSign);
            _equalsSign = null;
            // Every part sprite here still has the body from DoRoundIntro, since body-less sprites
            // appear only in the wrong-answer replay.
            for (int i = 0; i < _partSprites.Count; i++)
            {
                PartLayer.SpriteManager.Root.Children.Remove(_partSprites[i]);
                PhysicsManager.World.DestroyBody(_partSprites[i].Tag as Box2D.XNA.Body);
            }
            _partSprites = null;

            MiddleLayer.SpriteManager.Root.Children.Remove(_question);
            _question = null;

            MiddleLayer.SpriteManager.Root.Children.Remove(_correctButton);
            _correctButton = null;
            MiddleLayer.SpriteManager.Root.Children.Remove(_incorrectButton);
            _incorrectButton = null;

            // The bonus is skipped entirely when zero.
            if (x > 0)
            {
                yield return Wait(0.25f);

                yield return SubSequence(AddScore("Time Bonus", x));
            }
        }

        /// <summary>
        /// Shows message in the banner at once. When points round to a nonzero integer it also
        /// floats the signed amount from the banner row toward the score for 1.5 s after a 0.25 s
        /// delay and blocks until it lands: 12.6 shows "+13", -61.7 shows "-62". Score changes only
        /// on landing and never drops below 0. Points that round to 0 return immediately, which is
        /// how plain announcements such as "Round: 3" show without waiting.
        /// </summary>
        IEnumerable<IOperation> AddScore(string message, float points)
        {
            var bonus = (int)Math.Round(points);
            _notification.SetText(message, 1, ClockManager);
            if (bonus != 0)
            {
                var text = new TextSprite(ReasonText.Font)
                {
                    Position = new Vector2(PlayArea.Center.X, _notification.Position.Y),
                    HorizontalAlignment = TextHorizontalAlignment.Center,
                    VerticalAlignment = TextVerticalAlignment.Center,
                    Scale = new Vector2(0.5f),
                    Text = (bonus > 0 ? "+" : "") + bonus,
                };

                ForegroundLayer.SpriteManager.Root.Children.Add(text);

                var anim = new Vector2FromToAnimation(ClockManager)
                {
                    BeginOffset = 0.25f,
                    From = text.Position,
                    To = ScoreSprite.Position + new Vector2(0, 30),
                    Duration = 1.5f,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => text.Position = v,
                };

                anim.Complete += (s, e) =>
                {
                    Score += bonus;
                    if (Score < 0)
                    {
                        Score = 0;
                    }

                    if (text.Parent != null)
                    {
                        text.Parent.Children.Remove(text);
                    }
                };

                yield return RunClock(anim);
            }
        }

        /// <summary>
        /// Handles a wrong answer: a failure sound and banner, then the replay that rebuilds the
        /// tree in front of the player. Part sprites stay on screen for MainGameSequence to fly
        /// out; only their bodies, the question mark and the buttons go here, and the product and
        /// "=" are left for the continue path.
        /// </summary>
        IEnumerable<IOperation> DoRoundExitIncorrect(RecipePart rootPart)
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
            yield return SubSequence(AddScore("Wrong Answer", 0));

            yield return SubSequence(ShowWhyTheyGuessedWrong(rootPart));


            // Sprites created during the replay have no body, hence the Tag check.
            for (int i = 0; i < _partSprites.Count; i++)
            {
                if (_partSprites[i].Tag != null)
                    PhysicsManager.World.DestroyBody(_partSprites[i].Tag as Box2D.XNA.Body);
            }

            MiddleLayer.SpriteManager.Root.Children.Remove(_question);
            _question = null;

            MiddleLayer.SpriteManager.Root.Children.Remove(_correctButton);
            _correctButton = null;
            MiddleLayer.SpriteManager.Root.Children.Remove(_incorrectButton);
            _incorrectButton = null;
        }

        /// <summary>
        /// For each swappable upgrade name, the names GetRecipeTree may show in its place; each
        /// colour, quark colour or element maps to the other members of its set. Keys are matched
        /// against Upgrade.SerializeName, and values must resolve through GetUpgrade.
        /// </summary>
        public static Dictionary<string, List<string>> _swaps = new Dictionary<string, List<string>>()
        {
            {"red", new List<string>() {"green", "blue"} },
            {"green", new List<string>() {"red", "blue"} },
            {"blue", new List<string>() {"green", "red" } },

            {"yellow", new List<string>() {"magenta", "cyan" } },
            {"magenta", new List<string>() {"yellow", "cyan" } },
            {"cyan", new List<string>() {"magenta", "yellow" } },

            {"white", new List<string>(){"black"} },
            {"black", new List<string>(){"white"} },

            {"redquark", new List<string>() {"greenquark", "bluequark"} },
            {"greenquark", new List<string>() {"redquark", "bluequark"} },
            {"bluequark", new List<string>() {"greenquark", "redquark" } },

            {"nature", new List<string>() {"earth", "water" } },
            {"earth", new List<string>() {"nature", "water" } },
            {"water", new List<string>() {"earth", "nature" } },

            {"air", new List<string>() {"spirit", "fire" } },
            {"spirit", new List<string>() {"air", "fire" } },
            {"fire", new List<string>() {"spirit", "air" } },

            {"light", new List<string>() {"darkness" } },
            {"darkness", new List<string>() {"light" } },
        };

        /// <summary>
        /// One node of the displayed recipe tree. A tampered tree has exactly one odd node: IsFake
        /// marks an extra copy of a leaf added under the root, IsRemoved a leaf that is hidden, and
        /// a swapped node shows Upgrade while SwappedUpgrade holds the real ingredient.
        /// </summary>
        class RecipePart
        {
            public bool IsFake { get; set; }
            public bool IsRemoved { get; set; }
            public RecipePart Parent;
            public bool IsSwapped { get { return SwappedUpgrade != null; } }
            public Upgrade Upgrade;
            public Upgrade SwappedUpgrade;
            public Sprite UpgradeSprite;
            public List<RecipePart> Children = new List<RecipePart>();

            /// <summary>
            /// Hash is the upgrade's hash XORed with each set flag, so a fake copy hashes
            /// differently from a plain node of the same upgrade; that is what lets List.Remove in
            /// RemoveFakePart take out the fake and not the original. Equals compares only these
            /// hashes.
            /// </summary>
            public override int GetHashCode()
            {
                return Upgrade.GetHashCode() ^
                    (IsFake ? 1 : 0) ^
                    (IsRemoved ? 1 : 0) ^
                    (IsSwapped ? 1 : 0);
            }

            public override bool Equals(object obj)
            {
                return GetHashCode().Equals(obj.GetHashCode());
            }

            /// <summary>
            /// Fake nodes count as leaves, and CanBeExpanded keeps them from ever getting children.
            /// </summary>
            public bool IsLeaf { get { return IsFake || Children.Count == 0; } }

            /// <summary>
            /// Post-order: every child's subtree comes before the node itself and the root comes
            /// last, so FirstOrDefault searches reach deeper nodes before their ancestors.
            /// </summary>
            public IEnumerable<RecipePart> VisitSubtree()
            {
                foreach (var child in Children)
                {
                    foreach (var subChild in child.VisitSubtree())
                        yield return subChild;
                }
                yield return this;
            }

            /// <summary>
            /// Uses the first recipe that makes this upgrade and adds one child per input, repeated
            /// inputs as separate children.
            /// </summary>
            public void ExpandChildren()
            {
                var recipe = Upgrade.RecipesThatProduceThis.First();
                foreach (var child in recipe.Inputs)
                {
                    Children.Add(new RecipePart()
                    {
                        Parent = this,
                        Upgrade = child,
                    });
                }
            }

            /// <summary>
            /// Only real leaves whose upgrade has a producing recipe can grow.
            /// </summary>
            public bool CanBeExpanded
            {
                get
                {
                    return
                        !IsFake &&
                        Children.Count == 0 &&
                        Upgrade.RecipesThatProduceThis.Count() > 0;
                }
            }

            internal void PrintDebug(int indent)
            {
                var text = string.Empty;
                for (int i = 0; i < indent; i++)
                {
                    text += "  ";
                }

                if (IsLeaf)
                {
                    text += "[" + Upgrade.SerializeName + "]";
                }
                else
                {
                    text += Upgrade.SerializeName;
                }

                if (IsFake)
                {
                    text += " <<fake>>";
                }

                if (IsRemoved)
                {
                    text += " <<removed>>";
                }

                if (SwappedUpgrade != null)
                {
                    text += " <<swapped>>";

                }

                foreach (var child in Children)
                {
                    child.PrintDebug(indent + 1);
                }
            }
        }

        /// <summary>
        /// Builds the tree for upgrade by randomly expanding leaves into their recipe inputs, then
        /// tampers with one leaf when isCorrect is false.
        /// </summary>
        RecipePart GetRecipeTree(Upgrade upgrade, int minLeafs, int maxLeafs, bool isCorrect)
        {
            var root = new RecipePart()
            {
                Upgrade = upgrade,
            };

            root.ExpandChildren();

            float chanceToExpand = 0.25f;
            // Growth stops once the leaf count reaches maxLeafs or nothing can expand. The count
            // is checked before each expansion, so it can overshoot: 5 leaves with a maximum of 6,
            // expanding a node with 3 inputs, gives 7.
            while (root.VisitSubtree().Any(p => p.CanBeExpanded) && root.VisitSubtree().Where(p => p.IsLeaf).Count() < maxLeafs)
            {
                var expandCandidates = root.VisitSubtree().Where(p => p.CanBeExpanded).ToArray();

                Scramble(expandCandidates);

                bool expanded = false;
                // Each candidate, in shuffled order, gets a 25% chance and at most one expands per
                // pass. A pass with no expansion ends growth once minLeafs is met; otherwise the
                // loop tries again.
                for (int i = 0; i < expandCandidates.Length; i++)
                {
                    if (MathUtil.RandomBool(chanceToExpand))
                    {
                        expandCandidates[i].ExpandChildren();
                        expanded = true;
                        break;
                    }
                }

                if (!expanded)
                {
                    if (root.VisitSubtree().Where(p => p.IsLeaf).Count() >= minLeafs)
                    {
                        break;
                    }
                }
            }

            // Tampering picks a random leaf. If its name is in _swaps, a coin flip may swap it for
            // another name of its set, keeping the real upgrade in SwappedUpgrade. Otherwise a
            // fake duplicate is added under the root, always when there are fewer than 4 leaves
            // and on a coin flip otherwise; the remaining case hides the leaf.
            if (!isCorrect)
            {
                // replace at random any leaf node with something
                var leafNodes = root.VisitSubtree().Where(p => p.IsLeaf).ToArray();
                var leafNode = leafNodes[MathUtil.RandomInt(leafNodes.Length)];
                var leafNodeCount = root.VisitSubtree().Where(p => p.IsLeaf).Count();

                bool applySwap = _swaps.ContainsKey(leafNode.Upgrade.SerializeName);

                if (applySwap && MathUtil.RandomBool())
                {
                    var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                    var names = _swaps[leafNode.Upgrade.SerializeName];
                    var name = names[MathUtil.RandomInt(names.Count)];
                    leafNode.SwappedUpgrade = leafNode.Upgrade;
                    leafNode.Upgrade = upgrades.GetUpgrade(name);
                }
                else
                {
                    if (leafNodeCount < 4 || MathUtil.RandomBool())
                    {
                        var fakeNode = new RecipePart()
                        {
                            Parent = root,
                            Upgrade = leafNode.Upgrade,
                            IsFake = true,
                        };
                        root.Children.Add(fakeNode);
                    }
                    else
                    {
                        leafNode.IsRemoved = true;
                    }
                }
            }

            return root;
        }

        /// <summary>
        /// Swaps a random pair once per element; arrays of length 0 or 1 stay as they are.
        /// </summary>
        static void Scramble(RecipePart[] parts)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                var j = MathUtil.RandomInt(parts.Length);
                var k = MathUtil.RandomInt(parts.Length);

                var c = parts[j];
                parts[j] = parts[k];
                parts[k] = c;
            }
        }

        /// <summary>
        /// Replay step for a node whose children are all plain leaves: the children pulse to 1.5x
        /// and back, glide to their centroid in 0.5 s, and are replaced there by one sprite of the
        /// parent. Clearing the children makes the parent a leaf, so a later pass can collapse it
        /// into its own parent.
        /// </summary>
        IEnumerable<IOperation> CollapseLeafPartsIntoParent(RecipePart parentPart)
        {
            yield return Parallel(parentPart.Children.Select(c => new { c, s = c.UpgradeSprite }).Select(a =>
                RunClock(new FloatFromToAnimation(ClockManager)
                {
                    From = 1,
                    To = 1.5f,

                    Duration = 0.25f,
                    AutoReverse = true,
                    ProgressTransform = ProgressTransforms.Snake,

                    Apply = v =>
                    {
                        a.s.Scale = new Vector2(v);
                    },
                })));

            yield return Wait(0.25f);

            // Centroid of the children: sprites at (0,0), (100,0) and (50,90) meet at (50,30).
            var center = parentPart.Children.Select(c => c.UpgradeSprite.Position).Aggregate((v1, v2) => v1 + v2) / parentPart.Children.Count;
            yield return Parallel(parentPart.Children.Select(c => new { c, s = c.UpgradeSprite }).Select(a =>
                RunClock(new Vector2FromToAnimation(ClockManager)
                {
                    From = a.s.Position,
                    To = center,

                    Duration = 0.5f,

                    Apply = v =>
                    {
                        a.s.Position = v;
                    },
                })));

            // Child sprites and any bodies are destroyed; the new parent sprite gets no body.
            foreach (var c in parentPart.Children)
            {
                if (c.UpgradeSprite != null)
                {
                    c.UpgradeSprite.Parent.Children.Remove(c.UpgradeSprite);
                    _partSprites.Remove(c.UpgradeSprite);

                    var physicsBody = c.UpgradeSprite.Tag as Box2D.XNA.Body;
                    if (physicsBody != null)
                    {
                        PhysicsManager.World.DestroyBody(physicsBody);
                    }
                }

            }

            var upgradeSprite = CreateUpgradeSprite(parentPart.Upgrade);
            upgradeSprite.Position = center;
            _partSprites.Add(upgradeSprite);
            parentPart.UpgradeSprite = upgradeSprite;

            parentPart.Children.Clear();

            PartLayer.SpriteManager.Root.Children.Add(upgradeSprite);

            yield return Wait(1.0f);
        }

        /// <summary>
        /// Explains a wrong answer by rebuilding the tree. Each pass first collapses one node whose
        /// children are all plain leaves and starts over; only when none is left does it undo the
        /// tampering: fakes blink out, hidden parts blink in at the centre, swapped parts flicker
        /// back to the real ingredient. Undoing makes new collapses possible, so passes repeat
        /// until one changes nothing, by which point the tree has shrunk to a single sprite of the
        /// product.
        /// </summary>
        IEnumerable<IOperation> ShowWhyTheyGuessedWrong(RecipePart rootPart)
        {
            bool didSomething = true;
            while (didSomething)
            {
                didSomething = false;
                var collapsable = rootPart.VisitSubtree()
                    .Where(p => 
                        p.Children.Count > 0 &&
                        p.Children.All(p2 => p2.IsLeaf && !p2.IsFake && !p2.IsRemoved && !p2.IsSwapped))
                        .FirstOrDefault();

                // if something can be collapsed, collapse it.
                if (collapsable != null)
                {
                    didSomething = true;
                    yield return SubSequence(CollapseLeafPartsIntoParent(collapsable));
                    continue;
                }

                // remove any fake parts
                var fakeParts = rootPart.VisitSubtree()
                    .Where(p2 => p2.IsFake)
                    .ToArray();

                for (int i = 0; i < fakeParts.Length; i++)
                {
                    var p = fakeParts[i];
                    didSomething = true;
                    yield return SubSequence(RemoveFakePart(p));
                }

                // add any removed parts
                var removedParts = rootPart.VisitSubtree()
                    .Where(p2 => p2.IsRemoved)
                    .ToArray();

                for (int i = 0; i < removedParts.Length; i++)
                {
                    var p = removedParts[i];
                    didSomething = true;
                    yield return SubSequence(AddRemovedPart(p));
                }

                // replace any swapped parts
                var swappedParts = rootPart.VisitSubtree()
                    .Where(p2 => p2.IsSwapped)
                    .ToArray();

                for (int i = 0; i < swappedParts.Length; i++)
                {
                    var p = swappedParts[i];
                    didSomething = true;
                    yield return SubSequence(ReplaceSwappedPart(p));
                }
            }

            yield break;
        }

        /// <summary>
        /// Reveals a swapped part: the shown sprite's body goes, a sprite of the real upgrade takes
        /// the same spot, and the two flicker three times at 0.25 s each before the real one stays
        /// for 0.5 s, 2 s in all. Clearing SwappedUpgrade makes the node plain so it can be
        /// collapsed.
        /// </summary>
        IEnumerable<IOperation> ReplaceSwappedPart(RecipePart part)
        {
            var root = part.UpgradeSprite.Parent;

            var oldSprite = part.UpgradeSprite;
            _partSprites.Remove(oldSprite);

            var oldPhysicsBody = oldSprite.Tag as Box2D.XNA.Body;
            if (oldPhysicsBody != null)
            {
                PhysicsManager.World.DestroyBody(oldPhysicsBody);
            }

            var newSprite = CreateUpgradeSprite(part.SwappedUpgrade);
            newSprite.Position = oldSprite.Position;
            _partSprites.Add(newSprite);
            part.SwappedUpgrade = null;
            part.UpgradeSprite = newSprite;

            for (int i = 0; i < 3; i++)
            {
                root.Children.Remove(oldSprite);
                root.Children.Add(newSprite);
                yield return Wait(0.25f);

                root.Children.Add(oldSprite);
                root.Children.Remove(newSprite);
                yield return Wait(0.25f);
            }

            root.Children.Remove(oldSprite);
            root.Children.Add(newSprite);
            yield return Wait(0.5f);
        }

        /// <summary>
        /// Brings back a hidden part at the play-area centre, blinking it in three times before it
        /// stays; clearing IsRemoved lets its parent collapse. The new sprite gets no physics body.
        /// </summary>
        IEnumerable<IOperation> AddRemovedPart(RecipePart part)
        {
            var root = PartLayer.SpriteManager.Root;

            var sprite = CreateUpgradeSprite(part.Upgrade);
            sprite.Position = PlayArea.Center;

            _partSprites.Add(sprite);

            part.IsRemoved = false;
            part.UpgradeSprite = sprite;

            for (int i = 0; i < 3; i++)
            {
                root.Children.Add(sprite);
                yield return Wait(0.25f);

                root.Children.Remove(sprite);
                yield return Wait(0.25f);
            }
            root.Children.Add(sprite);
            yield return Wait(0.5f);
        }

        /// <summary>
        /// Drops a fake part: its body goes and the node leaves its parent's children at once, then
        /// the sprite blinks three times and disappears. The sprite's parent is read first because
        /// the blinking removes and re-adds the sprite.
        /// </summary>
        IEnumerable<IOperation> RemoveFakePart(RecipePart part)
        {
            var root = part.UpgradeSprite.Parent;

            _partSprites.Remove(part.UpgradeSprite);

            var physicsBody = part.UpgradeSprite.Tag as Box2D.XNA.Body;
            if (physicsBody != null)
            {
                PhysicsManager.World.DestroyBody(physicsBody);
            }

            part.Parent.Children.Remove(part);

            for (int i = 0; i < 3; i++)
            {
                root.Children.Remove(part.UpgradeSprite);
                yield return Wait(0.25f);

                root.Children.Add(part.UpgradeSprite);
                yield return Wait(0.25f);
            }

            root.Children.Remove(part.UpgradeSprite);
            yield return Wait(0.5f);
        }

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }

        public override void UpdateScore()
        {
            // do nothing here since we're managing score ourselves
        }

        /// <summary>
        /// Touches are recorded only while the game runs; _touchBegins and _touchEnds hold just the
        /// current frame's events because OnUpdate clears them every update.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete)
            {
                _touchBegins[id] = position;
                _touchLocations[id] = position;
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete && _touchLocations.ContainsKey(id))
            {
                _touchLocations[id] = position;
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            // The held position is dropped even while paused, so a finger lifted during a menu is
            // not left as held.
            if (_touchLocations.ContainsKey(id))
            {
                _touchLocations.Remove(id);
            }

            if (!IsPaused && !IsComplete)
            {
                _touchEnds[id] = position;

                if (_touchCaptures.Contains(id))
                {
                    _touchCaptures.Remove(id);
                }
            }
        }

        Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();

        /// <summary>
        /// _lastGameTime moves on here too, so race times include paused menu time. _firstGameTime
        /// is set lazily on the first update, with TimeSpan.Zero meaning not yet set.
        /// </summary>
        protected override void OnPausedUpdate(GameEngineTime time)
        {
            _lastGameTime = time.TotalGameTime;
            if (_firstGameTime == TimeSpan.Zero)
            {
                _firstGameTime = _lastGameTime;
            }
            base.OnPausedUpdate(time);
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            _lastGameTime = time.TotalGameTime;
            if (_firstGameTime == TimeSpan.Zero)
            {
                _firstGameTime = _lastGameTime;
            }

            base.OnUpdate(time);
            if (!IsPaused && !IsComplete)
            {
                // Advances the answer clock only while the game runs.
                _elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;

                if (_syncPhysics)
                {
                    // Each body whose user data is a sprite places that sprite at its position
                    // scaled back to pixels; bodies without a sprite, such as the walls, are
                    // skipped.
                    for (var b = PhysicsManager.World.GetBodyList(); b != null; b = b.GetNext())
                    {
                        var s = b.GetUserData() as Sprite;
                        if (s != null)
                        {
                            s.Position = FromPhysics(b.Position);
                        }
                    }
                }
            }
            else if (IsComplete)
            {
                // After completion, five particles per update appear at random points across the
                // whole screen.
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(ForegroundLayer,
                        MathUtil.RandomVector2(Vector2.Zero, new Vector2(TAPTITUDE_SCREEN_WIDTH, TAPTITUDE_SCREEN_HEIGHT)),
                        Theme.ParticleColor);
                }
            }

            // Cleared every update, paused or not, so these dictionaries never carry events into
            // the next frame.
            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        /// <summary>
        /// Seconds of running, unpaused, incomplete play; DoRound takes differences of it.
        /// </summary>
        float _elapsedTime;

        TimeSpan _lastGameTime = TimeSpan.Zero;
        TimeSpan _firstGameTime = TimeSpan.Zero;
        /// <summary>
        /// Forgets all touch state on deactivation so no touch stays held or captured afterwards.
        /// </summary>
        public override void OnPhoneDeactivated()
        {
            base.OnPhoneDeactivated();

            _touchBegins.Clear();
            _touchEnds.Clear();
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }

    }
}
