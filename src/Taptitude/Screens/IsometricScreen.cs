/*
 * Runs one isometric pyramid-hopping round after another on a 9×9 block grid: it builds a stepped
 * pyramid, puts the player on its peak, spawns enemies and loot on timers, and clears the round
 * once no stack has ticks above zero. LoadLevel builds the UI and terrain layers and starts
 * StartLevelSequence, which rebuilds world, mapSprites and human and then unpauses. OnUpdate steps
 * the world, counts finished hops and handles deaths. EndLevelSequence removes the mobs and chains
 * StartLevelSequence again. Touch input turns a drag direction into one MoveAction per hop, gated
 * by canAct.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Layout;
using MiveNix.Animation;
using MiveNix.Input;
using MiveNix.Util;
using TalreRia;

using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;

using Box2D.XNA;

using Isometric;
using Isometric.Blocks;
using Isometric.Objects;
using Isometric.View;
using Isometric.Actions;
using Taptitude.Screens.Isometric;
using Taptitude.Sound;

namespace Taptitude.Screens
{
	public class IsometricScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Grid dimension for the world, mapSprites and the terrain grid, so cell indices run 0 to
		/// 8.
		/// </summary>
		private const int size = 9;
		
		private BlockWorld world;
		private BlockPlanner planner;
		/// <summary>
		/// One sprite per grid cell, rebuilt every round; cells skipped by the pyramid builder stay
		/// null. Setting Dirty makes the cell redraw in OnPreRender.
		/// </summary>
		private BlockStackSprite[,] mapSprites;
		private Human human;
		private HumanSprite humanSprite;
		/// <summary>
		/// Holds every block and mob sprite. Its Position is animated to slide the board in and
		/// out, and screen/world conversions subtract it.
		/// </summary>
		private ViewCullSpriteGrid terrain;
		Vector2 lastPosition;
		
		TextSprite fpsSprite;

		ScreenLayer UILayer { get; set; }
		ScreenLayer GameplayLayer { get; set; }
		
		/// <summary>
		/// Counts draws since the last one-second reset in OnUpdate.
		/// </summary>
		int frames;
		
		int updates;
		
		double time;
		
		int skeletons;
		
		bool wasUp = false;
		
		/// <summary>
		/// Seconds since the round began. It is reset to 0 when the intro ends and drives both the
		/// time bonus and the spawn mix in HandleDrops.
		/// </summary>
		float timeElapsed = 0;

		/// <summary>
		/// True during the intro and outro sequences and after game over; it stops gameplay updates
		/// and touch handling. It starts true until the first StartLevelSequence finishes.
		/// </summary>
		bool paused = true;

		/// <summary>
		/// Maps each world loot object to its reward. DropLoot adds entries and CollectLoot removes
		/// them when the player takes one.
		/// </summary>
		private Dictionary<LootObject, Loot> lootMap = new Dictionary<LootObject, Loot>();
		private List<BlockWorld.WorldCoordinate> toRemove = new List<BlockWorld.WorldCoordinate>();
		private Human.HumanType typeToMakePlayer = Human.HumanType.Human;
		
		/// <summary>
		/// extraLives comes from upgrades. deaths is never reset in this class, so it counts across
		/// rounds; the game ends when deaths exceeds extraLives.
		/// </summary>
		int extraLives = 0;
		int deaths = 0;
		
		TextSprite roundSprite;
		TextSprite tipSprite;
		
		TextSprite livesTextSprite;
		FrameSprite livesFrameSprite;
		
		IsoContent isoContent;
		
		public IsoContent IsoContent
		{
			get { return isoContent; }
		}
		
		private Dictionary<LootObject, IsoLootSprite> lootSpriteMap = new Dictionary<LootObject, IsoLootSprite>();
		
		int level = 1;
		/// <summary>
		/// Pyramid side length: level 1 gives 5, level 2 gives 6, and level 3 or higher gives 7. It
		/// shapes the mountain and bounds where loot can drop.
		/// </summary>
		int PyramidSize {
			get {
				if(level <= 1)
					return 5;
				else if(level <= 2)
					return 6;
				else
					return 7;
			}
		}
		
		public IsometricScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			UpgradeHud.IsInventoryEnabled = true;
			UpgradeHud.Orientation = Orientation.Vertical;
			UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
			Score = 0;
		}
		
		/// <summary>
		/// Returning null means the screen has no background image.
		/// </summary>
		public override string GetBackgroundImageAsset()
		{
			return null;
		}
		
		/// <summary>
		/// Builds a fresh world and pyramid and places the player. It then plays the round and tip
		/// text, resets the per-level ticks, slides the terrain in and finally unpauses. Everything
		/// that reads world, human or mapSprites depends on this having run.
		/// </summary>
		private IEnumerable<IOperation> StartLevelSequence()
		{
			mapSprites = new BlockStackSprite[size, size];
			
			terrain.Clear();
			
			// One SpriteBatch is shared by every block sprite created this round.
			SpriteBatch spriteBatch = new SpriteBatch(TaptitudeGame.GraphicsDevice);
			
			// Holds the planned height of each cell, which later cells use to derive their own.
			int[,] maxTicks = new int[size, size];
			
			world = new BlockWorld(size);
			world.Level = level;
			world.SoundInterface = new TaptitudeSoundInterface(TaptitudeGame);
			
			
			planner = new BlockPlanner(world);
			
			//Create a moutain!
			{
				// (1,1) is the peak at PyramidSize*4, and each step away drops 4, so height =
				// 4*PyramidSize - 4*((x-1)+(y-1)), clamped at 0. With PyramidSize 5, (1,1)=20,
				// (2,1)=16 and (3,3)=4; any cell with x+y > PyramidSize+1 is 0 and becomes water.
				int height = 0;
				for(int x = 0; x < size; x++)
					for(int y = 0; y < size; y++)
					{
						// Edge cells beside the pyramid get no stack at all, which leaves their
						// mapSprites entry null. Edge cells further out become water.
						if (x == 0 && y <= PyramidSize-2)
							continue;
						if (y == 0 && x <= PyramidSize-2)
							continue;
						if ((x == 0 && y > PyramidSize-2) || (y == 0 && x > PyramidSize-2))
							height = 0;
						else if (x == 1 && y == 1)
							height = PyramidSize*4;
						else if(x == 1)
						{
							height = maxTicks[x,y-1] - 4;
							if(height < 0)
								height = 0;
						}
						else
						{
							height = maxTicks[x-1,y] - 4;
							if(height < 0)
								height = 0;
						}
						maxTicks[x,y] = height;
						
						BlockStack stack;
						if(height > 0)
						{
							// The base sits 4 below the planned height, the same step as between
							// neighbouring cells, and a dirt block and a grass top are pushed onto
							// it.
							stack = new BlockStack(maxTicks[x,y]-4);
							stack.Push(new Block(3, Block.BlockType.Dirt));
							Block top = new Block(1, Block.BlockType.Grass);
							stack.Push(top);
							// Land starts at 1 tick, and ResetLevel later sets the real per-level
							// count. Water's -1 keeps it out of the completion check and out of
							// ResetLevel, which only touches stacks with ticks of 0 or more.
							stack.Ticks = 1;
						}
						else
						{
							stack = new BlockStack(0);
							stack.Push(new Block(2, Block.BlockType.Water));
							stack.Ticks = -1;
						}
						
						world.Push(stack, new BlockWorld.WorldCoordinate(world, x, y, 0));
						mapSprites[x,y] = new BlockStackSprite(stack, isoContent, TaptitudeGame.GraphicsDevice, spriteBatch);
						mapSprites[x,y].Position = TileToScreen(x,y,stack.Z);
						terrain.SetSprite(x,y,mapSprites[x,y]);
					}
			}
			
			//Create a person!
			human = new Human(world, ClockManager);
			human.Type = typeToMakePlayer;
			// World X/Y are 32 units per tile and Z is 8 units per height step, so this puts the
			// player on top of the peak.
			human.UpdatePosition(1*32, 1*32, maxTicks[1,1]*8);
			
			world.Player = human;
			
			humanSprite = new HumanSprite(human, isoContent);
			
			terrain.AddMobSprite(human, humanSprite);
			
			// The planner is rebuilt here after the player has been assigned to the world.
			planner = new BlockPlanner(world);
			
			Taptitude.Screens.Isometric.IsometricStats.LevelReached(TaptitudeGame, level);
			
			// Order: the round text fades in, then the tip fades in, both hold for 2 s and fade
			// out together; only then are the ticks reset and the terrain slid in.
			yield return BasicOps.RunClock(AnimateRoundText(level, 0f, 1f));
			yield return BasicOps.Wait(0.0f);
			yield return BasicOps.RunClock(AnimateTipText(level, 0f, 1f));
			yield return BasicOps.Wait(2.0f);
			yield return BasicOps.RunClock(AnimateBothText(level, 1f, 0f));
			
			ResetLevel();
			
			yield return BasicOps.RunClock(AnimateTerrainMoving(0f, 1f));
			
			timeElapsed = 0;
			paused = false;
		}
		
		/// <summary>
		/// advance is true when the round was cleared and false on a death the player still has
		/// lives for, which replays the same level.
		/// </summary>
		private IEnumerable<IOperation> EndLevelSequence(bool advance)
		{
			paused = true;
			if(advance)
			{
				// Time bonus: under 20 s gives 5000, 20–59 s falls linearly, and 60 s or more
				// gives 0. At 40 s the percent is 1-20/40=0.5, giving 2500; at 59 s it is 0.025,
				// giving 125.
				int seconds = (int)Math.Floor(timeElapsed);
				int bonus = 0;
				if(seconds < 20)
					bonus = 5000;
				else if(seconds < 60)
				{
					float percent = (1f - (seconds - 20f)/40f);
					bonus = (int)(5000f*percent);
				}
				
				if(bonus > 0)
					world.SoundInterface.PlaySoundEffect("Sounds/applause");
				
				Score += bonus;
				Taptitude.Screens.Isometric.IsometricStats.LevelComplete(TaptitudeGame, level, Score, bonus);
			}

			// Emptying every action queue stops all movement before the board slides away.
			world.Player.ActionManager.Clear();
			foreach(Mobile m in world.Mobs)
			{
				m.ActionManager.Clear();
			}
			yield return BasicOps.Wait(1.0f);
			yield return BasicOps.RunClock(AnimateTerrainMoving(1f, 0f));
			
			
			// Mobs are copied into a snapshot first so removing them does not change the
			// collection being enumerated.
			List<Mobile> toRemove = new List<Mobile>();
			foreach(Mobile m in world.Mobs)
				toRemove.Add(m);
			for(int i =0; i < toRemove.Count; i++)
			{
				Mobile m = toRemove[i];
				world.Mobs.Remove(m);
				terrain.RemoveMobSprite(m);
			}
			
			if(advance)
				level++;
			
			// Starts the next round straight away; level has only moved up if the round was
			// cleared.
			ExecuteSequence(StartLevelSequence());
		}
		
		/// <summary>
		/// Maps 0 to y=1200, below the screen, and 1 to y=400, so 0→1 slides the board in and 1→0
		/// slides it out over 1 s.
		/// </summary>
		private Clock AnimateTerrainMoving(float from, float to)
		{
			Vector2FromToAnimation animation = new Vector2FromToAnimation(ClockManager);
			animation.From = new Vector2(240, 1200 - 800*from);
			animation.To = new Vector2(240, 1200 - 800*to);
			animation.Duration = 1;
			animation.ProgressTransform = ProgressTransforms.Snake;
			animation.Apply = (v) => { terrain.Position = v; };
			return animation;
		}
		
		/// <summary>
		/// Fades by scaling white by an alpha: 0 is transparent and 1 is opaque white.
		/// </summary>
		private Clock AnimateRoundText(int round, float from, float to)
		{
			roundSprite.Text = "Round: " + round;
			ColorFromToAnimation animation = new ColorFromToAnimation(ClockManager);
			animation.From = Color.White * from;
			animation.To = Color.White * to;
			animation.Duration = 1;
			animation.ProgressTransform = ProgressTransforms.Snake;
			animation.Apply = (v) => { roundSprite.Color = v; };
			return animation;
		}
		
		private Clock AnimateTipText(int round, float from, float to)
		{
			// The text is picked from the level field, and levels above 5 get an empty tip.
			switch(level)
			{
				case 1:
					tipSprite.Text = "Turn All Blocks Gold. \n\nClear Slimes Steal Loot. \n\nThey Can't Hurt You.";
					break;
				case 2:
					tipSprite.Text = "Green Slimes Ignore Loot. \n\nGreen Slimes Are Deadly.";
					break;
				case 3:
					tipSprite.Text = "Skulls Tumble Down the \nPyramid, then become \nSkeletons. \n\nSkeletons Will Chase You.";
					break;
				case 4:
					tipSprite.Text = "Green Slimes Turn \nSkeletons Into Zombies. \n\nZombies Will Chase You.";
					break;
				case 5:
					tipSprite.Text = "Some Blocks Take More\nThan One Jump to\nTurn Gold.";
					break;
				default:
					tipSprite.Text = "";
					break;
			}
			ColorFromToAnimation animation = new ColorFromToAnimation(ClockManager);
			animation.From = Color.White * from;
			animation.To = Color.White * to;
			animation.Duration = 1;
			animation.ProgressTransform = ProgressTransforms.Snake;
			animation.Apply = (v) => { tipSprite.Color = v; };
			return animation;
		}
		
		/// <summary>
		/// Fades the round and tip text together with one animation.
		/// </summary>
		private Clock AnimateBothText(int round, float from, float to)
		{
			roundSprite.Text = "Round: " + round;
			ColorFromToAnimation animation = new ColorFromToAnimation(ClockManager);
			animation.From = Color.White * from;
			animation.To = Color.White * to;
			animation.Duration = 1;
			animation.ProgressTransform = ProgressTransforms.Snake;
			animation.Apply = (v) =>
			{
				roundSprite.Color = v;
				tipSprite.Color = v;
			};
			return animation;
		}
		
		/// <summary>
		/// Resets the drop timers, with the first loot arriving after 2 s, and puts the player back
		/// on the peak. Setting oldX/oldY to -1 makes the next update re-seed hop tracking. Land
		/// ticks are 1 for levels 1–4, 2 for levels 5–8 and 3 from level 9, and MaxTicks is set to
		/// match.
		/// </summary>
		private void ResetLevel()
		{
			lootDropTimer = 0f;
			enemyDropTimer = 0f;
			lootDropRate = 2f;
			
			// Top surface of the peak stack, converted to world Z at 8 units per step.
			int height = mapSprites[1,1].Stack.Z + mapSprites[1,1].Stack.Height;
			human.UpdatePosition(1*32, 1*32, height*8);

			oldX = -1;
			oldY = -1;

			// The skull limit in HandleDrops depends on this counter being cleared each round.
			skeletons = 0;
			
			for(int x = 0; x < size; x++)
			{
				for(int y = 0; y < size; y++)
				{
					BlockStack stack = world.GetStack(x,y);
					if(stack != null && stack.Ticks >= 0)
					{
						if(level <= 4)
							stack.Ticks = 1;
						else if(level <= 8)
							stack.Ticks = 2;
						else
							stack.Ticks = 3;
						
						stack.MaxTicks = stack.Ticks;
						
						mapSprites[x,y].Dirty = true;
					}
				}
			}
		}
		
		Random rng = new Random();
		
		double enemyDropTimer;
		double lootDropTimer;
		
		/// <summary>
		/// Enemies come every 5 s. The loot interval is re-rolled after each drop.
		/// </summary>
		double enemyDropRate = 5; 
		double lootDropRate = 1;
		
		private void HandleDrops(GameEngineTime time)
		{
			enemyDropTimer += time.ElapsedGameTime.TotalSeconds;
			lootDropTimer += time.ElapsedGameTime.TotalSeconds;
			
			if(enemyDropTimer > enemyDropRate)
			{
				// Subtracting the rate instead of zeroing keeps the leftover time, so the spawn
				// spacing does not drift.
				enemyDropTimer -= enemyDropRate;
				double percent = rng.NextDouble();
				// Each branch also checks round time, so a low level moves into later mixes as
				// time passes. On level 1, 0–60 s gives only loot slimes, 60–120 s behaves like
				// level 2 and 120–180 s like level 3, then the final mix. skeletons only rises
				// within a round, so at most one skull spawns per round.
				if(level <= 1 && timeElapsed < 60)
				{
					SpawnLootSlime();
				}
				else if(level <= 2 && timeElapsed < 120)
				{
					if(percent < 0.2)
						SpawnLootSlime();
					else
						SpawnSlime();
				}
				else if(level <= 3 && timeElapsed < 180)
				{
					if(percent < 0.2)
						SpawnLootSlime();
					else
					{
						if(skeletons == 0)
							SpawnSkull();
						else
							SpawnLootSlime();	
					}
				}
				else
				{
					if(percent < 0.2)
						SpawnLootSlime();
					else
					{
						if(skeletons == 0)
							SpawnSkull();
						else
							SpawnSlime();
					}
				}
			}
			
			if(lootDropTimer > lootDropRate)
			{
				lootDropTimer -= lootDropRate;
				// The next interval is random(0..4.5) minus 0.5 per level, floored at 0.5 s. At
				// level 1 it is 0.5–4.0 s and at level 3 it is 0.5–3.0 s, so higher levels drop
				// loot more often.
				lootDropRate = rng.NextDouble()*4.5 - level*0.5;
				if(lootDropRate < 0.5)
					lootDropRate = 0.5;
				DropLoot();
			}
		}

		private void SpawnLootSlime()
		{
			if(IsComplete)
				return;
			// Spawns on one of the four cells (1..2, 1..2) around the peak, 32 steps above the
			// surface.
			int x = 1+rng.Next(2);
			int y = 1+rng.Next(2);
			BlockWorld.WorldCoordinate? coordinate;
			int z = mapSprites[x,y].Stack.Z + mapSprites[x,y].Stack.Height + 32;
			coordinate = new BlockWorld.WorldCoordinate(world, x, y, z);
			if(coordinate != null)
			{
				LootSlime mob = new LootSlime(world, ClockManager);
				mob.UpdatePosition(x*32, y*32, z*8);
				mob.OnCollected += SlimeCollectLoot;
				world.Mobs.Add(mob);
				
				LootSlimeSprite sprite = new LootSlimeSprite(mob, isoContent);
				terrain.AddMobSprite(mob, sprite);
			}
		}
		
		private void SpawnSkull()
		{
			if(IsComplete)
				return;
			int x = 1+rng.Next(2);
			int y = 1+rng.Next(2);
			BlockWorld.WorldCoordinate? coordinate;
			int z = mapSprites[x,y].Stack.Z + mapSprites[x,y].Stack.Height + 32;
			coordinate = new BlockWorld.WorldCoordinate(world, x, y, z);
			if(coordinate != null)
			{
				// Every skull spawn increments skeletons, and HandleDrops checks that count before
				// spawning another.
				Skeleton mob = new Skeleton(world, ClockManager);
				mob.UpdatePosition(x*32, y*32, z*8);
				world.Mobs.Add(mob);
				
				SkeletonSprite sprite = new SkeletonSprite(mob, isoContent);
				terrain.AddMobSprite(mob, sprite);
				skeletons++;
			}
		}
		
		private void SpawnSlime()
		{
			if(IsComplete)
				return;
			int x = 1+rng.Next(2);
			int y = 1+rng.Next(2);
			BlockWorld.WorldCoordinate? coordinate;
			// Regular slimes start 16 steps above the surface rather than 32.
			int z = mapSprites[x,y].Stack.Z + mapSprites[x,y].Stack.Height + 16;
			coordinate = new BlockWorld.WorldCoordinate(world, x, y, z);
			if(coordinate != null)
			{
				Slime mob = new Slime(world, ClockManager);
				mob.UpdatePosition(x*32, y*32, z*8);
				world.Mobs.Add(mob);
				
				SlimeSprite sprite = new SlimeSprite(mob, isoContent);
				terrain.AddMobSprite(mob, sprite);
			}
		}
		
		private void DropLoot()
		{
			if(IsComplete)
				return;
			
			// Picks x and y in 1..PyramidSize and reflects any point with x+y > PyramidSize+1 back
			// inside, so loot always lands on a land cell. With PyramidSize 5, (5,4) has a sum of
			// 9 > 6 and becomes (1,2).
			int x = 1+rng.Next(PyramidSize);
			int y = 1+rng.Next(PyramidSize);
			
			if(x+y > PyramidSize+1)
			{
				x = (PyramidSize+1)-x;
				y = (PyramidSize+1)-y;
			}
			
			
			int z = mapSprites[x,y].Stack.Z + mapSprites[x,y].Stack.Height + 16;
			LootObject obj = new LootObject(world, ClockManager);
			obj.OnCollected += CollectLoot;
			Loot loot = GetRandomLoot();
			lootMap.Add(obj, loot);
			world.Mobs.Add(obj);
			obj.UpdatePosition(x*32, y*32, z*8);
			
			IsoLootSprite sprite = new IsoLootSprite(obj, loot);
			terrain.AddMobSprite(obj, sprite);
		}
		
		/// <summary>
		/// Moves the loot sprite from the board to the UI layer at the same screen spot, 16 px
		/// higher, before collecting it. The 100-point bonus is paid at most once between hops.
		/// </summary>
		private void CollectLoot(LootObject obj)
		{
			if(lootMap.ContainsKey(obj))
			{
				Loot loot = lootMap[obj];
				lootMap.Remove(obj);
				loot.Sprite.Position =  terrain.Position + loot.Sprite.Parent.Position - new Vector2(0, 16);
				loot.Sprite.Parent.Children.Remove(loot.Sprite);
				UILayer.SpriteManager.Root.Children.Add(loot.Sprite);
				loot.Collect();
				if(canScoreBonus)
				{
					Score += 100;
					canScoreBonus = false;
				}
			}
		}
		
		/// <summary>
		/// The reward is only attached to the slime's sprite, and the lootMap entry stays in place.
		/// </summary>
		private void SlimeCollectLoot(LootSlime slime, LootObject obj)
		{
			if(lootMap.ContainsKey(obj))
			{
				Loot loot = lootMap[obj];
				//Loot it!
				LootSlimeSprite sprite = terrain.GetSpriteFor(slime) as LootSlimeSprite;
				sprite.AddLoot(loot);
			}
		}
		
		/// <summary>
		/// Level 1 gives a diamond 20% of the time and a coin otherwise. Later levels give a
		/// craftable upgrade 30%, a loot upgrade 30% and a coin 40%.
		/// </summary>
		private Loot GetRandomLoot()
		{
			double percent = rng.NextDouble();
			int l = level;
			if(l==1)
			{
				if(percent < 0.2)
					return new DiamondLoot(this, null, Vector2.Zero);
				else
					return new CoinLoot(this, null, Vector2.Zero);
			}
			
			if(percent < 0.3)
			{
				return new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomCraftableUpgrade(), null, Vector2.Zero);
			}
			else if(percent < 0.60)
			{
				return new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomLootUpgrade(), null, Vector2.Zero);
			}
			else
			{
				return new CoinLoot(this, null, Vector2.Zero);
			}
		}
		
		/// <summary>
		/// Offset that puts the player's projected position at screen point (240,400), scaled by
		/// the terrain scale.
		/// </summary>
		Vector2 GetCameraPosition()
		{
			return new Vector2(240,400) -
				((float)human.Y*new Vector2(-1, 0.5f) + 
				 (float)human.X*new Vector2(1, 0.5f) - (float)human.Z*new Vector2(0, 0.25f)) * terrain.Scale;
		}
		
		/// <summary>
		/// Tile-to-pixel projection: +x goes right and down (32,16), +y goes left and down
		/// (-32,16), and each Z step goes up 8 px. For example (1,1,20) gives (0,32-160) =
		/// (0,-128).
		/// </summary>
		public static Vector2 TileToScreen(int x, int y, int z)
		{
			return ((float)y*new Vector2(-1, 0.5f)*32 + 
				 (float)x*new Vector2(1, 0.5f)*32 - (float)z*new Vector2(0, 0.25f)*32);
		}
		
		public override bool IsCustomAsyncLoadComplete
		{
			get
			{
				return base.IsCustomAsyncLoadComplete;
			}
		}
		
		/// <summary>
		/// Creates the UI and gameplay overlay layers and the text sprites, which stay transparent
		/// until animated. IsoContent must be loaded before the terrain grid is built, and then the
		/// first round starts.
		/// </summary>
		public override void LoadLevel()
		{
			base.LoadLevel();
			
			UILayer = AddLayer(CameraManager.CreateOverlay(TaptitudeGame.GraphicsDevice.PresentationParameters));
			GameplayLayer = AddLayer(CameraManager.CreateOverlay(TaptitudeGame.GraphicsDevice.PresentationParameters));
			
			SpriteFont bigFont = Content.Load<SpriteFont>("Fonts\\nes_large");
			
			roundSprite = new TextSprite(bigFont) {
				Position = new Vector2(240, 350),
				Color = Color.Transparent,
				Scale = new Vector2(1.5f, 1.5f)
			};
			
			UILayer.SpriteManager.Root.Children.Add(roundSprite);

			tipSprite = new TextSprite(bigFont) {
				Position = new Vector2(240, 500),
				Color = Color.Transparent,
				Scale = new Vector2(1f, 1f)
			};
				
			UILayer.SpriteManager.Root.Children.Add(tipSprite);
			
			livesTextSprite = new TextSprite(bigFont) {
				Position = new Vector2(400, 144),
				Color = Color.White,
				Scale = new Vector2(1f, 1f)
			};
			UILayer.SpriteManager.Root.Children.Add(livesTextSprite);
			
			livesFrameSprite = new FrameSprite() {
				Position = new Vector2(440, 176),
			};
			UILayer.SpriteManager.Root.Children.Add(livesFrameSprite);
			
			isoContent = new IsoContent();
			IsoContent.LoadContent(Content);
			
			terrain = new ViewCullSpriteGrid(size, isoContent);
			// Starts at y=1200, the same off-screen point that AnimateTerrainMoving uses for 0.
			terrain.Position = new Vector2(240, 1200);
			terrain.Scale = new Vector2(1f, 1f);
			GameplayLayer.SpriteManager.Root.Children.Add(terrain);
			
			ExecuteSequence(StartLevelSequence());
		}
		
		public override void OnLoadComplete()
		{
			base.OnLoadComplete();
			
			IsScoreEnabled = true;
			
			ScoreSprite.Position = ScoreSprite.Position;
		}
		
		/// <summary>
		/// The extra-life upgrades are tested in order 1, 2, 3, and the first match wins. RichMan
		/// changes the player type and picks the icon sprite 128 px lower.
		/// </summary>
		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);
			
			if(EnabledUpgrades.ContainsKey(IsometricUpgrades.ExtraLifeUpgrade1))
				extraLives = 1;
			else if(EnabledUpgrades.ContainsKey(IsometricUpgrades.ExtraLifeUpgrade2))
				extraLives = 2;
			else if(EnabledUpgrades.ContainsKey(IsometricUpgrades.ExtraLifeUpgrade3))
				extraLives = 3;
			else
				extraLives = 0;

			typeToMakePlayer = Human.HumanType.Human;
			if(EnabledUpgrades.ContainsKey(IsometricUpgrades.RichManUpgrade))
				typeToMakePlayer = Human.HumanType.RichMan;
			if(world != null && world.Player != null)
				world.Player.Type = typeToMakePlayer;
			{
				Rectangle sourceRect = IsoContent.HumanSouth;
				if(EnabledUpgrades.ContainsKey(IsometricUpgrades.RichManUpgrade))
					sourceRect.Y = sourceRect.Y + 128;
				
				livesFrameSprite.Frame = new Frame()
				{
					Texture = IsoContent.ObjectTexture,
					SourceRect = sourceRect,
					CenterPoint = new Vector2(32, 48)
				};
			}
			// Shows remaining lives, clamped at 0.
			livesTextSprite.Text = "x" + Math.Max(0, extraLives-deaths);
		}
		
		/// <summary>
		/// Adds bonus coins by loot type (1, 5, 25 or 100); upgrades count at their unit cost and
		/// timer loot counts as 0. Any other loot type throws, and only positive values are
		/// reported.
		/// </summary>
		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);
			if(!IsComplete)
			{
				int value = 0;
				if(loot is CoinLoot)
				{
					BonusCoins += 1;
					value = 1;
				}
				else if(loot is DollarLoot)
				{
					BonusCoins += 5;
					value = 5;
				}
				else if(loot is DollarStackLoot)
				{
					BonusCoins += 25;
					value = 25;
				}
				else if(loot is DiamondLoot)
				{
					BonusCoins += 100;
					value = 100;
				}
				else if(loot is UpgradeLoot)
				{
					
					CollectUpgradeReward(loot as UpgradeLoot);
					value = (loot as UpgradeLoot).Upgrade.UnitCost;
				}
				else if(loot is TimerLoot)
				{
				}
				else
					throw new Exception("Unknown loot!");
	
				if(value > 0)
				{
					Taptitude.Screens.Isometric.IsometricStats.ReportDropBonus(TaptitudeGame, level, value);
				}
			}
		}
		
		/// <summary>
		/// Flushes pending drawing, then redraws each non-null block stack's render target every
		/// frame. The screen receives this call only while registered in OnActivated.
		/// </summary>
		public override void OnPreRender(GameEngineTime time)
		{
			base.OnPreRender(time);
			
			if(IsComplete) return;

			TaptitudeGame.SpacialManager.DrawingContext.Flush();
			
			for(int y = 0; y < size; y++)
			{
				for(int x = 0; x < size; x++)
				{
					if(mapSprites[x,y] != null)
						mapSprites[x,y].UpdateRenderTarget();
				}
			}
		}
		
		/// <summary>
		/// Grid cell where the last hop was counted; -1 means it is re-seeded from the player on
		/// the next update.
		/// </summary>
		int oldX = -1;
		int oldY = -1;
		
		/// <summary>
		/// canAct is false from the moment a move is issued until the action queue empties, which
		/// limits the player to one MoveAction per hop. canScoreBonus lets the next loot pickup pay
		/// 100.
		/// </summary>
		bool canAct = true;
		bool canScoreBonus = true;
		
		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);
			
			updates++;
			this.time += time.ElapsedGameTime.TotalMilliseconds;
			// Once a second the counters are reset, and the FPS text is set if that sprite exists.
			if(this.time >= 1000.0)
			{
				if(fpsSprite != null)
					fpsSprite.Text = frames + " FPS";
				frames = 0;
				updates = 0;
				this.time = 0;
			}

			if(IsComplete)
			{
				// After game over, confetti particles are spawned every frame and nothing else
				// updates.
				AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Color.LimeGreen);
				
				return;
			}
			
			timeElapsed += (float)time.ElapsedGameTime.TotalSeconds;
			
			if(paused)
				return;
			
			
			
			// The round is cleared when no stack has ticks above 0; water at -1 and finished
			// blocks at 0 do not block it.
			bool complete = true;
			for(int x = 0; x < size; x++)
				for(int y = 0; y < size; y++)
				{
					BlockStack stack = world.GetStack(x,y);
					if(stack != null && stack.Ticks > 0)
						complete = false;
				}
			if(complete)
			{
				ExecuteSequence(EndLevelSequence(true));
				return;
			}
			
			HandleDrops(time);
			
			toRemove.Clear();
			
			if(oldX < 0 || oldY < 0)
			{
				oldX = world.Player.GridX;
				oldY = world.Player.GridY;
			}
			
			// A hop counts only when the player's cell changed, a move was issued and its actions
			// have finished, so the landing is scored once. Each scored hop removes one tick and
			// adds 100 points.
			bool newBlock = oldX != world.Player.GridX || oldY != world.Player.GridY;
			if(newBlock && !canAct && !world.Player.ActionManager.HasActions)
			{
				oldX = world.Player.GridX;
				oldY = world.Player.GridY;
				world.SoundInterface.PlaySoundEffect("Sounds/click");
				if(world.Player.Stack.Ticks > 0)
				{
					world.Player.Stack.Ticks--;
					//Award points!
					Score += 100;
					canScoreBonus = true;
				}
				canAct = true;
			}
			else if(!canAct)
			{
				if(!world.Player.ActionManager.HasActions)
					canAct = true;
			}

			wasUp = !world.Player.OnGround;
			world.Update(time);
			
			// With extraLives 2, the first and second deaths replay the level and the third ends
			// the game. On game over everything is frozen in place rather than restarted.
			if(!human.Alive)
			{
				world.SoundInterface.PlaySoundEffect("Sounds/Hurt");
				deaths++;
				
				//EXTRA LIVES! WOOO!
				if(extraLives < deaths)
				{
					OnLevelComplete();
					world.Player.ActionManager.Clear();
					foreach(var mob in world.Mobs)
						mob.ActionManager.Clear();
					paused = true;
				}
				else
				{
					livesTextSprite.Text = "x" + Math.Max(0, extraLives-deaths);
					ExecuteSequence(EndLevelSequence(false));
					return;
				}
			}
			
			if(!human.ActionManager.HasActions)
			{
				// Clearing the remembered position lets PlanToPoint plan again once the player is
				// idle.
				oX = oY = oZ = -1;
			}
			
			// Dead mobs are gathered first and removed afterwards so the world's collection is not
			// changed while it is being enumerated.
			List<Mobile> removed = new List<Mobile>();
			foreach(Mobile m in world.Mobs)
			{
				if(!m.Alive)
				{
					if(m is LootSlime)
					{
						if((m as LootSlime).KilledByPlayer)
							Taptitude.Screens.Isometric.IsometricStats.ClearSlimeKilled(TaptitudeGame);
					}
					removed.Add(m);
				}
			}
			
			foreach(var m in removed)
			{
				
				// Only mobs that die below grid Z 4 get OnDestroyed; every dead mob still loses
				// its sprite and leaves the world.
				if(m.GridZ < 4)
				{
					m.OnDestroyed();
				}
				
				terrain.RemoveMobSprite(m);
				world.Mobs.Remove(m);
			}
		}
		
		int oX = -1;
		int oY = -1;
		int oZ = -1;
		
		protected override void OnDraw(GameEngineTime time)
		{
			frames++;
			base.OnDraw(time);
		}
		
		protected override void OnDeactivated ()
		{
			base.OnDeactivated ();
			TaptitudeGame.SpacialManager.UnregisterPreRenderScreen(this);
			// XOR flips pinch on or off, so deactivation and activation must stay paired to
			// restore the original state.
			TouchPanel.EnabledGestures ^= GestureType.Pinch;	
		}
		
		protected override void OnActivated ()
		{
			base.OnActivated ();
			TaptitudeGame.SpacialManager.RegisterPreRenderScreen(this);
			TouchPanel.EnabledGestures ^= GestureType.Pinch;
		}
		
		/// <summary>
		/// Empty, so this screen does no per-frame score update of its own.
		/// </summary>
		public override void UpdateScore()
		{
		}		
		
		/// <summary>
		/// Ratio of the current distance between two touches to their distance one step earlier
		/// (position minus delta). Fingers 100 apart moving to 200 apart give 2. It returns 1 if
		/// either distance is 0.
		/// </summary>
		public static float GetScaleFactor(Vector2 position1, Vector2 position2,
											Vector2 delta1, Vector2 delta2)
		{
			Vector2 pos1 = position1 - delta1;
			Vector2 pos2 = position2 - delta2;
			float lastDist = Vector2.Distance(position1, position2);
			float currentDist = Vector2.Distance(pos1, pos2);
			if(currentDist == 0 || lastDist == 0)
				return 1.0f;
			return lastDist/currentDist;
		}
		
		/// <summary>
		/// Does nothing if the player has not moved since the last plan. Otherwise it drops queued
		/// actions, moves the selection highlight from the old top block to the one under the
		/// touch, marks both cells dirty and queues a PlanMoveAction.
		/// </summary>
		private void PlanToPoint(Vector2 position)
		{
			if(oX == human.X &&
			   oY == human.Y &&
			   oZ == human.Z)
				return;
			
			oX = human.X;   
			oY = human.Y;   
			oZ = human.Z;

			if(human.ActionManager.HasActions)
				human.ActionManager.Clear();
			
			BlockWorld.WorldCoordinate? coordinate = ScreenToWorldPosition(position);
			
			if(coordinate != null && coordinate.HasValue)
			{
				if(selected != null && selected.HasValue)
				{
					Block block = world.GetBlock(selected.Value.x,
					                             selected.Value.y,
					                             selected.Value.z-1);   
					if(block != null)
					{
						while(block.Above != null)
							block = block.Above;
						block.Selected = false;
					}
					mapSprites[selected.Value.x,selected.Value.y].Dirty = true;
				}
				
				Block block2 = world.GetBlock(coordinate.Value.x,
				                              coordinate.Value.y,
				                              coordinate.Value.z-1);
				if(block2 != null)
				{
					while(block2.Above != null)
						block2 = block2.Above;
					block2.Selected = true;
				}
				mapSprites[coordinate.Value.x,coordinate.Value.y].Dirty = true;
				selected = coordinate;
				
				if(selected != null)
				{
					human.ActionManager.AddAction(new PlanMoveAction(human, coordinate.Value));
				}
			}
		}
		
		/// <summary>
		/// The direction comes from the angle between the player's screen position and the touch,
		/// and the touch must be more than 32 px away (16*16*4 = 32²). Atan2(x, -y) measures
		/// clockwise from screen-up: up-right is North, down-right East, down-left South and
		/// up-left West. A touch 50 px right and 50 px up gives π/4, which is North. Exact axis
		/// angles match no branch, yet canAct is still cleared.
		/// </summary>
		private void MovePlayer(Vector2 position)
		{
			if(!human.ActionManager.HasActions && canAct)
			{
				canScoreBonus = true;
				
				Vector2 playerPos = terrain.Position + humanSprite.Position * terrain.Scale;
				position -= playerPos;
				double lenSqd = position.LengthSquared();
				if(lenSqd > 16*16*4)
				{
					double angle = Math.Atan2(position.X, -position.Y);
					if(angle > 0 && angle < MathHelper.PiOver2)
					{
						human.ActionManager.AddAction(new MoveAction(human, Mobile.FacingDirection.North));
					}
					else if(angle > MathHelper.PiOver2 && angle < MathHelper.Pi)
					{
						human.ActionManager.AddAction(new MoveAction(human, Mobile.FacingDirection.East));
					}
					else if(angle < -MathHelper.PiOver2 && angle > -MathHelper.Pi)
					{
						human.ActionManager.AddAction(new MoveAction(human, Mobile.FacingDirection.South));
					}
					else if(angle < 0 && angle > -MathHelper.PiOver2)
					{
						human.ActionManager.AddAction(new MoveAction(human, Mobile.FacingDirection.West));
					}
				}
				canAct = false;
			}
		}

		/// <summary>
		/// Id of the one finger steering the player; -1 means none.
		/// </summary>
		int _touchID = -1;

		BlockWorld.WorldCoordinate? selected = null;
		
		
		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);
			
			
			// Only the first touch that lands during active play is tracked.
			if(!IsPaused && !IsComplete && !paused && _touchID == -1)
			{
				_touchID = id;
				lastPosition = position;
				MovePlayer(position);
			}
		}
		
		/// <summary>
		/// A cell's screen X is 32*(x-y). The search starts at corner (8,8), shifts one diagonal
		/// per tile width of horizontal offset and walks toward (0,0), front to back, so the
		/// nearest overlapping stack wins. With scale 1 and p.X=50, floor(66/32)=2, so the walk
		/// starts at (8,6). It returns null if no stack top lies within half a tile.
		/// </summary>
		protected BlockWorld.WorldCoordinate? ScreenToWorldPosition(Vector2 screenPos)
		{
			Vector2 p = screenPos - terrain.Position;
			int x, y;
			x = y = size-1;
			
			int moveAmount = 0;
			
			float div = 32 * terrain.Scale.X;
			
			if(p.X > div/2)
			{
				p.X += div/2;
				moveAmount = (int)Math.Floor(p.X/div);
			}
			else if(p.X < -div/2)
			{
				p.X -= div/2;
				moveAmount = (int)Math.Ceiling(p.X/div);	
			}
			
			if(moveAmount > 0)
				y -= moveAmount;
			else
				x += moveAmount;
			
			for(; x >= 0 && y >= 0; x--, y--)
			{
				if(mapSprites[x,y] != null)
				{
					for(BlockStack stack = world.GetStack(x,y);
					    stack != null; stack = stack.Above)
					{
						Vector2 center = terrain.Position 
							+ terrain.Scale * TileToScreen(x, y, stack.Z + stack.Height) + new Vector2(0, 16);
						center -= screenPos;
						if (Math.Abs(center.X) <= 16*terrain.Scale.X 
							&& Math.Abs(center.Y) <= 32*terrain.Scale.Y)
							return new BlockWorld.WorldCoordinate(world, x, y, stack.Z+stack.Height);
					}
				}
			}
			return null;
		}
		
		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);
			
			// Only the tracked finger steers; it issues a new move each time the previous one has
			// finished.
			if(!IsPaused && !IsComplete && !paused && id == _touchID)
			{
				MovePlayer(position);
			}
		}
		
		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);
			
			// Releasing the tracked finger lets the next touch take control.
			if(_touchID == id)
			{
				_touchID = -1;
			}
		}
	}
}
