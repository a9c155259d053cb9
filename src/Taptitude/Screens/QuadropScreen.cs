/*
 * Runs a falling-block puzzle level on a board of 10 columns by 20 rows. Each piece comes off a
 * preview queue, falls one row per timed step, is steered by drags, taps and upward flicks, and
 * when it settles its tiles are written into LockedTiles. The game flow is a coroutine chain
 * (DoGame, MainGameSequence, DropNextQuad, HandleCompleteRows) that yields IOperation steps, while
 * the touch handlers only record state that HandleInput consumes on the next step. OnUpdate
 * advances _elapsedSeconds, which drives the fall and lock timers, and repaints the background
 * grid with a landing ghost at the position UpdateTiles last stored. Cleared rows add score,
 * update line and level counters and stats, and shift the rows above them down. The game ends when
 * a piece rests partly above the board or locks without having fallen a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Layout;
using Taptitude.Sprites;
using Taptitude.Stats;

namespace Taptitude.Screens
{
    public class QuadropScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Pairs a piece with its four tile sprites so the queue and the hold slot can move the
        /// same sprites between preview, hold box and board.
        /// </summary>
        private class QuadStash
        {
            public Quad Quad;
            public QuadTileSprite[] Tiles;
        }

        private ScreenLayer LockedTileLayer { get; set; }
        private ScreenLayer BackgroundTileLayer { get; set; }
        private ScreenLayer QuadLayer { get; set; }

		/// <summary>
		/// Indexed [row, column], 20 by 10. FillBackgroundTiles recolours every one of these cells
		/// each frame.
		/// </summary>
		public QuadTileSprite[,] BackgroundTiles { get; set; }
		/// <summary>
		/// Indexed [row, column]. A null cell is empty, and any non-null cell blocks CheckCollide.
		/// </summary>
		public QuadTileSprite[,] LockedTiles { get; set; }

		/// <summary>
		/// Width 340 by height 680 gives ten columns by twenty rows of 34-pixel cells. The right
		/// edge at x 410 meets the right-hand panels, which start at 480 - 70.
		/// </summary>
		private BoundingRect PlayArea = new BoundingRect(new Vector2(70, 119)) { Size = new Vector2(10 * 34, 20 * 34) };

        private int _lineCount = 0;

        /// <summary>
        /// -1 means no finger is tracked. Only the first finger down is followed until it lifts.
        /// </summary>
        private int _touchID = -1;
        /// <summary>
        /// _touchAnchor moves by exactly 34 for each column shifted, so any leftover drag distance
        /// carries over to the next check.
        /// </summary>
        private Vector2 _touchAnchor = Vector2.Zero, _touchPosition = Vector2.Zero, _touchOldPosition = Vector2.Zero;

        /// <summary>
        /// Set by OnTouchEnd for a touch that did not drag. HandleInput reads it once and clears
        /// it.
        /// </summary>
        private Vector2? _tapPosition = new Vector2?();
        /// <summary>
        /// Set by OnFlick and cleared by HandleInput after it has been tested for the hold gesture.
        /// </summary>
        private Vector2? _flickDelta = new Vector2?();

        /// <summary>
        /// Sum of game-time deltas from OnUpdate. The fall and lock-delay loops compare against it.
        /// </summary>
        private float _elapsedSeconds;

		/// <summary>
		/// Read by MainGameSequence after each DropNextQuad. True means game over.
		/// </summary>
		public bool _failedToDrop { get; set; }
		/// <summary>
		/// Blocks a second hold for the same piece. It is reset only when a piece locks.
		/// </summary>
		public bool _swappedHold { get; set; }
		
		/// <summary>
		/// Front item is the next piece to drop. It starts with five items and stays at five
		/// outside the step that returns a held piece.
		/// </summary>
		private List<QuadStash> _quadQueue;
        private QuadStash _hold;

        private TextSprite _levelText, _lineText;
        private bool _dragged;

        /// <summary>
        /// True while the front of the queue is the piece returned from hold, so GetNextQuad skips
        /// refilling the queue for that draw.
        /// </summary>
        private bool _holdInQueue, _fastDropping;
        private NineGridSprite _queueBorder;

        private bool _menuShowing;

        /// <summary>
        /// _didFreeBlast marks the free blast as used and _didCreditBlast the paid one.
        /// _shouldDoBlast is set by the confirm buttons on the blast page.
        /// </summary>
        private bool _didCreditBlast, _didFreeBlast, _shouldDoBlast;
        private TextSprite _blastText;
        private NineGridSprite _blastBorder;

		/// <summary>
		/// Marks with 1 every cell the ghost passes through on its way down. It is cleared at the
		/// start of each DrawShadow.
		/// </summary>
		private int[,] ShadowBuffer = new int[20, 10];

		/// <summary>
		/// At (-1,-1) with all offsets at (-1,-1), every ghost cell falls at column -2, so
		/// CheckCollide fails at once and no ghost shows until the first UpdateTiles call.
		/// </summary>
		private QuadOffset ShadowPosition = new QuadOffset() { X = -1, Y=-1 };
		private QuadOffset[] ShadowOffsets = new QuadOffset[]
			{
				new QuadOffset() { X = -1, Y=-1 },
				new QuadOffset() { X = -1, Y=-1 },
				new QuadOffset() { X = -1, Y=-1 },
				new QuadOffset() { X = -1, Y=-1 }
			};

        /// <summary>
        /// Turns on the upgrade inventory and pushes the upgrade HUD down by 550 pixels of top
        /// margin.
        /// </summary>
        public QuadropScreen(ScreenManager manager, LevelDescriptor level) : 
            base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Margin = new Thickness(0, 550, 0, 0);
        }

        /// <summary>
        /// Returns null. The backdrop here comes from the animated BackgroundTiles grid.
        /// </summary>
        public override string GetBackgroundImageAsset()
        {
            return null;
        }

        /// <summary>
        /// Builds the three overlay layers, the side panels and labels, the 20 by 10 background
        /// grid, and an initial queue of five random pieces.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            QuadLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            LockedTileLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            LockedTiles = new QuadTileSprite[20, 10];

            BackgroundTileLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            var frameTexture = Content.Load<Texture2D>("GroupItemBoth");
            var groupFrameBorders = new Thickness(13);

            var backgroundLeft1 = new NineGridSprite(frameTexture, groupFrameBorders) { Position = new Vector2(0, 150), Width = 70, Height = 90 };
            BackgroundTileLayer.SpriteManager.Root.Children.Add(backgroundLeft1);
            var backgroundLeft2 = new NineGridSprite(frameTexture, groupFrameBorders) { Position = new Vector2(0, 250), Width = 70, Height = 90 };
            BackgroundTileLayer.SpriteManager.Root.Children.Add(backgroundLeft2);
            // Tall enough for the five-piece preview (90 * 4 + 10 = 370). UpdateItemsInQueue
            // shrinks it to 90 when only one preview is shown.
            _queueBorder = new NineGridSprite(frameTexture, groupFrameBorders) { Position = new Vector2(480 - 70, 150), Width = 70, Height = 90 * 4 + 10 };
            BackgroundTileLayer.SpriteManager.Root.Children.Add(_queueBorder);

			var backgroundLeft3 = new NineGridSprite(frameTexture, groupFrameBorders) { Position = new Vector2(0, 710), Width = 70, Height = 90 };
            BackgroundTileLayer.SpriteManager.Root.Children.Add(backgroundLeft3);
            // This border and _blastText are detached once the credit blast has been used.
            _blastBorder = new NineGridSprite(frameTexture, groupFrameBorders) { Position = new Vector2(480 - 70, 710), Width = 70, Height = 90 };
            BackgroundTileLayer.SpriteManager.Root.Children.Add(_blastBorder);

            var smallFont = Content.Load<SpriteFont>("Fonts/nes_small");
            var holdText = new TextSprite(smallFont) { Position = new Vector2(15, 154), HorizontalAlignment = TextHorizontalAlignment.Center, VerticalAlignment = TextVerticalAlignment.Center, Text = "Hold" };
			BackgroundTileLayer.SpriteManager.Root.Children.Add(holdText);
			var nextText = new TextSprite(smallFont) { Position = new Vector2(425, 154), HorizontalAlignment = TextHorizontalAlignment.Center, VerticalAlignment = TextVerticalAlignment.Center, Text = "Next" };
			BackgroundTileLayer.SpriteManager.Root.Children.Add(nextText);

			var levelText = new TextSprite(smallFont) { Position = new Vector2(12, 254), HorizontalAlignment = TextHorizontalAlignment.Center, VerticalAlignment = TextVerticalAlignment.Center, Text = "Level" };
			BackgroundTileLayer.SpriteManager.Root.Children.Add(levelText);
			_levelText = new TextSprite(Content.Load<SpriteFont>("Fonts/nes_large")) { Position = new Vector2(35, 295), HorizontalAlignment = TextHorizontalAlignment.Left, VerticalAlignment = TextVerticalAlignment.Top, Text = "1" };
			BackgroundTileLayer.SpriteManager.Root.Children.Add(_levelText);

			var backgroundLeft4 = new NineGridSprite(frameTexture, groupFrameBorders) { Position = new Vector2(0, 350), Width = 70, Height = 90 };
            BackgroundTileLayer.SpriteManager.Root.Children.Add(backgroundLeft4);

			var lineText = new TextSprite(smallFont) { Position = new Vector2(12, 354), HorizontalAlignment = TextHorizontalAlignment.Center, VerticalAlignment = TextVerticalAlignment.Center, Text = "Lines" };
			BackgroundTileLayer.SpriteManager.Root.Children.Add(lineText);
			_lineText = new TextSprite(Content.Load<SpriteFont>("Fonts/nes_large")) { Position = new Vector2(35, 395), HorizontalAlignment = TextHorizontalAlignment.Left, VerticalAlignment = TextVerticalAlignment.Top, Text = "0" };
			BackgroundTileLayer.SpriteManager.Root.Children.Add(_lineText);

			var dropText = new TextSprite(smallFont) { Position = new Vector2(15, 755), HorizontalAlignment = TextHorizontalAlignment.Center, VerticalAlignment = TextVerticalAlignment.Top, Text = "Drop", Color = Color.White };
			BackgroundTileLayer.SpriteManager.Root.Children.Add(dropText);
            _blastText = new TextSprite(smallFont) { Position = new Vector2(480 - 15, 755), HorizontalAlignment = TextHorizontalAlignment.Right, VerticalAlignment = TextVerticalAlignment.Top, Text = "Blast", Color = Color.White };
            BackgroundTileLayer.SpriteManager.Root.Children.Add(_blastText);
            
            var boardRect = new RectangleSprite()
            {
                StrokeThickness = 1,
                StrokeColor = Color.AliceBlue,
                Color = Color.Transparent,
                Position = PlayArea.Center,
                Width = PlayArea.Width,
                Height = PlayArea.Height,
            };

            // Cells are placed on GetTilePosition centres, drawn black at first, then recoloured
            // every frame by FillBackgroundTiles.
            BackgroundTiles = new QuadTileSprite[20, 10];

            // Populate background tiles
            for (int y = 0; y < 20; y++)
            {
                for (int x = 0; x < 10; x++)
                {
					QuadTileSprite tile = new QuadTileSprite(Content)
					{
						Position = GetTilePosition(x, y),
						Width = 34,
						Height = 34,
						Color = Color.Black,
						StrokeThickness = 0
					};

                    tile.StrokeColor = Color.Black;
                    BackgroundTiles[y, x] = tile;
                    BackgroundTileLayer.SpriteManager.Root.Children.Add(tile);
                }
            }
            
            // Queue 5 random tiles
            _quadQueue = new List<QuadStash>();
            // QueueRandomQuad needs _quadQueue to exist, so the list is created just above.
            for (int i = 0; i < 5; i++)
            {
                QueueRandomQuad();
            }
        }

        /// <summary>
        /// Picks one of seven piece classes, one for each switch case from 0 to 6. It appends the
        /// piece with its tiles to the queue and relayouts the preview.
        /// </summary>
        private void QueueRandomQuad()
        {
            Quad quad = null;

            switch(MathUtil.RandomInt(7))
            {
                case 0:
                    quad = new TQuad(this, Content);
                    break;
                case 1:
                    quad = new IQuad(this, Content);
                    break;
                case 2:
                    quad = new LQuad(this, Content);
                    break;
                case 3:
                    quad = new L2Quad(this, Content);
                    break;
				case 4:
					quad = new OQuad(this, Content);
                    break;
                case 5:
                    quad = new SQuad(this, Content);
                    break;
                case 6:
               		quad = new ZQuad(this, Content);
                    break;
            }
            
            QuadTileSprite[] tiles = quad.Tiles;
            _quadQueue.Add(new QuadStash()
            {
                Quad = quad,
                Tiles = tiles
            });

            UpdateItemsInQueue();
        }

        /// <summary>
        /// Builds a 34-pixel tile whose stroke sits halfway between white and the fill colour, for
        /// example Color.Lerp(White, Red, 0.5) gives a pink edge, and then locks it.
        /// </summary>
        private void AddLockedTile(int x, int y, Color color)
        {
            var tile = new QuadTileSprite(Content)
            {
                Width = 34,
                Height = 34,
                StrokeThickness = 4,
                Color = color, 
                StrokeColor = Color.Lerp(Color.White, color, 0.5f) 

            };

            AddLockedTile(x, y, tile);
        }

        private void AddLockedTile(int x, int y, QuadTileSprite tile)
        {
            // A cell must hold at most one locked tile. Writing into an occupied cell throws
            // instead of replacing the tile.
            if (LockedTiles[y, x] != null)
            {
                throw new InvalidOperationException();
            }

            LockedTiles[y, x] = tile;
            tile.Position = GetTilePosition(x, y);
            LockedTileLayer.SpriteManager.Root.Children.Add(tile);

            // Animates the tile's colour toward white over 0.5 s with AutoReverse set, so a newly
            // locked tile flashes.
            new ColorFromToAnimation(ClockManager) { From = tile.Color, To = Color.White, Duration = 0.5, AutoReverse = true, Apply = (v) => tile.Color = v }.Start();
        }

        /// <summary>
        /// Returns the pixel centre of a cell. For example, (0,0) gives (70+17, 119+17) = (87,136),
        /// and (9,19) gives (70+323, 119+663) = (393,782).
        /// </summary>
        private Vector2 GetTilePosition(int x, int y)
        {
			return PlayArea.Min + new Vector2(34 * x + 17, 34 * y + 17);
        }

        /// <summary>
        /// Lays a piece out in the hold box at 10 pixels per offset unit around (35,195), to match
        /// the 10/34 tile scale used there.
        /// </summary>
        private Vector2 GetHoldPosition(QuadOffset quadOffset)
        {
			return new Vector2(35 + 10 * quadOffset.X, 
				195 + 10 * quadOffset.Y);
        }

        /// <summary>
        /// Centres preview slot i at x 445 and y 215 + 70i. Slot 0 sits at 215 and slot 4 at 495,
        /// inside the 150 to 520 span of the tall queue border.
        /// </summary>
        private Vector2 GetQueuePosition(int i, QuadOffset quadOffset)
        {
			return new Vector2(35 + (480 - 70) + 10 * quadOffset.X, 
				215 + 10 * quadOffset.Y + 70 * i);
        }

        /// <summary>
        /// Recolours the whole grid every frame, then overlays the ghost. The stroke has to be
        /// reset here first so that only the cells DrawShadow picks this frame keep the white
        /// outline.
        /// </summary>
        private void FillBackgroundTiles(float time)
        {
			for (int y = 0; y < 20; y++)
			{
				for (int x = 0; x < 10; x++)
				{
					QuadTileSprite tile = BackgroundTiles[y, x];
					// The product of four cosines lies in [-1,1], so blue ranges from 0.10 to
					// 0.60. The time terms make the pattern drift.
					tile.Color = new Color(0.05f, 0.05f, 0.35f + 0.25f * 
						(float)(Math.Cos(x * Math.PI / 10 + 0.7f * time) *
						        Math.Cos(y * Math.PI / 20 - 0.6f * time) *
						        Math.Cos((x + Math.PI / 4) * Math.PI / 8.5f - 0.4f * time) *
						        Math.Cos((y + Math.PI / 4) * Math.PI / 17.7f + 0.5f * time)));
					tile.StrokeColor = Color.Transparent;
					tile.StrokeThickness = 0;
				}
			}
            DrawShadow();
        }

		/// <summary>
		/// Walks the current piece's shape down from ShadowPosition until it would collide. It
		/// fills ShadowBuffer with every cell swept, outlines the final resting cells in white, and
		/// lightens the swept cells by 15%.
		/// </summary>
		private void DrawShadow()
		{
			for (int y = 0; y < 20; y++)
				for (int x = 0; x < 10; x++)
					ShadowBuffer[y, x] = 0;

			// Update shadows
			QuadOffset pos = ShadowPosition;
			// CheckCollide allows rows above the board here, so a piece just spawned with cells at
			// row -1 still gets a ghost. Those cells are skipped by the bounds test below.
			while (!CheckCollide(pos.X, pos.Y, ShadowOffsets))
			{
				for (int i = 0; i < 4; i++)
				{
					int xx = pos.X + ShadowOffsets[i].X;
					int yy = pos.Y + ShadowOffsets[i].Y;

					if (xx >= 0 && xx < 10 && yy >= 0 && yy < 20)
						ShadowBuffer[yy, xx] = 1;
				}
				pos.Y++;
			}

			// The walk ends on the first colliding row, so when it moved at all, stepping back one
			// row gives the landing spot that is outlined.
			if (pos.X != ShadowPosition.X || pos.Y != ShadowPosition.Y)
			{
				pos.Y--;
				for (int j=0; j < 4; j++)
				{
					int x = pos.X + ShadowOffsets[j].X;
					int y = pos.Y + ShadowOffsets[j].Y;
					if (x >= 0 && x < 10 && y >= 0 && y < 20)
					{
						this.BackgroundTiles[y, x].StrokeThickness = 4;
						this.BackgroundTiles[y, x].StrokeColor = Color.White;
					}
				}
			}
				
			// Lightens every cell the piece would pass through, not only its landing cells, giving
			// a column-shaped trail.
			for (int y = 0; y < 20; y++)
			{
				for (int x = 0; x < 10; x++)
				{
					if (ShadowBuffer[y, x]>0)
					{
						BackgroundTiles[y, x].Color = 
							Color.Lerp(BackgroundTiles[y, x].Color, Color.White, 0.15f);
					}
				}
			}
		}

        public override bool IsCustomAsyncLoadComplete
        {
            get { return base.IsCustomAsyncLoadComplete; }
        }

        /// <summary>
        /// Resets the score for this level and shifts the score sprite up 8 pixels at three-quarter
        /// scale.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            Score = 0;
            IsScoreEnabled = true;
            ScoreSprite.Position -= new Vector2(0, 8);
            ScoreSprite.Scale *= 0.75f;
        }

        /// <summary>
        /// The preview count depends on the enabled upgrades, so the queue is laid out again after
        /// they change.
        /// </summary>
        public override void ResetUpgrades(Taptitude.Upgrades.UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            UpdateItemsInQueue();
        }

        /// <summary>
        /// Converts loot picked up during play into bonus coins: 1 for a coin, 5 for a dollar, 25
        /// for a stack, 100 for a diamond. Upgrade loot becomes an upgrade reward. Loot arriving
        /// after completion only reaches the base handler.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (!IsComplete)
            {
                if (loot is CoinLoot)
                {
                    BonusCoins += 1;
                    return;
                }

                if (loot is DollarLoot)
                {
                    BonusCoins += 5;
                    return;
                }

                if (loot is DollarStackLoot)
                {
                    BonusCoins += 25;
                    return;
                }

				if (loot is DiamondLoot)
				{
					BonusCoins += 100;
					return;
				}

                if (loot is UpgradeLoot)
                {
                    this.CollectUpgradeReward(loot as UpgradeLoot);
                    return;
                }
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Starts the game coroutine when the screen becomes active.
            ExecuteSequence(DoGame());
        }

        private IEnumerable<IOperation> DoGame()
        {
            yield return BasicOps.SubSequence(MainGameSequence());
            // Runs only after MainGameSequence breaks out on game over.
            OnLevelComplete();
        }
        
        private IEnumerable<IOperation> MainGameSequence()
        {
            // Flies the background grid in before the first piece drops.
            yield return BasicOps.SubSequence(DoBackgroundTileTransition(false));

            while (true)
            {
                yield return BasicOps.SubSequence(DropNextQuad());

                // A hold also ends DropNextQuad with _failedToDrop false, so row checking runs
                // then too and finds no new full rows.
                if (!_failedToDrop)
                {
                    yield return BasicOps.SubSequence(HandleCompleteRows());
                }
                else
                {
                    // Game-over path: it plays the exit transition of the background grid, then
                    // leaves the loop.
                    yield return BasicOps.SubSequence(DoLockedTilesTransition());

                    yield return BasicOps.SubSequence(DoBackgroundTileTransition(true));

					// Game over
                	break;
				}
            }
        }

        /// <summary>
        /// Drives one piece from spawn until it locks, goes to hold, or ends the game. Each falling
        /// step waits dropMod seconds, or almost no time while fast dropping, then tries to move
        /// down one row. When blocked, it allows 0.5 s of further input before locking.
        /// </summary>
        private IEnumerable<IOperation> DropNextQuad()
        {
            // Starts pessimistic. Only a successful downward move or a hold clears it, so a piece
            // that locks without ever falling a row ends the game.
            _failedToDrop = true;

            // Add next quad to top of the screen
            int angle = 0;
            Quad quad = GetNextQuad();
            QuadTileSprite[] tiles = quad.Tiles;
            // The spawn point is column 5, row 0 at angle 0. Cells with negative offsets start
            // above the board, and UpdateTiles keeps those tiles off-screen until they enter.
            int dropX = 5, dropY = 0;

            QuadOffset[] offsets = quad.GetOffsets(angle);
            // Integer division makes speed change every ten lines. For example, 0 lines gives 0.75
            // s per row, 25 lines gives 0.75 - 2 * 0.075 = 0.6 s, and 100 lines gives 0, clamped
            // to 0.0001.
            float dropMod = Math.Max(0.0001f, 0.75f - (_lineCount / 10) * 0.075f);

            bool needHold = false;
            bool needBlast = false;
            _fastDropping = false;

            // Shows the piece and records it as the ghost source before any input is taken.
            UpdateTiles(dropX, dropY, tiles, offsets);

            // Falling loop
            while (true)
            {
                // Fall one block in -dropMod- seconds
                float fallStart = _elapsedSeconds;
                // Input is polled on every step of the wait, so moves and rotations can happen
                // several times within one fall interval.
                while (_elapsedSeconds < fallStart + (_fastDropping ? 0.0001f : dropMod))
                {
                    HandleInput(ref angle, quad, tiles, ref dropX, ref dropY, ref offsets, ref _fastDropping, ref needHold, ref needBlast);

                    // Hold is honoured only once per piece, and it abandons this piece's drop
                    // entirely. DoHold takes the sprites off the board.
                    if (needHold && !_swappedHold)
                    {
                        _failedToDrop = false;

                        DoHold(quad, tiles);
                        yield break;
                    }
                    else if (needBlast)
                    {
                        // Cleared before blasting so that one tap triggers only one blast page.
                        needBlast = false;
                        yield return BasicOps.SubSequence(DoBlast());
                    }

                    yield return BasicOps.Wait();
                }

                // After the timed wait, the piece falls if the row below is free, and the fall
                // timer restarts.
                if (!CheckCollide(dropX, dropY + 1, offsets))
                {
                    _failedToDrop = false;

                    dropY++;
                    UpdateTiles(dropX, dropY, tiles, offsets);

                    continue;
                }

                // Lock delay: the piece rests for 0.5 s while input can still slide or rotate it
                // off the ledge.
                fallStart = _elapsedSeconds;
                while (_elapsedSeconds < fallStart + 0.5f)
                {
                    HandleInput(ref angle, quad, tiles, ref dropX, ref dropY, ref offsets, ref _fastDropping, ref needHold, ref needBlast);

                    if (needHold && !_swappedHold)
                    {
                        _failedToDrop = false;

                        DoHold(quad, tiles);
                        yield break;
                    }
                    else if (needBlast)
                    {
                        needBlast = false;
                        yield return BasicOps.SubSequence(DoBlast());
                    }

                    yield return BasicOps.Wait();
                }

                // Checked again because input during the lock delay may have opened space below.
                if (!CheckCollide(dropX, dropY + 1, offsets))
                {
                    _failedToDrop = false;

                    dropY++;
                    UpdateTiles(dropX, dropY, tiles, offsets);

                    continue;
                }

                // Check game over
                if (CheckCollide(dropX, dropY, offsets, false))
                {
                    // allowAbove is false in the check above, so resting with any cell above row
                    // 0, or overlapping a locked tile, means game over.
                    _failedToDrop = true;
                    yield break;
                }
                else
                {
                    // The piece's cells become locked tiles, and holding is allowed again for the
                    // next piece.
                    LockTiles(dropX, dropY, offsets, tiles);
					_swappedHold = false;
                    yield break;
                }
            }
        }

        /// <summary>
        /// Clearing _menuShowing releases the WaitUntil in DoBlast when the zoom UI closes.
        /// </summary>
        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            _menuShowing = false;
            base.OnZoomUIExit(sender, e);
        }

        /// <summary>
        /// Runs only while the game is not paused and no zoom UI page is open. It pauses, shows the
        /// blast page, and waits for it to close. When confirmed, it consumes the free blast first
        /// and then the credit blast, and explodes every locked tile.
        /// </summary>
        private IEnumerable<IOperation> DoBlast()
        {
            if (!IsPaused && ZoomUI.Parent == null)
            {
                IsPaused = true;
                OnPaused();

                BeginShowZoomUI();

                // Passing _didFreeBlast means the page offers the free button until the free blast
                // is used, and the credit purchase after that.
                Page page = BuildBlastPage(_didFreeBlast, OverlayLayer);

                _shouldDoBlast = false;
                _menuShowing = true;
                ZoomUI.PushPage(page);

                FinishShowZoomUI();

                // Blocks this coroutine, and so DropNextQuad, until OnZoomUIExit runs.
                yield return BasicOps.WaitUntil((f) => !_menuShowing);

                if (_shouldDoBlast)
                {
                    // The second confirmed blast is the paid one. Its button art is detached
                    // because HandleInput stops offering the blast box once both blasts are used.
                    if (!_didFreeBlast)
                    {
                        _didFreeBlast = true;
                    }
                    else if (!_didCreditBlast)
                    {
                        _didCreditBlast = true;

                        if (_blastBorder.Parent != null)
                            _blastBorder.Parent.Children.Remove(_blastBorder);

                        if (_blastText.Parent != null)
                            _blastText.Parent.Children.Remove(_blastText);
                    }

                    // Clears from the bottom row up in a snake order, left to right and then right
                    // to left, exploding one tile per step.
                    bool invert = true;
					for (int y = 19; y >= 0; y--)
					{
						for (int _x = invert ? 0 : 9; invert ? _x < 10 : _x >= 0; _x = invert ? _x + 1 : _x - 1)
						{
							if (LockedTiles[y, _x] != null)
							{
								LockedTiles[y, _x].Explode(ClockManager, 12, 1.0f, 68);
								LockedTiles[y, _x] = null;

								yield return BasicOps.Wait();
							}
						}
					    invert = !invert;
					}
                }
            }
        }
        
        /// <summary>
        /// Builds the confirm page. Both the paid and the free option set _shouldDoBlast before
        /// closing, while "No Thanks" closes without it, so DoBlast then does nothing.
        /// </summary>
        private MiveNix.Layout.Page BuildBlastPage(bool forCredits, ScreenLayer layer)
        {
            var page = new Page(layer, "Blast?");

            var confirmGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            var levelDescription = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] { "Would you like to use a blast?",
                "This will clear the locked blocks off the screen." });

            confirmGroup.AddItem(levelDescription);

            page.AddGroup(confirmGroup);

            var powerUpGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            if (forCredits)
            {
                // The purchase is under the "quadrop_blast" key, with a delegate returning 10 for
                // its cost.
                var purchase = TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "quadrop_blast",
                    () => 10, new Frame(Content.Load<Texture2D>("Icons\\Levels\\quadrop")),
                    null,
                    () =>
                    {
                        _shouldDoBlast = true;
                        page.LastFocusItem = null;
                        ZoomUI.HasFocus = true;
                        ZoomUI.Close();
                    });

                purchase.Text = "Buy blast with Credits";
                powerUpGroup.AddItem(purchase);
            }
            else
            {
                var freeButton = new ZoomUIButton(layer, "Use free blast", TaptitudeGame.ZoomUIFont);

                freeButton.Icon = new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Icons\\check"));
                freeButton.Pressed += (s, e) =>
                {
                    _shouldDoBlast = true;
                    page.LastFocusItem = null;
                    ZoomUI.HasFocus = true;
                    ZoomUI.Close();
                };

                powerUpGroup.AddItem(freeButton);
            }

            var dismissButton = new ZoomUIButton(layer, "No Thanks", TaptitudeGame.ZoomUIFont);
            dismissButton.Icon = new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Icons\\x"));
            dismissButton.Pressed += (s, e) =>
            {
                page.LastFocusItem = null;
                ZoomUI.HasFocus = true;
                ZoomUI.Close();
            };

            powerUpGroup.AddItem(dismissButton);

            page.AddGroup(powerUpGroup);

            return page;
        }

        /// <summary>
        /// Moves the falling piece into the hold box. If a piece was already held, that piece is
        /// pushed to the front of the queue and flagged with _holdInQueue so it drops next without
        /// a refill. The new piece's tiles are shown at angle 0 in the hold box.
        /// </summary>
        private void DoHold(Quad quad, QuadTileSprite[] tiles)
        {
            if (_hold != null)
            {
                // The held tiles go back to full scale and off the hold box. UpdateItemsInQueue is
                // not called here, so they reappear only when GetNextQuad takes them for the
                // board.
                _quadQueue.Insert(0, _hold);
                _holdInQueue = true;

                for (int i = 0; i < 4; i++)
                {
                    _hold.Tiles[i].Scale = new Vector2(1);
                    if (_hold.Tiles[i].Parent != null)
                        _hold.Tiles[i].Parent.Children.Remove(_hold.Tiles[i]);
                }
            }

            // Move next 4 bits to hold box
            QuadOffset[] offs = quad.GetOffsets(0);
            for (int i = 0; i < 4; i++)
            {
                if (tiles[i].Parent != null)
                    tiles[i].Parent.Children.Remove(tiles[i]);

                tiles[i].Position = GetHoldPosition(offs[i]);
                // Equals 10/34, shrinking 34-pixel tiles to the 10-pixel spacing that
                // GetHoldPosition uses.
                tiles[i].Scale = new Vector2(0.29411764705882352941176470588235f);
                BackgroundTileLayer.SpriteManager.Root.Children.Add(tiles[i]);
            }

            _swappedHold = true;

            _hold = new QuadStash()
            {
                Quad = quad,
                Tiles = tiles
            };
        }

        /// <summary>
        /// Applies pending gestures to the falling piece through ref parameters, since DropNextQuad
        /// keeps the piece state in locals. A drag moves the piece column by column, a strong
        /// upward flick asks for hold, and a tap either hits a side box or rotates with wall
        /// nudges.
        /// </summary>
        private void HandleInput(ref int angle, Quad quad, QuadTileSprite[] tiles, ref int dropX, ref int dropY, ref QuadOffset[] offsets,
            ref bool fastDrop, ref bool needHold, ref bool needBlast)
        {
            // Handle drag
            if (_touchID != -1)
            {
                // Each 34 pixels of drag past the anchor moves one column. A drag of +100 moves
                // twice and keeps 32 pixels of remainder. A blocked move stops the loop without
                // advancing the anchor, so it is retried while the finger stays out.
                while (_touchPosition.X - _touchAnchor.X > 34)
                {
                    int newX = dropX + 1;

                    if (!CheckCollide(newX, dropY, offsets))
                    {
                        fastDrop = false;

                        _touchAnchor.X += 34;
                        dropX = newX;
                        _dragged = true;

                        UpdateTiles(dropX, dropY, tiles, offsets);
                    }
                    else
                    {
                        break;
                    }
                }
                
				// Mirror of the loop above for leftward drags.
				while (_touchPosition.X - _touchAnchor.X < -34)
                {
                    int newX = dropX - 1;

                    if (!CheckCollide(newX, dropY, offsets))
                    {
                        fastDrop = false;

                        _touchAnchor.X -= 34;
                        dropX = newX;
                        _dragged = true;

                        UpdateTiles(dropX, dropY, tiles, offsets);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Handle flick
            if (_flickDelta.HasValue)
            {
                var delta = _flickDelta.Value;
                // Counts as a hold only if the flick points upward, its upward speed is more than
                // twice its sideways speed, and its length is over 500. For example, (100,-600)
                // qualifies, but (400,-600) does not.
                if (-delta.Y > Math.Abs(delta.X) * 2 && delta.Length() > 500)
                {
                    needHold = true;
                }

                _flickDelta = null;
            }

            // Handle tap
            if (_tapPosition.HasValue)
            {
                // The bottom-right blast box reacts while at least one of the two blasts is
                // unused.
                if (!_didFreeBlast || !_didCreditBlast)
                {
                    BoundingRect blastDrop = new BoundingRect(new Vector2(480 - 70, 800 - 90), new Vector2(480, 800));

                    if (BoundingRect.ContainsPoint(blastDrop, _tapPosition.Value))
                    {
                        needBlast = true;
                        _tapPosition = null;

                        return;
                    }
                }

                // The bottom-left box starts fast drop. Moves and rotations cancel it by setting
                // fastDrop false.
                BoundingRect dropBox = new BoundingRect(new Vector2(0, 800 - 90), new Vector2(70, 800));
                if (BoundingRect.ContainsPoint(dropBox, _tapPosition.Value))
                {
                    fastDrop = true;
                    _tapPosition = null;

                    return;
                }

                // Tapping the hold box is the same as the upward flick.
                BoundingRect holdBox = new BoundingRect(new Vector2(0, 150), new Vector2(70, 150 + 90));
                if (BoundingRect.ContainsPoint(holdBox, _tapPosition.Value))
                {
                    needHold = true;
                    _tapPosition = null;

                    return;
                }

                int newAngle;
                Vector2 tilePos = GetTilePosition(dropX, dropY);
                // A tap at or left of the piece's pivot cell centre steps the angle up by one, and
                // a tap right of it steps the angle down by one.
                if (tilePos.X >= _tapPosition.Value.X)
                {
                    newAngle = MathUtil.Wrap(angle + 1, 0, 4);
                }
                else
                {
                    newAngle = MathUtil.Wrap(angle - 1, 0, 4);
                }
                
                _tapPosition = null;

                QuadOffset[] newOffsets = quad.GetOffsets(newAngle);

                // Positions tried in order for the rotated shape: in place, up 1, right 1, left 1,
                // up 2, right 2, left 2. The first free one wins. If all collide, the rotation is
                // dropped and the piece is unchanged.
                QuadOffset[] nudgeOffsets = new QuadOffset[]
                {
                    new QuadOffset() { X = 0, Y = 0 },
                    new QuadOffset() { X = 0, Y = -1 },
					new QuadOffset() { X = 1, Y = 0 },
					new QuadOffset() { X = -1, Y = 0 },
					new QuadOffset() { X = 0, Y = -2 },
					new QuadOffset() { X = 2, Y = 0 },
					new QuadOffset() { X = -2, Y = 0 },
                };

                for (int i = 0; i < nudgeOffsets.Length; i++)
                {
                    int newX = dropX + nudgeOffsets[i].X;
                    int newY = dropY + nudgeOffsets[i].Y;

                    if (!CheckCollide(newX, newY, newOffsets))
                    {
                        fastDrop = false;

                        angle = newAngle;
                        offsets = newOffsets;
                        dropX = newX;
                        dropY = newY;

                        UpdateTiles(dropX, dropY, tiles, offsets);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves each visible tile from the falling layer into LockedTiles at its board cell. A
        /// tile without a parent is skipped.
        /// </summary>
        private void LockTiles(int dropX, int dropY, QuadOffset[] offsets, QuadTileSprite[] tiles)
        {
            for (int i = 0; i < 4; i++)
            {
                if (tiles[i].Parent != null)
                {
                    tiles[i].Parent.Children.Remove(tiles[i]);
                    AddLockedTile(dropX + offsets[i].X, dropY + offsets[i].Y, tiles[i]);
                }
            }
        }

        /// <summary>
        /// Places the four tiles at their cells and copies the position and shape into the ghost
        /// fields, so the next DrawShadow follows the piece.
        /// </summary>
        private void UpdateTiles(int dropX, int dropY, QuadTileSprite[] tiles, QuadOffset[] offsets)
        {
            for (int i = 0; i < 4; i++)
            {
                // A tile joins the falling layer only once its row reaches 0, which hides parts of
                // a new piece that are still above the board.
                if (tiles[i].Parent == null && dropY + offsets[i].Y >= 0)
                    QuadLayer.SpriteManager.Root.Children.Add(tiles[i]);
                tiles[i].Position = GetTilePosition(dropX + offsets[i].X, dropY + offsets[i].Y);
                ShadowPosition = new QuadOffset() { X = dropX, Y = dropY };
                ShadowOffsets[i].X = offsets[i].X;
                ShadowOffsets[i].Y = offsets[i].Y;
            }
        }

        /// <summary>
        /// Returns true when any cell of the shape at (x,y) is outside the columns, below row 19,
        /// or on a locked tile. Rows above 0 count as collisions only when allowAbove is false.
        /// </summary>
        private bool CheckCollide(int x, int y, QuadOffset[] offsets, bool allowAbove = true)
        {
            for (int i = 0; i < 4; i++)
            {
                // For example, x = 5, y = 0 with offset (0,-1) gives row -1. That passes by
                // default, and the locked-tile test is skipped for negative rows.
                int newX = x + offsets[i].X;
                int newY = y + offsets[i].Y;

                // Check inside board
                if (newX < 0 || newX >= 10 || (newY < 0 && !allowAbove) || newY >= 20)
                {
                    return true;
                }

                // Check against locked tiles
                if (newY >= 0 && LockedTiles[newY, newX] != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes and returns the front piece, restoring its tiles to full size and detaching them
        /// from the preview. The queue is refilled unless the front piece was the one just returned
        /// from hold.
        /// </summary>
        private Quad GetNextQuad()
        {
            var latest = _quadQueue[0];
            _quadQueue.RemoveAt(0);

            if (_holdInQueue)
            {
                _holdInQueue = false;
            }
            else
            {
                QueueRandomQuad();
                UpdateItemsInQueue();
            }

            // Remove from queue
            for (int i = 0; i < 4; i++)
            {
                if (latest.Tiles[i].Parent != null)
                    latest.Tiles[i].Parent.Children.Remove(latest.Tiles[i]);
                latest.Tiles[i].Scale = new Vector2(1);
            }

            return latest.Quad;
        }

        /// <summary>
        /// Re-lays every queued piece at angle 0. When the extended-preview upgrade is enabled, or
        /// EnabledUpgrades is null, all pieces are shown in the tall border. Otherwise only slot 0
        /// is shown, and the rest stay detached.
        /// </summary>
        private void UpdateItemsInQueue()
        {
            bool shouldUpgrade = EnabledUpgrades == null || EnabledUpgrades.ContainsKey("QuadropExtendedPreview");

            for (int i = 0; i < _quadQueue.Count; i++)
            {
                var quad = _quadQueue[i];

                QuadOffset[] offs = quad.Quad.GetOffsets(0);
                for (int j = 0; j < 4; j++)
                {
                    if (quad.Tiles[j].Parent != null)
                        quad.Tiles[j].Parent.Children.Remove(quad.Tiles[j]);

                    // Tiles are detached first on every pass, so hidden slots do not keep stale
                    // sprites from earlier layouts.
                    if (i < 1 || shouldUpgrade)
                    {
                        BackgroundTileLayer.SpriteManager.Root.Children.Add(quad.Tiles[j]);
                        
                        quad.Tiles[j].Position = GetQueuePosition(i, offs[j]);
                        quad.Tiles[j].Scale = new Vector2(0.29411764705882352941176470588235f);
                    }
                }
            }

            if (shouldUpgrade)
                _queueBorder.Height = 90 * 4 + 10;
            else
                _queueBorder.Height = 90;
        }

        /// <summary>
        /// Scans rows from bottom to top and explodes each full row tile by tile, collecting any
        /// loot on those tiles. It then records per-row drop counts, scores, updates stats and
        /// labels, animates the rows above down, and finally moves them in LockedTiles.
        /// </summary>
        private IEnumerable<IOperation> HandleCompleteRows()
        {
            // Check row completion
            int clears = 0;

            // drops[r] is how many cleared rows lie below row r, which is how far row r must fall.
            int[] drops = new int[20];

            var loot = new List<Loot>();

            bool invert = true;
            for (int y = 19; y >= 0; y--)
            {
                if (IsRowComplete(y))
                {
                    for (int _x = invert ? 0 : 9; invert ? _x < 10 : _x >= 0; _x = invert ? _x + 1 : _x - 1)
                    {
                        // Loot is moved to the root and collected only after all rows have
                        // exploded.
                        if (LockedTiles[y, _x].Loot != null)
                        {
                            LockedTiles[y, _x].Loot.ParentToRoot();
                            loot.Add(LockedTiles[y, _x].Loot);
                            LockedTiles[y, _x].Loot = null;
                        }

						LockedTiles[y, _x].Explode(ClockManager, 12, 1.0f, 68);

                        // One step per tile gives a sweep across the row, and the sweep direction
                        // alternates between cleared rows.
                        yield return BasicOps.Wait();
                    }
                    AddDrops(drops, y);
                    clears++;

                    // clears is incremented first, so successive rows in one pass add 100, 200,
                    // 300 and 400. Four rows give 1000.
                    Score += 100 * clears;

                    invert = !invert;
                }
            }

            foreach (var l in loot)
            {
                l.Collect();
            }

            if (clears > 0)
            {
                _lineCount += clears;
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("QuadropLinesCleared", clears);
                if (clears >= 4)
                {
                    ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("QuadropQuadLinesCleared", 1);

                }
                // The level is one plus whole tens of lines. For example, 23 lines gives level 3,
                // the same banding dropMod uses.
                int lv = (_lineCount / 10) + 1;
                ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("QuadropFurthestLevel", lv);

                _lineText.Text = _lineCount.ToString();
                _levelText.Text = lv.ToString();

                // The caller waits for the animation to finish before rewriting LockedTiles,
                // because the animation moves tiles by their old row indexes.
                double animTimeToEnd = AnimateDrops(drops);
                yield return BasicOps.Wait((float)animTimeToEnd);

                DropLockedTiles(drops);
            }
        }

        /// <summary>
        /// Every row above cleared row y falls one more. For example, clearing rows 19 and 17 gives
        /// drops[18] = 1 and drops[0..16] = 2.
        /// </summary>
        private static void AddDrops(int[] drops, int y)
        {
            for (int i = y-1; i >= 0; i--)
            {
                drops[i]++;
            }
        }

        private bool IsRowComplete(int y)
        {
            for (int i = 0; i < 10; i++)
            {
                if (LockedTiles[y, i] == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Goes bottom up so that each row lands in a slot already emptied by the rows moved before
        /// it.
        /// </summary>
        private void DropLockedTiles(int[] drops)
        {
            for (int y = 19; y >= 0; y--)
            {
                if (drops[y] > 0)
                {
                    for (int x = 0; x < 10; x++)
                    {
                        // Positions are also set exactly here, so tiles end on the grid whatever
                        // the animation's last value was.
                        LockedTiles[y + drops[y], x] = LockedTiles[y, x];
                        if (LockedTiles[y + drops[y], x] != null)
                            LockedTiles[y + drops[y], x].Position = GetTilePosition(x, y + drops[y]); ;
                        LockedTiles[y, x] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Starts one 0.25 s animation per row that has a drop, moving that row's tiles from their
        /// current row centre to the target row centre. It returns that duration for the caller to
        /// wait.
        /// </summary>
        private double AnimateDrops(int[] drops)
        {
			// Animate drops
			double dropTime = 0.25;

			for (int row = 0; row < 20; row++)
			{
			    // y is declared inside the loop, so each animation's lambda captures its own row
			    // index.
			    int y = row;
			    int dropStart = drops[y];
			    if (dropStart > 0)
			    {
			        float start = GetTilePosition(0, y).Y;
					float end = GetTilePosition(0, y + dropStart).Y;

			        new FloatFromToAnimation(ClockManager) { From = start, To = end, Duration = dropTime, ProgressTransform = ProgressTransforms.Snake, Apply = (v) =>
			        {
			            for (int x = 0; x < 10; x++)
			            {
			                if (LockedTiles[y, x] != null)
			                    LockedTiles[y, x].Position = new Vector2(LockedTiles[y, x].Position.X, v);
			            }
			        } }.Start();
			    }
			}

            return dropTime;
        }

        /// <summary>
        /// Holds a single wait step before the exit transition.
        /// </summary>
        private IEnumerable<IOperation> DoLockedTilesTransition()
        {
            yield return BasicOps.Wait();
        }

        /// <summary>
        /// Entry first shifts every tile up by 800 and out sideways by (x - 4.5) * 50, so the
        /// animation's equal and opposite shift brings it back to the grid. Exit starts from the
        /// grid and pushes the tiles off downward.
        /// </summary>
        private IEnumerable<IOperation> DoBackgroundTileTransition(bool exit)
        {
            // move background tiles to the starting positions if we're entering
            if (!exit)
            {
                for (int y = 0; y < 20; y++)
                    for (int x = 0; x < 10; x++)
                        BackgroundTiles[y, x].Position -= new Vector2((x - 4.5f) * 50, 800);
            }

            // Start the tile animations row by row, waiting a frame after every subSteps tiles
            int tileCounter = 0;
            int subSteps = 10;
            for (int j = 0; j < 20; j++)
            {
                for (int k = 0; k < 10; k++)
                {
                    int y = j;
                    // Snake order from the bottom row: even passes go left to right and odd passes
                    // right to left.
                    int x = j % 2 == 0 ? k : 9 - k;
                    QuadTileSprite tile = BackgroundTiles[19 - y, x];

                    StartBackgroundTileAnim(tile, x, tileCounter, subSteps, exit);

                    // Waits one step after every 10 tiles, so with 10 columns one row starts per
                    // step, 20 steps in all.
                    if (tileCounter % subSteps == subSteps - 1)
                        yield return BasicOps.Wait();

                    tileCounter++;
                }
            }

            // Wait 1 second for the animation to complete
            yield return BasicOps.Wait(1.0f);
        }

        private void StartBackgroundTileAnim(QuadTileSprite tile, int xx, int tc, int subSteps, bool exit)
        {
            // Adds the fan-out shift ((xx - 4.5) * 50, 800): column 0 moves -225 and column 9
            // +225. The duration is 1.0 to 1.18 s depending on position within the batch. Exit
            // uses accelerate and entry decelerate.
            new Vector2FromToAnimation(ClockManager)
            {
                From = tile.Position,
                To = tile.Position + new Vector2((xx - 4.5f) * 50, 800),
                Duration = 1.0f + ((tc % subSteps) / (float)(5.0f * subSteps)),
                ProgressTransform = exit ? ProgressTransforms.Accelerate(2) : ProgressTransforms.Decelerate(2),
                Apply = (v) => tile.Position = v
            }.Start();
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // Only the elapsed time is summed, so the drop timers follow this screen's updates.
            _elapsedSeconds += (float)time.ElapsedGameTime.TotalSeconds;

            if (!IsComplete)
            {
                // Total game time drives the background wave, and it stops once the level is
                // complete.
                FillBackgroundTiles((float)time.TotalGameTime.TotalSeconds);
            }
        }

        /// <summary>
        /// An empty override. The score here changes only in OnLoadComplete and HandleCompleteRows.
        /// </summary>
        public override void UpdateScore()
        {
        }

        #region Input Handling

        protected override void OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            // Stored for HandleInput, which tests it for the upward hold gesture.
            _flickDelta = delta;

            base.OnFlick(position, delta, timeStamp);
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                // Only the first finger is tracked, and the drag anchor starts where it touched.
                if (_touchID == -1)
                {
                    _touchID = id;

                    _touchAnchor = position;
                    _touchPosition = _touchOldPosition = position;

                    _dragged = false;
                }
            }
            // The HUD flag is cleared after each touch event, so a touch the HUD handled blocks
            // only this event.
            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                // Touch moves from other fingers are ignored.
                if (id == _touchID)
                {
                    _touchOldPosition = _touchPosition;
                    _touchPosition = position;
                }
            }
            
            UpgradeHudHandledInput = false;
        }
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            // Releases the tracked finger even while paused or complete, so tracking does not stay
            // stuck on a finger that has lifted.
            if (_touchID == id && (IsPaused || IsComplete))
            {
                _touchID = -1;
            }

            if (!IsPaused && !IsComplete)
            {
                if (_touchID == id)
                {
                    _touchID = -1;

                    _touchPosition = position;

                    // A touch counts as a tap only if it moved no column and fast drop is not
                    // active.
                    if (!_dragged && !_fastDropping)
                    {
                        _tapPosition = position;
                    }
                }
            }
        }

        #endregion
    }
}
