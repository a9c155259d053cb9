/*
 * Runs a hex-grid bubble-shooter round: LoadLevel builds the layers and sprites, then
 * StartLevelSequence lays out a generated grid and hands control to OnUpdate and the touch
 * handlers. A tap above the launcher puts a copy of the aimed bubble into the flying list.
 * OnUpdate steps it in small time slices until updateFlyingBubble snaps it into the grid, and
 * attachBubbleToGrid then runs the match, pop and disconnect checks that feed score, coins and
 * elemental rewards. The grid, remainingTypes, bounds and the loadingLevels and readyToFire flags
 * are shared state: remainingTypes decides which colors are dealt and how many shots pass between
 * ceiling drops, and bounds moves down with the ceiling. An emptied board runs EndLevelSequence
 * and the next round; a stack reaching the ceiling's lower edge grays the board and calls
 * OnLevelComplete.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Input;
using MiveNix.Audio;
using MiveNix.Animation;
using MiveNix.Screens;
using MiveNix.Layout;
using Taptitude.Sprites;
using Taptitude.Screens.Games.BubblePopple;
using Taptitude.Upgrades;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
	/// <summary>
	/// Score and BonusCoins come from TaptitudeGameScreen and are changed directly here by pops,
	/// drops, loot and the end-of-round bonus.
	/// </summary>
	public class BubblePoppleScreen : TaptitudeGameScreen
	{
		#region Constants
			
			/// <summary>
			/// Radius in pixels of every cell and bubble; it sets the 48 px column spacing, the 24
			/// px shift of odd rows and the touching distance.
			/// </summary>
			private const int bubbleRadius				= 24;
			/// <summary>
			/// Square of the diameter (24 × 24 × 4 = 2304 = 48²), compared with squared center
			/// distances so no square root is needed.
			/// </summary>
			private const int bubbleDiameterSquared		= bubbleRadius * bubbleRadius * 4;
			/// <summary>
			/// Launch speed in pixels per second; with the 0.02 s substeps in OnUpdate a shot moves
			/// about 10 px per step, less than one radius.
			/// </summary>
			private const float bubbleSpeed				= 512;
			/// <summary>
			/// Cells in an even row; odd rows are shifted right by one radius and hold one fewer
			/// (columns 0 to 6), as the bounds checks in getCoordinatesOffset and getGridBubble
			/// enforce.
			/// </summary>
			private const int gridWidth					= 8;
			/// <summary>
			/// Row 0 touches the ceiling and is the root from which connectivity is traced.
			/// </summary>
			private const int gridHeight				= 15;

		#endregion

		#region Fields
		
			/// <summary>
			/// Overlay for HUD sprites and for bubbles outside the grid (queued, aimed, held and
			/// flying); attachBubbleToGrid moves a sprite from here to GameplayLayer.
			/// </summary>
			private ScreenLayer UILayer { get; set; }
			/// <summary>
			/// Holds the sprites of bubbles sitting in the grid or falling out of it.
			/// </summary>
			private ScreenLayer GameplayLayer { get; set; }

			#region In-Screen UI Members
				
				private SpriteFont font;
				/// <summary>
				/// Points earned in the current round only, reported with the round's stats; Score
				/// keeps the running total.
				/// </summary>
				private int scoreThisLevel;
				/// <summary>
				/// Coins from the last time bonus, shown on the round-clear text.
				/// </summary>
				private int timeCoins;

				private FrameSprite	timeCoinSprite;
				private TextSprite timeCoinTextSprite;
				/// <summary>
				/// Placed at the launcher and rotated to the firing angle in OnTouchBegin.
				/// </summary>
				private FrameSprite	arrowSprite;
				/// <summary>
				/// Its texture origin is the bottom edge (y 800), so Position.Y is the visible
				/// ceiling line and follows bounds.Top.
				/// </summary>
				private FrameSprite ceilingSprite;

				/// <summary>
				/// The round and round-clear texts start transparent and are faded in and out by
				/// the Animate*Text clocks.
				/// </summary>
				private TextSprite roundSprite;
				private TextSprite levelClearSprite;
				private TextSprite timeSprite;
				private TextSprite bonusSprite;

				/// <summary>
				/// Labels drawn 24 px below each slot button; ResetUpgrades moves them with their
				/// buttons.
				/// </summary>
				private TextSprite nextSprite;
				private TextSprite	holdSprite;	
				private TextSprite  elemSprite;

				/// <summary>
				/// Button frames for the Next, Hold and Elem slots; taps are matched against their
				/// centers, not against these sprites.
				/// </summary>
				private FrameSprite nextFrameSprite;
				private FrameSprite holdFrameSprite;
				private FrameSprite elemFrameSprite;
				private FrameSprite elemIconSprite;

			#endregion

			#region Bubbles Members
				
				/// <summary>
				/// Bubble waiting in the Next slot; loadNextBubbles copies its type to the launcher
				/// and deals it a new one.
				/// </summary>
				private Bubble readyBubble;
				/// <summary>
				/// Bubble shown on the launcher; firing copies its type, element flag and color
				/// into a new Bubble instead of launching this one.
				/// </summary>
				private Bubble aimBubble;
				/// <summary>
				/// Its Type is BubbleType.Count while the hold slot is empty.
				/// </summary>
				private Bubble holdBubble;
				
				/// <summary>
				/// Seconds of active play this round; OnUpdate adds frame time only while
				/// loadingLevels is false, and EndLevelSequence turns it into the time bonus.
				/// </summary>
				private float timeElapsed;
				
				/// <summary>
				/// Number of rows down to the lowest connected bubble, recomputed by
				/// checkForDisconnects; OnUpdate ends the game when stackHeight × rowHeight reaches
				/// bounds.Height.
				/// </summary>
				private int stackHeight;
				
				/// <summary>
				/// Cleared while slot bubbles slide between positions and set when the launcher
				/// bubble arrives; taps on the launcher and buttons are ignored while false.
				/// </summary>
				private bool readyToFire;
				
				/// <summary>
				/// True while the ceiling is moving toward ceilingTarget; OnTouchBegin refuses to
				/// fire or press buttons until it clears.
				/// </summary>
				private bool wallLowering;
				
				/// <summary>
				/// Zero-based round index; shown as level + 1 and used to pick the layout and
				/// levelMinShots.
				/// </summary>
				private int level;
				
				/// <summary>
				/// Set from the enabled upgrades in ResetUpgrades, which uses them to place each
				/// optional slot on or off screen.
				/// </summary>
				private bool nextUpgrade;
				private bool holdUpgrade;
				private bool elemUpgrade;
				
				/// <summary>
				/// Sound asset names, assigned in LoadLevel and passed to playSoundEffect.
				/// </summary>
				private string pop1;
				private string pop2;
				private string shoot;
				private string bounce;
				private string coin;
				private string applause;
				 
				/// <summary>
				/// Chance for a dealt or laid-out bubble to be elemental: 2%, or 4% when
				/// elementMultiplier is 2.
				/// </summary>
				private float chanceOfElement = 0.02f;
				/// <summary>
				/// 1 or 2; multiplies pop and drop coins and the time-bonus coins.
				/// </summary>
				private float goldMultiplier = 1.0f;
				private float elementMultiplier = 1.0f;
				
				/// <summary>
				/// Per-type count of elemental bubbles popped or dropped while one shot resolves;
				/// checkForMatches shows one icon per entry and then clears it.
				/// </summary>
				private Dictionary<Bubble.BubbleType, int> toDisplay = new Dictionary<Bubble.BubbleType, int>();

			#endregion

			#region Grid Layout Members
				
				/// <summary>
				/// Vertical spacing of packed rows: 24 × √3 ≈ 41.57, truncated to 41.
				/// </summary>
				private int rowHeight = (int)(bubbleRadius * Math.Sqrt(3));
				
				/// <summary>
				/// Slot centers; ResetUpgrades replaces elemCenter, readyCenter and holdCenter once
				/// the upgrades are known.
				/// </summary>
				private Vector2 elemCenter		= new Vector2(416, 724);
				/// <summary>
				/// Point left of the screen where a freshly dealt bubble starts its slide into the
				/// Next slot.
				/// </summary>
				private Vector2 preReadyCenter	= new Vector2(-176, 692);
				private Vector2 readyCenter		= new Vector2(64, 724);
				/// <summary>
				/// Launcher center, where shots start and from which the aim angle is measured.
				/// </summary>
				private Vector2 aimCenter		= new Vector2(240, 756);
				private Vector2 holdCenter		= new Vector2(416, 724);
				
				/// <summary>
				/// Live play rectangle; Top and Height change as the ceiling drops, and every grid
				/// position is measured from bounds.Top.
				/// </summary>
				private Rectangle bounds	= new Rectangle(48, 192, 384, 528);
				/// <summary>
				/// Full-size play rectangle used to restore bounds and ceilingTarget at the end of
				/// each round.
				/// </summary>
				private Rectangle playArea	= new Rectangle(48, 192, 384, 528);
				
				/// <summary>
				/// Indexed [column, row]; null means empty.
				/// </summary>
				private Bubble[,] grid = new Bubble[gridWidth, gridHeight];
				/// <summary>
				/// Shots in the air; a shot leaves the list once it attaches to the grid or is
				/// exploded at the ceiling.
				/// </summary>
				private List<Bubble> flying = new List<Bubble>();
				/// <summary>
				/// Bubbles knocked loose from the grid, moved under gravity until they pass the
				/// bottom of bounds.
				/// </summary>
				private List<Bubble> falling = new List<Bubble>();
				/// <summary>
				/// Scratch list of bubbles to remove from flying or falling after iterating, since
				/// a List can't be changed inside its own foreach.
				/// </summary>
				private List<Bubble> toMove = new List<Bubble>();

				/// <summary>
				/// True while a round starts or ends: OnUpdate skips gameplay, touches are ignored
				/// and attachBubbleToGrid skips match checks, so a loaded layout never pops by
				/// itself.
				/// </summary>
				private bool loadingLevels = true;

				/// <summary>
				/// Shots between ceiling drops, recomputed as levelMinShots plus the number of
				/// colors still on the board whenever that set changes.
				/// </summary>
				private int shotsBeforeDrop = 4;
				/// <summary>
				/// Shots left before the next ceiling drop; the grid shakes once it is 2 or less.
				/// </summary>
				private int dropCountDown = 4;
				/// <summary>
				/// 4 for rounds 0–9, 3 for 10–19, 2 for 20–29 and 1 after that, set in
				/// StartLevelSequence.
				/// </summary>
				private int levelMinShots = 4;
				
				// relative to the entire background texture
				private int ceilingTarget = 192;
				
				// Level Loading
				private Random random = new Random();
				/// <summary>
				/// Count of grid bubbles per type; a key is removed when its count reaches zero, so
				/// the keys are exactly the colors on the board and the only ones getNewBubbleType
				/// deals.
				/// </summary>
				private Dictionary<Bubble.BubbleType, int> remainingTypes = new Dictionary<Bubble.BubbleType, int>();
			
				/// <summary>
				/// Mutable column and row pair; getCoordinatesOffset copies it before changing
				/// anything.
				/// </summary>
				public class HexCoordinates 
				{
					public int X;
					public int Y;
					
					public HexCoordinates(int x, int y)
					{
						X = x;
						Y = y;
					}
				}
				/// <summary>
				/// Order matches hexAngles, so the index found by the angle search casts straight
				/// to a direction.
				/// </summary>
				public enum HexDirection
				{
					UpperRight,
					Right,
					LowerRight,
					LowerLeft,
					Left,
					UpperLeft
				}

				/// <summary>
				/// Direction of each neighbor measured clockwise from straight up, in the
				/// convention getAngle returns: 30°, 90°, 150°, -150°, -90°, -30°. An upper
				/// neighbor sits one radius across and one row up, and atan(24 / 41.57) gives the
				/// 30°.
				/// </summary>
				private float[] hexAngles = new float[]
				{
					MathHelper.PiOver2 / 3,
					MathHelper.PiOver2,
					MathHelper.PiOver2 * 5 / 3,
					-MathHelper.PiOver2 * 5 / 3,
					-MathHelper.PiOver2,
					-MathHelper.PiOver2 / 3
				};
				/// <summary>
				/// Id of the first active touch, or -1 when none; set in OnTouchBegin and cleared
				/// by the matching OnTouchEnd.
				/// </summary>
				private int _touchID = -1;

			#endregion
		#endregion

		/// <summary>
		/// Sets the upgrade HUD to a vertically centered column with inventory shown and zeroes the
		/// score; sprites and the grid are built later in LoadLevel.
		/// </summary>
		public BubblePoppleScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			UpgradeHud.IsInventoryEnabled = true;
			UpgradeHud.Orientation = Orientation.Vertical;
			((Element)UpgradeHud).VerticalAlignment = VerticalAlignment.Center;
			Score = 0;
			scoreThisLevel = 0;
		}

		#region Methods

			/// <summary>
			/// Full-volume shorthand for the overload below.
			/// </summary>
			private void playSoundEffect(string effect)
			{
				playSoundEffect(effect, 1);
			}

			private void playSoundEffect(string effect, float volume)
			{
				// Looks up the game's SoundManager through ServiceCache on every call and plays
				// the effect with no flags.
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(effect, SoundEffectPlayFlags.None, volume);
			}

			/// <summary>
			/// Cell center on screen; since it reads bounds.Top, grid sprites must be repositioned
			/// whenever bounds moves.
			/// </summary>
			private Vector2 getGridPosition(int x, int y)
			{
				return new Vector2(getGridWidth(x, y), getGridHeight(y));
			}
			
			/// <summary>
			/// Example: with bounds.Left 48, column 0 of row 0 is at x 72 and of row 1 at x 96;
			/// column 7 of row 0 is at x 408, its edge touching 432, which is why odd rows stop at
			/// column 6.
			/// </summary>
			private float getGridWidth(int column, int row)
			{
				int offset = (row % 2 == 0) ? 0 : bubbleRadius; 
				return bounds.Left + (bubbleRadius * 2 * column) + offset + bubbleRadius;
			}
			
			/// <summary>
			/// Example: row 0 is at bounds.Top + 24 (216 at full size) and each further row adds
			/// 41.
			/// </summary>
			private float getGridHeight(int row)
			{
				return bounds.Top + bubbleRadius + rowHeight * row;
			}
			
			/// <summary>
			/// Starts a round's dealing: gives the Next bubble a type and element flag and slides
			/// it in from the left; when the slide ends loadNextBubbles moves it to the launcher
			/// and deals another, and only then can the player fire.
			/// </summary>
			private void initLoadBubbles()
			{
				readyToFire = false;
				
				// load the ready bubble
				readyBubble.Type = getNewBubbleType();
				// Rolls against 0.02 × elementMultiplier, the same roll used for every dealt and
				// laid-out bubble.
				if (random.NextDouble() < chanceOfElement * elementMultiplier)
				{
					// elemental bubble
					readyBubble.Elemental = true;
				}
				else
				{
					readyBubble.Elemental = false;
				}

				readyBubble.Sprite.Position = preReadyCenter;
				// Parks the launcher bubble off-screen too, so nothing from the last round shows
				// there until loadNextBubbles places it.
				aimBubble.Sprite.Position = preReadyCenter;
				
				// Every slot bubble rests 12 px above its button center, which is why each target
				// subtracts (0, 12).
				Vector2Arc90Animation readyToReady = new Vector2Arc90Animation(ClockManager)
				{
					From = readyBubble.Sprite.Position,
					To = readyCenter - new Vector2(0, 12),
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					IsBackwards = true,
					Apply = v => readyBubble.Sprite.Position = v
				};
				// Chains the second dealing step so the launcher is filled only after the Next
				// bubble has arrived.
				readyToReady.Complete += (s, e) => loadNextBubbles();
				readyToReady.Start();
			}
			
			/// <summary>
			/// Advances the queue: the Next bubble's type and flag move to the launcher bubble,
			/// Next gets a fresh type, and both sprites animate out of their old slots. Firing
			/// stays blocked until the launcher animation completes.
			/// </summary>
			private void loadNextBubbles()
			{
				// The two Bubble objects keep their roles; only their type and element flag move.
				aimBubble.Type = readyBubble.Type;
				aimBubble.Elemental = readyBubble.Elemental;
				// Deals only colors still on the board; if the board is empty the Next bubble gets
				// BubbleType.Count.
				readyBubble.Type = getNewBubbleType();
				if (random.NextDouble() < chanceOfElement * elementMultiplier)
				{
					// elemental bubble
					readyBubble.Elemental = true;
				}
				else
				{
					readyBubble.Elemental = false;
				}

				readyToFire = false;
				
				readyBubble.Sprite.Position = preReadyCenter;
				// The launcher bubble starts where the Next bubble was, so it looks like the same
				// bubble moving across.
				aimBubble.Sprite.Position = readyCenter - new Vector2(0, 12);
				
				Vector2Arc90Animation readyToReady = new Vector2Arc90Animation(ClockManager)
				{
					From = readyBubble.Sprite.Position,
					To = readyCenter - new Vector2(0, 12),
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					IsBackwards = true,
					Apply = v => readyBubble.Sprite.Position = v
				};
				readyToReady.Start();
				
				Vector2Arc90Animation readyToAlign = new Vector2Arc90Animation(ClockManager)
				{
					From = aimBubble.Sprite.Position,
					To = aimCenter,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					IsBackwards = true,
					Apply = v => aimBubble.Sprite.Position = v
				};
				// readyToFire depends only on the launcher animation; the Next slide runs
				// alongside and does not gate firing.
				readyToAlign.Complete += (s, e) => 
				{
					readyToFire = true;
				};
				readyToAlign.Start();
			}
		
			/// <summary>
			/// Exchanges the launcher and Next types and flags, then animates each bubble out of
			/// the other's slot so they appear to trade places.
			/// </summary>
			private void swapNextBubble()
			{
				Bubble.BubbleType typeSwap = aimBubble.Type;
				bool elemSwap = aimBubble.Elemental;
				aimBubble.Type = readyBubble.Type;
				aimBubble.Elemental = readyBubble.Elemental;
				readyBubble.Type = typeSwap;
				readyBubble.Elemental = elemSwap;
				
				readyToFire = false;
				
				// Starting positions are swapped to match the swapped contents before both
				// animations run.
				readyBubble.Sprite.Position = aimCenter;
				aimBubble.Sprite.Position = readyCenter - new Vector2(0, 12);
				
				Vector2Arc90Animation readyToReady = new Vector2Arc90Animation(ClockManager)
				{
					From = readyBubble.Sprite.Position,
					To = readyCenter - new Vector2(0, 12),
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					IsBackwards = true,
					Apply = v => readyBubble.Sprite.Position = v
				};
				readyToReady.Start();
				
				Vector2Arc90Animation readyToAlign = new Vector2Arc90Animation(ClockManager)
				{
					From = aimBubble.Sprite.Position,
					To = aimCenter,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					IsBackwards = true,
					Apply = v => aimBubble.Sprite.Position = v
				};
				readyToAlign.Complete += (s, e) => 
				{
					readyToFire = true;
				};
				readyToAlign.Start();
			}
		
			/// <summary>
			/// Turns the launcher bubble into an elemental one of the chosen type: a temporary copy
			/// of the old launcher bubble is exploded in place, and the launcher bubble slides in
			/// from the Elem button.
			/// </summary>
			private void createElemBubble(Bubble.BubbleType type)
			{
				// A separate Bubble is exploded so that aimBubble itself can be reused with the
				// new type.
				Bubble explodingBubble = new Bubble(Content, aimBubble.Type);
				explodingBubble.Sprite.Position = aimBubble.Sprite.Position;
				UILayer.SpriteManager.Root.Children.Add(explodingBubble.Sprite);
				
				Explode(explodingBubble, false);
				
				aimBubble.Elemental = true;
				aimBubble.Type = type;
				aimBubble.Sprite.Position = elemCenter - new Vector2(0, 12);
				
				Vector2Arc90Animation readyToAlign = new Vector2Arc90Animation(ClockManager)
				{
					From = aimBubble.Sprite.Position,
					To = aimCenter,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					IsBackwards = true,
					Apply = v => aimBubble.Sprite.Position = v
				};
				readyToAlign.Complete += (s, e) => 
				{
					readyToFire = true;
				};
				readyToAlign.Start();
			}
		
			/// <summary>
			/// With the hold slot empty (type Count), the launcher bubble is stored there and the
			/// queue advances through loadNextBubbles; otherwise the launcher and hold contents
			/// swap and both animate across.
			/// </summary>
			private void swapHoldBubble()
			{
				// Count is the empty-slot marker set in LoadLevel.
				if (holdBubble.Type == Bubble.BubbleType.Count)
				{
					holdBubble.Type = aimBubble.Type;
					holdBubble.Elemental = aimBubble.Elemental;
				
					holdBubble.Sprite.Position = aimCenter;
				
					Vector2Arc90Animation holdToHold = new Vector2Arc90Animation(ClockManager)
					{
						From = holdBubble.Sprite.Position,
						To = holdCenter - new Vector2(0, 12),
						Duration = 0.5,
						ProgressTransform = ProgressTransforms.Snake,
						IsBackwards = true,
						Apply = v => holdBubble.Sprite.Position = v
					};
					holdToHold.Start();
				
					// loadNextBubbles handles readyToFire for this branch.
					loadNextBubbles();
				}
				else
				{
					// This branch gates firing itself, since loadNextBubbles is not called.
					readyToFire = false;
				
					Bubble.BubbleType typeSwap = aimBubble.Type;
					bool elemSwap = aimBubble.Elemental;
					aimBubble.Type = holdBubble.Type;
					aimBubble.Elemental = holdBubble.Elemental;
					holdBubble.Type = typeSwap;
					holdBubble.Elemental = elemSwap;
				
					holdBubble.Sprite.Position = aimCenter;
					aimBubble.Sprite.Position = holdCenter - new Vector2(0, 12);
				
					Vector2Arc90Animation holdToHold = new Vector2Arc90Animation(ClockManager)
					{
						From = holdBubble.Sprite.Position,
						To = holdCenter - new Vector2(0, 12),
						Duration = 0.5,
						ProgressTransform = ProgressTransforms.Snake,
						IsBackwards = true,
						Apply = v => holdBubble.Sprite.Position = v
					};
					holdToHold.Start();
				
					Vector2Arc90Animation holdToAlign = new Vector2Arc90Animation(ClockManager)
					{
						From = aimBubble.Sprite.Position,
						To = aimCenter,
						Duration = 0.5,
						ProgressTransform = ProgressTransforms.Snake,
						IsBackwards = true,
						Apply = v => aimBubble.Sprite.Position = v
					};
					holdToAlign.Complete += (s, e) => 
					{
						readyToFire = true;
					};
					holdToAlign.Start();
				}
			}
			
		#region Level Loading
			
			public override string GetBackgroundImageAsset()
			{
				return "Images\\BubblePopple\\Background";
			}
			
			/// <summary>
			/// Picks uniformly among the types on the board; with Red and Blue left each has a 1 in
			/// 2 chance. Returns BubbleType.Count when the board is empty.
			/// </summary>
			private Bubble.BubbleType getNewBubbleType()
			{
				List<Bubble.BubbleType> validTypes = new List<Bubble.BubbleType>();
				
				foreach (Bubble.BubbleType key in remainingTypes.Keys)
				{
					validTypes.Add(key);
				}
				
				if (validTypes.Count == 0)
				{
					return Bubble.BubbleType.Count;
				}
				
				return validTypes[random.Next(validTypes.Count)];
			}

		#endregion

		#region EntityScreen Overrides
			
			/// <summary>
			/// Builds the screen once: sound names, three overlay layers, the frame, ceiling,
			/// arrow, slot buttons, round and bonus texts and the empty hold bubble, then runs
			/// StartLevelSequence for round 0.
			/// </summary>
			public override void LoadLevel()
			{
				base.LoadLevel();

				pop1 = "Sounds\\pop1";
				pop2 = "Sounds\\pop2";
				shoot = "Sounds\\click";
				bounce = "Sounds\\Mine";
				coin = "Sounds\\Coin";
				applause = "Sounds\\applause";
			
				// UILayer, a background layer for the ceiling and GameplayLayer are created in
				// this order; the background layer is only reachable through the local variable.
				UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
				var backgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
				GameplayLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
				
				// A full 480 × 800 frame with its origin at the center, placed at the screen
				// center to cover the whole screen.
				Sprite foreground = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Foreground"), new Rectangle(0, 0, 480, 800), new Vector2(240, 400), SpriteEffects.None))
				{
					Position = new Vector2(240, 400),
					Color = new Color(16, 100, 32),
				};
				UILayer.SpriteManager.Root.Children.Add(foreground);
				
				FrameSprite border = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Border"), new Rectangle(0, 0, 480, 800), new Vector2(240, 400), SpriteEffects.None))
				{
					Color = Color.DarkGoldenrod,
				};
				foreground.Children.Add(border);
				
				// Origin at the bottom edge of the texture, so the sprite's Y is the lower edge of
				// the ceiling.
				ceilingSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Ceiling"), new Rectangle(0, 0, 480, 800), new Vector2(240, 800), SpriteEffects.None))
				{
					// Starts at the bottom of the play area, covering it, so the first
					// AnimateCeiling in StartLevelSequence raises it from fraction 1 to 0.
					Position = new Vector2(240, bounds.Bottom),
					Color = Color.Brown,
				};
				backgroundLayer.SpriteManager.Root.Children.Add(ceilingSprite);
				
				FrameSprite ceilingBorder = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\CeilingBorder"), new Rectangle(0, 0, 480, 800), new Vector2(240, 800), SpriteEffects.None))
				{
					Color = Color.DarkGoldenrod,
				};
				ceilingSprite.Children.Add(ceilingBorder);
				
				// The arrow's origin (68, 132) is the point that sits on the launcher and that it
				// rotates about.
				arrowSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Arrow"), new Vector2(68, 132), SpriteEffects.None))
				{
					Position = aimCenter,
					Color = Color.DarkGoldenrod,
				};
				UILayer.SpriteManager.Root.Children.Add(arrowSprite);

				nextFrameSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Button")))
				{
					Position = readyCenter,
					Color = Color.DarkGoldenrod,
				};
				UILayer.SpriteManager.Root.Children.Add(nextFrameSprite);
			
				holdFrameSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Button")))
				{
					Position = holdCenter,
					Color = Color.DarkGoldenrod,
				};
				UILayer.SpriteManager.Root.Children.Add(holdFrameSprite);
			
				elemFrameSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Button")))
				{
					Position = elemCenter,
					Color = Color.DarkGoldenrod,
				};
				UILayer.SpriteManager.Root.Children.Add(elemFrameSprite);

				elemIconSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\Craftitude\\elemental")))
				{ 
					Position = elemCenter
				};
				UILayer.SpriteManager.Root.Children.Add(elemIconSprite);

				// Prepares the layout generator before StartLevelSequence asks it for a round.
				BubblePoppleLevels.GenerateLevels();
				
				font = Content.Load<SpriteFont>("Fonts\\nes_large");
				
				roundSprite = new TextSprite(Content.Load<SpriteFont>("Fonts\\nes_large"))
				{
					Position = new Vector2(240, 350),
					Color = Color.Transparent,
					Scale = new Vector2(1.5f, 1.5f)
				};
				UILayer.SpriteManager.Root.Children.Add(roundSprite);

				levelClearSprite = new TextSprite(Content.Load<SpriteFont>("Fonts\\nes_large"))
				{
					Position = new Vector2(240, 250),
					Color = Color.Transparent,
					Text = "Round Clear!",
					Scale = new Vector2(1.5f, 1.5f)
				};
				UILayer.SpriteManager.Root.Children.Add(levelClearSprite);
				
				timeSprite = new TextSprite(Content.Load<SpriteFont>("Fonts\\nes_large"))
				{
					Position = new Vector2(240, 350),
					Color = Color.Transparent
				};
				UILayer.SpriteManager.Root.Children.Add(timeSprite);
				
				bonusSprite = new TextSprite(Content.Load<SpriteFont>("Fonts\\nes_large"))
				{
					Position = new Vector2(240, 450),
					Color = Color.Transparent,
				};
				UILayer.SpriteManager.Root.Children.Add(bonusSprite);
				
				timeCoinSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Icons\\coin")))
				{
					Position = new Vector2(184, 480),
					Color = Color.Transparent,
					Scale = new Vector2(0.5f, 0.5f)
				};
				UILayer.SpriteManager.Root.Children.Add(timeCoinSprite);
				
				timeCoinTextSprite = new TextSprite(font)
				{
					HorizontalAlignment = TextHorizontalAlignment.Center,
					Position = new Vector2(240, 480),
					Color = Color.Transparent,
				};
				UILayer.SpriteManager.Root.Children.Add(timeCoinTextSprite);
				
				nextSprite = new TextSprite(Content.Load<SpriteFont>("Fonts\\nes_large"))
				{
					Position = readyCenter + new Vector2(0, 32),
					Color = Color.White,
					Text = "Next"
				};
				UILayer.SpriteManager.Root.Children.Add(nextSprite);
				
				holdSprite = new TextSprite(Content.Load<SpriteFont>("Fonts\\nes_large"))
				{
					Position = holdCenter + new Vector2(0, 32),
					Color = Color.White,
					Text = "Hold"
				};
				UILayer.SpriteManager.Root.Children.Add(holdSprite);
				
				elemSprite = new TextSprite(Content.Load<SpriteFont>("Fonts\\nes_large"))
				{
					Position = elemCenter + new Vector2(0, 32),
					Color = Color.White,
					Text = "Elem"
				};
				UILayer.SpriteManager.Root.Children.Add(elemSprite);
				
				// Count marks the hold slot as empty for swapHoldBubble.
				holdBubble = new Bubble(Content, Bubble.BubbleType.Count);		
				holdBubble.Sprite.Position = holdCenter;	
				UILayer.SpriteManager.Root.Children.Add(holdBubble.Sprite);
				
				// LoadLevel returns while the round-start sequence runs; loadingLevels is already
				// true, so OnUpdate and touches wait for it.
				ExecuteSequence(StartLevelSequence());
			}
		
			/// <summary>
			/// Round-start coroutine: creates new Next and launcher bubbles, fades the round number
			/// in and out, lays out the grid, deals the first bubbles, raises the ceiling and only
			/// then clears loadingLevels so play and timing begin.
			/// </summary>
			private IEnumerable<IOperation> StartLevelSequence()
			{
				// Create the bubbles
				readyBubble = new Bubble(Content, getNewBubbleType());
				aimBubble = new Bubble(Content, getNewBubbleType());
				
				UILayer.SpriteManager.Root.Children.Add(readyBubble.Sprite);
				UILayer.SpriteManager.Root.Children.Add(aimBubble.Sprite);
				
				// Round indicator
				yield return BasicOps.RunClock(AnimateRoundText(level + 1, 0, 1));
				
				// Holds the round text fully visible for one second.
				yield return BasicOps.Wait(1);
				
				yield return BasicOps.RunClock(AnimateRoundText(level + 1, 1, 0));
				
				// Load the level
				if (level < 10)			{ levelMinShots = 4; }
				else if (level < 20)	{ levelMinShots = 3; }
				else if (level < 30)	{ levelMinShots = 2; }
				else					{ levelMinShots = 1; }
				// loadingLevels is still true, so attachBubbleToGrid adds the layout without match
				// checks.
				loadLevel(BubblePoppleLevels.GenerateLevel(level));
				// loadLevel has already set shotsBeforeDrop to levelMinShots plus the colors on
				// the board; round 0 with four colors gives 8 shots.
				dropCountDown = shotsBeforeDrop;
				
				// Load the ready bubbles
				initLoadBubbles();
				
				// Lower the ceiling
				yield return BasicOps.RunClock(AnimateCeiling((ceilingSprite.Position.Y - bounds.Y) / (float)(bounds.Height), 0));

				// Only now does OnUpdate run gameplay and count time toward the bonus.
				loadingLevels = false;
				timeElapsed = 0;

				// Report to backend
				BubblePoppleStats.LevelReached(TaptitudeGame, level);
			}
			
			/// <summary>
			/// Board-cleared coroutine: explodes anything still moving, blocks play, scores the
			/// time bonus, shows the round-clear texts, restores the full play area and starts the
			/// next round.
			/// </summary>
			private IEnumerable<IOperation> EndLevelSequence()
			{
				foreach (Bubble explodingBubble in flying)
				{
					Explode(explodingBubble, false);
				}
				flying.Clear();
				foreach (Bubble explodingBubble in falling)
				{
					Explode(explodingBubble, false);
				}
				falling.Clear();
				
				// The launcher and Next sprites are burst for the effect; StartLevelSequence
				// creates new ones.
				aimBubble.Sprite.Explode(ClockManager, 6, 0.5f, 0.5f, bubbleRadius * 4);
				readyBubble.Sprite.Explode(ClockManager, 6, 0.5f, 0.5f, bubbleRadius * 4);
				
				// Stops gameplay and timing in OnUpdate and blocks touches until the next round
				// starts.
				loadingLevels = true;

				// Bonus from whole seconds: 50,000 under 5 s, falling linearly to 0 at 65 s.
				// Example: 35 s gives 1 − 30/60 = 0.5, so 25,000; 65 s or more gives nothing.
				double timeInSeconds = Math.Floor(timeElapsed);
				int bonus = 0;

				if (timeInSeconds < 5)
				{
					bonus = 50000;
				}
				else if (timeInSeconds < 65)
				{
					float percent = 1 - (float)(timeInSeconds - 5) / (float)60;
					bonus = (int)(percent * 50000);
				}
				
				// Lowers the ceiling from its current fraction of the play area down to the
				// bottom.
				yield return BasicOps.RunClock(AnimateCeiling((ceilingSprite.Position.Y - bounds.Y) / (float)(bounds.Height), 1));
				
				if (bonus > 0)
				{
					playSoundEffect(applause);
				}

				yield return BasicOps.RunClock(AnimateLevelClearText(0, 1));
				
				yield return BasicOps.RunClock(AnimateTimeClearText((int)timeInSeconds, 0, 1));
				
				yield return BasicOps.RunClock(AnimateBonusClearText(bonus, 0, 1));

				// bonus / 100 is integer division done before the multiplier: 25,000 gives 250
				// coins, or 500 with the gold upgrade.
				timeCoins = (int) (bonus / 100 * goldMultiplier);
				BonusCoins += timeCoins;
				yield return BasicOps.RunClock(AnimateBonusCoinsClearText(timeCoins, 0, 1));
				if (timeCoins > 0)
				{
					playSoundEffect(coin);
				}

				yield return BasicOps.Wait(1);
				
				yield return BasicOps.RunClock(AnimateClearText(1, 0));
				
				// Ceiling drops only ever raised bounds.Top while keeping bounds.Bottom at 720, so
				// restoring the full rectangle leaves the ceiling at fraction 1 for
				// StartLevelSequence to raise.
				bounds.Y = playArea.Top;
				ceilingTarget = playArea.Top;
				bounds.Height = playArea.Height;
				
				// The bonus enters Score here, after the texts are shown.
				Score += bonus;
				scoreThisLevel += bonus;

				// Report to backend
				BubblePoppleStats.LevelComplete(TaptitudeGame, level, scoreThisLevel, bonus);

				level++;

				// Starts the next round as a fresh sequence rather than yielding it from this one.
				ExecuteSequence(StartLevelSequence());
			}

			/// <summary>
			/// Passes the base value through unchanged.
			/// </summary>
			public override bool IsCustomAsyncLoadComplete
			{
				get
				{
					return base.IsCustomAsyncLoadComplete;
				}
			}

			public override void OnLoadComplete()
			{
				base.OnLoadComplete();
				// Turns the score display on once loading has finished.
				IsScoreEnabled = true;
				ScoreSprite.Position = ScoreSprite.Position;
			}

			/// <summary>
			/// Reads the enabled upgrades and places each optional slot. Without its upgrade a
			/// slot's center is x -176 or 626, outside the 480-px-wide screen, so its bubble and
			/// label can't be seen and no tap comes within the 64 px needed to press it.
			/// </summary>
			public override void ResetUpgrades(UpgradeInventoryService inventory)
			{
				base.ResetUpgrades(inventory);

				nextUpgrade = EnabledUpgrades.ContainsKey(BubblePoppleUpgrades.NextUpgrade);
				holdUpgrade = EnabledUpgrades.ContainsKey(BubblePoppleUpgrades.HoldUpgrade);
				elemUpgrade = EnabledUpgrades.ContainsKey(BubblePoppleUpgrades.ElemUpgrade);
				// Doubles coin rewards when the gold reward upgrade is enabled.
				goldMultiplier = EnabledUpgrades.ContainsKey(BubblePoppleUpgrades.GoldRewardUpgrade) ? 2 : 1;
				// Doubles the elemental chance from 0.02 to 0.04.
				elementMultiplier = EnabledUpgrades.ContainsKey(BubblePoppleUpgrades.ElemRewardUpgrade) ? 2 : 1;

				if (nextUpgrade)
				{
					// Next slot visible at the lower left.
					readyCenter = new Vector2(64, 740);
				}
				else
				{
					readyCenter = new Vector2(-176, 708);
				}
				nextFrameSprite.Position = readyCenter;
				nextSprite.Position = readyCenter + new Vector2(0, 24);

				if (holdUpgrade)
				{
					// Hold slot visible at the lower right.
					holdCenter = new Vector2(416, 740);
				}
				else
				{
					holdCenter = new Vector2(626, 708);
				}
				holdFrameSprite.Position = holdCenter;
				holdSprite.Position = holdCenter + new Vector2(0, 24);
				// Keeps the held bubble at the usual 12 px above its button.
				holdBubble.Sprite.Position = holdCenter - new Vector2(0, 12);

				if (elemUpgrade)
				{
					// The Elem slot shares the lower-right position with the hold slot.
					elemCenter = new Vector2(416, 740);
				}
				else
				{
					elemCenter = new Vector2(626, 708);
				}
				elemFrameSprite.Position = elemCenter;
				elemIconSprite.Position = elemCenter - new Vector2(0, 12);
				elemSprite.Position = elemCenter + new Vector2(0, 24);
			}

			/// <summary>
			/// Converts loot into bonus coins (1, 5, 25 or 100) or an upgrade reward, but only
			/// while the round is not complete.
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
			/// Counts one elemental bubble of this type for the floating display and grants one
			/// unit of the matching resource from the inventory service. Types absent from the
			/// switch, such as Count, are counted for display but grant nothing.
			/// </summary>
			private void AwardElement(Bubble.BubbleType type)
			{
				if (toDisplay.ContainsKey(type))
				{
					toDisplay[type]++;
				}
				else
				{
					toDisplay[type] = 1;
				}

				UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

				string upgradeID = null;
				switch (type)
				{
					case Bubble.BubbleType.Black:
						upgradeID = "darkness";
						break;
					case Bubble.BubbleType.Blue:
						upgradeID = "water";
						break;
					case Bubble.BubbleType.Cyan:
						upgradeID = "air";
						break;
					case Bubble.BubbleType.Green:
						upgradeID = "nature";
						break;
					case Bubble.BubbleType.Magenta:
						upgradeID = "spirit";
						break;
					case Bubble.BubbleType.Red:
						upgradeID = "fire";
						break;
					case Bubble.BubbleType.White:
						upgradeID = "light";
						break;
					case Bubble.BubbleType.Yellow:
						upgradeID = "earth";
						break;
				}
				// Each elemental bubble grants exactly one unit of its resource.
				if(upgradeID != null)
					CollectUpgradeReward(inventory.GetUpgrade(upgradeID), 1);
			}

		#endregion
		
		#region Grid Logic

			/// <summary>
			/// Returns the neighbor cell in a direction, or null outside the grid. Diagonal steps
			/// change the column on one row parity only: from row 2, column 3, UpperLeft is row 1,
			/// column 2 and UpperRight is row 1, column 3; from row 1, column 3, UpperRight is row
			/// 0, column 4.
			/// </summary>
			private HexCoordinates getCoordinatesOffset(HexDirection direction, HexCoordinates coordinates)
			{
				// Works on a copy so the caller's coordinates stay unchanged.
				HexCoordinates result = new HexCoordinates(coordinates.X, coordinates.Y);
				switch (direction)
				{
					case HexDirection.Left:
						result.X--;
						break;
					case HexDirection.LowerLeft:
						result.Y++;
						if (coordinates.Y % 2 == 0)
						{
							result.X--;
						}
						break;
					case HexDirection.LowerRight:
						result.Y++;
						if (coordinates.Y % 2 != 0)
						{
							result.X++;
						}
						break;
					case HexDirection.Right:
						result.X++;
						break;
					case HexDirection.UpperLeft:
						result.Y--;
						if (coordinates.Y % 2 == 0)
						{
							result.X--;
						}
						break;
					case HexDirection.UpperRight:
						result.Y--;
						if (coordinates.Y % 2 != 0)
						{
							result.X++;
						}
						break;
				}

				// Check bounds
				if (result.X >= 0 && result.Y >= 0 &&
					result.Y < gridHeight &&
					((result.Y % 2 == 0 && result.X < gridWidth) ||
					(result.Y % 2 != 0 && result.X < gridWidth - 1)))
				{
					// Odd rows reject column 7, matching getGridBubble's check.
					return result;
				}

				// Invalid location
				return null;
			}
			
			/// <summary>
			/// Returns the bubble in a cell, or null for a null, out-of-range or empty cell, so
			/// callers can probe neighbors without their own bounds checks.
			/// </summary>
			private Bubble getGridBubble(HexCoordinates coordinates)
			{
				if (coordinates != null &&
					coordinates.X >= 0 && coordinates.Y >= 0 && coordinates.Y < gridHeight &&
					((coordinates.Y % 2 == 0 && coordinates.X < gridWidth) ||
					(coordinates.Y % 2 != 0 && coordinates.X < gridWidth - 1)))
				{
					return grid[coordinates.X, coordinates.Y];
				}
				return null;
			}

			/// <summary>
			/// Runs after each landing: pops the new bubble's group when at least three of its type
			/// are linked, drops bubbles no longer connected to the ceiling and shows the elemental
			/// rewards collected.
			/// </summary>
			private void checkForMatches(HexCoordinates coordinates)
			{
				bool foundMatch = false;

				// Check for matches
				Bubble checking = getGridBubble(coordinates);
				if (checking == null)
				{
					return;
				}

				Bubble.BubbleType type = checking.Type;
				int count = 0;
				// A match needs two same-type neighbors, or one same-type neighbor that touches
				// another same-type bubble besides the new one. Example: a red landing beside a
				// red that touches another red forms a chain of three and pops.
				for (int i = 0; i < 6 && !foundMatch; i++)
				{
					HexCoordinates neighborOne = getCoordinatesOffset((HexDirection) i, coordinates);
					Bubble neighborOneBubble = getGridBubble(neighborOne);
					if (neighborOneBubble != null && neighborOneBubble.Type == type)
					{
						count++;
						for (int j = 0; j < 6 && !foundMatch; j++)
						{
							HexCoordinates neighborTwo = getCoordinatesOffset((HexDirection) j, neighborOne);
							Bubble neighborTwoBubble = getGridBubble(neighborTwo);
							if (neighborTwoBubble != null && neighborTwoBubble != checking && neighborTwoBubble.Type == type)
							{
								// Match found
								foundMatch = true;
							}
						}
					}
				}

				// A lone pair fails both tests and stays on the board.
				if (foundMatch || count >= 2)
				{
					// Pop it!
					int bonus = explodeBubble(coordinates, 0, true);
					CreateCoinScore(bonus * 5, false);

					// Report to backend
					BubblePoppleStats.ReportPopBonus(TaptitudeGame, bonus);
				}
				// Runs on every landing, not only after pops, so the board-clear test also happens
				// each shot.
				checkForDisconnects();

				// Even entries come from the left and odd ones from the right, and the offset
				// staggers their start points and durations so the icons don't overlap.
				int elemCount = 0;
				foreach (Bubble.BubbleType elem in toDisplay.Keys)
				{
					CreateElementalScore(elem, toDisplay[elem], elemCount % 2 == 0, elemCount);
					elemCount++;
				}
				toDisplay.Clear();
			}

			/// <summary>
			/// Flood fill through same-type neighbors, popping each and adding 10 points. The cell
			/// is cleared before recursing, so no bubble is visited twice; the return value is the
			/// size of the popped group.
			/// </summary>
			private int explodeBubble(HexCoordinates coordinates, float startOffset, bool showScore)
			{
				Bubble checking = getGridBubble(coordinates);
				if (checking == null)
				{
					return 0;
				}

				int recurseCount = 1;

				Score += 10;
				scoreThisLevel += 10;

				if (checking.Elemental)
				{
					AwardElement(checking.Type);
				}

				Explode(checking, showScore);
				// Without clearing first, the recursion would return to this cell from each
				// neighbor.
				grid[coordinates.X, coordinates.Y] = null;

				for (int i = 0; i < 6; i++)
				{
					HexCoordinates neighbor = getCoordinatesOffset((HexDirection)i, coordinates);
					Bubble neighborBubble = getGridBubble(neighbor);
					if (neighborBubble != null && neighborBubble.Type == checking.Type)
					{
						recurseCount += explodeBubble(neighbor, startOffset, showScore);
					}
				}

				// Keeps remainingTypes in step so a cleared color stops being dealt.
				decrementBubbleTypes(checking.Type);

				return recurseCount;
			}

			/// <summary>
			/// Marks every bubble reachable from row 0 as connected and detaches the rest into
			/// falling. It also recomputes stackHeight from the lowest connected row and counts
			/// connected bubbles; none connected means the board is clear and the round ends.
			/// </summary>
			private void checkForDisconnects()
			{
				// Reset the connectivity
				disconnectAllBubbles();

				// Root the bubbles
				for (int i = 0; i < gridWidth; i++)
				{
					// Each row-0 bubble is a root; empty or already-connected cells return at
					// once.
					connectBubble(new HexCoordinates(i, 0));
				}

				// Find disconnects
				int disconnects = 0;
				stackHeight = 0;
				int total = 0;
				for (int y = 0; y < gridHeight; y++)
				{
					for (int x = 0; x < gridWidth; x++)
					{
						// No need to test boundaries here because thats
						// what the null indicates
						HexCoordinates coordinates = new HexCoordinates(x, y);
						Bubble bubble = getGridBubble(coordinates);
						if(bubble != null)
						{
							if (bubble.Connected)
							{
								if (stackHeight < y + 1)
								{
									// A connected bubble in row 12 makes stackHeight 13.
									stackHeight = y + 1;
								}
								total++;
							}
							else
							{
								disconnects++;

								if (bubble.Elemental)
								{
									AwardElement(bubble.Type);
								}

								// Elemental rewards are granted before the bubble leaves the grid.
								detatchBubbleFromGrid(coordinates);
							}
						}
					}
				}

				if (disconnects > 0)
				{
					CreateCoinScore(disconnects * 10, true);
					// Drop points double with each extra bubble: 1 gives 20, 3 give 80, 10 give
					// 10,240. The count is capped at 17 (20 × 65,536), which keeps the result
					// within int range.
					CreateMatchScore(20 * (int)Math.Pow(2, Math.Min(17, disconnects) - 1));
					if (disconnects > 3)
					{
						playSoundEffect(applause);
					}

					// Report to backend
					BubblePoppleStats.ReportDropBonus(TaptitudeGame, level, disconnects);
				}
			
				if (total == 0)
				{
					ExecuteSequence(EndLevelSequence());
				}
			}

			/// <summary>
			/// Clears every flag so the next connectBubble pass starts fresh.
			/// </summary>
			private void disconnectAllBubbles()
			{
				for (int y = 0; y < gridHeight; y++)
				{
					for (int x = 0; x < gridWidth; x++)
					{
						if (grid[x, y] != null)
						{
							grid[x, y].Connected = false;
						}
					}
				}
			}

			/// <summary>
			/// Depth-first walk over occupied cells; the Connected flag stops revisits, so each
			/// bubble is visited once per pass.
			/// </summary>
			private void connectBubble(HexCoordinates coordinates)
			{
				if (coordinates == null)
				{
					return;
				}
				Bubble checking = getGridBubble(coordinates);
				if (checking == null || checking.Connected)
				{
					return;
				}

				// Validate the bubble
				checking.Connected = true;

				for (int i = 0; i < 6; i++)
				{
					HexCoordinates neighbor = getCoordinatesOffset((HexDirection)i, coordinates);
					connectBubble(neighbor);
				}
			}

			/// <summary>
			/// Fills the grid from a flat array read row by row with gridWidth entries per row: 0
			/// leaves a cell empty and n places type n − 1. Index 10, for example, is row 1, column
			/// 2. A shorter array ends the fill early.
			/// </summary>
			private void loadLevel(int[] level)
			{
				// Sets up the grid to a predetermined level configuration
				for (int y = 0; y < gridHeight; y++)
				{
					for (int x = 0; x < gridWidth; x++)
					{
						int index = y * gridWidth + x;
						if (index >= level.Length)
						{
							return;
						}
						else if (level[index] != 0)
						{
							// color
							Bubble.BubbleType type = (Bubble.BubbleType) (level[index] - 1);
							Bubble newBubble = new Bubble(Content, type);
							// Rolls the same elemental chance used for dealt bubbles.
							if (random.NextDouble() < chanceOfElement * elementMultiplier)
							{
								// Elemental bubble
								newBubble.Elemental = true;
							}

							attachBubbleToGrid(newBubble, new HexCoordinates(x, y));
						}
					}
				}
			}
			
			/// <summary>
			/// Adds one to a type's count and recomputes shotsBeforeDrop; with four colors in round
			/// 0 it becomes 4 + 4 = 8.
			/// </summary>
			private void incrementBubbleTypes(Bubble.BubbleType type)
			{
				if(!remainingTypes.ContainsKey(type))
				{
					remainingTypes.Add(type, 1);
				}
				else
				{
					remainingTypes[type]++;
				}
				
				shotsBeforeDrop = levelMinShots + remainingTypes.Keys.Count;
			}
			
			/// <summary>
			/// Removing the last bubble of a type drops its key, so the type stops being dealt and
			/// shotsBeforeDrop falls by one.
			/// </summary>
			private void decrementBubbleTypes(Bubble.BubbleType type)
			{
				remainingTypes[type]--;
				if(remainingTypes[type] == 0)
				{
					remainingTypes.Remove(type);
				}
				
				shotsBeforeDrop = levelMinShots + remainingTypes.Keys.Count;
			}
		#endregion

		#region Animations

			/// <summary>
			/// Bursts the bubble with one of two pop sounds at random; showScore adds a floating 10
			/// in its color, while the points themselves are added by explodeBubble.
			/// </summary>
			private void Explode(Bubble bubble, bool showScore)
			{
				bubble.Explode(ClockManager);
				playSoundEffect((random.Next(2) == 0) ? pop1 : pop2);
				if (showScore)
				{
					CreateScore(bubble.Sprite.Position, bubble.Color, 10);
				}
			}
		
			/// <summary>
			/// Slides "+count" with the element icon in from off-screen at y 118, then removes both
			/// sprites half a second later. Example: offset 1 from the right starts at x 560 and
			/// takes 1 s to reach x 380.
			/// </summary>
			private void CreateElementalScore(Bubble.BubbleType type, int count, bool fromLeft, int offset)
			{
				Vector2 scorePosition = (fromLeft) ? new Vector2(-20 - 60 * offset, 118) : new Vector2(500 + 60 * offset, 118);
				TextSprite scoreSprite = new TextSprite(font)
				{
					HorizontalAlignment = TextHorizontalAlignment.Center,
					Text = "+" + count,
					Position = scorePosition
				};
				// Types without a case keep an empty frame.
				Frame iconFrame = new Frame();
				switch (type)
				{
					case Bubble.BubbleType.Black:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\darkness"));
						break;
					case Bubble.BubbleType.Blue:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\water"));
						break;
					case Bubble.BubbleType.Cyan:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\air"));
						break;
					case Bubble.BubbleType.Green:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\nature"));
						break;
					case Bubble.BubbleType.Magenta:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\spirit"));
						break;
					case Bubble.BubbleType.Red:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\fire"));
						break;
					case Bubble.BubbleType.White:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\light"));
						break;
					case Bubble.BubbleType.Yellow:
						iconFrame = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\earth"));
						break;
				}

				FrameSprite coinSprite = new FrameSprite(iconFrame)
				{
					Scale = new Vector2(0.5f, 0.5f),
					Position = scorePosition - new Vector2(32, 0)
				};

				UILayer.SpriteManager.Root.Children.Add(coinSprite);

				UILayer.SpriteManager.Root.Children.Add(scoreSprite);

				Vector2FromToAnimation animationY = new Vector2FromToAnimation(ClockManager)
				{
					From = scorePosition,
					To = (fromLeft) ? new Vector2(100, scorePosition.Y) : new Vector2(380, scorePosition.Y),
					Duration = 0.5 * (offset + 1),
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v =>
					{
						scoreSprite.Position = v;
						coinSprite.Position = v - new Vector2(32, 0);
					},
				};
				animationY.Complete += (s, e) =>
				{
					// It has no Apply, so it only acts as a 0.5 s pause before the sprites are
					// removed.
					FloatFromToAnimation moveAlpha = new FloatFromToAnimation(ClockManager)
					{
						Duration = 0.5,
					};
					moveAlpha.Complete += (s2, e2) =>
					{
						if (scoreSprite.Parent != null)
						{
							scoreSprite.Parent.Children.Remove(scoreSprite);
						}
						if (coinSprite.Parent != null)
						{
							coinSprite.Parent.Children.Remove(coinSprite);
						}
					};
					moveAlpha.Start();
				};
				animationY.Start();
			}

			/// <summary>
			/// Slides "+coins" in from off-screen at y 150 and credits BonusCoins only when it
			/// arrives, with the gold multiplier already applied. Pops call it from the right,
			/// drops from the left.
			/// </summary>
			private void CreateCoinScore(int coins, bool fromLeft)
			{
				Vector2 scorePosition = (fromLeft) ? new Vector2(-20, 150) : new Vector2(500, 150);
				TextSprite scoreSprite = new TextSprite(font)
				{
					HorizontalAlignment = TextHorizontalAlignment.Center,
				};
				// Applied before the text is set, so the label shows the amount actually credited.
				coins = (int) (coins * goldMultiplier);
				scoreSprite.Text = "+" + coins;
				scoreSprite.Position = scorePosition;
				
				FrameSprite coinSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Icons\\coin")))
				{
					Scale = new Vector2(0.5f, 0.5f),
					Position = scorePosition - new Vector2(32, 0)
				};
				
				UILayer.SpriteManager.Root.Children.Add(coinSprite);
				
				UILayer.SpriteManager.Root.Children.Add(scoreSprite);
				
				Vector2FromToAnimation animationY = new Vector2FromToAnimation(ClockManager)
				{
					From = scorePosition,
					To = (fromLeft) ? new Vector2(100, scorePosition.Y) : new Vector2(380, scorePosition.Y),
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v =>
					{	
						scoreSprite.Position = v;
						coinSprite.Position = v - new Vector2(32, 0);
					},
				};
				animationY.Complete += (s, e) => 
				{
					// Coins are credited on arrival, not when the bubbles pop.
					BonusCoins += coins;
					playSoundEffect(coin);
					FloatFromToAnimation moveAlpha = new FloatFromToAnimation(ClockManager)
					{
						Duration = 0.5,
					};
					moveAlpha.Complete += (s2, e2) =>
					{
						if (scoreSprite.Parent != null)
						{
							scoreSprite.Parent.Children.Remove(scoreSprite);
						}
						if(coinSprite.Parent != null)
						{
							coinSprite.Parent.Children.Remove(coinSprite);
						}
					};
					moveAlpha.Start();
				};
				animationY.Start();
			}

			/// <summary>
			/// Slides the drop bonus from x 100 to 240 and adds it to Score and scoreThisLevel when
			/// it arrives.
			/// </summary>
			private void CreateMatchScore(int score)
			{
				Vector2 scorePosition = new Vector2(100, 150);
				TextSprite scoreSprite = new TextSprite(font);
				UILayer.SpriteManager.Root.Children.Add(scoreSprite);
				scoreSprite.Text = "+" + score;
				scoreSprite.Position = scorePosition;
				Vector2FromToAnimation animationY = new Vector2FromToAnimation(ClockManager)
				{
					From = scorePosition,
					To = new Vector2(240, scorePosition.Y),
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => scoreSprite.Position = v
				};
				animationY.Complete += (s, e) =>
				{
					Score += score;
					scoreThisLevel += score;
					FloatFromToAnimation moveAlpha = new FloatFromToAnimation(ClockManager)
					{
						Duration = 0.5,
					};
					moveAlpha.Complete += (s2, e2) =>
					{
						if (scoreSprite.Parent != null)
						{
							scoreSprite.Parent.Children.Remove(scoreSprite);
						}

					};
					moveAlpha.Start();
				};
				animationY.Start();

			}
		
			/// <summary>
			/// Floating label rising 100 px over half a second; display only.
			/// </summary>
			private void CreateScore(Vector2 position, Color color, int score)
			{
				TextSprite scoreSprite = new TextSprite(font);
				UILayer.SpriteManager.Root.Children.Add(scoreSprite);
				scoreSprite.Text = score + "";
				scoreSprite.Color = color;
				scoreSprite.Position = position;
				Vector2FromToAnimation animationY = new Vector2FromToAnimation(ClockManager)
				{
					From = position,
					To = position + new Vector2(0, -100),
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => scoreSprite.Position = v
				};
				animationY.Complete += (s, e) =>
				{
					if (scoreSprite.Parent != null)
					{
						scoreSprite.Parent.Children.Remove(scoreSprite);
					}
				};
				animationY.Start();
			}

			/// <summary>
			/// Builds, without starting, a 1 s fade of the round text; Color.White times from or to
			/// scales every channel, so 0 is transparent and 1 opaque white. Callers start it
			/// through BasicOps.RunClock.
			/// </summary>
			private Clock AnimateRoundText(int round, float from, float to)
			{
				roundSprite.Text = "Round: " + round;
				ColorFromToAnimation alphaAnimation = new ColorFromToAnimation(ClockManager)
				{
					From = Color.White * from,
					To = Color.White * to,
					Duration = 1,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => roundSprite.Color = v
				};
				return alphaAnimation;
			}

			/// <summary>
			/// Same fade pattern as the round text, over 0.5 s.
			/// </summary>
			private Clock AnimateLevelClearText(float from, float to)
			{
				ColorFromToAnimation alphaAnimation = new ColorFromToAnimation(ClockManager)
				{
					From = Color.White * from,
					To = Color.White * to,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => levelClearSprite.Color = v
				};
				return alphaAnimation;
			}

			/// <summary>
			/// Sets the seconds text before fading it in.
			/// </summary>
			private Clock AnimateTimeClearText(int seconds, float from, float to)
			{
				timeSprite.Text = seconds + " seconds";
				ColorFromToAnimation alphaAnimation = new ColorFromToAnimation(ClockManager)
				{
					From = Color.White * from,
					To = Color.White * to,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => timeSprite.Color = v
				};
				return alphaAnimation;
			}
			
			/// <summary>
			/// Shows "No Bonus" when the bonus is zero.
			/// </summary>
			private Clock AnimateBonusClearText(int bonus, float from, float to)
			{
				if(bonus > 0)
				{
					bonusSprite.Text = "Bonus: " + bonus;
				}
				else
				{
					bonusSprite.Text = "No Bonus";
				}
				ColorFromToAnimation alphaAnimation = new ColorFromToAnimation(ClockManager)
				{
					From = Color.White * from,
					To = Color.White * to,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => bonusSprite.Color = v
				};
				return alphaAnimation;
			}
			
			/// <summary>
			/// Fades the coin icon along with its text.
			/// </summary>
			private Clock AnimateBonusCoinsClearText(int bonus, float from, float to)
			{
				timeCoinTextSprite.Text = "+" + bonus;
				ColorFromToAnimation alphaAnimation = new ColorFromToAnimation(ClockManager)
				{
					From = Color.White * from,
					To = Color.White * to,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v =>
					{
						timeCoinTextSprite.Color = v;
						timeCoinSprite.Color = v;
					}
				};
				return alphaAnimation;
			}

			/// <summary>
			/// Fades every round-clear text and the coin icon together.
			/// </summary>
			private Clock AnimateClearText(float from, float to)
			{
				ColorFromToAnimation alphaAnimation = new ColorFromToAnimation(ClockManager)
				{
					From = Color.White * from,
					To = Color.White * to,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v =>
					{
						levelClearSprite.Color = v;
						timeSprite.Color = v;
						bonusSprite.Color = v;
						timeCoinTextSprite.Color = v;
						timeCoinSprite.Color = v;
					}
				};
				return alphaAnimation;
			}

			/// <summary>
			/// Moves the ceiling to a fraction of the play area, 0 being bounds.Top and 1
			/// bounds.Bottom. Duration equals the distance covered, so a full sweep takes 1 s and a
			/// half sweep 0.5 s.
			/// </summary>
			private Clock AnimateCeiling(float from, float to)
			{
				FloatFromToAnimation moveCeilingAnimation = new FloatFromToAnimation(ClockManager)
				{
					From = from,
					To = to,
					Duration = Math.Abs(to - from),
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => ceilingSprite.Position = new Vector2(ceilingSprite.Position.X, bounds.Top + v * bounds.Height)
				};
				return moveCeilingAnimation;
			}

			/// <summary>
			/// Advances one shot by one time step and returns true once it is finished, either
			/// attached to the grid or exploded at the ceiling. Side walls reflect the horizontal
			/// velocity and clamp the position inside bounds.
			/// </summary>
			private bool updateFlyingBubble(Bubble bubble, float elapsedTime)
			{
				bool foundCollision = false;
	
				bubble.Sprite.Position += bubble.Sprite.Velocity * elapsedTime;
				bool horizontalCollided = false;
				if (bubble.Sprite.Position.X - bubble.Sprite.Radius < bounds.Left || 
					bubble.Sprite.Position.X + bubble.Sprite.Radius > bounds.Right)
				{
					horizontalCollided = true;
					playSoundEffect(bounce);
				}
				// Reflecting X speed keeps the vertical speed, so a bounce mirrors the path.
				bubble.Sprite.Velocity = new Vector2(bubble.Sprite.Velocity.X * ((horizontalCollided) ? -1 : 1), bubble.Sprite.Velocity.Y);
				bubble.Sprite.Position = new Vector2(
					Math.Max(bounds.Left + bubble.Sprite.Radius, Math.Min(bounds.Right - bubble.Sprite.Radius, bubble.Sprite.Position.X)),
					bubble.Sprite.Position.Y);

				// Test for collisions with the current pieces
				for (int y = gridHeight - 1; y >= 0 && !foundCollision; y--)
				{
					// Rows are scanned from the bottom up: rows below the shot are skipped, and
					// the loop stops at the first row wholly above it, so only rows the shot
					// overlaps vertically are tested, lowest first.
					float yPos = getGridHeight(y);
					// The shot's top is below this row's lower edge, so this and every higher row
					// are out of reach.
					if (bubble.Sprite.Position.Y - bubble.Sprite.Radius > yPos + bubbleRadius)
					{
						break;
					}
					else if (bubble.Sprite.Position.Y + bubble.Sprite.Radius < yPos - bubbleRadius)
					{
						// The shot is wholly above this row; try the next row up.
						continue;
					}
					else
					{
						float nearestDistance = 0;
						HexCoordinates nearestCoordinate = null;
						for (int x = 0; x < gridWidth; x++)
						{
							if (grid[x, y] != null)
							{
								Vector2 coordPos = getGridPosition(x, y);
								HexCoordinates coord = new HexCoordinates(x, y);

								float distance = (bubble.Sprite.Position - coordPos).LengthSquared();
								// Only grid bubbles closer than one diameter (48 px between
								// centers) count as touching.
								if (distance >= bubbleDiameterSquared)
								{
									continue;
								}

								// Among touching bubbles, only those whose facing neighbor cell is
								// free are kept, and the nearest of them wins.
								if (isCollisionAnyGood(bubble, coord))
								{
									if (nearestCoordinate == null || distance < nearestDistance)
									{
										nearestDistance = distance;
										nearestCoordinate = coord;
									}
								}
							}
						}
						if (nearestCoordinate != null)
						{
							// If resolving fails, the scan continues with the next row up.
							if (resolveCollision(bubble, nearestCoordinate))
							{
								foundCollision = true;
								return true;
							}
						}
						else
						{
							foundCollision = false;
						}
						
					}
				}
				
				// Check for ceiling collision
				if (!foundCollision && bubble.Sprite.Position.Y - bubble.Sprite.Radius < bounds.Top)
				{
					// find the nearest nook to plug into
					int topXIndex = -1;
					// The shot has reached the ceiling without touching anything: it snaps to the
					// nearest row-0 column, or resolves against the bubble already there and
					// explodes if no free cell is found.
					float nearestSoFar = 0;
					for (int x = 0; x < gridWidth; x++)
					{
						float distance = (bubble.Sprite.Position - getGridPosition(x, 0)).LengthSquared();
						if (x == 0 || distance < nearestSoFar)
						{
							topXIndex = x;
							nearestSoFar = distance;
						}
					}
					HexCoordinates coordinates = new HexCoordinates(topXIndex, 0);
					Bubble nearestBubble = getGridBubble(coordinates);
					if (nearestBubble == null)
					{
						attachBubbleToGrid(bubble, coordinates);
						return true;
					}
					else
					{
						if (!resolveCollision(bubble, coordinates))
						{
							Explode(bubble, false);
						}
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Applies 640 px/s² of gravity and returns true once the bubble's top passes
			/// bounds.Bottom, so OnUpdate removes it.
			/// </summary>
			private bool updateFallingBubble(Bubble bubble, float elapsedTime)
			{
				bubble.Sprite.Velocity += new Vector2(0, 640 * elapsedTime);
				bubble.Sprite.Position += bubble.Sprite.Velocity * elapsedTime;
				if (bubble.Sprite.Position.Y - bubble.Sprite.Radius > bounds.Bottom)
				{
					// Destroy the bubble
					return true;
				}
				
				return false;
			}
		#endregion

		#endregion

		#region Input/Touch

			/// <summary>
			/// While the round runs: handles the drop countdown and shaking warning, moves the
			/// ceiling 8 px per frame toward ceilingTarget, tests for loss, then steps flying and
			/// falling bubbles. After completion it only spawns particles.
			/// </summary>
			protected override void OnUpdate(GameEngineTime time)
			{
				base.OnUpdate(time);

				if (!IsComplete)
				{
					if (loadingLevels)
					{
						return;
					}

					TimeSpan elapsedTimeSpan = time.ElapsedGameTime;
					float elapsedTime = (float) elapsedTimeSpan.TotalSeconds;
					timeElapsed += elapsedTime;

					float offset = 0;

					// Trigger ceiling if shots were reach
					if (dropCountDown <= 0 && flying.Count == 0)
					{
						// Lower the ceiling
						dropCountDown = shotsBeforeDrop;
						// The drop waits until no shot is in flight; it resets the countdown and
						// moves the target down one diameter (48 px), which the step below covers
						// in 6 frames.
						wallLowering = true;
						ceilingTarget += bubbleRadius * 2;
						offset = 0;
					}
					else if (dropCountDown <= 2)
					{
						// Shift the grid
						int frequency = (dropCountDown == 2) ? 100 : 50;
						// With 2 shots left the grid sways slowly (sine of milliseconds / 100),
						// with fewer it sways faster (/ 50), up to 2 px either side.
						offset = (float) Math.Sin(time.TotalGameTime.TotalMilliseconds / frequency); // frequency to make a noticeable pattern
						offset *= 2;
						for (int y = 0; y < gridHeight; y++)
						{
							for (int x = 0; x < gridWidth; x++)
							{
								if (grid[x, y] != null)
								{
									grid[x, y].Sprite.Position = getGridPosition(x, y) + new Vector2(offset, 0);
								}
							}
						}
					}

					// Lower bounds
					if (bounds.Top < ceilingTarget)
					{
						// Moving Y down while shrinking Height keeps bounds.Bottom fixed, so only
						// the top edge and the grid move.
						bounds.Y += 8;
						bounds.Height -= 8;
						ceilingSprite.Position = new Vector2(240, bounds.Y);
						for (int y = 0; y < gridHeight; y++)
						{
							for (int x = 0; x < gridWidth; x++)
							{
								if (grid[x, y] != null)
								{
									// Snaps grid bubbles to their new cell centers, which also
									// removes any sway offset.
									grid[x, y].Sprite.Position = getGridPosition(x, y);
								}
							}
						}
					}
					else
					{
						wallLowering = false;
					}

					// Loss test: with the full 528 px area a connected bubble in row 12 gives 13 ×
					// 41 = 533 and ends the game; each ceiling drop takes 48 px away, so fewer
					// rows fit.
					if (stackHeight * rowHeight >= bounds.Height)
					{
						for (int y = 0; y < gridHeight; y++)
						{
							for (int x = 0; x < gridWidth; x++)
							{
								Bubble b = getGridBubble(new HexCoordinates(x, y));
								if (b != null)
								{
									// Clearing Elemental keeps grayed bubbles from showing as
									// elemental on the lost board.
									b.Elemental = false;
									b.Sprite.Color = Color.Gray;
								}
							}
						}
						readyBubble.Sprite.Color = Color.Gray;
						aimBubble.Sprite.Color = Color.Gray;
						OnLevelComplete();
						return;
					}

				#region Flying Bubble

					toMove.Clear();
					foreach (Bubble bubble in flying)
					{
						// Splits the frame into 0.02 s substeps so a shot can't pass through a
						// bubble in one step, then runs the remainder.
						float leftover = elapsedTime;
						bool foundCollision = false;
						const float bubbleUpdateInterval = 0.02f;
						while(leftover > bubbleUpdateInterval)
						{
							if (updateFlyingBubble(bubble, bubbleUpdateInterval))
							{
								toMove.Add(bubble);
								foundCollision = true;
								break;
							}
							leftover -= bubbleUpdateInterval;
						}
						if(!foundCollision && updateFlyingBubble(bubble, leftover))
						{
							toMove.Add(bubble);
							foundCollision = true;
							break;
						}
					}

					foreach (Bubble bubble in toMove)
					{
						flying.Remove(bubble);
					}
				#endregion

				#region Beginning
					// Checked again because a landing above can clear the board and start
					// EndLevelSequence, which sets loadingLevels.
					if (loadingLevels)
					{
						return;
					}
					toMove.Clear();
					foreach (Bubble bubble in falling)
					{
						// Falling bubbles use the same 0.02 s substeps.
						float leftover = elapsedTime;
						bool destroyed = false;
						const float bubbleUpdateInterval = 0.02f;
						while(leftover > bubbleUpdateInterval)
						{
							if (updateFallingBubble(bubble, bubbleUpdateInterval))
							{
								toMove.Add(bubble);
								destroyed = true;
								break;
							}
							leftover -= bubbleUpdateInterval;
						}
						if (!destroyed && updateFallingBubble(bubble, leftover))
						{
							toMove.Add(bubble);
							destroyed = true;
							break;
						}

					}

					foreach (Bubble bubble in toMove)
					{
						falling.Remove(bubble);
						// The sprite is detached here, after the bubble leaves the bottom of the
						// play area.
						GameplayLayer.SpriteManager.Root.Children.Remove(bubble.Sprite);
					}

				#endregion
				}
				else
				{
					// After completion, one particle per frame at a random point on the 480 × 800
					// screen.
					AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
				}
			}

			/// <summary>
			/// Finds the face of the grid bubble the shot is nearest to, by comparing the angle
			/// from that bubble to the shot with hexAngles, and reports whether the cell on that
			/// face exists and is empty.
			/// </summary>
			private bool isCollisionAnyGood(Bubble bubble, HexCoordinates coords)
			{
				Bubble bubbleSelected = getGridBubble(coords);
				float angle = getAngle(bubbleSelected.Sprite.Position, bubble.Sprite.Position);
				float smallestAngleDifference = 0;
				int edgeSelected = -1;
				for (int i = 0; i < 6; i++)
				{
					float angleDistance = Math.Abs(getAngleBetween(angle, hexAngles[i]));
					if (i == 0 || smallestAngleDifference > angleDistance)
					{
						edgeSelected = i;
						smallestAngleDifference = angleDistance;
					}
				}

				coords = getCoordinatesOffset((HexDirection)edgeSelected, coords);
				return coords != null && getGridBubble(coords) == null;
			}

			/// <summary>
			/// Same face search as isCollisionAnyGood; if the cell on that face is taken it repeats
			/// from that bubble, and it fails only when the face points outside the grid. On
			/// success the shot is attached.
			/// </summary>
			private bool resolveCollision(Bubble bubble, HexCoordinates coords)
			{
				// Determine the face of the bubble we hit
				Bubble bubbleSelected = getGridBubble(coords);
				float angle = getAngle(bubbleSelected.Sprite.Position, bubble.Sprite.Position);
				float smallestAngleDifference = 0;
				int edgeSelected = -1;
				for (int i = 0; i < 6; i++)
				{
					float angleDistance = Math.Abs(getAngleBetween(angle, hexAngles[i]));
					if (i == 0 || smallestAngleDifference > angleDistance)
					{
						edgeSelected = i;
						smallestAngleDifference = angleDistance;
					}
				}

				// find assigned neighbor
				HexCoordinates assignedCoordinates = getCoordinatesOffset((HexDirection) edgeSelected, coords);
				if (assignedCoordinates != null && getGridBubble(assignedCoordinates) == null)
				{
					attachBubbleToGrid(bubble, assignedCoordinates);
					return true;
				}
				else if (assignedCoordinates != null)
				{
					return resolveCollision(bubble, assignedCoordinates);
				}
				return false;
			}

			/// <summary>
			/// Puts a bubble in a cell: moves its sprite to GameplayLayer at the cell center, stops
			/// it, counts its type and, outside level loading, runs checkForMatches, which may pop
			/// it straight away.
			/// </summary>
			private void attachBubbleToGrid(Bubble bubble, HexCoordinates coordinates)
			{
				playSoundEffect((random.Next(2) == 0) ? pop1 : pop2);
				grid[coordinates.X, coordinates.Y] = bubble;
				UILayer.SpriteManager.Root.Children.Remove(bubble.Sprite);
				GameplayLayer.SpriteManager.Root.Children.Add(bubble.Sprite);
				bubble.Sprite.Position = getGridPosition(coordinates.X, coordinates.Y);
				bubble.Sprite.Velocity = Vector2.Zero;
				bubble.Connected = true;

				incrementBubbleTypes(bubble.Type);
				if (!loadingLevels)
				{
					checkForMatches(coordinates);
				}
			}

			/// <summary>
			/// Removes a loose bubble from the grid and sends it off at speed 160 with an upward
			/// component; when the random horizontal part is 0 the velocity is (0, -160), up and
			/// then pulled down by gravity.
			/// </summary>
			private void detatchBubbleFromGrid(HexCoordinates coordinates)
			{
				Bubble bubble = getGridBubble(coordinates);
				if (bubble == null)
				{
					return;
				}
				grid[coordinates.X, coordinates.Y] = null;
				falling.Add(bubble);
				Vector2 direction = new Vector2(random.Next(320) - 160, 
					-320);
				direction.Normalize();
				bubble.Sprite.Velocity = direction;
				bubble.Sprite.Velocity *= 160;
				decrementBubbleTypes(bubble.Type);
			}

			protected override void OnDraw(GameEngineTime time)
			{
				base.OnDraw(time);
			}

		#region Coordinate Transformations & Angle Calculations

			/// <summary>
			/// Empty override that does not call the base implementation.
			/// </summary>
			public override void UpdateScore()
			{
			}

			/// <summary>
			/// Angle from one point to another, clockwise from straight up on screen; Y is negated
			/// because screen Y grows downward. A point directly to the right gives π/2, matching
			/// HexDirection.Right.
			/// </summary>
			private float getAngle(Vector2 from, Vector2 to)
			{
				Vector2 newAngle = new Vector2(to.X - from.X, (to.Y - from.Y) * -1);
				return getAngle(newAngle);
			}

			private float getAngle(Vector2 vector)
			{
				// Atan2 takes X first, so the result is measured from the +Y axis toward +X rather
				// than from +X.
				float angle = (float)Math.Atan2((double)vector.X, (double)vector.Y);
				return angle;
			}

			/// <summary>
			/// Signed difference angle2 − angle1 wrapped into [-π, π]; from -170° to 170° the raw
			/// 340° becomes -20°.
			/// </summary>
			private float getAngleBetween(float angle1, float angle2)
			{
				float result = angle2 - angle1;
				if (result > MathHelper.Pi)
				{
					result = -MathHelper.Pi + (result - MathHelper.Pi);
				}
				else if (result < -MathHelper.Pi)
				{
					result = MathHelper.Pi + (result + MathHelper.Pi);
				}
				return result;
			}

		#endregion

		#endregion

		#region Buttons

		/// <summary>
		/// Angle of the last accepted shot, used as the arrow rotation.
		/// </summary>
		private float previousAngle;
		/// <summary>
		/// Acts only while play is active, the launcher is ready and the ceiling is still: taps
		/// with y ≤ 676 aim and fire, lower taps press whichever slot button lies within 64 px.
		/// </summary>
		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);
			if (!(IsPaused || IsComplete || loadingLevels))
			{
				if (readyToFire && !wallLowering)
				{
					if (position.Y <= 676)
					{
						// Vector from the touch to the launcher; Y is not negated here, so a touch
						// straight above gives 0 and a touch to the right a positive
						// previousAngle.
						Vector2 firingVector = aimCenter - position;
						previousAngle = -getAngle(firingVector);
						// Only shots within 67.5° (3π/8) of vertical are fired; other taps do
						// nothing.
						if (previousAngle >= -MathHelper.PiOver2 / 4f * 3 && previousAngle <= MathHelper.PiOver2 / 4 * 3)
						{
							arrowSprite.Rotation = previousAngle;
							// A new Bubble is launched; aimBubble stays on the launcher and
							// loadNextBubbles refills it.
							Bubble fired = new Bubble(Content, aimBubble.Type);

							fired.Elemental = aimBubble.Elemental;
							fired.Sprite.Color = aimBubble.Sprite.Color;
							fired.Sprite.Position = aimCenter;
							// Rotating (0, -1) by the angle gives the direction; straight up is
							// (0, -512) px/s.
							fired.Sprite.Velocity = bubbleSpeed * Vector2.Transform(new Vector2(0, -1), Matrix.CreateRotationZ(arrowSprite.Rotation));
							flying.Add(fired);
							UILayer.SpriteManager.Root.Children.Add(fired.Sprite);
							playSoundEffect(shoot);
							// Each fired shot counts toward the next ceiling drop.
							dropCountDown--;
							loadNextBubbles();
						}
					}
					else
					{
						float nextDistance = (readyCenter - position).LengthSquared();
						float holdDistance = (holdCenter - position).LengthSquared();
						float elemDistance = (elemCenter - position).LengthSquared();

						// Next is tested first, then Hold, then Elem, so where two centers
						// coincide the earlier button wins.
						if (nextDistance <= 64 * 64)
						{
							swapNextBubble();
						}
						else if (holdDistance <= 64 * 64)
						{
							swapHoldBubble();
						}
						else if (elemDistance <= 64 * 64)
						{
							ShowElementalUI();
						}
					}
				}
				// The first touch id is kept even when the tap was ignored.
				if (_touchID == -1)
				{
					_touchID = id;
				}
			}
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);
			if (!(IsPaused || IsComplete || loadingLevels))
			{
				if (_touchID == id)
				{
					_touchID = -1;
				}
			}
		}

		/// <summary>
		/// One entry in the element picker: label, element type, icon and resource cost.
		/// </summary>
		private class ElementalOption
		{
			public string Text;
			public Frame Icon;
			public ResourceRequirement Cost;
			public Bubble.BubbleType Type;
			public ElementalOption(string text, Bubble.BubbleType type, Frame frame, ResourceRequirement cost)
			{
				Text = text;
				Type = type;
				Icon = frame;
				Cost = cost;	
			}
		}

		/// <summary>
		/// Pauses the game and opens a page listing the eight elements, each costing 6 units of its
		/// own resource and no coins. Confirming an affordable one calls createElemBubble with that
		/// type, consumes the resources and closes the UI.
		/// </summary>
		public void ShowElementalUI()
		{
			IsPaused = true;
			OnPaused();

			BeginShowZoomUI();

			var page = new Page(OverlayLayer, "Elemental Bubble");
			var description = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);
			description.AddItem(TaptitudeGame.ZoomUiBuilder.BuildDescription(OverlayLayer, new string[] { "Choose an elemental to use." }));
			page.AddGroup(description);

			var group = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);
			page.AddGroup(group);

			var options = new List<ElementalOption>();

			options.Add(new ElementalOption("Fire", Bubble.BubbleType.Red, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\fire")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
						{
							new ConsumableResource
							{
								Count = 6,
								UpgradeID = "fire"
							}
						}
				}
			)
			);
			options.Add(new ElementalOption("Air", Bubble.BubbleType.Cyan, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\air")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
						{
							new ConsumableResource
							{
								Count = 6,
								UpgradeID = "air"
							}
						}
				}
			)
			);
			options.Add(new ElementalOption("Water", Bubble.BubbleType.Blue, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\water")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
					{
						new ConsumableResource
						{
							Count = 6,
							UpgradeID = "water"
						}
					}
				}
			)
			);
			options.Add(new ElementalOption("Earth", Bubble.BubbleType.Yellow, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\earth")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
						{
							new ConsumableResource
							{
								Count = 6,
								UpgradeID = "earth"
							}
						}
				}
			)
			);
			options.Add(new ElementalOption("Nature", Bubble.BubbleType.Green, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\nature")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
						{
							new ConsumableResource
							{
								Count = 6,
								UpgradeID = "nature"
							}
						}
				}
			)
			);
			options.Add(new ElementalOption("Spirit", Bubble.BubbleType.Magenta, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\spirit")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
						{
							new ConsumableResource
							{
								Count = 6,
								UpgradeID = "spirit"
							}
						}
				}
			)
			);
			options.Add(new ElementalOption("Light", Bubble.BubbleType.White, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\light")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
						{
							new ConsumableResource
							{
								Count = 6,
								UpgradeID = "light"
							}
						}
				}
			)
			);
			options.Add(new ElementalOption("Darkness", Bubble.BubbleType.Black, new Frame(Content.Load<Texture2D>("Images\\Craftitude\\darkness")),
				new ResourceRequirement(TaptitudeGame)
				{
					Coins = 0,
					ConsumableResources = new List<ConsumableResource> 
						{
							new ConsumableResource
							{
								Count = 6,
								UpgradeID = "darkness"
							}
						}
				}
			)
			);

			foreach (ElementalOption option in options)
			{
				var optionButton = new SuperSubpageButton(OverlayLayer, option.Text, TaptitudeGame.ZoomUIFont)
				{
					Icon = option.Icon
				};
				group.AddItem(optionButton);

				// Affordability is read once when the page is built; both the red text and the
				// subpage's contents use this value.
				bool fCanAfford = option.Cost.CanAfford();
				if (!fCanAfford)
				{
					optionButton.TextColor = Color.Red;
				}   

				// The subpage is built on first press and then attached to the button.
				optionButton.Pressed += (s2, e2) =>
				{
					var subPage = new Page(OverlayLayer, option.Text);
					Group requirementGroup = TaptitudeGame.ZoomUiBuilder.BuildResourceRequirementGroup(OverlayLayer, option.Cost);
					requirementGroup.Text = "Resource Requirements";
					subPage.AddGroup(requirementGroup);
					Group subOptionGroup = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);
					subPage.AddGroup(subOptionGroup);
					if (fCanAfford)
					{
						var confirmButton = new SuperSubpageButton(OverlayLayer, "Use Element", TaptitudeGame.ZoomUIFont)
						{
							Icon = option.Icon,
							HideArrow = true,
						};
						subOptionGroup.AddItem(confirmButton);
						confirmButton.Pressed += (s3, e3) =>
						{
							// The launcher is replaced before the cost is consumed and the UI
							// closes.
							createElemBubble(option.Type);
							option.Cost.ConsumeResources();
							page.ZoomUI.Close();
						};
					}
					else
					{
						subOptionGroup.AddItem(TaptitudeGame.ZoomUiBuilder.BuildDescription(OverlayLayer, new string[] {
							"You do not have the necessary resources to use that element.",
							"Resources can be crafted in Craftitude." }));
					}
					optionButton.SubPage = subPage;
				};
			}
			// The page is pushed before FinishShowZoomUI completes the opening.
			ZoomUI.PushPage(page);

			FinishShowZoomUI();
		}

		#endregion
		
	}
}
