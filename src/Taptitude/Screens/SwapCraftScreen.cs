/*
 * Runs a swap-and-craft puzzle on a grid kept by SwapCraftStorage. Dragging a tile starts a
 * SwapInProgress, stored in _swaps under its touch id; the move handlers set its target and
 * progress, and the end handler animates it to finish or cancel. Every finished or cancelled swap,
 * and every tile filled from the drop menu, sets _needsSwapCheck. The MainGameSequence coroutine
 * waits on that flag and runs HandleCrafts on each affected tile in turn, waiting while
 * _craftInProcess is true. HandleCrafts finds the best recipe among neighbouring pairs and
 * triples, merges the tiles into the output and repeats on the same tile to build combos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude.Crafting;
using Taptitude.Descriptors;
using Taptitude.Layout;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Store;
using Taptitude.Upgrades;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Screens;
namespace Taptitude.Screens
{
	public class SwapCraftScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Cached copy of the storage score; UpdateScore publishes it and HandleCrafts refreshes it
		/// after every craft.
		/// </summary>
		float _score;

		SwapCraftStorage _swapCraftStorage;

		UpgradeInventoryService _upgradeInventory;

		/// <summary>
		/// Active drags keyed by touch id, with mouse ids remapped to negative keys; entries stay
		/// until MainGameSequence has run crafts on both tiles of a finished or cancelled swap.
		/// </summary>
		Dictionary<int,SwapInProgress<SwapCraftSprite>> _swaps = new Dictionary<int, SwapInProgress<SwapCraftSprite>>();

		/// <summary>
		/// Mouse input arrives as id 1 and is shifted by this counter. The first drag maps to 1 +
		/// (-2) = -1. OnTouchEnd decrements the counter, so the next drag maps to -2 and does not
		/// overwrite an earlier drag that is still in _swaps.
		/// </summary>
		int _mouseTouchCounter = -2;

        /// <summary>
        /// Multiplier for the current craft chain. It is reset to 1 before each top-level
        /// HandleCrafts call and raised by 1 after each craft, so the third craft of a chain scores
        /// x3.
        /// </summary>
        float _comboBonus = 1;

		/// <summary>
		/// Chosen by ResetUpgrades and handed to SwapCraftStorage in LoadLevel, so it must be set
		/// before LoadLevel runs.
		/// </summary>
		Point _gridSize = new Point(4, 4);

		int _maxCraftableInputs = int.MinValue;

		CraftableLookupHelper _lookupHelper;

		NotificationSprite _notificationSprite;

		TaptitudeRectangleSprite _save;

		TaptitudeRectangleSprite _cashOut;

		TaptitudeRectangleSprite _recipeBook;

		/// <summary>
		/// Set by CashOut; once true, the tap and touch handlers ignore all input.
		/// </summary>
		bool _isFinished;

		/// <summary>
		/// True while a craft animation is running. MainGameSequence waits for it to go false
		/// before checking the next tile.
		/// </summary>
		bool _craftInProcess;

		/// <summary>
		/// Wake-up flag for MainGameSequence. Whatever changes grid contents sets it, and the
		/// coroutine clears it before it processes the work.
		/// </summary>
		bool _needsSwapCheck;

		/// <summary>
		/// Tiles filled through the drop menu that still need a recipe check. The coroutine removes
		/// them only after it has handled them.
		/// </summary>
		List<SwapGridSprite<SwapCraftSprite>> _droppedSwaps = new List<SwapGridSprite<SwapCraftSprite>>();

		public SwapCraftScreen( ScreenManager manager, LevelDescriptor level )
			: base( manager, level )
		{
			// The upgrade HUD shows the inventory, stacked vertically at the bottom; OnActivated
			// later detaches it from its parent.
			base.UpgradeHud.IsInventoryEnabled = true;
			base.UpgradeHud.Orientation = Orientation.Vertical;
			base.UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
			UpgradeInventoryService upgradeInventory = ServiceCache<UpgradeInventoryService>.Get(base.TaptitudeGame);
			// Picks the grid size from the enabled upgrades before the storage is built in
			// LoadLevel.
			ResetUpgrades( upgradeInventory );
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			this.ForegroundLayer = AddLayer( CameraManager.CreateOverlay( ScreenManager.Game.GraphicsDevice.PresentationParameters ) );
			this.MiddleLayer = AddLayer( CameraManager.CreateOverlay( ScreenManager.Game.GraphicsDevice.PresentationParameters ) );
			this.BackgroundLayer = AddLayer( CameraManager.CreateOverlay( ScreenManager.Game.GraphicsDevice.PresentationParameters ) );

			// The storage owns the grid and the persisted score, and it loads asynchronously; see
			// IsCustomAsyncLoadComplete.
			_swapCraftStorage = new SwapCraftStorage( this.TaptitudeGame, Content, _gridSize );

			// The three bottom buttons are plain sprites. OnTap hit-tests them against their
			// bounds, so moving one here also moves its tap area.
			_save = new TaptitudeRectangleSprite( base.Content ) {
				Width = 150f,
				Height = 100f,
				Text = "Save",
				TextScale = new Vector2( 0.5f, 0.5f ),
				TextColor = Color.White,
				Position = new Vector2( 85, 750 ),
				Color = Color.Black,
				StrokeColor = Color.White,
				StrokeThickness = 2f,
			};
			BackgroundLayer.SpriteManager.Root.Children.Add( _save );

			_cashOut = new TaptitudeRectangleSprite( base.Content ) {
				Width = 150f,
				Height = 100f,
				Text = "End Game",
				TextScale = new Vector2( 0.5f, 0.5f ),
				TextColor = Color.White,
				Position = new Vector2( 240, 750 ),
				Color = Color.Black,
				StrokeColor = Color.White,
				StrokeThickness = 2f,
			};
			BackgroundLayer.SpriteManager.Root.Children.Add( _cashOut );

			_recipeBook = new TaptitudeRectangleSprite( base.Content ) {
				Width = 150f,
				Height = 100f,
				Text = "Recipes",
				TextScale = new Vector2( 0.5f, 0.5f ),
				TextColor = Color.White,
				Position = new Vector2( 395, 750 ),
				Color = Color.Black,
				StrokeColor = Color.White,
				StrokeThickness = 2f,
			};
			BackgroundLayer.SpriteManager.Root.Children.Add( _recipeBook );

			_upgradeInventory = ServiceCache<UpgradeInventoryService>.Get(base.TaptitudeGame);

			_maxCraftableInputs = _upgradeInventory.GetMaximumCraftableInput();

			_notificationSprite = new NotificationSprite( base.Content ) {
				Position = new Vector2( 480, 670 ),
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor
			};
			// Shows the "Recipe Unlocked!" message raised from HandleCrafts.
			ForegroundLayer.SpriteManager.Root.Children.Add( _notificationSprite );

			// Built once per load from the current recipe book and used for every recipe lookup on
			// this screen.
			_lookupHelper = new CraftableLookupHelper( base.TaptitudeGame );

		}

		public override bool IsCustomAsyncLoadComplete
		{
			get
			{
				bool result = false;
				// Loading is incomplete while the storage is missing (before LoadLevel) or has not
				// reported IsLoaded.
				if( _swapCraftStorage != null && _swapCraftStorage.IsLoaded  ) 
				{
					result = true;
				}

				return result;
			}
		}

		public override void OnLoadComplete()
		{
			base.OnLoadComplete();
			this.IsScoreEnabled = true;
			this.ScoreSprite.Position = ScoreSprite.Position;
		}

		protected override void OnInventorySelected()
		{
			// The keys are copied first so the dictionary is not enumerated while swaps are
			// cancelled. Cancelled swaps stay in _swaps until the coroutine checks their tiles.
			List<int> keys = new List<int>( _swaps.Keys );
			foreach( int key in keys )
			{
				_swaps[key].Cancel();
				_needsSwapCheck = true;
			}
			base.OnInventorySelected();
		}

		public override void ResetUpgrades( UpgradeInventoryService inventory )
		{
			base.ResetUpgrades( inventory );
			// Master takes precedence over Pro when both upgrades are enabled, giving 6x6, then
			// 5x5, otherwise 4x4.
			if( this.EnabledUpgrades.ContainsKey( "SwapCraftMasterSwap" ) )
			{
				_gridSize = new Point( 6, 6 );
			}
			else if( this.EnabledUpgrades.ContainsKey( "SwapCraftProSwap" ) )
			{
				_gridSize = new Point( 5, 5 );
			}
			else
			{
				_gridSize = new Point( 4, 4 );
			}
		}

		public override void OnLootCollected( Loot loot )
		{
			base.OnLootCollected( loot );

			// Coin, dollar, stack and diamond loot add 1, 5, 25 and 100 bonus coins. Upgrade loot
			// is granted as an upgrade reward instead.
			if( loot is CoinLoot )
			{
				BonusCoins += 1;
			}
			else if( loot is DollarLoot )
			{
				BonusCoins += 5;
			}
			else if( loot is DollarStackLoot )
			{
				BonusCoins += 25;
			}
			else if( loot is DiamondLoot )
			{
				BonusCoins += 100;
			}
			else if( loot is UpgradeLoot )
			{
				CollectUpgradeReward( loot as UpgradeLoot );
			}
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			// The HUD is detached from the scene, and the grid is put on the middle layer only
			// once the storage has loaded.
			this.UpgradeHud.Parent.Children.Remove( this.UpgradeHud );
			MiddleLayer.SpriteManager.Root.Children.Add( _swapCraftStorage.SwapGrid );

			// Restores the score saved with the grid, so a resumed game continues from its saved
			// total.
			_score = _swapCraftStorage.Score;

			// Starts the craft coroutine; it runs for as long as the screen executes sequences.
			this.ExecuteSequence( DoGame() );
		}

		protected override void OnDeactivated()
		{
			// Writes the grid and score out before base deactivation, so a left or suspended game
			// can be resumed.
			_swapCraftStorage.FlushStorage();
			base.OnDeactivated();
		}

		public override void OnPhoneDeactivated()
		{
			_swapCraftStorage.FlushStorage();
			base.OnPhoneDeactivated();
		}

		IEnumerable<IOperation> DoGame()
		{
			yield return BasicOps.SubSequence( MainGameSequence() );

			this.OnLevelComplete();
		}

		IEnumerable<IOperation> MainGameSequence()
		{
			while( true )
			{
				// Idles until a swap, cancel or drop sets the flag; the flag is cleared at once so
				// that changes made during processing trigger another pass.
				yield return BasicOps.WaitUntil( ( f ) => { return _needsSwapCheck; } );
				_needsSwapCheck = false;

				// A snapshot, because the drop menu can append while this loop yields. RemoveRange
				// then deletes only the snapshot's count from the front, so anything appended
				// meanwhile is handled on the next pass.
				List<SwapGridSprite<SwapCraftSprite>> dropped = new List<SwapGridSprite<SwapCraftSprite>>( _droppedSwaps );
				foreach( SwapGridSprite<SwapCraftSprite> sprite in dropped )
				{
					// the sprite tile won't be valid after all this, but we can still carry on
					// because we've extracted the sprite we wanted, and we haven't messed with the 
					// game state.

					_craftInProcess = false;
					_comboBonus = 1;
					HandleCrafts( sprite );

					_swapCraftStorage.IsDirty = true;
					// HandleCrafts chains through repeated calls, so this waits out the whole
					// chain. If no recipe matched, the flag is already false and the wait passes
					// at once.
					yield return BasicOps.WaitUntil( ( f ) => { return !_craftInProcess; } );
				}
				_droppedSwaps.RemoveRange( 0, dropped.Count );

				// Keys are copied because entries are removed inside the loop.
				List<int> swapKeys = new List<int>( _swaps.Keys );
				foreach( int k in swapKeys )
				{
					// Only finished or cancelled swaps are handled; drags still in progress are
					// left for a later pass. Both tiles are checked in turn, From first, each with
					// a fresh combo.
					if( _swaps[k].Finished || _swaps[k].Cancelled )
					{
						_craftInProcess = false;
						_comboBonus = 1;
						HandleCrafts( _swaps[k].From );

						yield return BasicOps.WaitUntil( ( f ) => { return !_craftInProcess; } );

						_craftInProcess = false;
						_comboBonus = 1;
						HandleCrafts( _swaps[k].To );

						yield return BasicOps.WaitUntil( ( f ) => { return !_craftInProcess; } );
						_swaps.Remove( k );
						_swapCraftStorage.IsDirty = true;
					}
				}
			}
		}

		/// <summary>
		/// Finds the best recipe through this tile, locks and tints its tiles, and fades the tint.
		/// It then slides and fades the ingredients into this tile, places the output here, scores
		/// it and calls itself again on the same tile so the output can chain into another recipe.
		/// With no recipe it does nothing and leaves _craftInProcess false.
		/// </summary>
		void HandleCrafts( SwapGridSprite<SwapCraftSprite> sprite )
		{
			//cancel all bobbles
			StopAllBobbles();

			if( sprite != null )
			{
				SwapUpgradePath craftPath = CheckForEquation( sprite );

				if( craftPath != null )
				{
					_craftInProcess = true;

					// Captured from the trigger tile and restored to every path tile once the
					// merge ends.
					Color normal = sprite.Root.Color;
					Color changed = Color.Lerp( Color.Black, Color.Blue, 0.4f );

					for( int i = 0; i < craftPath.Path.Length; i++ )
					{
						// Locked tiles are rejected by GetRecipePath, so no other check can take
						// these tiles while the animation runs.
						craftPath.Path[ i ].Locked = true;
						craftPath.Path[ i ].Root.Color = changed;
					}

					// Apply lerps from normal to the tint by f, and f runs from 1 to 0, so the
					// tiles begin tinted and fade back to normal.
					var anim = new FloatFromToAnimation( ClockManager ) {
						From = 1f,
						To = 0f,
						Duration = 0.25,
						ProgressTransform = ProgressTransforms.Accelerate( 1.5f ),
						Apply = ( f ) => { for( int i = 0; i < craftPath.Path.Length; i++ ) craftPath.Path[ i ].Root.Color = Color.Lerp( normal, changed, f ); },
					};

					// Screen-space centre of the trigger tile: the grid position plus the tile's
					// default offset. It is the merge target and the spot where the points popup
					// appears.
					Vector2 endPos = _swapCraftStorage.SwapGrid.Position +  _swapCraftStorage.SwapGrid.GetDefaultPosition( _swapCraftStorage.SwapGrid.GetTileIndex( sprite ) );

					anim.Complete += ( object s, EventArgs e ) => {
						
						var moveAnim = new FloatFromToAnimation( ClockManager ) {
							From = 0f,
							To = 1f,
							Duration = 0.25,
							ProgressTransform = ProgressTransforms.Snake,
							Apply = ( f ) => {
								for( int i = 0; i < craftPath.Path.Length; i++ )
								{
									SwapCraftSprite ws = craftPath.Path[i].Contents.ElementAtOrDefault( 0 );
									
									// tile has contents
									if( ws != null )
									{
										Vector2 wpos = _swapCraftStorage.SwapGrid.Position + _swapCraftStorage.SwapGrid.GetDefaultPosition( _swapCraftStorage.SwapGrid.GetTileIndex( craftPath.Path[i] ) );
										// Contents are positioned relative to their own tile, so
										// an offset from zero to (endPos - wpos) slides each
										// ingredient onto the trigger tile while its alpha drops
										// to 0.
										ws.Position = Vector2.Lerp( new Vector2( 0f, 0f ), endPos - wpos, f ) ;
										ws.Frame.Color =  Color.White * (1 - f);
									}
								}
							},
						};
						moveAnim.Complete += ( s2, e2 ) => {
							for( int i = 0; i < craftPath.Path.Length; i++ )
							{
								craftPath.Path[ i ].Locked = false;
								// Every path tile is emptied, including the trigger tile, before
								// the output is placed into the trigger tile below.
								craftPath.Path[ i ].ClearContent();
								craftPath.Path[ i ].Root.Color = normal;
							}

							// unlock upgrade
							if( craftPath.Recipe.Unlocked == false )
							{
								this.CollectRecipeReward( craftPath.Recipe );
								_notificationSprite.SetText( "Recipe Unlocked!", 1f, this.ClockManager );
							}

							ServiceCache<CraftingService>.Get(TaptitudeGame).RecipeBook.UnlockPipeline( craftPath.Recipe.ID );

							sprite.SetContent( new List<SwapCraftSprite>{ new SwapCraftSprite( base.Content, craftPath.Upgrade ) } );

							if( craftPath.Upgrade.SerializeName.Equals( "molecule", StringComparison.OrdinalIgnoreCase ) )
							{
								ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue( "SwapCraftMoleculesCrafted", 1 );
							}
							else if( craftPath.Upgrade.SerializeName.Equals( "city", StringComparison.OrdinalIgnoreCase ) )
							{
								ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue( "SwapCraftCitiesCrafted", 1 );
							}

							// The combo is truncated before it multiplies. For example,
							// CraftPoints 10 on the second craft of a chain gives 2 * 10 = 20.
							int points = (int)_comboBonus * craftPath.Upgrade.CraftPoints;
							_swapCraftStorage.Score = _swapCraftStorage.Score + points;
							_score = _swapCraftStorage.Score;
							// ShowPoints reads _comboBonus before the increment below, so the
							// multiplier it shows is the one just used.
							this.ShowPoints( points, endPos );
							_comboBonus += 1;

							// Cleared before the recursive call, which sets it true again within
							// this same callback if another recipe matches. The coroutine
							// therefore only sees false once the chain ends.
							_craftInProcess = false;

							this.HandleCrafts( sprite );
						};
						moveAnim.Start();
					};

					anim.Start();
				}
			}
		}

		// checks every pair and triple through this tile and returns the most valuable recipe found
		SwapUpgradePath CheckForEquation( SwapGridSprite<SwapCraftSprite> sprite )
		{
			var grid = _swapCraftStorage.SwapGrid;
			// Neighbour indices may fall outside the grid. GetRecipePath rejects a null tile, so a
			// pair or triple containing one yields no candidate.
			Point p = grid[ sprite ];

			var candidates = new List<SwapUpgradePath>();

			// pairs
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Horizontal, grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X - 1, p.Y ) ] ) );
			// Pairs always pass the trigger tile first. Matching ignores order, so order only
			// affects the Path used for bobbling.
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Horizontal, grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X + 1, p.Y ) ] ) );
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Vertical, grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X, p.Y - 1 ) ] ) );
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Vertical, grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X, p.Y + 1 ) ] ) );

			// triples
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Horizontal, grid[ new Point( p.X - 2, p.Y ) ], grid[ new Point( p.X - 1, p.Y ) ], grid[ new Point( p.X, p.Y ) ] ) );
			// The three horizontal and three vertical triples place the trigger tile at the end,
			// in the middle and at the start, and list tiles left to right or top to bottom.
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Horizontal, grid[ new Point( p.X - 1, p.Y ) ], grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X + 1, p.Y ) ] ) );
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Horizontal, grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X + 1, p.Y ) ], grid[ new Point( p.X + 2, p.Y ) ] ) );
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Vertical, grid[ new Point( p.X, p.Y - 2 ) ], grid[ new Point( p.X, p.Y - 1 ) ], grid[ new Point( p.X, p.Y ) ] ) );
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Vertical, grid[ new Point( p.X, p.Y - 1 ) ], grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X, p.Y + 1 ) ] ) );
			candidates.Add( _lookupHelper.GetRecipePath( MatchType.Vertical, grid[ new Point( p.X, p.Y ) ], grid[ new Point( p.X, p.Y + 1 ) ], grid[ new Point( p.X, p.Y + 2 ) ] ) );

			// The strict comparison keeps the earlier candidate on ties, so pairs beat triples and
			// horizontal beats vertical when the points are equal.
			SwapUpgradePath best = null;
			foreach( SwapUpgradePath candidate in candidates )
			{
				if( candidate != null && ( best == null || candidate.Upgrade.CraftPoints > best.Upgrade.CraftPoints ) )
				{
					best = candidate;
				}
			}
			return best;
		}

		/// <summary>
		/// One matched recipe: its output, the tiles it consumes in the order passed, and the
		/// direction, which StartBobble uses to choose the bobble axis.
		/// </summary>
		class SwapUpgradePath
		{
			public Recipe Recipe { get; set; }
			public Upgrade Upgrade { get; set; }
			public SwapGridSprite<SwapCraftSprite>[] Path { get; set; }
			public MatchType MatchType { get; set; }
		}

		enum MatchType
		{
			Horizontal,
			Vertical,
			Other,
		}

		class CraftableLookupHelper
		{
			/// <summary>
			/// Recipes grouped by input count, so a lookup compares only recipes with as many
			/// inputs as tiles passed in.
			/// </summary>
			Dictionary<int, List<Recipe>> _recipes;

			public CraftableLookupHelper( TaptitudeGame game )
			{
				_recipes = new Dictionary<int, List<Recipe>>();

				RecipeBook book = ServiceCache<CraftingService>.Get(game).RecipeBook;

				foreach( var recipe in book.Recipes )
				{
					// For example, a recipe with three inputs is filed under key 3; the first
					// recipe of each size creates its list.
					if( !_recipes.ContainsKey( recipe.Inputs.Length ) )
					{
						_recipes.Add( recipe.Inputs.Length, new List<Recipe>() );
					}

					_recipes[ recipe.Inputs.Length ].Add( recipe );
				}
			}

			/// <summary>
			/// Returns the highest-scoring recipe whose inputs equal the tiles' upgrades as a
			/// multiset in any order, or null if any tile cannot be used or nothing matches.
			/// </summary>
			public SwapUpgradePath GetRecipePath( MatchType matchType, params SwapGridSprite<SwapCraftSprite>[] tiles )
			{
				SwapUpgradePath bestPath = null;

				bool isValid = true;
				var upgrades = new List<Upgrade>();

				// check to see if we have a valid path 
				for( int i = 0; i < tiles.Length; i++ )
				{
					// Any null, empty or locked tile invalidates the whole set. Only a tile's
					// first content item counts.
					if( tiles[ i ] == null || tiles[ i ].Contents.Count() == 0 || tiles[ i ].Locked )
					{
						isValid = false;
						break;
					}
					else
					{
						upgrades.Add( tiles[ i ].Contents.ElementAt( 0 ).Upgrade );
					}
				}

				// if the path is valid, see if we have a valid recipe to back it up
				if( isValid && _recipes.ContainsKey( upgrades.Count ) )
				{
					List<Recipe> recipes = _recipes[ upgrades.Count ];
					for( int i = 0; i < recipes.Count; i++ )
					{
						bool isRecipeMatch = true;
						Recipe r = recipes[ i ];

						// Each tile's upgrade is removed from a copy of the inputs once it is
						// found, so duplicates must appear that often in the recipe. Tiles A,A
						// fail against inputs A,B because the second A is no longer present. The
						// counts are equal, so a full match means an exact multiset.
						var rInputs = new List<Upgrade>( r.Inputs );

						for( int j = 0; j < upgrades.Count; j++ )
						{
							if( !rInputs.Contains( upgrades[ j ] ) )
							{
								isRecipeMatch = false;
								break;
							}
							else
							{
								rInputs.Remove( upgrades[ j ] );
							}
						}

						if( isRecipeMatch )
						{
							// If the output is better than the best one we have so far, update the output
							if( bestPath == null || (bestPath.Upgrade.CraftPoints < r.Output.CraftPoints ) )
							{
								// Path is the params array itself, so the tiles stay in the order
								// the caller listed them.
								bestPath = new SwapUpgradePath() { Upgrade = r.Output, Path = tiles, Recipe = r, MatchType = matchType };
							}
						}
					}
				}
				return bestPath;
			}
		}

		/// <summary>
		/// Exchanges the two tiles' slots in the grid index; calling it twice restores the grid.
		/// The bobble preview relies on this to test a swap without making it.
		/// </summary>
		void PerformInstanceSwap( SwapInProgress<SwapCraftSprite> swap )
		{
			Point p1 = _swapCraftStorage.SwapGrid.GetTileIndex( swap.From );
			Point p2 = _swapCraftStorage.SwapGrid.GetTileIndex( swap.To );

			_swapCraftStorage.SwapGrid[ p1 ] = swap.To;
			_swapCraftStorage.SwapGrid[ p2 ] = swap.From;
		}

		void CashOut()
		{
			// Set first so that input arriving during the delayed completion is ignored.
			this._isFinished = true;

			for( int y = 0; y < _swapCraftStorage.SwapGrid.GridDimensions.Y; y++ )
			{
				for( int x = 0; x < _swapCraftStorage.SwapGrid.GridDimensions.X; x++ )
				{
					SwapGridSprite<SwapCraftSprite> sprite = _swapCraftStorage.SwapGrid[ new Point( x, y ) ];

					SwapCraftSprite content = sprite.Contents.ElementAtOrDefault( 0 );

					// Corner items are left in place; every other item becomes an inventory reward
					// and its tile is emptied.
					if( content != null && !content.IsCorner )
					{
						Upgrade upgrade = content.Upgrade;

						this._swapCraftStorage.SwapGrid[ new Point( x, y ) ].ClearContent();

						// The quantity comes from the first recipe that produces the upgrade, so
						// an output made two at a time returns 2. Upgrades with no producing
						// recipe return 1.
						int quantity = 1;
						if( upgrade.RecipesThatProduceThis != null &&
							upgrade.RecipesThatProduceThis.Count > 0 )
						{
							quantity = upgrade.RecipesThatProduceThis[ 0 ].OutputQuantity;
						}
						this.CollectUpgradeReward( upgrade, quantity );
					}
				}
			}

			// The stored score is reset and marked dirty, so the next flush saves an empty game.
			_swapCraftStorage.Score = 0;
			_swapCraftStorage.IsDirty = true;

			// Adds a slight delay to the game over, so score has time to tick up
			new Timer( this.ClockManager, 0.75f, true, ( s, e ) => {
				this.OnLevelComplete();
			} );
		}

		protected override void OnTap( Vector2 position, TimeSpan timeStamp )
		{
			base.OnTap( position, timeStamp );

			if( !IsPaused && !this.IsComplete && !this._isFinished )
			{
				// Bounds are translated by each button's position before testing. The buttons do
				// not overlap, so at most one branch fires.
				BoundingRect saveBounds = _save.BoundingRectangle(1);
				saveBounds.Translate( _save.Position );

				BoundingRect cashBounds = _cashOut.BoundingRectangle(1);
				cashBounds.Translate( _cashOut.Position );

				BoundingRect recipeBounds = _recipeBook.BoundingRectangle(1);
				recipeBounds.Translate( _recipeBook.Position );

				if( BoundingRect.ContainsPoint( saveBounds, position ) )
				{
					RequestExit( new ExitRequestEventArgs( new TaptitudeMainMenuScreen( base.ScreenManager, base.TaptitudeGame.LevelManager ) ) );
				}
				else if( BoundingRect.ContainsPoint( cashBounds, position ) )
				{
					ShowEndGameMenu();
				}
				else if( BoundingRect.ContainsPoint( recipeBounds, position ) )
				{
					ShowPauseMenu( true );
				}
			}
		}

		protected override void OnTouchBegin( int id, Vector2 position )
		{
			base.OnTouchBegin( id, position );

			if( !IsPaused && !this.IsComplete && !this._isFinished )
			{
				// The grid indexer maps a screen position to a tile, or null when the touch misses
				// the grid.
				SwapGridSprite<SwapCraftSprite> sprite = _swapCraftStorage.SwapGrid[ position ];

				if( sprite != null )
				{
					// The swap starts with no target; OnTouchMove picks one. If StartSwap returns
					// null, nothing is recorded and later moves for this id are ignored.
					SwapInProgress<SwapCraftSprite> swap = _swapCraftStorage.SwapGrid.StartSwap( sprite, null );

					if( swap != null )
					{
						// The mouse remap must match OnTouchMove and OnTouchEnd; see
						// _mouseTouchCounter.
						if( id == 1 )
						{
							id += _mouseTouchCounter;
						}
						_swaps[ id ] = swap;
						_swaps[ id ].StartTouchPosition = position;
					}
				}
			}
		}

		protected override void OnTouchMove( int id, Vector2 position )
		{
			base.OnTouchMove( id, position );

			if( !IsPaused &&  !this.IsComplete && !this._isFinished )
			{
				if( id == 1 )
				{
					id += _mouseTouchCounter;
				}

				if( _swaps.ContainsKey( id ) )
				{
					SwapInProgress<SwapCraftSprite> swap = _swaps[ id ];

					Vector2 diff = position - swap.StartTouchPosition;

					SwapGridSprite<SwapCraftSprite> tile = null;

					// The target is chosen once per drag, only after the drag passes an eighth of
					// the tile width (12.5 units for a 100-wide tile). The larger axis decides the
					// direction, and equal axes go vertical.
					if( swap.To == null )
					{
						if( diff.Length() > swap.From.Root.Width / 8f )
						{
							if( Math.Abs( diff.X ) > Math.Abs( diff.Y ) )
							{
								tile = diff.X > 0 ? swap.From.TileRight : swap.From.TileLeft;
							}
							else
							{
								tile = diff.Y > 0 ? swap.From.TileBelow : swap.From.TileAbove;
							}
						}
					}

					// A neighbour that already belongs to another swap is not taken as a target,
					// and the drag stays untargeted.
					if( tile != null && swap.From.SwapGrid.GetSwap( tile ) == null )
					{
						swap.To = tile;
					}

					if( swap.From != null && swap.To != null )
					{
						if( swap.To == swap.From.TileRight )
						{
							// Progress is the drag along the target direction divided by the tile
							// width; dragging the other way counts as 0. For example, with width
							// 100 and the target on the right, dx = 60 gives 0.6 and dx = -30
							// gives 0.
							swap.Amount = Math.Abs( Math.Max( diff.X, 0f ) / swap.From.Root.Width );
						}
						else if( swap.To == swap.From.TileLeft )
						{
							swap.Amount = Math.Abs( Math.Min( diff.X, 0f ) / swap.From.Root.Width );
						}
						else if( swap.To == swap.From.TileAbove )
						{
							swap.Amount = Math.Abs( Math.Min( diff.Y, 0f ) / swap.From.Root.Width );
						}
						else if( swap.To == swap.From.TileBelow )
						{
							swap.Amount = Math.Abs( Math.Max( diff.Y, 0f ) / swap.From.Root.Width );
						}

						// Tag marks that a bobble preview is running for this swap, so StartBobble
						// and StopBobble run only when Amount crosses 1.
						if( swap.Amount == 1f )
						{
							if( swap.Tag == null )
							{
								this.StartBobble( swap );
								swap.Tag = true;
							}
						}
						else
						{
							if( swap.Tag != null )
							{
								this.StopBobble( swap );
								swap.Tag = null;
							}
						}
					}

					if( swap.From != null )
					{
						SwapCraftSprite s1 = swap.From.Contents.ElementAtOrDefault( 0 );

						// A corner item dragged out of its tile is drawn on top and slides by
						// Amount between the two tiles' default positions. It fades only when the
						// target already holds something.
						if( s1 != null && s1.IsCorner && swap.To != null )
						{
							// move from to the end of the children so it renders on the top
							_swapCraftStorage.SwapGrid.Children.Remove( swap.From );
							_swapCraftStorage.SwapGrid.Children.Add( swap.From );

							SwapCraftSprite s2 = swap.To.Contents.ElementAtOrDefault( 0 );

							if( s2 != null )
							{
								s1.Frame.Color = Color.White * (1f - swap.Amount );
							}

							Vector2 d1 = _swapCraftStorage.SwapGrid.GetDefaultPosition( _swapCraftStorage.SwapGrid.GetTileIndex( swap.From ) );
							Vector2 d2 = _swapCraftStorage.SwapGrid.GetDefaultPosition( _swapCraftStorage.SwapGrid.GetTileIndex( swap.To ) );

							s1.Position = Vector2.Lerp( Vector2.Zero, d2 - d1, swap.Amount ); 
						}
					}

					if( swap.To != null )
					{
						SwapCraftSprite s1 = swap.To.Contents.ElementAtOrDefault( 0 );
						SwapCraftSprite s2 = swap.From.Contents.ElementAtOrDefault( 0 );

						// An item dragged onto a corner tile slides toward it and fades as Amount
						// grows.
						if( s1 != null && s1.IsCorner && swap.From != null && s2 != null )
						{
							// move from to the end of the children so it renders on the top
							_swapCraftStorage.SwapGrid.Children.Remove( swap.From );
							_swapCraftStorage.SwapGrid.Children.Add( swap.From );

							s2.Frame.Color = Color.White * (1f - swap.Amount);

							Vector2 d1 = _swapCraftStorage.SwapGrid.GetDefaultPosition( _swapCraftStorage.SwapGrid.GetTileIndex( swap.From ) );
							Vector2 d2 = _swapCraftStorage.SwapGrid.GetDefaultPosition( _swapCraftStorage.SwapGrid.GetTileIndex( swap.To ) );

							s2.Position = Vector2.Lerp( Vector2.Zero, d2 - d1, swap.Amount ); 
						}
					}
				}
			}
		}

		protected override void OnTouchEnd( int id, Vector2 position )
		{
			base.OnTouchEnd( id, position );

			if( !IsPaused && !this.IsComplete && !this._isFinished )
			{
				if( id == 1 )
				{
					// Post-decrement: this drag uses the same key as its begin and move events,
					// and the next mouse drag gets a new one.
					id += _mouseTouchCounter--;
				}

				if( _swaps.ContainsKey( id ) )
				{
					SwapInProgress<SwapCraftSprite> swap = _swaps[ id ];

					if( swap.From != null && swap.To != null )
					{
						SwapCraftSprite s1 = swap.From.Contents.ElementAtOrDefault( 0 );
						SwapCraftSprite s2 = swap.To.Contents.ElementAtOrDefault( 0 );

						// A corner source goes to FinishCornerSwapIn and a corner target to
						// FinishCornerSwapOut. Everything else, including drags without a target,
						// goes to FinishSwapAnimation.
						if( s1 != null && s1.IsCorner )
						{
							FinishCornerSwapIn( swap );
						}
						else if( s2 != null && s2.IsCorner )
						{
							FinishCornerSwapOut( swap );
						}
						else
						{
							FinishSwapAnimation( swap );
						}
					}
					else
					{
						FinishSwapAnimation( swap );
					}
				}
			}
		}

		void ShowPoints( int value, Vector2 position )
		{
			Color color = Color.Green;
			if( value < 0 )
			{
				color = Color.Red;
			}

			// The popup grows from scale 0 to 5 while it fades over one second, then removes
			// itself.
			Vector2 scale = new Vector2( 5 );
			TextSprite text = new TextSprite( this.TaptitudeGame.ZoomUIFont ) {
				Text = "+" + value,
				Position = position,
				Scale = new Vector2( 0 ),
				Color = color,
			};
			this.ForegroundLayer.SpriteManager.Root.Children.Add( text );

			var anim = new FloatFromToAnimation( ClockManager ) {
				From = 0f,
				To = 1f,
				Duration = 1,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = ( v ) => {
					text.Color = color * (1 - v);
					text.Scale = scale * v;
				},
			};
			anim.Start();
			anim.Complete += ( s, e ) => {
				this.ForegroundLayer.SpriteManager.Root.Children.Remove( text );
			};
			// A multiplier label appears 80 units above only inside a chain. Levels 2, 3 and 4 or
			// more count toward separate stats and show yellow, orange or red.
			if( _comboBonus != 1 )
			{
				Color comboColor = Color.Yellow;
				if( _comboBonus >= 4 )
				{
					ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue( "SwapCraftFourCombos", 1 );
					comboColor = Color.Red;
				}
				else if( _comboBonus >= 3 )
				{
					ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue( "SwapCraftThreeCombos", 1 );
					comboColor = Color.Orange;
				}
				else if( _comboBonus >= 2 )
				{
					ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue( "SwapCraftTwoCombos", 1 );
					comboColor = Color.Yellow;
				}
				TextSprite comboText = new TextSprite( this.TaptitudeGame.ZoomUIFont ) {
					Text = "x" + (int)_comboBonus,
					Position = position + new Vector2( 0, -80 ),
					Scale = new Vector2( 0 ),
					Color = comboColor,
				};
				this.ForegroundLayer.SpriteManager.Root.Children.Add( comboText );
				var anim2 = new FloatFromToAnimation( ClockManager ) {
					From = 0f,
					To = 1f,
					Duration = 1,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = ( v ) => {
						comboText.Color = comboColor * (1 - v);
						comboText.Scale = scale * v;
					},
				};
				anim2.Start();
				anim2.Complete += ( s, e ) => {
					this.ForegroundLayer.SpriteManager.Root.Children.Remove( comboText );
				};
			}

		}

		/// <summary>
		/// Swaps the tiles, checks recipes with From in the target slot, and swaps back. It then
		/// bobbles every item of that path except the moved one.
		/// </summary>
		void StartBobble( SwapInProgress<SwapCraftSprite> swap )
		{
			this.PerformInstanceSwap( swap );

			SwapUpgradePath path = CheckForEquation( swap.From );

			this.PerformInstanceSwap( swap );

			if( path != null )
			{
				// Each item is told whether it comes after the moved tile in path order. The flag
				// flips at the first tile that is the moved tile or is empty.
				bool afterTarget = false;
				foreach( SwapGridSprite<SwapCraftSprite> sprite in path.Path )
				{
					SwapCraftSprite content = sprite.Contents.ElementAtOrDefault( 0 );

					if( content != null && !(sprite == swap.From) )
					{
						// if it's the swapped item, put the tail just before
						content.StartBobble( ClockManager, path.MatchType == MatchType.Horizontal, afterTarget );
					}
					else
					{
						// mark the flag
						afterTarget = true;
					}
				}
			}
		}

		/// <summary>
		/// Stops every non-corner item in the grid, whichever drag started it.
		/// </summary>
		void StopAllBobbles()
		{
			for( int y = 0; y < _swapCraftStorage.SwapGrid.GridDimensions.Y; y++ )
			{
				for( int x = 0; x < _swapCraftStorage.SwapGrid.GridDimensions.X; x++ )
				{
					SwapCraftSprite content = _swapCraftStorage.SwapGrid[ new Point( x, y ) ].Contents.ElementAtOrDefault( 0 );

					if( content != null && !content.IsCorner )
					{
						content.StopBobble();
					}
				}
			}
		}

		/// <summary>
		/// Finds the path again with the same swap trick as StartBobble. It only reaches the same
		/// tiles if the grid has not changed since the bobble started.
		/// </summary>
		void StopBobble( SwapInProgress<SwapCraftSprite> swap )
		{
			this.PerformInstanceSwap( swap );

			SwapUpgradePath path = CheckForEquation( swap.From );

			PerformInstanceSwap( swap );

			if( path != null )
			{
				foreach( SwapGridSprite<SwapCraftSprite> sprite in path.Path )
				{
					SwapCraftSprite content = sprite.Contents.ElementAtOrDefault( 0 );

					if( content != null )
					{
						content.StopBobble();
					}
				}
			}
		}

		void FinishSwapAnimation( SwapInProgress<SwapCraftSprite> swap )
		{
			// A tap without a drag cancels this and every other swap. It then opens the info menu
			// for the tile's item, or the drop menu when the tile is empty.
			if( swap.To == null )
			{
				swap.Cancel();
				_needsSwapCheck = true;

				// this is used for dropping out items
				List<int> keys = new List<int>( _swaps.Keys );
				foreach( int key in keys )
				{
					_swaps[ key ].Cancel();
					_needsSwapCheck = true;
				}
				this.StopAllBobbles();

				if( swap.From.Contents.Count() > 0 )
				{
					this.ShowRecipesThatUseThisMenu( swap.From.Contents.ElementAt( 0 ).Upgrade );
				}
				else
				{
					this.ShowDropRecipeMenu( swap.From );
				}

			}
			else if( swap.Amount < 0.4f )
			{
				var animation = new FloatFromToAnimation( ClockManager ) {
					From = swap.Amount,
					To = 0f,
					Duration = 0.3f * swap.Amount,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = ( f ) => { swap.Amount = f; },
				};

				animation.Complete += ( object s, EventArgs e ) => {
					swap.Cancel();
					_needsSwapCheck = true;
				};

				animation.Start();
			}
			else if( swap.Amount >= 0.4f )
			{
				var animation = new FloatFromToAnimation( ClockManager ) {
					From = swap.Amount,
					To = 1f,
					Duration = 0.3f * (1f - swap.Amount),
					ProgressTransform = ProgressTransforms.Snake,
					Apply = ( f ) => { swap.Amount = f; },
				};

				animation.Complete += ( object s, EventArgs e ) => {
					swap.Finish();
					_needsSwapCheck = true;

					ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue( "SwapCraftTotalSwaps", 1 );
				};

				animation.Start();
			}
			else
			{
				this.StopAllBobbles();
				swap.Cancel();
				_needsSwapCheck = true;
			}
		}

		void FinishCornerSwapIn( SwapInProgress<SwapCraftSprite> swap )
		{
			if( swap != null && swap.From != null && swap.To != null )
			{
				SwapCraftSprite s1 = swap.From.Contents.ElementAtOrDefault( 0 );
				if( s1 != null && s1.IsCorner )
				{
					// The corner item returns to its own tile and is hidden, then fades back in
					// over 0.1 s.
					s1.Position = Vector2.Zero;

					SwapCraftSprite s2 = swap.To.Contents.ElementAtOrDefault( 0 );

					// Dropping a corner item on an empty tile with at least 0.4 progress puts a
					// new copy of its upgrade there, and the corner keeps its own. An occupied
					// target is left unchanged.
					if( swap.Amount >= 0.4f && s2 == null )
					{
						swap.To.SetContent( new List<SwapCraftSprite>{ new SwapCraftSprite( base.Content, s1.Upgrade ) } );
					}

					s1.Frame.Color =  Color.White * 0f;
					var anim = new FloatFromToAnimation( ClockManager ) {
						From = 0f,
						To = 1f,
						Duration = 0.1f,
					
						Apply = ( f ) => {
							s1.Frame.Color =  Color.White * f;
						},
					};
					anim.Complete += ( s, e ) => {
						this.StopAllBobbles();
						// The swap is cancelled rather than finished, so the two tiles keep their
						// grid slots.
						swap.Cancel();
						_needsSwapCheck = true;
					};

					anim.Start();
				}

			}
			else
			{
				this.StopAllBobbles();
				swap.Cancel();
				_needsSwapCheck = true;
			}

		}

		void FinishCornerSwapOut( SwapInProgress<SwapCraftSprite> swap )
		{
			if( swap != null && swap.From != null && swap.To != null )
			{
				SwapCraftSprite s2 = swap.To.Contents.ElementAtOrDefault( 0 );

				if( s2 != null && s2.IsCorner )
				{
					s2.Position = Vector2.Zero;

					SwapCraftSprite s1 = swap.From.Contents.ElementAtOrDefault( 0 );

					// Past 0.4 the dragged item is removed. Below that, a new sprite with the same
					// upgrade replaces the one moved and faded during the drag.
					if( swap.Amount >= 0.4f )
					{
						swap.From.ClearContent();
					}
					else if( s1 != null )
					{
						swap.From.SetContent( new List<SwapCraftSprite>{ new SwapCraftSprite( base.Content, s1.Upgrade ) } );
					}
				}
			}

			this.StopAllBobbles();
			swap.Cancel();
			_needsSwapCheck = true;
		}

		void ShowRecipesThatUseThisMenu( Upgrade output )
		{
			IsPaused = true;
			OnPaused();

			BeginShowZoomUI();

			Page page = BuildRecipesThatUseThisPage( base.OverlayLayer, output );
			ZoomUI.PushPage( page );

			FinishShowZoomUI();
		}

		Page BuildRecipesThatUseThisPage( ScreenLayer layer, Upgrade output )
		{
			Page page = new Page( layer, output.DisplayName );

			Group group = new Group( layer, this.TaptitudeGame.ZoomUIFont );
			// The quantity shown is the player's stock of this upgrade for the current level.
			UpgradeState state = output.GetUpgradeState( LevelDescriptor.ID );

			// add the parent item  
			SuperSubpageButton button = this.TaptitudeGame.ZoomUiBuilder.BuildIngredientButton( layer, output, state.Quantity );
			button.HideArrow = true;
			group.AddItem( button );

			// add the description
			TextFlowItem stats = this.TaptitudeGame.ZoomUiBuilder.BuildUpgradeDescription( layer, output );
			group.AddItem( stats );

			page.AddGroup( group );

			// A deferred query; it is counted twice and enumerated once below.
			IEnumerable<Recipe> recipes = output.RecipesThatRequireThis.Select( r => r );
			int count = recipes.Count();
			if( count >= 1 )
			{
				group = new Group( layer, this.TaptitudeGame.ZoomUIFont );
				group.Text = "Known Recipes that use this";
				foreach( Recipe recipe in recipes.Where( r => r.Unlocked || this.TaptitudeGame.ForceRecipeUnlock ) )
				{
					Recipe r = recipe;
					RecipeButton recipeButton = this.TaptitudeGame.ZoomUiBuilder.BuildRecipeButton( layer, recipe );
					recipeButton.Text = "";
					recipeButton.HideArrow = false;
					// Each subpage is built only when its button is pressed, so a chain of recipes
					// is not built all at once.
					recipeButton.Pressed += ( s, e ) =>
					{
						recipeButton.SubPage = BuildRecipesThatUseThisPage( layer, r.Output );
					};

					group.AddItem( recipeButton );
				}

				// One "???" row for each locked recipe. For example, 5 recipes with 2 unlocked
				// give 2 buttons and 3 rows.
				for( int j = 0; j < (count - recipes.Count( r => r.Unlocked || this.TaptitudeGame.ForceRecipeUnlock )); j++ )
				{
					group.AddItem( this.TaptitudeGame.ZoomUiBuilder.BuildDescription( layer, new[] { "???" } ) );
				}

				page.AddGroup( group );
			}
			else
			{
				group = new Group( layer, this.TaptitudeGame.ZoomUIFont );
				group.AddItem( this.TaptitudeGame.ZoomUiBuilder.BuildDescription( layer, new[] { "No recipes use this" } ) );
				page.AddGroup( group );
			}

			return page;
		}

		public void ShowEndGameMenu()
		{
			IsPaused = true;
			OnPaused();

			BeginShowZoomUI();

			Page page = new Page( base.OverlayLayer, "End Game?" );

			Group mainGroup = new Group( base.OverlayLayer, this.TaptitudeGame.ZoomUIFont ) {
				Text = "Are you sure you want to end this game?",
			};
			page.AddGroup( mainGroup );

			ZoomUIButton noButton = new ZoomUIButton( base.OverlayLayer, "No", this.TaptitudeGame.ZoomUIFont ) {
				Icon = new Frame( TaptitudeGame.Content.Load<Texture2D>( "Icons\\x" ) ),
			};
			noButton.Pressed += ( s, e ) => {
				this.ZoomUI.Close();
			};
			mainGroup.AddItem( noButton );

			ZoomUIButton yesButton = new ZoomUIButton( base.OverlayLayer, "Yes", this.TaptitudeGame.ZoomUIFont ) {
				Icon = new Frame( TaptitudeGame.Content.Load<Texture2D>( "Icons\\check" ) ),
			};
			// The UI closes before CashOut, which then ends the game.
			yesButton.Pressed += ( s, e ) => {
				ZoomUI.Close();
				CashOut();
			};
			mainGroup.AddItem( yesButton );

			this.ZoomUI.PushPage( page );

			FinishShowZoomUI();
		}

		public void ShowDropRecipeMenu( SwapGridSprite<SwapCraftSprite> swapSprite )
		{
			IsPaused = true;
			OnPaused();

			BeginShowZoomUI();

			Page page = BuildDropRecipePage( base.OverlayLayer, swapSprite );
			ZoomUI.PushPage( page );

			FinishShowZoomUI();
		}

		public Page BuildDropRecipePage( ScreenLayer layer, SwapGridSprite<SwapCraftSprite> swapSprite )
		{
			Page dropPage = new Page( layer, "Drop Craftable" );

			Group mainGroup = new Group( layer, this.TaptitudeGame.ZoomUIFont ) {
				Text = "Select item to drop...",
			};
			dropPage.AddGroup( mainGroup );

			CraftingService crafting = ServiceCache<CraftingService>.Get(TaptitudeGame);
			UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			StoreService store = ServiceCache<StoreService>.Get(TaptitudeGame);

			bool addedOne = false;
			foreach( var category in crafting.RecipeBook.IngredientCategories )
			{
				// The icon name is the category key with spaces removed and lowercased; for
				// example, "Big Items" loads "bigitems".
				string path = "Images\\Craftitude\\" + category.Key.Replace( " ", "" ).ToLower();
				bool addCategory = true;

				for( int i = 0; i < category.Value.Count; i++ )
				{
					var upgrade = category.Value[ i ];
					var state = upgrade.GetUpgradeState( LevelDescriptor.ID );

					// addCategory ends false when any upgrade in the category is in stock, and
					// only then is the category button added. Its subpage lists only stocked
					// upgrades that some recipe produces, so it can still be empty.
					if( state.Quantity > 0 )
					{
						addedOne = true;
						addCategory = false;
					}

				}

				if( !addCategory )
				{
					SuperSubpageButton categorySubpageButton = new SuperSubpageButton( layer, category.Key, this.TaptitudeGame.ZoomUIFont ) {
						Icon = new Frame( TaptitudeGame.Content.Load<Texture2D>( path ) ),
					};
					var upgrades = category.Value;
					categorySubpageButton.Pressed += ( s, e ) =>
					{
						// The item list is built when the category is pressed, so stock counts are
						// read at that time.
						Page page = new Page( layer, "Drop Craftable" );

						Group buyGroup = new Group( layer, this.TaptitudeGame.ZoomUIFont ) {
							Text = "Select item to drop...",
						};
						page.AddGroup( buyGroup );

						for( int i = 0; i < upgrades.Count; i++ )
						{
							var upgrade = upgrades[ i ];
							var state = upgrade.GetUpgradeState( LevelDescriptor.ID );

							if( state.Quantity > 0 && upgrade.RecipesThatProduceThis.Count > 0 )
							{
								RecipeButton recipeButton = this.TaptitudeGame.ZoomUiBuilder.BuildRecipeButton( layer, upgrade.RecipesThatProduceThis[ 0 ] );
								buyGroup.AddItem( recipeButton );

								recipeButton.SubPage = new Page( layer, "Drop Cost" );

								// add total moneyz
								recipeButton.SubPage.AddGroup( this.TaptitudeGame.ZoomUiBuilder.BuildTotalMoneyzGroup( layer ) );

								Group buyGroup2 = new Group( layer, this.TaptitudeGame.ZoomUIFont ) {
									Text = "Do you want to drop this craftable?",
								};
								recipeButton.SubPage.AddGroup( buyGroup2 );

								buyGroup2.AddItem( this.TaptitudeGame.ZoomUiBuilder.BuildRecipeButton( layer, upgrade.RecipesThatProduceThis[ 0 ] ) );

								// The price is half the upgrade's coin cost converted to credits,
								// fixed when the page is built. For example, a cost of 1000
								// converts 500 coins.
								int cost = (int)store.ExchangeCoinsForCredits( (long)(upgrade.Cost * 0.5f) );
								ZoomUIButton buyUpgradesButton = this.TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton( layer, "swapcraft_dropcraftable", () => { return cost; }, this.TaptitudeGame.ZoomUiBuilder.CreditIcon, null, () => {
									// One unit is consumed before the tile is filled. If
									// consumption fails the tile is unchanged, but the UI still
									// closes and the check flag is still set.
									if( inventory.TryConsume( upgrade.SerializeName, LevelDescriptor.ID, 1 ) )
									{
										// The Contains check queues the tile at most once, even if
										// it is dropped into again before the coroutine runs.
										if( !_droppedSwaps.Contains( swapSprite ) )
										{
											_droppedSwaps.Add( swapSprite );
										}

										swapSprite.SetContent( new List<SwapCraftSprite> { new SwapCraftSprite( base.Content, upgrade ) } );
									}
									this.ZoomUI.Close();
									_needsSwapCheck = true;
								} );
								buyUpgradesButton.Text = "Drop Now";
								buyUpgradesButton.Pressed += ( s2, e2 ) =>
								{
									buyGroup2.HasFocus = true;
								};
								buyGroup2.AddItem( buyUpgradesButton );
							}
						}

						categorySubpageButton.SubPage = page;
					};
					mainGroup.AddItem( categorySubpageButton );
				}
			}

			if( !addedOne )
			{
				TextFlowItem noUpgrades = this.TaptitudeGame.ZoomUiBuilder.BuildDescription( layer, new[] { "No upgrades to drop" } );
				mainGroup.AddItem( noUpgrades );
			}

			return dropPage;
		}

		protected override void OnUpdate( GameEngineTime time )
		{
			base.OnUpdate( time );

			// The storage updates every frame. Particles are added only after the level completes.
			_swapCraftStorage.Update( time );

			if( !this.IsComplete )
			{
				return;
			}

			this.AddParticle( this.ForegroundLayer, MathUtil.RandomVector2( Vector2.Zero, new Vector2( 480, 800 ) ), Theme.ParticleColor );
		}

		protected override void OnDraw( GameEngineTime time )
		{
			base.OnDraw( time );
		}

		public override void UpdateScore()
		{
			// Publishes the score cached from storage and updated by HandleCrafts.
			Score = _score;
		}

		ScreenLayer ForegroundLayer { get; set; }

		ScreenLayer MiddleLayer { get; set; }

		ScreenLayer BackgroundLayer { get; set; }

	}
}
