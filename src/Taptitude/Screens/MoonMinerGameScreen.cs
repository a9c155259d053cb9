/*
 * Runs the Moon Miner game screen: it builds an entity world from component definitions, draws a
 * touch HUD of resource gauges, consumable buttons and two control-mode buttons, and drives play
 * frame by frame. LoadLevel creates the room, ship, player and HUD, then starts an async save load
 * whose callback generates the room and sets the flag that ends custom loading. Each unpaused
 * frame, OnUpdate turns the main touch into a stick direction, updates the room, refreshes the
 * gauges, and while the player stands in the ship's doorway turns inventory into score, coins and
 * upgrades and refills resources. It then lights grid tiles around the player. ResetUpgrades maps
 * purchased upgrade tiers onto the player's component stats, and the touch handlers share per-id
 * dictionaries with OnUpdate.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

using XnaEngine.Components;
using MoonMiner.Components;
using MoonMiner.Entities;

using SelsaVik;

using Taptitude;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Source.Screens.Games;
using Taptitude.Source.Screens.Games.Elematch;
using Taptitude.Tutorials;
using Taptitude.Upgrades;


namespace Taptitude.Screens
{
	using Camera = MoonMiner.Components.Camera;
	using Gem = MoonMiner.Entities.Gem;
	using Font = Microsoft.Xna.Framework.Graphics.SpriteFont;
	using Sprite = MiveNix.Graphics.Sprite;
	using Texture = Microsoft.Xna.Framework.Graphics.Texture2D;
	using UpgradeLoot = Taptitude.Sprites.UpgradeLoot;
	
	using Taptitude.Source.Screens.Games.MoonMiner;
	
	/// <summary>
	/// The HUD arrays below share one index scheme: 0 health, 1 digging energy, 2 jetpack fuel, 3
	/// air, 4 inventory; the two control slots are 0 digging and 1 flying.
	/// </summary>
	public class MoonMinerGameScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Starts true, so the first frame the player is found outside the doorway sends "LeftShip"
		/// once; it only flips back after landing in the doorway again.
		/// </summary>
		private bool playerInDoor = true;
		private ComponentManager componentManager;
		private Entity room;
		private Entity player;
		/// <summary>
		/// Ship doorway in world pixels; docking inside it is what triggers cashing in and refills.
		/// </summary>
		private Rectangle doorway;

		private MoonMinerStorage storage;
		public MoonMinerStorage Storage {
			get { return this.storage; }
		}
		
		CircleSprite[] topButtons = new CircleSprite[4];
		FrameSprite[] powerupIcons = new FrameSprite[4];
		TextSprite[] powerupQuantity = new TextSprite[4];
		FrameSprite[] controlIcons = new FrameSprite[2];
		CircleSprite[] buttons = new CircleSprite[2];
		ProgressBarSprite[] fuelLevels = new ProgressBarSprite[5];
		TextSprite[] emptyText = new TextSprite[5];
		/// <summary>
		/// Per-gauge countdowns in seconds that limit the "+" and "-" flying text to one per 0.5 s
		/// for each gauge.
		/// </summary>
		float[] timeTillIcon = new float[5];
		TextSprite fpsSprite;
		/// <summary>
		/// frames is counted in OnDraw and time in milliseconds in OnUpdate; together they give the
		/// FPS readout.
		/// </summary>
		int frames;
		double time;
		/// <summary>
		/// Fractional running total of cashed-in value; only its whole-number growth is added to
		/// storage.Score, and its rounded value feeds Score.
		/// </summary>
		float internalScore;
		float _elapsedTime;
		
		/// <summary>
		/// Upgrade being saved toward while docked; payoff accumulates value toward its UnitCost
		/// and coinFraction holds the sub-coin remainder between frames.
		/// </summary>
		Upgrade pendingUpgrade;
		float payoff;
		float coinFraction;
		/// <summary>
		/// Deepest gem depth still to report; it is sent to stats with 736 subtracted and reset to
		/// 0 when cashing in starts.
		/// </summary>
		public int DeepestGem;
		
		/// <summary>
		/// Black full-screen cover removed on the first unpaused update; null afterwards.
		/// </summary>
		RectangleSprite curtain;
		
		SpriteFont font;
		
		/// <summary>
		/// Cleared just before each room update, so only a set made during that update keeps the
		/// "Full" label solid white.
		/// </summary>
		public bool InventoryFull;
		
		private ScreenLayer ForegroundLayer { get; set; }
		private ScreenLayer MiddleLayer { get; set; }
		
		/// <summary>
		/// Reference point for the virtual stick; it is replaced by the player's screen position
		/// whenever the stick is read.
		/// </summary>
		private Vector2 joyloc = new Vector2(240, 672);
		
		public MoonMinerGameScreen( ScreenManager manager, LevelDescriptor level )
			: base( manager, level )
		{
			this.UseEndGameInsteadOfRetry = true;
			
			this. UpgradeHud.IsInventoryEnabled = true;
			this.UpgradeHud.Orientation = Orientation.Vertical;
			this.UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
			
			this.Score = 0;
			
			// The four consumables below are the same ones this screen shows as its own powerup
			// buttons; each is entered in the override map with false.
			UpgradeInventoryService uis = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

			UpgradeHUDOverrides = new Dictionary<Upgrade, bool>();
			Upgrade up = uis.GetUpgrade("HealthPotion");
			UpgradeHUDOverrides.Add(up, false);
			up = uis.GetUpgrade("MoonMinerEnergyRefill");
			UpgradeHUDOverrides.Add(up, false);
			up = uis.GetUpgrade("MoonMinerJetpackRefill");
			UpgradeHUDOverrides.Add(up, false);
			up = uis.GetUpgrade("MoonMinerAirRefill");
			UpgradeHUDOverrides.Add(up, false);
		}
		
		public override string GetBackgroundImageAsset()
		{
			// No background image asset is used.
			return null;
		}
		
		protected override bool NeedsBackgroundCulling
		{
			get { return true; }
		}
		
		/// <summary>
		/// Left empty: Score is raised from internalScore inside OnUpdate.
		/// </summary>
		public override void UpdateScore()
		{
		}
		
		public override void LoadLevel()
		{
			base.LoadLevel();
		 
			// Three overlay layers are added in the order foreground, middle, background; HUD
			// sprites go to the foreground and the tile view to the middle.
			ForegroundLayer = AddLayer( CameraManager.CreateOverlay( ScreenManager.Game.GraphicsDevice.PresentationParameters ) );
			MiddleLayer = AddLayer( CameraManager.CreateOverlay( ScreenManager.Game.GraphicsDevice.PresentationParameters ) );
			BackgroundLayer = AddLayer( CameraManager.CreateOverlay( ScreenManager.Game.GraphicsDevice.PresentationParameters ) );
			
			font = Content.Load<Font>("Fonts\\nes_large");
			
			componentManager = new ComponentManager( Content );
			
			// Each entity type is defined on the component manager before any Create call below
			// uses it.
			Player.Define( componentManager );
			Wall.Define( componentManager );
			Floor.Define( componentManager );
			Room.Define( componentManager );
			InvisiblePlatform.Define( componentManager );
			Ship.Define( componentManager );
			Gem.Define( componentManager );
			Particle.Define( componentManager );
			
	        // Registered before any entity is created, so every IContentLoader component added by
	        // the Create calls below gets LoadContent; removals (added == false) are ignored.
	        componentManager.AddComponentTrigger((component) => { return component is IContentLoader; }, (component, added) => {
	            IContentLoader contentLoader = component as IContentLoader;
	            if (contentLoader != null)
	            {
                	if (added)
                    	contentLoader.LoadContent(this, Content);
	            }
	        });
			
			 
			room = Room.Create( componentManager );
			// Ship, invisible platform, doorway and player all sit around x 4800 to 4832; the
			// platform and player spawn one 32 px tile below the ship's y of 672.
			Entity ship = Ship.Create( componentManager, new Vector2( 4816, 672 ), Content.Load<Texture>("Images\\MoonMiner\\ship"));
			ship.GetComponent<InRoom>().Room = room;
			room.GetComponent<ItemTree>().AddItem( ship );
			
			Entity platform = InvisiblePlatform.Create( componentManager, new Vector2( 4800, 672+32 ), new Rectangle( 0, 0, 32, 32 ) );
			room.GetComponent<ItemTree>().AddItem( platform );
			
			doorway = new Rectangle( 4800, 672, 32, 32 );
			
			player = Player.Create( componentManager, new Vector2( 4816, 672+32 ) );
			
			LightSource playerLightSource = new LightSource();
			player.AddComponent( playerLightSource );
			
			player.GetComponent<InRoom>().Room = room;
			room.GetComponent<ItemTree>().AddItem( player );
			
			room.AddComponent( new HasPlayer( player ) );
			// The room camera follows the player's physical body, which GetPlayerScreenPosition
			// relies on.
			room.GetComponent<Camera>().Focus = player.GetComponent<Physical>();
			
			room.GetComponent<ParticleManager>().Initialize();
			
			// The play area starts 320 px down the screen; the top 320 px is the HUD, which is why
			// screen positions add (0, 320) and stick touches must have Y above 320.
			TilesSprite tileVisualizer = new TilesSprite( room );
			tileVisualizer.Position = new Vector2( 0, 320 );
			MiddleLayer.SpriteManager.Root.Children.Add( tileVisualizer );
			
			// Black HUD backdrop 480x320 centered at (240,160), then a 2 px white divider at y
			// 319.
			RectangleSprite rect = new RectangleSprite();
			rect.Color = Color.Black;
			rect.Width = 480;
			rect.Height = 320;
			rect.Position = new Vector2( 240, 160 );
			ForegroundLayer.SpriteManager.Root.Children.Add( rect );
			
			rect = new RectangleSprite();
			rect.Color = Color.White;
			rect.Width = 480;
			rect.Height = 2;
			rect.Position = new Vector2( 240, 319 );
			ForegroundLayer.SpriteManager.Root.Children.Add( rect );
			
			// Five columns spaced 92 px from x 56 (56, 148, 240, 332, 424); powerup circles exist
			// for the first four columns and control circles only for columns 0 and 1, placed at x
			// 148 and 240.
			for (int i = 0; i < 5; i++) {
				if (i < 4) {
					topButtons[i] = new CircleSprite();
					topButtons[i].Color = Color.Gray;
					topButtons[i].Radius = 32;
					topButtons[i].Position = new Vector2( 56+92*i, 200 );
					ForegroundLayer.SpriteManager.Root.Children.Add( topButtons[i] );
				}
				if (i < 2) {
					buttons[i] = new CircleSprite();
					// Control circle 1 starts white and circle 0 gray.
					buttons[i].Color = i == 1 ? Color.White : Color.Gray;
					buttons[i].Radius = 32;
					buttons[i].Position = new Vector2( 148+92*i, 280 );
					ForegroundLayer.SpriteManager.Root.Children.Add( buttons[i] );
				}
				
				TextSprite text = new TextSprite( font );
				text.HorizontalAlignment = TextHorizontalAlignment.Center;
				text.VerticalAlignment = TextVerticalAlignment.Top;
				text.Position = new Vector2( 56+92*i, 320 );
				ForegroundLayer.SpriteManager.Root.Children.Add( text );
				
				// The warning label sits 40 px under the gauge name and stays transparent until
				// OnUpdate makes it blink.
				emptyText[i] = new TextSprite( font );
				emptyText[i].HorizontalAlignment = TextHorizontalAlignment.Center;
				emptyText[i].VerticalAlignment = TextVerticalAlignment.Top;
				emptyText[i].Position = new Vector2( 56+92*i, 320+40 );
				emptyText[i].Color = Color.Transparent;
				ForegroundLayer.SpriteManager.Root.Children.Add( emptyText[i] );
				
				fuelLevels[i] = new ProgressBarSprite( Content, 80 );
				fuelLevels[i].Position = new Vector2( 16+92*i, 320+20 );
				fuelLevels[i].Progress = 0;
				
				// Sets each gauge's color, label and warning word by index; OnUpdate later
				// recolors the fuel bar and rewrites warning 2.
				switch (i) {
					case 0: fuelLevels[i].Color = Color.Red; text.Text = "Hlth"; emptyText[i].Text = "Dead"; break;
					case 1: fuelLevels[i].Color = Color.LightGreen; text.Text = "Engy"; emptyText[i].Text = "Empty"; break;
					case 2: fuelLevels[i].Color = Color.Orange; text.Text = "Fuel"; emptyText[i].Text = "Empty"; break;
					case 3: fuelLevels[i].Color = Color.CornflowerBlue; text.Text = "Air"; emptyText[i].Text = "None"; break;
					case 4: fuelLevels[i].Color = Color.LightGoldenrodYellow; text.Text = "Item"; emptyText[i].Text = "Full"; break;
				}
				
				ForegroundLayer.SpriteManager.Root.Children.Add( fuelLevels[i] );
			}
			
			powerupIcons[0] = new FrameSprite( new Frame( Content.Load<Texture>("Icons\\HurdleHero\\HealthPotion"), new Vector2( 32, 32 ), SpriteEffects.None ) );
			// The health potion icon is drawn at half scale with a 32 px origin, while the other
			// icons use a 16 px origin at full scale.
			powerupIcons[0].Scale = Vector2.One * 0.5f;
			powerupIcons[1] = new FrameSprite( new Frame( Content.Load<Texture>("Images\\MoonMiner\\icons\\energytank"), new Vector2( 16, 16 ), SpriteEffects.None ) );
			powerupIcons[2] = new FrameSprite( new Frame( Content.Load<Texture>("Images\\MoonMiner\\icons\\fueltank"), new Vector2( 16, 16 ), SpriteEffects.None ) );
			powerupIcons[3] = new FrameSprite( new Frame( Content.Load<Texture>("Images\\MoonMiner\\icons\\airtank"), new Vector2( 16, 16 ), SpriteEffects.None ) );
			for (int i = 0; i < 4; i++) {
				powerupIcons[i].Position = new Vector2( 56+92*i, 200 );
				
				powerupQuantity[i] = new TextSprite( font );
				powerupQuantity[i].HorizontalAlignment = TextHorizontalAlignment.Right;
				powerupQuantity[i].VerticalAlignment = TextVerticalAlignment.Bottom;
				powerupQuantity[i].Text = "0";
				// Quantity text is right- and bottom-aligned 40 px right of each icon's center at
				// y 240.
				powerupQuantity[i].Position = new Vector2( 96+92*i, 240 );
				
				// Icons start gray; ResetUpgrades turns one white when its quantity is above zero.
				powerupIcons[i].Color = Color.Gray;
				
				ForegroundLayer.SpriteManager.Root.Children.Add( powerupIcons[i] );
				ForegroundLayer.SpriteManager.Root.Children.Add( powerupQuantity[i] );
			}
			
			
			controlIcons[0] = new FrameSprite( new Frame( Content.Load<Texture>("Images\\MoonMiner\\icons\\digging"), new Vector2( 16, 16 ), SpriteEffects.None ) );
			controlIcons[1] = new FrameSprite( new Frame( Content.Load<Texture>("Images\\MoonMiner\\icons\\flying"), new Vector2( 16, 16 ), SpriteEffects.None ) );
			
			controlIcons[0].Color = Color.Gray;
			// Flying icon is white when the player's Flying component is enabled, black otherwise.
			controlIcons[1].Color = player.GetComponent<Flying>().Enabled ? Color.White : Color.Black;
			
			for (int i = 0; i < 2; i++) {
				controlIcons[i].Position = new Vector2( 148+92*i, 280 );
				
				ForegroundLayer.SpriteManager.Root.Children.Add( controlIcons[i] );
			}
			
			storage = new MoonMinerStorage( this );
			// fileLoadComplete runs when the save has loaded; until then the room is not generated
			// and loading is not reported complete.
			storage.LoadAsync(fileLoadComplete);
			
			// Curtain covers the whole 480x800 screen until the first unpaused update removes it.
			curtain = new RectangleSprite();
			curtain.Color = Color.Black;
			curtain.Width = 480;
			curtain.Height = 800;
			curtain.Position = new Vector2( 240, 400 );
			ForegroundLayer.SpriteManager.Root.Children.Add( curtain );
		}
		
		bool loaded = false;
		/// <summary>
		/// Generates the room from the loaded storage and then sets the flag that
		/// IsCustomAsyncLoadComplete waits on.
		/// </summary>
		void fileLoadComplete() {
			room.GetComponent<RoomGenerator>().Generate(this.Storage);
			loaded = true;
		}
		
		public override bool IsCustomAsyncLoadComplete
		{
			get { return base.IsCustomAsyncLoadComplete && loaded; }
		}
		
		public override void OnLoadComplete()
		{
			base.OnLoadComplete();
			
			// Score display is enabled only once loading has finished, and its text switches to
			// the screen's large font.
			IsScoreEnabled = true;
			
			ScoreSprite.Position = ScoreSprite.Position;
			ScoreSprite._text.Font = font;
		}
		
		public void PlaySoundEffect(string effect)
		{
			// Plays at full volume (1.0).
			PlaySoundEffect( effect, 1.0f );
		}
		
		public void PlaySoundEffect(string effect, float volume)
		{
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect( effect, SoundEffectPlayFlags.None, volume);
		}
		
		/// <summary>
		/// Refreshes consumable counts and icon tint, then sets player stats from upgrade tiers;
		/// each chain tests tier 5 down to tier 2 and falls back to base, so the highest enabled
		/// tier wins. For example, with gun tiers 2 and 4 enabled, DigStrength becomes 40 and Width
		/// 3.
		/// </summary>
		public override void ResetUpgrades( UpgradeInventoryService inventory )
		{
			base.ResetUpgrades( inventory );
			
			int count = inventory.GetUpgrade("HealthPotion").GetUpgradeState("moonminer").Quantity;
			powerupQuantity[0].Text = count.ToString();
			powerupIcons[0].Color = (count > 0) ? Color.White : Color.Gray;
			
			count = inventory.GetUpgrade("MoonMinerEnergyRefill").GetUpgradeState("moonminer").Quantity;
			powerupQuantity[1].Text = count.ToString();
			powerupIcons[1].Color = (count > 0) ? Color.White : Color.Gray;
			
			count = inventory.GetUpgrade("MoonMinerJetpackRefill").GetUpgradeState("moonminer").Quantity;
			powerupQuantity[2].Text = count.ToString();
			powerupIcons[2].Color = (count > 0) ? Color.White : Color.Gray;
			
			count = inventory.GetUpgrade("MoonMinerAirRefill").GetUpgradeState("moonminer").Quantity;
			powerupQuantity[3].Text = count.ToString();
			powerupIcons[3].Color = (count > 0) ? Color.White : Color.Gray;
			
			Digging digging = player.GetComponent<Digging>();
			if (inventory.GetUpgrade("MoonMinerGunUpgrade5").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.BeamColor = Color.DarkGray;
				digging.SparkColor = Color.Silver;
				digging.DigStrength = 100;
				digging.Width = 4;
			}
			else if (inventory.GetUpgrade("MoonMinerGunUpgrade4").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.BeamColor = Color.DarkGoldenrod;
				digging.SparkColor = Color.Gold;
				digging.DigStrength = 40;
				digging.Width = 3;
			}
			else if (inventory.GetUpgrade("MoonMinerGunUpgrade3").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.BeamColor = Color.DarkBlue;
				digging.SparkColor = Color.LightBlue;
				digging.DigStrength = 20;
				digging.Width = 3;
			}
			else if (inventory.GetUpgrade("MoonMinerGunUpgrade2").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.BeamColor = Color.DarkRed;
				digging.SparkColor = Color.Red;
				digging.DigStrength = 10;
				digging.Width = 2;
			}
			else
			{
				digging.BeamColor = Color.DarkGreen;
				digging.SparkColor = Color.LimeGreen;
				digging.DigStrength = 5;
				digging.Width = 2;
			}
			
			if (inventory.GetUpgrade("MoonMinerEnergyUpgrade5").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.Maximum = 500;
			}
			else if (inventory.GetUpgrade("MoonMinerEnergyUpgrade4").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.Maximum = 240;
			}
			else if (inventory.GetUpgrade("MoonMinerEnergyUpgrade3").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.Maximum = 120;
			}
			else if (inventory.GetUpgrade("MoonMinerEnergyUpgrade2").GetUpgradeState("moonminer").IsEnabled)
			{
				digging.Maximum = 60;
			}
			else
			{
				digging.Maximum = 30;
			}
			
			Flying flying = player.GetComponent<Flying>();
			if (inventory.GetUpgrade("MoonMinerJetpackUpgrade5").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.MaxJumpTime = 6;
			}
			else if (inventory.GetUpgrade("MoonMinerJetpackUpgrade4").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.MaxJumpTime = 5;
			}
			else if (inventory.GetUpgrade("MoonMinerJetpackUpgrade3").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.MaxJumpTime = 4;
			}
			else if (inventory.GetUpgrade("MoonMinerJetpackUpgrade2").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.MaxJumpTime = 3;
			}
			else
			{
				flying.MaxJumpTime = 2;
			}
			
			if (inventory.GetUpgrade("MoonMinerFuelUpgrade5").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.Maximum = 100;
			}
			else if (inventory.GetUpgrade("MoonMinerFuelUpgrade4").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.Maximum = 40;
			}
			else if (inventory.GetUpgrade("MoonMinerFuelUpgrade3").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.Maximum = 20;
			}
			else if (inventory.GetUpgrade("MoonMinerFuelUpgrade2").GetUpgradeState("moonminer").IsEnabled)
			{
				flying.Maximum = 10;
			}
			else
			{
				flying.Maximum = 5;
			}
			
			Breathing breathing = player.GetComponent<Breathing>();
			if (inventory.GetUpgrade("MoonMinerAirUpgrade5").GetUpgradeState("moonminer").IsEnabled)
			{
				breathing.Maximum = 480;
			}
			else if (inventory.GetUpgrade("MoonMinerAirUpgrade4").GetUpgradeState("moonminer").IsEnabled)
			{
				breathing.Maximum = 240;
			}
			else if (inventory.GetUpgrade("MoonMinerAirUpgrade3").GetUpgradeState("moonminer").IsEnabled)
			{
				breathing.Maximum = 120;
			}
			else if (inventory.GetUpgrade("MoonMinerAirUpgrade2").GetUpgradeState("moonminer").IsEnabled)
			{
				breathing.Maximum = 90;
			}
			else
			{
				breathing.Maximum = 60;
			}
			
			LightSource light = player.GetComponent<LightSource>();
			// Ranges are whole tiles of 32 px: 5, 7.5, 12.5, 20 and 32.5 tiles.
			float previousRange = light.Range;
			if (inventory.GetUpgrade("MoonMinerRadarUpgrade5").GetUpgradeState("moonminer").IsEnabled)
			{
				light.Range = 32.5f*32;
			}
			else if (inventory.GetUpgrade("MoonMinerRadarUpgrade4").GetUpgradeState("moonminer").IsEnabled)
			{
				light.Range = 20*32;
			}
			else if (inventory.GetUpgrade("MoonMinerRadarUpgrade3").GetUpgradeState("moonminer").IsEnabled)
			{
				light.Range = 12.5f*32;
			}
			else if (inventory.GetUpgrade("MoonMinerRadarUpgrade2").GetUpgradeState("moonminer").IsEnabled)
			{
				light.Range = 7.5f*32;
			}
			else
			{
				light.Range = 5*32;
			}
			
			// Lighting only rewrites tiles inside the current radius, so when the range shrinks,
			// tiles lit earlier beyond it would keep their old brightness; ResetLight darkens them
			// first.
			if (previousRange > light.Range)
				ResetLight();
			
			Inventory inv = player.GetComponent<Inventory>();
			if (inventory.GetUpgrade("MoonMinerInventoryUpgrade5").GetUpgradeState("moonminer").IsEnabled)
			{
				inv.Capacity = 200;
			}
			else if (inventory.GetUpgrade("MoonMinerInventoryUpgrade4").GetUpgradeState("moonminer").IsEnabled)
			{
				inv.Capacity = 80;
			}
			else if (inventory.GetUpgrade("MoonMinerInventoryUpgrade3").GetUpgradeState("moonminer").IsEnabled)
			{
				inv.Capacity = 40;
			}
			else if (inventory.GetUpgrade("MoonMinerInventoryUpgrade2").GetUpgradeState("moonminer").IsEnabled)
			{
				inv.Capacity = 20;
			}
			else
			{
				inv.Capacity = 10;
			}
		}
		
		public override void OnLootCollected( Loot loot )
		{
			base.OnLootCollected( loot );
			// Loot collected after the level is complete gives nothing; coins, dollars, dollar
			// stacks and diamonds add 1, 5, 25 and 100 bonus coins.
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
					CollectUpgradeReward( loot as UpgradeLoot );
				}
			}
		}
		
		protected override void OnActivated()
		{
			base.OnActivated();
			
			// Registered here and unregistered in OnDeactivated.
			TaptitudeGame.SpacialManager.RegisterPreRenderScreen( this );
			
			ExecuteSequence(DoGame());
		}
		
		/// <summary>
		/// Runs the main sequence to its end and then completes the level.
		/// </summary>
		private IEnumerable<MiveNix.IOperation> DoGame()
		{
			yield return MiveNix.BasicOps.SubSequence(MainGameSequence());
			OnLevelComplete();
		}

		
		private IEnumerable<IOperation> MainGameSequence()
		{
			TutorialService ts = ServiceCache<TutorialService>.Get(TaptitudeGame);
			// A new save with no tutorial game state starts play at once and is marked not new and
			// dirty; otherwise the game pauses and the main menu is shown in the zoom UI.
			if (this.storage.New && ts.DesiredGameState == null)
			{
				this.storage.New = false;
				this.storage.IsDirty = true;
			}
			else
			{
				IsPaused = true;
				OnPaused();
				
				BeginShowZoomUI();
				MoonMiner.UserInterface.Menu menu = new MoonMiner.UserInterface.Menu( this );
				menu.ShowMainMenu();
				FinishShowZoomUI();
			}
			
			// Keeps the sequence alive, waiting 5 units per step, until the level is complete.
			while (!IsComplete)
			{
				yield return MiveNix.BasicOps.Wait(5);
			}
		}
		
		/// <summary>
		/// Marks the save as started and dirty, then closes the zoom UI.
		/// </summary>
		public void StartLevel()
		{
			storage.New = false;
			storage.IsDirty = true;
			
			ZoomUI.Close();
		}
		
		
	
		protected override void OnDraw(MiveNix.Core.GameEngineTime time) {
			// Counted per draw; OnUpdate turns the count into the FPS text once a second.
			frames++;
			base.OnDraw(time);
		}
		
		Vector2 GetPlayerScreenPosition() {
			// World position minus camera, shifted by the 320 px HUD; for example player
			// (4816,704) with camera (4600,500) gives (216,524).
			Vector2 screen = new Vector2(0, 320) + player.GetComponent<Physical>().Position
				- room.GetComponent<Camera>().Position;
			return screen;
		}
		
		/// <summary>
		/// The index is shared by buttons and controlIcons and matches the TouchpadInput control
		/// mode value.
		/// </summary>
		void deselectControls(int i) {
			buttons[i].Color = Color.Gray;
			controlIcons[i].Color = Color.Gray;
		}
		void selectControls(int i) {
			buttons[i].Color = Color.White;
			controlIcons[i].Color = Color.White;
		}
		/// <summary>
		/// Index 0 to 3 selects health, energy, jetpack fuel or air; a unit is consumed only when
		/// that gauge is below full, and when TryConsume fails nothing changes.
		/// </summary>
		void usePowerup(int i) {
			Upgrade upgrade;
			switch (i) {
				case 0:
					upgrade = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetUpgrade("HealthPotion");
					Health h = player.GetComponent<Health>();
					if (h.Percent < 1.0f) {
						if (upgrade.TryConsume("moonminer", 1)) {
							h.Current = h.Maximum;
							PlaySoundEffect("Sounds\\Retro\\heal");
						}
					}
					break;
				case 1:
					upgrade = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetUpgrade("MoonMinerEnergyRefill");
					Digging d = player.GetComponent<Digging>();
					if (d.Percent < 1.0f) {
						if (upgrade.TryConsume("moonminer", 1)) {
							d.Current = d.Maximum;
							PlaySoundEffect("Sounds\\Retro\\heal");
						}
					}
					break;
				case 2:
					upgrade = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetUpgrade("MoonMinerJetpackRefill");
					Flying f = player.GetComponent<Flying>();
					if (f.Percent < 1.0f) {
						if (upgrade.TryConsume("moonminer", 1)) {
							f.Current = f.Maximum;
							PlaySoundEffect("Sounds\\Retro\\heal");
						}
					}
					break;
				case 3:
					upgrade = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetUpgrade("MoonMinerAirRefill");
					Breathing b = player.GetComponent<Breathing>();
					if (b.Percent < 1.0f) {
						if (upgrade.TryConsume("moonminer", 1)) {
							b.Current = b.Maximum;
							PlaySoundEffect("Sounds\\Retro\\heal");
						}
					}
					break;
			}
		}
		
		/// <summary>
		/// _touchLocations holds live touches accepted during play, keyed by id; _mainTouchId is
		/// the touch steering the stick, or -1 for none.
		/// </summary>
		List<int> _touchCaptures = new List<int>();
		Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
		Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
		Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();
		int _mainTouchId = -1;
		
		protected override void OnTouchBegin(int id, Vector2 position) {
			base.OnTouchBegin(id, position);
			
			// Buttons and touch tracking are skipped while paused, complete, or when the upgrade
			// HUD took this touch.
			if (!IsPaused
				&& !IsComplete
				&& !UpgradeHudHandledInput) {
					
				for (int i = 0; i < 4; i++) {
					Vector2 r = position - powerupIcons[i].Position;
					// A hit is within 40 px of a button center (squared 1600).
					if (r.LengthSquared() < 40*40) {
						usePowerup(i);
					}
				}
				for (int i = 0; i < 2; i++) {
					Vector2 r = position - buttons[i].Position;
					if (r.LengthSquared() < 40*40) {
						// The flying button works only when flying is enabled, and pressing the
						// already-selected mode does nothing.
						if (i != 1 || player.GetComponent<Flying>().Enabled) {
							int previous = (int)player.GetComponent<TouchpadInput>().Controls;
							if (i != previous) {
								deselectControls(previous);
								selectControls(i);
								player.GetComponent<TouchpadInput>().Controls = (TouchpadInput.ControlMode)i;
								PlaySoundEffect( "Sounds\\click" );
								switch (i) {
									case 0:
										ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("DisintigrationMode");
										break;
									case 1:
										ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("JetPackMode");
										break;
								}
							}
						}
					}
				}
				
				_touchBegins[id] = position;
				_touchLocations[id] = position;
				
				// A touch becomes the stick only if it is the only tracked touch, so a second
				// finger never takes over the stick.
				if (_touchLocations.Count == 1)
				{
					_mainTouchId = id;
				}
			}
			
			// Reset after every begin, so a HUD claim blocks only the one event it was set for.
			UpgradeHudHandledInput = false;
		}
		
		protected override void OnTouchMove(int id, Vector2 position) {
			base.OnTouchMove(id, position);
			
			if (!IsPaused
				&& !IsComplete
				&& !UpgradeHudHandledInput)
			{
				// Only touches that began during play are tracked; others are ignored.
				if (_touchLocations.ContainsKey(id))
				{
					_touchLocations[id] = position;
				}
			}
			
			UpgradeHudHandledInput = false;
		}
		
		protected override void OnTouchEnd(int id, Vector2 position) {
			base.OnTouchEnd(id, position);
			
			// Removal happens even while paused so ended touches never stay tracked; after the
			// stick touch ends, a new stick touch needs a begin with no other finger tracked.
			if (_touchLocations.ContainsKey(id))
			{
				_touchLocations.Remove(id);
			}
			
			if (_mainTouchId == id)
			{
				_mainTouchId = -1;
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
		
		/// <summary>
		/// Moves a new text sprite from start to end over 0.4 s with the Snake progress curve and
		/// removes it when the animation completes.
		/// </summary>
		public void AnimateText( string text, Color color, Vector2 start, Vector2 end) {
	        TextSprite ts = new TextSprite(font);
	        ts.Text = text;
	        ts.Color = color;
	        ForegroundLayer.SpriteManager.Root.Children.Add(ts);
	
	        var a = new FloatFromToAnimation(ClockManager)
	        {
	            From = 0,
	            To = 1,
	            Duration = 0.4,
	            ProgressTransform = ProgressTransforms.Snake,
	            Apply = (v) =>
	            {
	                ts.Position = Vector2.Lerp(start, end, v);
	            }
	        };
	        a.Complete += (s, e) =>
	        {
	        	ForegroundLayer.SpriteManager.Root.Children.Remove(ts);
	        };
	        
	        a.Start();
		}
		
		protected override void OnUpdate( MiveNix.Core.GameEngineTime time )
		{
			base.OnUpdate( time );
			
			// Storage is updated every frame, even while paused or complete.
			storage.Update(time);
			
			if (!IsPaused && !IsComplete)
			{
				// First unpaused frame: the curtain is dropped and "LevelStart" is sent once.
				if (curtain != null) {
					ForegroundLayer.SpriteManager.Root.Children.Remove(curtain);
					curtain = null;
					
					ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("LevelStart");
				}
				_elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;
				
				Vector2 stickCoord = Vector2.Zero;
				// Only a main touch in the play area below the HUD steers; the stick is the unit
				// vector from the player's screen position toward the finger, otherwise zero.
				if (_mainTouchId != -1
					&& _touchLocations[_mainTouchId].Y > 320) {
					joyloc = GetPlayerScreenPosition();
					stickCoord = ( _touchLocations[_mainTouchId] - joyloc );
					stickCoord.Normalize();
				}
				
			    // Steps are capped at 0.03 s, so a 0.05 s frame still advances the simulation by
			    // only 0.03 s.
			    float deltaTime = MathHelper.Min(0.03f, (float)time.ElapsedGameTime.TotalSeconds);
				player.GetComponent<TouchpadInput>().HandleInput(deltaTime, stickCoord);
				
				InventoryFull = false;
				// InventoryFull is cleared first so this update can set it; Synchronize runs after
				// the room update and before the health check.
				room.Notify("update", deltaTime);
				componentManager.Synchronize();
				
				// Ends the game when Health is gone or dead; the return also skips the HUD refresh
				// and per-frame touch clearing for that frame.
				if (!player.HasComponent<Health>() || player.GetComponent<Health>().IsDead) {
					EndGame();
					return;
				}
				
				fuelLevels[0].Progress = player.GetComponent<Health>().Percent;
				fuelLevels[1].Progress = player.GetComponent<Digging>().Percent;
				
				Flying f = player.GetComponent<Flying>();
				if (f.Enabled)
				{
					fuelLevels[2].Progress = f.Percent;
					// Green channel goes from 0 to 165 (65*255/100 in integer math) with jetpack
					// power: power 1 gives (255,165,0), power 0 pure red.
					fuelLevels[2].Color = new Color(255, (int)MathHelper.Lerp( 0, 65*255/100, f.Power ), 0  );
				}
				fuelLevels[3].Progress = player.GetComponent<Breathing>().Percent;
				fuelLevels[4].Progress = player.GetComponent<Inventory>().Percent;
				
				
				for (int i = 0; i < 4; i++) {
					if (fuelLevels[i].Progress <= 0) {
						// Empty gauges make their warning pulse with cos(5t), a cycle of about
						// 1.26 s.
						emptyText[i].Color = Color.White*(float)Math.Cos(_elapsedTime*5);
					} else {
						emptyText[i].Color = Color.Transparent;
					}
				}
				
				// Low jetpack power (0.5 or below) overrides the fuel warning with a solid red
				// "Heat"; otherwise the label goes back to "Empty".
				if (f.Power <= 0.5) {
					emptyText[2].Text = "Heat";
					emptyText[2].Color = Color.Red;
				} else {
					if (fuelLevels[2].Progress <= 0) {
						emptyText[2].Text = "Empty";
						emptyText[2].Color = Color.White*(float)Math.Cos(_elapsedTime*5);
					} else {
						emptyText[2].Color = Color.Transparent;
					}
				}

				// Inventory warns when full by blinking, and shows solid white when this frame's
				// update flagged InventoryFull.
				if (fuelLevels[4].Progress >= 1) {
					emptyText[4].Color = Color.White*(float)Math.Cos(_elapsedTime*5);
				} else {
					if (InventoryFull) {
						emptyText[4].Color = Color.White;
					} else {
						emptyText[4].Color = Color.Transparent;
					}
				}
			
			
				// Discover stuff
				ItemGrid grid = room.GetComponent<ItemGrid>();
				Vector2 playerPos = player.GetComponent<Physical>().Position;
				// Leaving the doorway sends "LeftShip"; re-entering counts only when on the
				// ground, sends "AtShip" and zeroes the icon timers so feedback starts at once.
				if (playerInDoor && !doorway.Contains( new Point((int)playerPos.X, (int)playerPos.Y ) )) {
					playerInDoor = false;
					ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("LeftShip");
				} else if (!playerInDoor && player.GetComponent<Mobile>().OnGround && doorway.Contains( new Point((int)playerPos.X, (int)playerPos.Y ) )) {
					playerInDoor = true;
					ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("AtShip");
					for (int i = 0; i < 5; i++)
						timeTillIcon[i] = 0;
				} else if ((player.GetComponent<Physical>().Position - new Vector2(doorway.Center.X, doorway.Center.Y)).LengthSquared() > (128*128)) {
					ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("AwayFromShip");
				}
				
				// Docked: inventory drains at Capacity/5 per second, so a full load empties in
				// about 5 s; with Capacity 10 and a 0.03 s step, 0.06 is removed.
				if (playerInDoor) {
					float value = player.GetComponent<Inventory>().Value;
					bool restored = false;
					// value is read before this frame's reduction, so cashing continues while
					// anything remains.
					if (value > 0) {
						if (timeTillIcon[4] <= 0) {
							timeTillIcon[4] += 0.5f;
							AnimateText("-", fuelLevels[4].Color, fuelLevels[4].Position + new Vector2(40, 20),
								GetPlayerScreenPosition());
						} else {
							timeTillIcon[4] -= deltaTime;
						}
						
						if (DeepestGem > 0)
						{
							MoonMinerStats.SetDepthReturned(TaptitudeGame, DeepestGem - 736);
							DeepestGem = 0;
						}
						
						// el is the amount ReduceBy returns; storage.Score gains only whole-number
						// steps of internalScore, for example 2.97 plus 0.06 gives 3.03 and adds
						// 1.
						float el = player.GetComponent<Inventory>().ReduceBy(player.GetComponent<Inventory>().Capacity/5*deltaTime);
						long scoredBefore = (long)internalScore;
						internalScore += el;
						storage.Score += (long)internalScore - scoredBefore;
						storage.IsDirty = true;
						
						MoonMinerStats.SetMineScore(TaptitudeGame, storage.Score);
						
						// From here on only a fifth of the cashed value counts toward upgrades and
						// coins. Coins get a quarter of that fifth. For example, 0.06 removed
						// becomes 0.012, then 0.003 coins; fractions carry over between frames, so
						// small per-frame amounts add up to coins.
						el /= 5;
						if (pendingUpgrade == null) {
							// A new target upgrade is chosen from the current inventory value:
							// value/5 with a 20% chance, otherwise value/10.
							pendingUpgrade = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomUpgrade(
								MathUtil.RandomBool(0.2f) ? (int)(value/5) : (int)(value/10), 1);
						}
						payoff += el;
						coinFraction += el/4;
						BonusCoins += (int)coinFraction;
						coinFraction -= (int)coinFraction;
						// Once payoff reaches the upgrade's cost, the loot appears at the player
						// and is collected immediately; the leftover carries over and a new target
						// is picked next frame.
						if (payoff >= pendingUpgrade.UnitCost) {
							payoff -= pendingUpgrade.UnitCost;
							UpgradeLoot c = new UpgradeLoot(this, pendingUpgrade, null, GetPlayerScreenPosition());
							ForegroundLayer.SpriteManager.Root.Children.Add(c.Sprite);
							c.Collect();
							pendingUpgrade = null;
						}
					}
					
					// Air, energy and fuel refill at Maximum/5 per second while below 99.9%;
					// restored is set only on frames that spawn a "+", so the heal sound plays at
					// most about every 0.5 s per gauge.
					if (player.GetComponent<Breathing>().Percent < 0.999f) {
						player.GetComponent<Breathing>().Current += player.GetComponent<Breathing>().Maximum/5*deltaTime;
						if (timeTillIcon[3] <= 0) {
							timeTillIcon[3] += 0.5f;
							AnimateText("+", fuelLevels[3].Color, GetPlayerScreenPosition(),
								fuelLevels[3].Position + new Vector2(40, 20));
							restored = true;
						} else {
							timeTillIcon[3] -= deltaTime;
						}
					}
					if (player.GetComponent<Digging>().Percent < 0.999f) {
						player.GetComponent<Digging>().Current += player.GetComponent<Digging>().Maximum/5*deltaTime;
						if (timeTillIcon[1] <= 0) {
							timeTillIcon[1] += 0.5f;
							AnimateText("+", fuelLevels[1].Color, GetPlayerScreenPosition(),
								fuelLevels[1].Position + new Vector2(40, 20));
							restored = true;
						} else {
							timeTillIcon[1] -= deltaTime;
						}
					}
					if (player.GetComponent<Flying>().Percent < 0.999f && player.GetComponent<Flying>().Enabled) {
						player.GetComponent<Flying>().Current += player.GetComponent<Flying>().Maximum/5*deltaTime;
						if (timeTillIcon[2] <= 0) {
							timeTillIcon[2] += 0.5f;
							AnimateText("+", fuelLevels[2].Color, GetPlayerScreenPosition(),
								fuelLevels[2].Position + new Vector2(40, 20));
							restored = true;
						} else {
							timeTillIcon[2] -= deltaTime;
						}
					}
					if (restored) {
						PlaySoundEffect("Sounds\\Retro\\heal");
					}
				}
				
				
				// Score only ever rises, to the rounded internal total.
				int score = (int)Math.Round(internalScore);
				if (Score < score)
					Score = score;

				Point? pos = grid.GetTile(playerPos);

				// Each tile row below row 22 costs a tenth of a tile of light. At y 1600:
				// floor(50) - 22 = 28 rows, so range 160 px gives 5 - 2.8 = 2.2 tiles and radius
				// 3, clamped to 1..15.
				int offset = (int)Math.Max(0, Math.Floor(player.GetComponent<Physical>().Position.Y/32f) - 22);
				float lightlevel = player.GetComponent<LightSource>().Range/32f - offset/10f;
				int radius = Math.Max(Math.Min(15, (int)Math.Ceiling(lightlevel)), 1);
				
				if (radius > 0) {
					// Columns wrap horizontally across TileWidth, and rows outside the grid are
					// skipped.
					for (int x = pos.Value.X-radius; x < pos.Value.X + radius+1; x++) {
						for (int y = pos.Value.Y-radius; y <= pos.Value.Y + radius; y++) {
							int realx = x;
							if (y >= 0 && y < grid.LevelHeight) {
								if (realx < 0)
									realx += grid.TileWidth;
								if (realx >= grid.TileWidth)
									realx -= grid.TileWidth;
								
								Entity e = grid[realx, y];
								
								if (e != null) {
									// Head Lamp Computation
									Lightable l = e.GetComponent<Lightable>();
									if (l != null) {
										// Brightness falls linearly with squared tile distance
										// over lightlevel squared, with a floor of 0.2; one tile
										// away at lightlevel 2.2 gives 1 - 1/4.84, about 0.79.
										float next = (pos.Value.X-x)*(pos.Value.X-x) + (pos.Value.Y-y)*(pos.Value.Y-y);
										float red = MathHelper.Clamp( next/(lightlevel*lightlevel), 0, 1 );
										float brightness = MathHelper.Lerp(1, 0, red);
										if (0.2f < brightness)
											l.Light = brightness;
										else
											l.Light = 0.2f;
										
										// Any lit tile holding treasure sends "GemFound".
										if (brightness > 0 && e.HasComponent<HasTreasure>()) {
											ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("GemFound");
										}
									}
								}
							}
						}
					}
				}
			}
			else if (IsComplete) {
				// After completion, five random particles are scattered over the 480x800 screen
				// each frame.
				for (int i = 0; i < 5; i++) {
					AddParticle( ForegroundLayer, MathUtil.RandomVector2( Vector2.Zero, new Vector2( 480, 800 ) ), Theme.ParticleColor );
				}
			}
			
			
			// Once at least 1000 ms have passed, the draw count becomes the FPS text when that
			// sprite exists, and both counters restart.
			this.time += time.ElapsedGameTime.TotalMilliseconds;
			if (this.time >= 1000)
			{
				if (fpsSprite != null)
				{
					fpsSprite.Text = frames + " FPS";
				}
				frames = 0;
				this.time = 0;
			}
			
			// Touch begin and end positions are buffers that last only for this frame.
			_touchBegins.Clear();
			_touchEnds.Clear();
		}
		
		public void ResetLight() {
			Vector2 playerPos = player.GetComponent<Physical>().Position;
			ItemGrid grid = room.GetComponent<ItemGrid>();
			Point? pos = grid.GetTile(playerPos);

			// 15 matches the largest radius OnUpdate can light, so every tile it may have
			// brightened returns to the 0.2 floor.
			int radius = 15;
			for (int x = pos.Value.X-radius; x <= pos.Value.X + radius; x++) {
				for (int y = pos.Value.Y-radius; y <= pos.Value.Y + radius; y++) {
					int realx = x;
					if (y >= 0 && y < grid.LevelHeight) {
						if (realx < 0)
							realx += grid.TileWidth;
						if (realx >= grid.TileWidth)
							realx -= grid.TileWidth;
						
						Entity e = grid[realx, y];
						
						if (e != null) {
							Lightable l = e.GetComponent<Lightable>();
							if (l != null) {
								l.Light = 0.2f;
							}
						}
					}
				}
			}
		}

		
		public void TutorialNotification(string notification) {
			// Forwards the name unchanged to the tutorial service.
			ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent(notification);
		}
		
		
		protected override void OnDeactivated()
		{
			// The save is flushed before base deactivation; the pre-render registration from
			// OnActivated is removed afterwards.
			storage.FlushStorage();
			
			base.OnDeactivated();
			
			TaptitudeGame.SpacialManager.UnregisterPreRenderScreen( this );
		}
		
		public override void OnPhoneDeactivated()
		{
			// Flushes the save, then drops all touch state so touches still active at suspension
			// do not stay tracked or keep steering.
			storage.FlushStorage();
			
			base.OnPhoneDeactivated();
			
			_touchBegins.Clear();
			_touchEnds.Clear();
			_mainTouchId = -1;
			_touchCaptures.Clear();
			_touchLocations.Clear();
		}
	}
}
