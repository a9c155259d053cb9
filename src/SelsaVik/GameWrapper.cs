/*
 * Runs one play session: it creates the content loaders and UI, builds the current Level and
 * Player from saved GameData, moves the player between floors in Update, and keeps GameData in
 * step for saving. Floors are rebuilt from stored seeds, a first visit is recorded at once through
 * SaveLevel, and opened chests are reapplied by order in FinishLoad. BeginSave copies player
 * statistics into GameData and sets IsDirty; Save then writes the current level and the data as
 * XML. LoadContent must run before Update or Draw, since it creates ui, the first level and the
 * player.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelsaVik.AI;
using SelsaVik.Actions;
using SelsaVik.Data;
using SelsaVik.Objects;
using SelsaVik.Particles;
using SelsaVik.UI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Xml.Linq;

namespace SelsaVik
{
	public class GameWrapper
	{
		private ContentManager Content;
		private GraphicsDevice graphicsDevice;

		public FXContentLoader FXContentLoader;
		public ItemContentLoader ItemContentLoader;
		public MobContentLoader MobContentLoader;
		public ObjectContentLoader ObjectContentLoader;
		public TileContentLoader TileContentLoader;
		public SoundFXPlayer SoundFXPlayer;

		public IScoreboardHandler Scoreboard;

		private Level level = null;
		private int currentDepth = 0;
		private int difficulty = 0;
		private Rectangle area;

		private Player player = null;
		private bool isRunning = false;
		private int monstersKilled = 0;

		private Vector2 transition = Vector2.Zero;

		public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }

		public int CollectedCoins = 0;
		/// <summary>
		/// After a reload difficulty is Rank * Level.MaxFloors, so integer division gives Rank + 1;
		/// e.g. Rank 2 gives 2 * MaxFloors and a DungeonRank of 3.
		/// </summary>
		public int DungeonRank{ get { return difficulty / Level.MaxFloors + 1; } }
		public int MonstersKilled { get { return monstersKilled; } set { monstersKilled = value; } }

		private ActionHandler[] actionHandlers = new ActionHandler[3];

		#region USER INTERFACE

		public Player Player { get { return player; } }
		private UserInterface ui = null;
		public UserInterface UserInterface { get { return ui; } }

		public void SetAction(int index, ActionHandler factory)
		{
			if ( index >= 0 && index < actionHandlers.Length )
			{
				actionHandlers[index] = factory;
				updateActionFactories();
			}
		}

		private void updateActionFactories()
		{
			// Before LoadContent creates ui, handlers are only stored; ReloadLevels calls this
			// again to hand them to the UI.
			if ( ui != null )
			{
				for ( int i = 0; i < 3; i++ )
				{
					if ( actionHandlers[i] != null )
					{
						actionHandlers[i].SetUserInterface(ui);
					}

					ui.SetActionHandler(i, actionHandlers[i]);
				}
			}
		}

		#endregion

		public void Dispose()
		{
			if ( MobContentLoader != null )
			{
				MobContentLoader.Dispose();
			}
		}

		#region ITEMS

		private Dictionary<string, Item> inventory = new Dictionary<string, Item>();
		public IInventoryHandler UpgradeHandler;

		public void UpdateInventory(Dictionary<string, Item> inventory)
		{
			this.inventory = inventory;

			if ( player != null )
			{
				// Health and skill are kept as fractions because new items may change the maxima;
				// e.g. 30 of 60 HP is 0.5, and with a new maximum of 80 the player gets 40.
				float hp = (float) player.Statistics.HitPoints.Current / player.Statistics.HitPoints.Max;
				float sp = (float) player.Statistics.SkillPoints.Current / player.Statistics.SkillPoints.Max;

				player.ClearInventory();

				foreach ( string key in inventory.Keys )
				{
					player.AddItemToInventory(key, inventory[key]);
				}

				player.ResetAnimations();

				player.Statistics.HitPoints.Current = ( int ) ( hp * player.Statistics.HitPoints.Max );
				player.Statistics.SkillPoints.Current = ( int ) ( sp * player.Statistics.SkillPoints.Max );
			}
		}

		#endregion

		#region SERIALIZATION

		public GameData GameData{ get { return data; } }
		public bool IsDirty{ get; set; }
		public bool QuitOnceSaved{ get; set; }

		/// <summary>
		/// Occurs when the player opens their inventory
		/// </summary>
		public event Action InventorySelected;
		private GameData data = new GameData();

		public void ShowInventory()
		{
			if ( InventorySelected != null )
				InventorySelected();
		}

		public void LoadContent(ContentManager content, GraphicsDevice graphicsDevice, Rectangle area)
		{
			Content = content;
			this.graphicsDevice = graphicsDevice;

			ui = new UserInterface(area);
			ui.LoadContent(content, graphicsDevice);

			TileContentLoader = new TileContentLoader();
			TileContentLoader.LoadContent(content);

			MobContentLoader = new MobContentLoader();
			MobContentLoader.LoadContent(content, graphicsDevice);

			ObjectContentLoader = new ObjectContentLoader();
			ObjectContentLoader.LoadContent(content);

			ItemContentLoader = new ItemContentLoader();
			ItemContentLoader.LoadContent(content);

			FXContentLoader = new FXContentLoader();
			FXContentLoader.LoadContent(content, graphicsDevice);

			SoundFXPlayer = new SoundFXPlayer();
			SoundFXPlayer.LoadContent(content);

			this.area = area;

			ReloadLevels();
		}

		private void ReloadLevels()
		{
			currentDepth = data.Depth;
			// Rank is spread over floors here so that DungeonRank can recover it by division.
			difficulty = data.Rank * Level.MaxFloors;

			level = LoadLevel(area, currentDepth);

			// create the new player
			player = new Player();
			player.Initialize(level, level.UpX, level.UpY + 1);
			player.Statistics.Level = data.Level;
			player.Statistics.ExperiencePoints.Current = data.Experience;

			// Saved fractions are applied to the new maxima; a fraction of zero or below restores
			// both pools to full instead.
			if ( data.HP > 0 )
			{
				player.Statistics.HitPoints.Current = ( int ) ( data.HP * player.Statistics.HitPoints.Max );
				player.Statistics.SkillPoints.Current = ( int ) ( data.SP * player.Statistics.SkillPoints.Max );
			}
			else
			{
				player.Statistics.HitPoints.Current = player.Statistics.HitPoints.Max;
				player.Statistics.SkillPoints.Current = player.Statistics.SkillPoints.Max;
			}

			player.Input = new UserInput(player, PlayerIndex.One, area);

			ui.SetMobile(player);
			updateActionFactories();

			UpdateInventory(inventory);

			ParticleManager.Reset();
			isRunning = true;
		}

		private Level LoadLevel(Rectangle area, int depth)
		{
			// A fresh random seed is used only for a floor with no saved entry; a saved floor
			// reuses its stored seed.
			int seed = Rng.Random.Next();
			if ( data.levels.Count > depth )
			{
				seed = data.levels[depth].Seed;
			}

			Level level;

			// Floor zero starts from fixed coordinates (32, 10); deeper floors start from the
			// down-exit tile saved for the floor above, so that entry must already exist in
			// data.levels.
			if ( depth == 0 )
			{
				level = new Level(this, Content, area,
				                  32,
				                  10,
				                  0,
				                  seed,
				                  difficulty);
			}
			else
			{
				level = new Level(this, Content, area,
								  data.levels[depth - 1].DownX,
				                  data.levels[depth - 1].DownY,
								  depth,
				                  seed,
				                  difficulty);
			}

			// Either restores the saved state of this floor or, on a first visit, records it.
			FinishLoad(level);

			return level;
		}

		private void SaveLevel(Level level)
		{
			LevelData level_data = new LevelData();
			level_data.Seed = level.Seed;

			level_data.HasMap = level.HasMap;
			level_data.HasKey = level.HasKey;

			level_data.Cleared = level.IsClear;

			// No descent is ever taken from the last floor, so its down coordinates are stored as
			// zero.
			if ( level.Depth == Level.MaxFloors - 1 )
			{
				level_data.DownX = 0;
				level_data.DownY = 0;
			}
			else
			{
				level_data.DownX = level.DownX;
				level_data.DownY = level.DownY;
			}

			// Only chest states are recorded, in the order of level.Objects; FinishLoad matches
			// them back by that same order.
			foreach ( PhysicalObject obj in level.Objects )
			{
				if ( obj is Chest )
				{
					level_data.Chests.Add(( obj as Chest ).WasEverOpened);
				}
			}

			// Pads the list with null up to this depth, each added slot scoring one explored floor
			// while running; e.g. first saving depth 2 into an empty list adds three slots and
			// three points.
			while ( data.levels.Count <= level.Depth )
			{
				if ( isRunning )
				{
					Scoreboard.IncreaseScore(Score.Type.DungeonFloorsExplored, 1);
				}

				data.levels.Add(null);
			}

			data.levels[level.Depth] = level_data;
		}

		public void Update(float gameTime, Vector2? touchLocation, IList<GestureSample> gestures, ref Matrix viewportMatrix, ref Matrix touchHackMatrix)
		{
			ui.Update(gameTime, touchLocation, gestures, ref viewportMatrix, ref touchHackMatrix);

			ParticleManager.Update(gameTime);

			Player.Level.Update(gameTime);

			// check for death
			if ( !Player.IsAlive )
			{
				// A dead player loses a quarter of the experience maximum, capped at the current
				// amount so it cannot go negative; e.g. 100 current with 300 max loses 75.
				Player.Statistics.ExperiencePoints.Current -= ( int ) Math.Min(Player.Statistics.ExperiencePoints.Current,
				        Player.Statistics.ExperiencePoints.Max * 0.25);
				SaveAndQuit();
			}

			// jump up a floor
			if ( Player.TileX == Player.Level.UpX && Player.TileY == Player.Level.UpY
					&& Player.DoneMoving )
			{
				if ( currentDepth > 0 )
				{
					// The floor being left is saved before loading, and the player is placed one
					// tile above the destination's down exit.
					SaveLevel(level);
					level = LoadLevel(area, currentDepth - 1);
					// update the level and player
					Player.Level = level;
					Player.Reset(Player.Level.GetTileLocation(Player.Level.DownX, Player.Level.DownY - 1));

					ParticleManager.Reset();
					currentDepth--;
					BeginSave();
				}
			}
			// jump down a floor
			else if ( Player.TileX == Player.Level.DownX && Player.TileY == Player.Level.DownY
						&& Player.DoneMoving && Player.Level.Depth != Level.MaxFloors - 1 )
			{
				SaveLevel(level);
				level = LoadLevel(area, currentDepth + 1);

				// update the level and player
				Player.Level = level;
				// The player lands one tile below the up exit rather than on it, since standing on
				// the up exit triggers the climb branch above.
				Player.Reset(Player.Level.GetTileLocation(Player.Level.UpX, Player.Level.UpY + 1));

				ParticleManager.Reset();
				currentDepth++;
				ui.Mob.Level.Game.Scoreboard.SetTotalScore(Score.Type.DeepestDungeonFloorExplored, Player.Level.Difficulty);
				BeginSave();
			}
		}

		public void PreDraw(float elapsed)
		{
			ui.PreDraw(elapsed);
		}

		public void Draw(float elapsed, ref Matrix viewportMatrix)
		{
			ui.Draw(elapsed, ref viewportMatrix, this);
		}

		public void SaveAndQuit()
		{
			BeginSave();
			QuitOnceSaved = true;
		}

		public void NewDungeon()
		{
			// BeginSave runs first so the character's statistics are kept while the floor list is
			// dropped; ShouldUpdateLevels false stops Save from writing the current level back.
			BeginSave();
			data.Depth = 0;
			data.levels.Clear();
			data.ShouldUpdateLevels = false;
			QuitOnceSaved = true;
			ReloadLevels();
		}

		public void UpgradeDungeon()
		{
			BeginSave();
			data.Depth = 0;
			data.levels.Clear();
			data.ShouldUpdateLevels = false;
			data.Rank++;
			ReloadLevels();
		}

		public void NewCharacterAndDungeon()
		{
			// Unlike the other reset methods this does not reload levels, and UpgradesGranted is
			// left unchanged.
			BeginSave();
			data.Level = 1;
			data.Experience = 0;
			data.HP = 1;
			data.SP = 1;
			data.Depth = 0;
			data.Rank = 0;
			data.levels.Clear();
			data.ShouldUpdateLevels = false;
			QuitOnceSaved = true;
		}

		public void BeginSave()
		{
			// Does nothing until ReloadLevels has created a player and set isRunning.
			if ( player == null || !isRunning )
				return;

			IsDirty = true;

			data.Level = player.Statistics.Level;
			data.Experience = player.Statistics.ExperiencePoints.Current;
			data.HP = ( float ) player.Statistics.HitPoints.Current / player.Statistics.HitPoints.Max;
			data.SP = ( float ) player.Statistics.SkillPoints.Current / player.Statistics.SkillPoints.Max;
			data.Depth = currentDepth;
			data.Rank = DungeonRank - 1;
			data.ShouldUpdateLevels = true;
		}

		private void FinishLoad(Level level)
		{
			// A saved floor gets its flags and opened chests restored by position; an unsaved
			// floor is saved at once so its seed is kept.
			if ( data.levels.Count > level.Depth )
			{
				LevelData level_data = data.levels[level.Depth];
				level.Initialize();

				level.HasKey = level_data.HasKey;
				level.HasMap = level_data.HasMap;
				level.IsClear = level_data.Cleared;

				// open
				int i = 0;
				foreach ( PhysicalObject obj in level.Objects )
				{
					if ( obj is Chest )
					{
						if ( i < level_data.Chests.Count && level_data.Chests[i] )
						{
							Chest chest = obj as Chest;
							chest.WasEverOpened = true;

							// An opened chest that holds no coins gets coins for this floor's
							// difficulty instead, ten times as many for a BigChest.
							if ( chest.Contents.Type != Item.ItemType.Coin )
							{
								int amount = BetterLevelGenerator.GetCoinsForDepth(level.Difficulty, Rng.Random);

								if ( obj is BigChest )
								{
									amount *= 10;
								}

								chest.Contents = new Item(Item.ItemType.Coin, amount, level.Game);
							}
						}

						i++;
					}
				}
			}
			else
			{
				SaveLevel(level);
			}
		}

		public void Save(XElement root)
		{
			if ( data.ShouldUpdateLevels )
			{
				SaveLevel(level);
			}

			data.Write(root);
		}

		public void Load(XElement root)
		{
			data.Read(root);
		}

		public bool IsClear()
		{
			// Cleared only when all MaxFloors floors have saved entries; the current floor is
			// judged from the live level, the others from their saved flag.
			if ( data.levels.Count != Level.MaxFloors )
			{
				return false;
			}

			for ( int i = 0; i < data.levels.Count; i++ )
			{
				if ( i == currentDepth )
				{
					if ( !level.IsClear )
					{
						return false;
					}
				}
				else if ( !data.levels[i].Cleared )
				{
					return false;
				}
			}

			return true;
		}

		public void CheckForClear()
		{
			if ( IsClear() )
			{
				Scoreboard.IncreaseScore(Score.Type.DungeonsCleared, 1);
			}
		}

		#endregion
	}
}
