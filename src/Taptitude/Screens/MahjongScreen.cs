/*
 * Runs a tile-matching board game. The active stage upgrade picks one of several layout builders,
 * and LoadStage rebuilds the board with it, retrying until LoadCardsIntoStructures deals a
 * matching image to every tile. Touch input selects the nearest removable tile and clears two
 * tiles whose cards share a Tag. Each match adds a bonus that counts down from 1000 to the score
 * and may grant a crafting item. After every match the screen checks whether the board is cleared
 * or no pair is left; either case saves the best score and ends the level three seconds later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Core;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using Taptitude.Sprites;
using MiveNix.Util;
using Taptitude.Descriptors;
using MiveNix.Layout;
using MiveNix.Screens;
using Taptitude.Upgrades;
using Taptitude.Stats;
using Taptitude.Tutorials;

namespace Taptitude.Screens
{
	public class MahjongScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Scale applied to the sample card in LoadLevel; the bounding box measured at this scale
		/// sets both the touch radius and the particle area.
		/// </summary>
		public float CardScale = .75f;

		/// <summary>
		/// Scratch set reused by CheckForGameOver; it holds the card tags already seen among the
		/// currently removable tiles.
		/// </summary>
		Dictionary<object, bool> _gameOverLookup = new Dictionary<object, bool>();

		public List<MahjongStructure> _structures = new List<MahjongStructure>();
		List<Frame> _allFrames = new List<Frame>();
		/// <summary>
		/// Maps a crafting-item texture to the upgrade name granted when a tile with that Tag is
		/// cleared.
		/// </summary>
		Dictionary<object, string> _awardLookup = new Dictionary<object, string>();

		const int _width = 7;
		const int _height = 8;

		/// <summary>
		/// Layout builder for the current stage; ResetUpgrades compares against it so the board is
		/// rebuilt only when the stage changes.
		/// </summary>
		System.Action _loadStage;
		/// <summary>
		/// Id of the touch being tracked, or -1 when none is; only one touch at a time can select
		/// tiles.
		/// </summary>
		int _touchID = -1;

		string _scoreUpgradeName;

		/// <summary>
		/// Score kept across matches; UpdateScore copies it into the base Score.
		/// </summary>
		float _score;
		TextSprite _bonusSprite;
		/// <summary>
		/// Points the next match earns; OnUpdate lowers it toward zero and ShowBonus resets it to
		/// 1000.
		/// </summary>
		float _bonus;
		bool _bonusCounting;

		public MahjongNode SelectedNode { get; set; }

		public BoundingRect TileBoundingBox { get; set; }

		public List<ScreenLayer> GameplayLayers { get; set; }
		public ScreenLayer UILayer { get; set; }

		public MahjongScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			// Shows the upgrade inventory as a vertical strip centred on the screen.
			UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
			UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			// The UI overlay is added before the five gameplay layers; LoadStage clears only the
			// gameplay layers, so popups and the bonus text survive a rebuild.
			UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			GameplayLayers = new List<ScreenLayer>();
			for (int i = 0; i < 5; ++i)
			{
				GameplayLayers.Add(AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters)));
			}

			_bonusSprite = new TextSprite(TaptitudeGame.ZoomUIFont) { HorizontalAlignment = TextHorizontalAlignment.Left };
            UILayer.SpriteManager.Root.Children.Add(_bonusSprite);

			// Frames must exist before the sample card below can pick one.
			InitCardFrames();

			// One card is built only to measure tile size; the random frame does not matter
			// because only its scaled bounds are kept.
			MemoryMatchCard card = new MemoryMatchCard(Content, _allFrames[MathUtil.RandomInt(_allFrames.Count)]);
			card.Scale = new Vector2(CardScale, CardScale);
			TileBoundingBox = card.BoundingRectangle(CardScale);
		}

		/// <summary>
		/// Retries until a layout is built and every tile gets a card. Any exception, including
		/// "could not solve properly" from LoadCardsIntoStructures, clears the structures and
		/// starts over with fresh random choices. The gameplay layers are emptied on every attempt
		/// so sprites from a failed attempt do not pile up.
		/// </summary>
		void LoadStage(System.Action loadAction)
		{
			bool success = false;

			while (!success)
			{
				try
				{
					foreach (ScreenLayer layer in GameplayLayers)
					{
						layer.SpriteManager.Root.Children.Clear();
					}
					_structures.Clear();

					loadAction();

					LoadCardsIntoStructures();
					AddCardsToScreen();
					success = true;
				}
				catch
				{
					_structures.Clear();
				}
			}
		}

		/// <summary>
		/// Stage 1 layout: four identical structures in a two-by-two grid, plus a small structure
		/// placed between them at (240, 475).
		/// </summary>
		private void LoadDefaultStage()
		{
			// Each structure gets the shared clock, a screen position and a nested list of row
			// strings describing its shape.
			MahjongStructure struct1 = new MahjongStructure(ClockManager, new Vector2(100, 300), this, new List<List<string>>() 
			{ 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "11", "11"}, 
				new List<string>() { "11", "11" } 
			});

			MahjongStructure struct2 = new MahjongStructure(ClockManager, new Vector2(100, 650), this, new List<List<string>>() 
			{ 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "11", "11"}, 
				new List<string>() { "11", "11" } 
			});

			MahjongStructure struct3 = new MahjongStructure(ClockManager, new Vector2(380, 300), this, new List<List<string>>() 
			{ 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "11", "11"}, 
				new List<string>() { "11", "11" } 
			});

			MahjongStructure struct4 = new MahjongStructure(ClockManager, new Vector2(380, 650), this, new List<List<string>>() 
			{ 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "111", "111", "111" }, 
				new List<string>() { "11", "11"}, 
				new List<string>() { "11", "11" } 
			});

			MahjongStructure struct5 = new MahjongStructure(ClockManager, new Vector2(240, 475), this, new List<List<string>>() 
			{ 
				new List<string>() { "111", }, 
				new List<string>() { "11"}, 
				new List<string>() { "1"} 
			});

			_structures.Add(struct1);
			_structures.Add(struct2);
			_structures.Add(struct3);
			_structures.Add(struct4);
			_structures.Add(struct5);
		}

		/// <summary>
		/// Stage 2 layout: one structure whose row strings shorten by one character per step inside
		/// each list and across the lists.
		/// </summary>
		private void LoadArrowStage()
		{
			//Structure 1 
			MahjongStructure struct1 = new MahjongStructure(ClockManager, new Vector2(240, 475), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111", "1111111", "111111", "11111", "1111", "111", "11", "1" }, 
				new List<string>() { "1111111", "111111", "11111", "1111", "111", "11", "1", "" }, 
				new List<string>() { "111111", "11111", "1111", "111", "11", "1", "", "" }, 
				new List<string>() { "11111", "1111", "111", "11", "1", "", "", "" },
				new List<string>() { "1111", "111", "11", "1", "", "", "", "" }
			});

			_structures.Add(struct1);
		}

		/// <summary>
		/// Stage 3 layout: one structure built from symmetric rows padded with spaces.
		/// </summary>
		private void LoadClassicStage()
		{
			//Structure 1 
			MahjongStructure struct1 = new MahjongStructure(ClockManager, new Vector2(240, 475), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111", "  1111  ", " 111111 ", "11111111", " 111111 ", "  1111  ", "11111111" }, 
				new List<string>() { "11111111", "  1111  ", " 111111 ", "11111111", " 111111 ", "  1111  ", "11111111" }, 
				new List<string>() { "1111111", "111", "11111", "111111", "11111", "111", "1111111" }, 
				new List<string>() { "1111", "1111", "1111" }
			});

			_structures.Add(struct1);
		}

		/// <summary>
		/// Stage 4 layout: five identical structures stacked vertically 125 pixels apart, from y =
		/// 250 to y = 750.
		/// </summary>
		private void LoadLinesStage()
		{
			//Structure 1 
			MahjongStructure struct1 = new MahjongStructure(ClockManager, new Vector2(240, 250), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111" }, 
				new List<string>() { "11111111"}, 
				new List<string>() { "11111111"}, 
				new List<string>() { "1 1 1 1"}, 
				new List<string>() { "1 1 1 1"} 
			});

			//Structure 2 
			MahjongStructure struct2 = new MahjongStructure(ClockManager, new Vector2(240, 375), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111" }, 
				new List<string>() { "11111111"}, 
				new List<string>() { "11111111"}, 
				new List<string>() { "1 1 1 1"}, 
				new List<string>() { "1 1 1 1"} 
			});

			//Structure 3 
			MahjongStructure struct3 = new MahjongStructure(ClockManager, new Vector2(240, 500), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111" }, 
				new List<string>() { "11111111"}, 
				new List<string>() { "11111111"}, 
				new List<string>() { "1 1 1 1"}, 
				new List<string>() { "1 1 1 1"} 
			});

			//Structure 4 
			MahjongStructure struct4 = new MahjongStructure(ClockManager, new Vector2(240, 625), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111" }, 
				new List<string>() { "11111111"}, 
				new List<string>() { "11111111"}, 
				new List<string>() { "1 1 1 1"}, 
				new List<string>() { "1 1 1 1"} 
			});

			//Structure 5 
			MahjongStructure struct5 = new MahjongStructure(ClockManager, new Vector2(240, 750), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111" }, 
				new List<string>() { "11111111"}, 
				new List<string>() { "11111111"}, 
				new List<string>() { "1 1 1 1"}, 
				new List<string>() { "1 1 1 1"} 
			});

			_structures.Add(struct1);
			_structures.Add(struct2);
			_structures.Add(struct3);
			_structures.Add(struct4);
			_structures.Add(struct5);
		}

		/// <summary>
		/// Stage 5 layout: one structure whose deeper lists hold fewer and shorter rows, with empty
		/// strings for rows left blank.
		/// </summary>
		public void LoadTaptitudeLogoLevel()
		{
			//Structure 1 
			MahjongStructure struct1 = new MahjongStructure(ClockManager, new Vector2(240, 500), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111","11111111","11111111","1111","1111", "1111","1111","1111"}, 
				new List<string>() { "11111111","11111111","11111111","1111","1111", "1111","1111","1111"}, 
				new List<string>() { "11111111","11111111","111","111","111", "111","111","111"}, 
				new List<string>() { "11111111","","","11","11", "11","11"}, 
				new List<string>() { "","","","1","1", "1","1"}
			});

			_structures.Add(struct1);
		}

		/// <summary>
		/// Stage 6 layout: one structure of full rows whose deeper lists keep only spaced-out
		/// positions.
		/// </summary>
		private void LoadSheetLevel()
		{
			//Structure 1 
			MahjongStructure struct1 = new MahjongStructure(ClockManager, new Vector2(240, 500), this, new List<List<string>>() 
			{ 
				new List<string>() { "11111111","11111111","11111111","11111111", "11111111","11111111","11111111","11111111"}, 
				new List<string>() { "11111111","11111111","11111111","11111111", "11111111","11111111","11111111","11111111"}, 
				new List<string>() { "1  1  1","1  1  1","1  1  1","1  1  1", "1  1  1","1  1  1","1  1  1","1  1  1"}, 
				new List<string>() { "1     1","1     1","1     1","1     1", "1     1","1     1","1     1","1     1"}, 
			});

			_structures.Add(struct1);
		}

		/// <summary>
		/// Builds the pool of card images: one icon per level of the release descriptor, four fixed
		/// icons, and five crafting items that are always present. Five rarer items are each added
		/// independently with a 2% chance per call. Every crafting item is also entered in
		/// _awardLookup so clearing it grants that upgrade.
		/// </summary>
		private void InitCardFrames()
		{
			_allFrames = new List<Frame>();

			// The cast assumes the game is a TaptitudeGame; otherwise the member access throws.
			foreach (VolumeDescriptor volume in (ScreenManager.Game as TaptitudeGame).LevelManager.GetGameReleaseDescriptor("taptitude_unlimited").Volumes)
			{
				foreach (LevelDescriptor level in volume.Levels)
				{
					_allFrames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\Levels\\" + level.ID)));
				}
			}

			_allFrames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\aliceicon")));
			_allFrames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\bobicon")));
			_allFrames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\carolicon")));
			_allFrames.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\daveicon")));

			Frame worm = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\worm"));
			_awardLookup.Add(worm.Texture, "worm");
			_allFrames.Add(worm);

			Frame clay = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\clay"));
			_awardLookup.Add(clay.Texture, "clay");
			_allFrames.Add(clay);

			Frame water = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\water"));
			_awardLookup.Add(water.Texture, "water");
			_allFrames.Add(water);

			Frame fire = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\fire"));
			_awardLookup.Add(fire.Texture, "fire");
			_allFrames.Add(fire);

			Frame moss = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\moss"));
			_awardLookup.Add(moss.Texture, "moss");
			_allFrames.Add(moss);

			if (MathUtil.RandomFloat() < .02f)
			{
				Frame cat = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\cat"));
				_awardLookup.Add(cat.Texture, "cat");
				_allFrames.Add(cat);
			}

			if (MathUtil.RandomFloat() < .02f)
			{
				Frame dog = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\dog"));
				_awardLookup.Add(dog.Texture, "dog");
				_allFrames.Add(dog);
			}

			if (MathUtil.RandomFloat() < .02f)
			{
				Frame hydra = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\hydra"));
				_awardLookup.Add(hydra.Texture, "hydra");
				_allFrames.Add(hydra);
			}

			if (MathUtil.RandomFloat() < .02f)
			{
				Frame dragon = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\dragon"));
				_awardLookup.Add(dragon.Texture, "dragon");
				_allFrames.Add(dragon);
			}

			if (MathUtil.RandomFloat() < .02f)
			{
				Frame leviathan = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\Craftitude\leviathan"));
				_awardLookup.Add(leviathan.Texture, "leviathan");
				_allFrames.Add(leviathan);
			}

		}

		public override void OnLoadComplete()
		{
			base.OnLoadComplete();

			IsScoreEnabled = true;
			// Assigns the position to itself; the value does not change.
			ScoreSprite.Position = ScoreSprite.Position;
		}

		/// <summary>
		/// Chooses the highest unlocked stage by testing stage upgrades from 6 down to 2, falling
		/// back to stage 1, and records which high-score stat that stage saves to.
		/// </summary>
		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			System.Action loadAction = null;

			if (EnabledUpgrades.ContainsKey("MahjongStage6"))
			{
				loadAction = LoadSheetLevel;
				_scoreUpgradeName = "MahjongHighScoreStage6";
			}
			else if (EnabledUpgrades.ContainsKey("MahjongStage5"))
			{
				loadAction = LoadTaptitudeLogoLevel;
				_scoreUpgradeName = "MahjongHighScoreStage5";
			}
			else if (EnabledUpgrades.ContainsKey("MahjongStage4"))
			{
				loadAction = LoadLinesStage;
				_scoreUpgradeName = "MahjongHighScoreStage4";
			}
			else if (EnabledUpgrades.ContainsKey("MahjongStage3"))
			{
				loadAction = LoadClassicStage;
				_scoreUpgradeName = "MahjongHighScoreStage3";
			}
			else if (EnabledUpgrades.ContainsKey("MahjongStage2"))
			{
				loadAction = LoadArrowStage;
				_scoreUpgradeName = "MahjongHighScoreStage2";
			}
			else
			{
				loadAction = LoadDefaultStage;
				_scoreUpgradeName = "MahjongHighScoreStage1";
			}

			// Delegates for the same method on the same instance compare equal, so repeated
			// activations on an unchanged stage keep the board in progress. The first call always
			// loads, because _loadStage starts out null.
			if (_loadStage != loadAction)
			{
				_loadStage = loadAction;
				LoadStage(_loadStage);
				// A new board starts with zero score and a full 1000-point bonus.
				_score = 0;

				ShowBonus();
			}
		}

		/// <summary>
		/// While the level is running, each coin kind adds a fixed amount to BonusCoins (1, 5, 25
		/// or 100) and upgrade loot is collected as a reward. After completion, only the base
		/// handling runs.
		/// </summary>
		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);
            
			if (!IsComplete)
			{
                if(loot is CoinLoot)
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

		protected override void OnActivated()
		{
			base.OnActivated();

			// Rereads the upgrades on each activation, so unlocking a stage elsewhere changes the
			// board when this screen is shown again.
			UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			ResetUpgrades(inventory);
		}

		/// <summary>
		/// True when every structure has as many removed nodes as nodes; with no structures at all
		/// it is also true.
		/// </summary>
		bool IsLevelComplete()
		{
			bool isComplete = true;
			for (int i = 0; i < _structures.Count; ++i)
			{
				if (_structures[i].RemovedNodes.Count != _structures[i].MahjongNodes.Count)
				{
					isComplete = false;
					break;
				}
			}
			return isComplete;
		}

		/// <summary>
		/// Deals card images so that each image appears on an even number of tiles. First it builds
		/// a pool with two entries per pair. Each pair takes an unused frame, unless none are left
		/// or a 10% roll picks a frame already in the pool, which lets an image repeat. Then it
		/// places pairs one at a time onto tiles chosen as if the tiles already dealt had been
		/// removed. A dead end or an uncarded tile throws, and LoadStage retries.
		/// </summary>
		void LoadCardsIntoStructures()
		{
			List<Frame> framesAvailable = new List<Frame>(_allFrames);
			Dictionary<Guid, MahjongNode> nodesAvailable = new Dictionary<Guid, MahjongNode>();

			int totalNodes = 0;
			for (int i = 0; i < _structures.Count; ++i)
			{
				totalNodes += _structures[i].MahjongNodes.Count;
			}

			// Integer division: with an odd tile count one tile gets no card, and the final check
			// throws.
			int totalPairs = totalNodes / 2;

			//randomly pick out nodes
			List<Frame> preSetCards = new List<Frame>();
			for (int i = 0; i < totalPairs; ++i)
			{
				// Placeholder only; both branches below overwrite it before use.
				Frame selectedFrame = _allFrames[0];
				if (preSetCards.Count > 0)
				{
					//if you have no other valid pics left in the pool, use a set one
					if (framesAvailable.Count == 0 || MathUtil.RandomFloat() < .1)
					{
						selectedFrame = preSetCards[MathUtil.RandomInt(preSetCards.Count)];
						preSetCards.Add(selectedFrame);
						preSetCards.Add(selectedFrame);
						continue;
					}
				}
				// Removing the frame from framesAvailable keeps it from being picked again as a
				// fresh image.
				int frameIndex = MathUtil.RandomInt(0, framesAvailable.Count);
				selectedFrame = framesAvailable[frameIndex];
				framesAvailable.RemoveAt(frameIndex);				
				preSetCards.Add(selectedFrame);
				preSetCards.Add(selectedFrame);
			}
			
			for (int card = 0; card < totalPairs; ++card)
			{
				// Each pair draws one pool entry at random and removes it, so a frame added twice
				// can be drawn for two different pairs.
				int frameIndex = MathUtil.RandomInt(preSetCards.Count);
				Frame randomCard = preSetCards[frameIndex];
				preSetCards.RemoveAt(frameIndex);

				List<MahjongNode> tobeRemovedNodes = new List<MahjongNode>();
                for (int tt = 0; tt < 2; ++tt)
                {
					// Tiles already dealt are passed as the removed set to IsRemovable, so each
					// new pair is placed as if earlier pairs had already been cleared.
					IEnumerable<MahjongNode> availableNodes = GetAvailableNodes(nodesAvailable);
					// Excludes the tile just chosen for this pair, so the second card lands on a
					// different tile.
					List<MahjongNode> selectableNodes = new List<MahjongNode>(availableNodes.Where((n) => { return !tobeRemovedNodes.Contains(n); }));

					if (selectableNodes.Count == 0)
					{
						//Could not find a valid way to make it work, try again.
						throw new Exception("could not solve properly");
					}

					MahjongNode selectedNode = selectableNodes[MathUtil.RandomInt(selectableNodes.Count)];
					selectedNode.Structure.SetCard(selectedNode, randomCard);
					tobeRemovedNodes.Add(selectedNode);
                }

				// Both tiles join the dealt set only after the pair is complete, so the second
				// pick is judged against the same board state as the first.
				for (int i = 0; i < tobeRemovedNodes.Count; ++i)
				{
					nodesAvailable.Add(tobeRemovedNodes[i].Id, tobeRemovedNodes[i]);
				}
			}

			// Final check that no tile was left without a card.
			for (int i = 0; i < _structures.Count; ++i)
			{
				for (int j = 0; j < _structures[i].MahjongNodes.Count; ++j)
				{
					if (_structures[i].MahjongNodes[j].Card == null)
					{
						throw new Exception("could not solve properly");
					}
				}
			}

		}

		void AddCardsToScreen()
		{
			for (int i = 0; i < _structures.Count; ++i)
			{
				_structures[i].AddCardsToScreen();
			}
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);
			if (!IsComplete)
			{
				// The bonus drops 100 points per scaled second. At a time scale of 1 it falls from
				// 1000 to zero in 10 seconds, and it is clamped at zero.
				if (_bonusCounting)
				{
					if (_bonus > 0)
					{
						_bonus -= (float)(time.ElapsedGameTime.TotalSeconds * ElapsedTimeScale * 100);
					}
					if (_bonus < 0)
					{
						_bonus = 0;
					}
					_bonusSprite.Text = "+" + ((int)_bonus).ToString();
				}
			}
			else
			{
				// After completion, one celebration particle is spawned each frame at a random
				// point within the 480 by 800 screen area.
				AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
			}
		}

		protected override void OnDraw(GameEngineTime time)
		{
			base.OnDraw(time);
		}

		public override void UpdateScore()
		{
			Score = _score;
		}

		/// <summary>
		/// Uses each structure's own removed set, which gives the removable tiles of the board as
		/// it is actually being played.
		/// </summary>
		IEnumerable<MahjongNode> GetAvailableNodes()
		{
			return GetAvailableNodes(null);
		}

		IEnumerable<MahjongNode> GetAvailableNodes(Dictionary<Guid, MahjongNode> removedNodes)
		{
			for (int i = 0; i < _structures.Count; ++i)
			{
				// A supplied dictionary replaces every structure's removed set;
				// LoadCardsIntoStructures relies on this.
				Dictionary<Guid, MahjongNode> structureRemovedNodes = removedNodes ?? _structures[i].RemovedNodes;
				for (int n = 0; n < _structures[i].MahjongNodes.Count; ++n)
				{
					if (_structures[i].MahjongNodes[n].IsRemovable(structureRemovedNodes))
					{
						yield return _structures[i].MahjongNodes[n];
					}
				}
			}
		}

		/// <summary>
		/// Among the unremoved tiles within half a tile height of the touch, it picks the nearest
		/// removable one. A tap on the selected tile deselects it. A different tile with the same
		/// card Tag makes a match. Any other tile becomes the new selection. With no removable tile
		/// nearby, the highest-layer tile under the touch flashes red.
		/// </summary>
		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete && _touchID == -1)
            {
                _touchID = id;

                // Starts at the largest value so the first removable node always becomes bestNode.
                float maxDistance = float.MaxValue;
                int bestLayerIndex = int.MinValue;
                MahjongNode bestNode = null;
                MahjongNode topMostNode = null;

                foreach (MahjongNode node in GetNearbyNodes(position))
                {
                    float distance = Math.Abs((node.Card.Position - position).Length());

                    if (distance < maxDistance && node.IsRemovable())
                    {
                        maxDistance = distance;
                        bestNode = node;
                    }

                    // Tracked regardless of removability, so a blocked tap can still give feedback
                    // on the tile that is visibly on top.
                    if (node.LayerIndex > bestLayerIndex)
                    {
                        bestLayerIndex = node.LayerIndex;
                        topMostNode = node;
                    }
                }

                if (bestNode != null)
                {
                    if (bestNode.Card.IsSelected)
                    {
                        bestNode.Card.Unselect(ClockManager, 0);
                        SelectedNode = null;
                    }
                    else if (SelectedNode != null && SelectedNode != bestNode && SelectedNode.Card.Tag == bestNode.Card.Tag)
                    {
                        SelectedNode.Card.Unselect(ClockManager, 0);

                        // Only the second tile of the pair is checked against _awardLookup; both
                        // share the same Tag, so the outcome is the same.
                        AwardLoot(bestNode);

                        SelectedNode.RemoveNode();
                        bestNode.RemoveNode();

                        SelectedNode = null;
                        // The current bonus is the reward. For example, a match 0.5 scaled seconds
                        // after the last one adds 950 points and counts as a quick match, because
                        // 950 is over 900.
                        _score += _bonus;
                        ShowPoints((int)_bonus, bestNode.Position);
                        if (_bonus > 900)
                        {
                            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("MahjongQuickMatch", 1);
                        }
                        // Restarts the countdown at 1000 for the next match.
                        ShowBonus();

                        ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("TileCleared", null);
                        
                        ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("MahjongTilesRemoved", 2);

                        // CheckForGameOver returns true when no two removable tiles share a tag,
                        // which the caller treats as game over. On a cleared board both checks are
                        // true, and victory takes precedence.
                        bool isGameOver = CheckForGameOver();
                        bool isComplete = IsLevelComplete();

                        if (isComplete || isGameOver)
                        {
                            TextSprite gameover = new TextSprite(TaptitudeGame.ZoomUIFont) { HorizontalAlignment = TextHorizontalAlignment.Left, Text = "No Moves Left", Position = new Vector2(240, 400), Color = Color.Red };
                            if (isComplete)
                            {
                                gameover.Text = "Victory! +5000pt";
                                gameover.Color = Color.White;
                                _score += 5000;
                            }
                            // Stores the final score, bonus included, in the high-score stat for
                            // the current stage.
                            ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter(_scoreUpgradeName, _score);
                            UILayer.SpriteManager.Root.Children.Add(gameover);
      
                            new Timer(ClockManager, 3, true, (s, e) =>
                            {
                                OnLevelComplete();
                            });

                            // Returning here leaves the touch captured and ends input handling for
                            // this level.
                            return;
                        }
                    }
                    else
                    {
                        // Selecting a tile that does not match moves the selection rather than
                        // adding to it.
                        if (SelectedNode != null)
                        {
                            SelectedNode.Card.Unselect(ClockManager, 0);
                        }

                        bestNode.Card.Select(ClockManager, 0, Color.Green);

                        SelectedNode = bestNode;
                    }
                }
                else
                {
                    if (topMostNode != null)
                    {
                        topMostNode.Card.IncorrectSelection(ClockManager, 0, Color.Red);
                    }
                }
            }
		}

		/// <summary>
		/// True when every node above this one has a removed card; a node with nothing above it
		/// counts as top.
		/// </summary>
		private bool IsTopNode(MahjongNode node)
		{
			bool isTop = true;
			for (int i = 0; i < node.AboveNodes.Count; ++i)
			{
				if (!node.AboveNodes[i].Card.IsRemoved)
				{
					isTop = false;
					break;
				}
			}

			return isTop;
		}

		/// <summary>
		/// Yields every unremoved tile whose card centre lies within half the tile height of the
		/// touch, in any structure and any layer.
		/// </summary>
		IEnumerable<MahjongNode> GetNearbyNodes(Vector2 position)
		{
			for (int i = 0; i < _structures.Count; ++i)
			{
				foreach (MahjongNode node in _structures[i].MahjongNodes)
				{
					if (node.Card.IsRemoved)
					{
						continue;
					}

					float distance = Math.Abs((node.Card.Position - position).Length());

					if (distance < TileBoundingBox.Height / 2)
					{
						yield return node;
					}
				}
			}
		}

        /// <summary>
        /// Grants one of the mapped upgrade and bursts 25 light-green particles over the tile's
        /// area, which is the bounding box offset by the tile position.
        /// </summary>
        private void AwardLoot(MahjongNode hitNode)
        {
            if (_awardLookup.ContainsKey(hitNode.Card.Tag))
            {
                UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                CollectUpgradeReward(inventory.GetUpgrade(_awardLookup[hitNode.Card.Tag]), 1);
                for (int i = 0; i < 25; ++i)
                {
                    AddParticle(UILayer, MathUtil.RandomVector2(hitNode.Position + TileBoundingBox.Min, hitNode.Position + TileBoundingBox.Max), Color.LightGreen);
                }
            }
        }

        /// <summary>
        /// Walks the removable tiles and stops at the first repeated tag. It returns false when a
        /// pair exists and true otherwise, so an empty board also returns true.
        /// </summary>
        bool CheckForGameOver()
		{
			bool hasRemainingMove = true;

			// The lookup is reused, so it must be emptied before each scan.
			_gameOverLookup.Clear();

			foreach (MahjongNode node in GetAvailableNodes())
			{
				if (_gameOverLookup.ContainsKey(node.Card.Tag))
				{
					hasRemainingMove = false;
					break;
				}
				_gameOverLookup.Add(node.Card.Tag, true);
			}

			return hasRemainingMove;
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);
		}

		/// <summary>
		/// Releases the touch only if it is the tracked one; input is ignored while paused or
		/// complete.
		/// </summary>
		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);

			if (!IsPaused && !IsComplete && _touchID == id)
			{
				_touchID = -1;
			}
		}

		/// <summary>
		/// Drops any tracked touch so input does not stay locked after resuming, and clears the
		/// highlight on the selected card. SelectedNode itself keeps its reference.
		/// </summary>
		protected override void OnPaused()
		{
			_touchID = -1;
			if (SelectedNode != null && SelectedNode.Card != null)
			{
				SelectedNode.Card.Unselect(ClockManager, 0);
			}
			base.OnPaused();
		}

		/// <summary>
		/// Pops the earned value at the tile. As the animation goes from 0 to 1, the text grows
		/// toward 5 times its size and fades out. It is removed from the UI layer when the
		/// animation finishes.
		/// </summary>
		void ShowPoints(int value, Vector2 position)
		{
            Vector2 scale = default(Vector2);
            scale = new Vector2(5);
			Color color = Color.White;

			TextSprite text = new TextSprite(TaptitudeGame.ZoomUIFont) { Text = "+" + value, Position = position, Scale = new Vector2(0), Color = color };
			UILayer.SpriteManager.Root.Children.Add(text);
			FloatFromToAnimation anim = new FloatFromToAnimation(ClockManager) { From = 0, To = 1, Duration = 1, ProgressTransform = ProgressTransforms.Snake };
			anim.Apply = (v) =>
			{
				text.Color = color * (1 - v);
				text.Scale = scale * v;
			};
            anim.Start();
			anim.Complete += (s, e) =>
				{
					UILayer.SpriteManager.Root.Children.Remove(text);
				};
		}

		/// <summary>
		/// Resets the bonus to 1000, turns the countdown on and makes its text visible in teal.
		/// </summary>
		void ShowBonus()
		{
			_bonusCounting = true;
			_bonus = 1000;
			_bonusSprite.Color = Color.Teal;
			_bonusSprite.Position = new Vector2(400, 125);
		}

		/// <summary>
		/// Hides the bonus text by making it transparent; the countdown keeps running.
		/// </summary>
		void HideBonus()
		{
			_bonusSprite.Color = Color.Transparent;
		}
	}
}
