/*
 * Runs a dungeon game engine (GameWrapper) as a Taptitude level screen and connects it to the
 * shared upgrade, stats, sound and storage services. LoadLevel creates the engine and registers
 * this screen as its upgrade handler and scoreboard. LoadData then loads saved state, and the
 * engine's content is loaded only in the completion callback; IsCustomAsyncLoadComplete waits for
 * that callback. ResetUpgrades turns enabled upgrades into the engine's two action slots and its
 * equipment dictionary. OnUpdate passes time and the tracked touch to the engine and ends the
 * level once a requested save has flushed. Save also refreshes a pinned tile image, and
 * ShowSummonUI returns a menu choice through a callback that fires at most once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System.IO;
using SelsaVik;
using SelsaVik.Actions;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Upgrades;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix.Layout;
using MiveNix.Storage;
using Taptitude.Descriptors;
using Taptitude.Storage;
using Item = SelsaVik.Objects.Item;
using Sprite = SelsaVik.Sprite;

namespace Taptitude.Screens
{
	/// <summary>
	/// The same instance serves the engine as upgrade handler, scoreboard and sound player, and
	/// serves the storage system as the data context it loads into and saves from.
	/// </summary>
	public class VelraRiaScreen : TaptitudeGameScreen, IInventoryHandler, IScoreboardHandler, SelsaVik.UI.ISoundPlayer, IDataContext
	{
		/// <summary>
		/// Null until LoadLevel runs; most members dereference it without a check, so they must not
		/// be called before LoadLevel.
		/// </summary>
		private GameWrapper gameEngine;
		private SummonMonsterSelector summonMonsterSelector;
		/// <summary>
		/// Set only inside the LoadAsync completion callback; IsCustomAsyncLoadComplete stays false
		/// until then.
		/// </summary>
		private bool _fLoaded;

		/// <summary>
		/// Recomputed at the end of every ResetUpgrades from the "VelraRiaPersonalPin" upgrade;
		/// UpdateTile uses it to choose between the rendered two-sided tile and the simple icon
		/// tile.
		/// </summary>
		private bool personalizePin = false;

		public VelraRiaScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			// The HUD's own inventory is off; equipment upgrades reach the engine through the
			// dictionary that ResetUpgrades passes to UpdateInventory.
			UpgradeHud.IsInventoryEnabled = false;

			UpgradeHud.Orientation = Orientation.Horizontal;
			UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
			// A top margin of 716 puts the upgrade row below the engine's play area, which
			// LoadData sets to y 224 through 656 (224 + 432).
			UpgradeHud.Margin = new Thickness(58, 716, 0, 0);

			// Created before the engine exists; its content is loaded later, in the LoadData
			// callback, once the engine has loaded its own.
			summonMonsterSelector = new SummonMonsterSelector(this);

			// Every later LoadAsync, FlushAsync and Update call goes through this named storage
			// system.
			_storage = ServiceCache<Taptitude.Storage.CloudStorageManager>.Get(TaptitudeGame).GetStorageSystem(Taptitude.Storage.CloudStorageManager.VelraRiaStorageName);
		}

		public override string GetBackgroundImageAsset()
		{
			return null;
		}

		protected override void ShowPauseMenu(bool fUpgradePage)
		{
			// While the engine's in-game menu is open, a pause request only closes that menu, so
			// the screen's pause menu opens on a later request.
			if (gameEngine.UserInterface.InMenu)
			{
				gameEngine.UserInterface.CloseMenu();
			}
			else
			{
				base.ShowPauseMenu(fUpgradePage);
			}
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			// A new engine is built on each LoadLevel and given the current equipment dictionary,
			// which is empty unless ResetUpgrades has already filled it.
			gameEngine = new GameWrapper();
			gameEngine.UpdateInventory(gameInventory);

			gameEngine.InventorySelected += () => OnInventorySelected();
			gameEngine.UpgradeHandler = this;
			gameEngine.Scoreboard = this;
			// The engine and its handlers must exist before loading starts, because Load forwards
			// the saved XML to gameEngine and the callback configures the engine further.
			LoadData();

			// The UI overlay layer is added before the engine layer; UILayer is also the target
			// for the completion particles in OnUpdate.
			UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

			GameEngineLayer = new VelraRiaLayer(this, CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters), gameEngine);
			AddLayer(GameEngineLayer);
		}

		public void PlaySound(string effect, float volume)
		{
			// Engine sound requests go to the shared SoundManager with no play flags, at the
			// volume the engine supplies.
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(effect, SoundEffectPlayFlags.None, volume);
		}

		private void LoadData()
		{
			// Engine content is loaded only after storage reports completion. The play area
			// rectangle (24, 224, 432, 432) spans x 24 to 456 and y 224 to 656.
			_storage.LoadAsync(this, () =>
			{
				_fLoaded = true;
				// Setting _fLoaded before loading content means IsCustomAsyncLoadComplete can
				// report true as soon as this callback has begun.
				gameEngine.LoadContent(Content, ScreenManager.Game.GraphicsDevice, new Rectangle(24, 224, 432, 432));

				gameEngine.SoundFXPlayer.Player = this;

				summonMonsterSelector.LoadContent(Content, gameEngine);
			});
		}

		/// <summary>
		/// Loads the application state from disk
		/// </summary>
		/// <param name="root">The root xml node that we should load data from</param>
		public void Load(XElement root)
		{
			gameEngine.Load(root);
		}

		/// <summary>
		/// Saves the application state to disk
		/// </summary>
		/// <param name="root">The root xml node to save data to</param>
		public void Save(XElement root)
		{
			// Engine state is written first; the tile refresh follows unless updateTile has been
			// cleared around a flush.
			gameEngine.Save(root);

			if (updateTile)
			{
				UpdateTile();
			}
		}

		/// <summary>
		/// True by default; OnPhoneDeactivated and OnPhoneClosing clear it only for the duration of
		/// their FlushAsync call, so Save skips the tile refresh if it runs inside that call.
		/// </summary>
		private bool updateTile = true;

		public void UpdateTile()
		{
			// Both branches act only when the task manager supports tile icons and a tile for this
			// level's URI already exists, so tiles are refreshed here but never created.
			PlatformServices platformServices = ServiceCache<PlatformServices>.Get(TaptitudeGame);
			// The same relative URI, keyed by the level ID, is built again in FinalizeTile to find
			// the same tile.
			Uri uri = new Uri("/taptitude?LevelId=" + LevelDescriptor.ID, UriKind.Relative);

			// The personalised path starts an asynchronous chain: WriteFront, then WriteBack, then
			// FinalizeTile, each step started from the previous file write's callback.
			if (personalizePin)
			{
				if (platformServices != null && platformServices.TaskManager != null && platformServices.TaskManager.SupportsTileIcons && platformServices.TaskManager.TileIconExists(uri))
				{
					CreateTile();
				}
			}
			else
			{
				if (platformServices != null && platformServices.TaskManager != null && platformServices.TaskManager.SupportsTileIcons && platformServices.TaskManager.TileIconExists(uri))
				{
					Texture2D pinTile = CreateOldTile();

					// The composited render target is encoded as PNG into memory, and the stream
					// is handed to WriteFile.
					MemoryStream frontTileStream = new MemoryStream();
					pinTile.SaveAsPng(frontTileStream, pinTile.Width, pinTile.Height);

					// This is the same front-image path that WriteFront writes, so either branch
					// overwrites the same file.
					String iconPath = "Shared\\\\ShellContent\\\\" + LevelDescriptor.ID + ".png";

					IStorageManager storageManager = ServiceCache<IStorageManager>.Get(this.TaptitudeGame);
					// The tile is pointed at the image only inside the write callback, after the
					// file write finishes; the StorageResult is not inspected.
					storageManager.WriteFile(iconPath, frontTileStream, true, (StorageResult result) =>
						{
							// No back image is set on this path, and the title comes from the
							// level's name.
							TileData tileData = new TileData()
							{
								BackgroundImagePath = iconPath,
								Title = LevelDescriptor.Name,
							};
							platformServices.TaskManager.UpdateTileIcon(uri, tileData);
						});
				}
			}
		}

		/// <summary>
		/// Draws the level icon, scaled to 80x80 at (61, 76), over the pin background and returns
		/// the result as a texture the same size as the background.
		/// </summary>
		protected Texture2D CreateOldTile()
		{
			Texture2D icon = TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + LevelDescriptor.ID);
			Texture2D back = TaptitudeGame.Content.Load<Texture2D>("Icons\\PinIconBackground");
			GraphicsDevice device = back.GraphicsDevice;

			// Sizing the target from the background texture makes the output match the
			// background's dimensions exactly.
			RenderTarget2D tile = new RenderTarget2D(device, back.Width, back.Height);
			device.SetRenderTarget(tile);

			using (SpriteBatch sprites = new SpriteBatch(device))
			{
				sprites.Begin();
				sprites.Draw(back, Vector2.Zero, Color.White);
				sprites.Draw(icon, new Rectangle(61, 76, 80, 80), Color.White);
				sprites.End();
			}

			// Rendering switches back to the back buffer before returning; otherwise later screen
			// drawing would land in the tile texture.
			device.SetRenderTarget(null);

			return tile;
		}

		protected void CreateTile()
		{
			WriteFront();
		}

		/// <summary>
		/// Renders the 200x200 front face: the pin background stretched to fill it, the player's
		/// first sprite frame doubled in size, and a centred caption, then saves it as PNG and
		/// chains to WriteBack.
		/// </summary>
		protected void WriteFront()
		{
			RenderTarget2D front = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, 200, 200);
			Texture2D pinTile = Content.Load<Texture2D>("Icons\\PinIconBackground");
			Texture2D playerSprite = gameEngine.Player.DefaultSprite.Texture;
			// Source rectangle: the top-left 32x48 cell of the player's sprite texture.
			Rectangle dir = new Rectangle(0, 0, 32, 48);
			SpriteFont font = Content.Load<SpriteFont>("Fonts\\nes_large");
			SpriteBatch sprites = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
			
			ScreenManager.Game.GraphicsDevice.SetRenderTarget(front);
			ScreenManager.Game.GraphicsDevice.Clear(Color.Black);
			sprites.Begin();

			sprites.Draw(pinTile, new Rectangle(0, 0, 200, 200), Color.White);

			// 64x96 is the 32x48 frame at twice its size; x 68 centres it, because 68 + 32 = 100,
			// half of 200.
			sprites.Draw(playerSprite, new Rectangle(68, 64, 64, 96), dir, Color.White);

			Vector2 size = font.MeasureString("VelraRia");
			// Horizontal centring: x = 100 - width / 2. A caption 120 px wide starts at x 40.
			sprites.DrawString(font, "VelraRia", new Vector2(100 - size.X / 2, 184), Color.White);

			sprites.End();

			ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);

			MemoryStream str = new MemoryStream();
			front.SaveAsPng(str, front.Width, front.Height);

			string iconPath = "Shared\\\\ShellContent\\\\" + LevelDescriptor.ID + ".png";

			IStorageManager storageManager = ServiceCache<IStorageManager>.Get(this.TaptitudeGame);
			// The back face is rendered only after the front file write completes, so the two
			// files are produced in order.
			storageManager.WriteFile(iconPath, str, true, (StorageResult result) =>
			{
				WriteBack();
			});
		}

		/// <summary>
		/// Renders the tile's back face: a menu box frame, three centred text lines, the player
		/// sprite, HP, SP and XP bars, then the dungeon rank and floor. It saves the result as a
		/// separate PNG and chains to FinalizeTile.
		/// </summary>
		protected void WriteBack()
		{
			RenderTarget2D back = new RenderTarget2D(ScreenManager.Game.GraphicsDevice, 200, 200);
			Texture2D whitePixel = Content.Load<Texture2D>("bit");
			Texture2D hpbarTex = Content.Load<Texture2D>("Sprites/ProgressBar");
			SpriteFont medfont = Content.Load<SpriteFont>("Fonts\\nes_large");
			SpriteFont smallfont = Content.Load<SpriteFont>("Fonts\\nes_small");
			Texture2D playerSprite = gameEngine.Player.DefaultSprite.Texture;
			Rectangle dir = new Rectangle(0, 0, 32, 48);
			SpriteBatch sprites = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
			
			ScreenManager.Game.GraphicsDevice.SetRenderTarget(back);
			ScreenManager.Game.GraphicsDevice.Clear(Color.Black);
			sprites.Begin();

			Rectangle drawRect = new Rectangle(0, 0, 200, 200);
			SelsaVik.UI.MenuBox.Draw(0, sprites, drawRect, Color.White, Color.Black);

			// nextY is a vertical cursor measured from the top of drawRect; each text line
			// advances it by the line's measured height.
			float nextY = 20;
			Vector2 size;
			String text;

			text = "VelraRia";
			size = medfont.MeasureString(text);
			sprites.DrawString(medfont, text, new Vector2(drawRect.Left + drawRect.Width / 2 - size.X / 2, drawRect.Top + nextY), Color.White);
			nextY += size.Y;
			text = "Level " + gameEngine.Player.Statistics.Level;
			size = smallfont.MeasureString(text);
			sprites.DrawString(smallfont, text, new Vector2(drawRect.Left + drawRect.Width / 2 - size.X / 2, drawRect.Top + nextY), Color.LimeGreen);
			nextY += size.Y;
			text = "Adventurer";
			size = smallfont.MeasureString(text);
			sprites.DrawString(smallfont, text, new Vector2(drawRect.Left + drawRect.Width / 2 - size.X / 2, drawRect.Top + nextY), Color.LimeGreen);
			nextY += size.Y;

			// The sprite is drawn unscaled at (32, 64) on the left side of the tile.
			Vector2 spriteLocation = new Vector2(drawRect.Left + 16 + 16, drawRect.Top + 16 + 48);
			sprites.Draw(playerSprite, spriteLocation, dir, Color.White);
			// barLocation.X = 0 + 100 - 48 = 52. The bar pieces begin at X + 32 = 84: a 6 px left
			// cap (84 to 90), a 52 px middle stretched from a 20 px source strip (90 to 142), and
			// a 6 px right cap (142 to 148).
			Vector2 barLocation = new Vector2(drawRect.Left + drawRect.Width / 2 - 48, drawRect.Top + nextY);

			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 32, (int)barLocation.Y, 6, 32), new Rectangle(0, 0, 6, 32), Color.White);
			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y, 52, 32), new Rectangle(6, 0, 20, 32), Color.White);
			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 90, (int)barLocation.Y, 6, 32), new Rectangle(26, 0, 6, 32), Color.White);
			// A full 52 px dark track is drawn first, and the fill drawn over it is 52 * frac
			// wide, truncated by the int cast. For example, 30 of 40 HP gives frac 0.75 and a 39
			// px fill.
			sprites.Draw(whitePixel, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y + 14, 52, 4), null, Color.DarkRed);
			float frac = (float)gameEngine.Player.Statistics.HitPoints.Current / (float)gameEngine.Player.Statistics.HitPoints.Max;
			sprites.Draw(whitePixel, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y + 14, (int)(52 * frac), 4), null, new Color(255, 96, 96));

			// Bars are stepped 16 px apart; their 4 px coloured strips sit at Y + 14, so the
			// strips are also 16 px apart.
			nextY += 16;

			barLocation = new Vector2(drawRect.Left + drawRect.Width / 2 - 48, drawRect.Top + nextY);

			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 32, (int)barLocation.Y, 6, 32), new Rectangle(0, 0, 6, 32), Color.White);
			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y, 52, 32), new Rectangle(6, 0, 20, 32), Color.White);
			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 90, (int)barLocation.Y, 6, 32), new Rectangle(26, 0, 6, 32), Color.White);
			sprites.Draw(whitePixel, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y + 14, 52, 4), null, Color.DarkBlue);
			// The same track-then-fill layout, with skill points drawn in blue.
			frac = (float)gameEngine.Player.Statistics.SkillPoints.Current / (float)gameEngine.Player.Statistics.SkillPoints.Max;
			sprites.Draw(whitePixel, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y + 14, (int)(52 * frac), 4), null, Color.CornflowerBlue);

			nextY += 16;

			barLocation = new Vector2(drawRect.Left + drawRect.Width / 2 - 48, drawRect.Top + nextY);

			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 32, (int)barLocation.Y, 6, 32), new Rectangle(0, 0, 6, 32), Color.White);
			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y, 52, 32), new Rectangle(6, 0, 20, 32), Color.White);
			sprites.Draw(hpbarTex, new Rectangle((int)barLocation.X + 90, (int)barLocation.Y, 6, 32), new Rectangle(26, 0, 6, 32), Color.White);
			sprites.Draw(whitePixel, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y + 14, 52, 4), null, Color.DarkGreen);
			// The same layout again, with experience points drawn in green.
			frac = (float)gameEngine.Player.Statistics.ExperiencePoints.Current / (float)gameEngine.Player.Statistics.ExperiencePoints.Max;
			sprites.Draw(whitePixel, new Rectangle((int)barLocation.X + 38, (int)barLocation.Y + 14, (int)(52 * frac), 4), null, Color.LightGreen);

			// A 64 px gap separates the last bar from the dungeon text.
			nextY += 64;

			text = "Dungeon " + gameEngine.DungeonRank;
			size = medfont.MeasureString(text);
			sprites.DrawString(medfont, text, new Vector2(drawRect.Left + drawRect.Width / 2 - size.X / 2, drawRect.Top + nextY), Color.White);
			nextY += size.Y;
			// Depth is shown plus one, so depth 0 reads "Floor 1".
			text = "Floor " + (gameEngine.Player.Level.Depth + 1);
			size = medfont.MeasureString(text);
			sprites.DrawString(medfont, text, new Vector2(drawRect.Left + drawRect.Width / 2 - size.X / 2, drawRect.Top + nextY), Color.White);
			nextY += size.Y;

			sprites.End();

			ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);

			MemoryStream str = new MemoryStream();
			back.SaveAsPng(str, back.Width, back.Height);

			// The back image gets its own "_back" file, so it never overwrites the front image.
			string iconPath = "Shared\\\\ShellContent\\\\" + LevelDescriptor.ID + "_back.png";

			IStorageManager storageManager = ServiceCache<IStorageManager>.Get(this.TaptitudeGame);
			storageManager.WriteFile(iconPath, str, true, (StorageResult result) =>
			{
				FinalizeTile();
			});
		}

		/// <summary>
		/// Checks again that the tile still exists, then points it at both images. The title is
		/// empty because the caption is already drawn into the front image.
		/// </summary>
		protected void FinalizeTile()
		{
			PlatformServices platformServices = ServiceCache<PlatformServices>.Get(TaptitudeGame);
			Uri uri = new Uri("/taptitude?LevelId=" + LevelDescriptor.ID, UriKind.Relative);

			if (platformServices != null && platformServices.TaskManager != null && platformServices.TaskManager.SupportsTileIcons && platformServices.TaskManager.TileIconExists(uri))
			{
				String iconPath = "Shared\\\\ShellContent\\\\" + LevelDescriptor.ID + ".png";
				String iconBackPath = "Shared\\\\ShellContent\\\\" + LevelDescriptor.ID + "_back.png";

				TileData tileData = new TileData()
				{
					BackgroundImagePath = iconPath,
					BackBackgroundImagePath = iconBackPath,
					Title = "",
				};
				platformServices.TaskManager.UpdateTileIcon(uri, tileData);
			}
		}

		public override bool IsCustomAsyncLoadComplete
		{
			get
			{
				// Loading counts as finished only when the base screen is done and the storage
				// callback in LoadData has run.
				return base.IsCustomAsyncLoadComplete && _fLoaded;
			}
		}

		public override void OnLoadComplete()
		{
			base.OnLoadComplete();

			IsScoreEnabled = false;

			ScoreSprite.Position = ScoreSprite.Position;
		}

		/// <summary>
		/// Handed as a delegate to every potion and scroll handler. It consumes one unit from the
		/// "velraria" upgrade state and then rebuilds both action slots through ResetUpgrades, so
		/// the new handlers carry the updated quantity. It returns TryConsume's result.
		/// </summary>
		bool consumeItem(string upgradeName)
		{
			UpgradeInventoryService upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			Upgrade upgrade = upgrades.GetUpgrade(upgradeName);
			bool ret = upgrade.TryConsume("velraria", 1);
			ResetUpgrades(upgrades);
			return ret;
		}

		/// <summary>
		/// Slot 1 gets the first enabled spell in the fixed order of the checks below, and slot 2
		/// gets the first enabled potion or scroll; a slot with no match is set to null. For
		/// example, with SpellFireBolt and SpellHeal both enabled, slot 1 becomes "F.Bolt".
		/// </summary>
		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			if (EnabledUpgrades.ContainsKey("SpellAcidBolt"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellAcidBolt"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				// Each action icon is a sprite covering the whole upgrade icon texture.
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(1, new SpellActionHandler("A.Bolt", icon, 3,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Acid)));
			}
			else if (EnabledUpgrades.ContainsKey("SpellFireBolt"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellFireBolt"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(1, new SpellActionHandler("F.Bolt", icon, 3,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Fire)));
			}
			else if (EnabledUpgrades.ContainsKey("SpellIceBolt"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellIceBolt"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(1, new SpellActionHandler("I.Bolt", icon, 3,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Ice)));
			}
			else if (EnabledUpgrades.ContainsKey("SpellLightningBolt"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellLightningBolt"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(1, new SpellActionHandler("L.Bolt", icon, 3,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Lightning)));
			}
			else if (EnabledUpgrades.ContainsKey("SpellHeal"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellHeal"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(1, new SpellActionHandler("Heal", icon, 5,
					new RestoreHealthActionFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("SpellShield"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellShield"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(1, new SpellActionHandler("Shield", icon, 5,
					new ShieldBuffFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("SpellHaste"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellHaste"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(1, new SpellActionHandler("Haste", icon, 5,
					new HasteBuffFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("SpellSummonMonster"))
			{
				Upgrade upgrade = EnabledUpgrades["SpellSummonMonster"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				// Summoning shares the screen's single selector, which was given the engine in
				// LoadData.
				gameEngine.SetAction(1, new SpellActionHandler("Summon", icon, 6,
					new SummonMonsterFactory(summonMonsterSelector)));
			}
			else
			{
				gameEngine.SetAction(1, null);
			}


			if (EnabledUpgrades.ContainsKey("ItemHealthElixir"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemHealthElixir"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				// The quantity is read once, when the handler is created; consumeItem refreshes it
				// by rebuilding the handlers.
				gameEngine.SetAction(2, new PotionActionHandler("Heal", icon, "ItemHealthElixir", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new RestoreHealthActionFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("ItemManaElixir"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemManaElixir"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new PotionActionHandler("Mana", icon, "ItemManaElixir", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new RestoreManaActionFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("ItemAcidBoltScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemAcidBoltScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				// Scrolls reuse the spell effect factories but go through ScrollActionHandler,
				// which carries a quantity and the consume delegate.
				gameEngine.SetAction(2, new ScrollActionHandler("A.Bolt", icon, "ItemAcidBoltScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Acid)));
			}
			else if (EnabledUpgrades.ContainsKey("ItemFireBoltScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemFireBoltScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new ScrollActionHandler("F.Bolt", icon, "ItemFireBoltScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Fire)));
			}
			else if (EnabledUpgrades.ContainsKey("ItemIceBoltScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemIceBoltScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new ScrollActionHandler("I.Bolt", icon, "ItemIceBoltScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Ice)));
			}
			else if (EnabledUpgrades.ContainsKey("ItemLightningBoltScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemLightningBoltScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new ScrollActionHandler("L.Bolt", icon, "ItemLightningBoltScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new SpellAttackFactory(SelsaVik.Damage.DamageType.Lightning)));
			}
			else if (EnabledUpgrades.ContainsKey("ItemHealScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemHealScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new ScrollActionHandler("Heal", icon, "ItemHealScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new RestoreHealthActionFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("ItemShieldScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemShieldScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new ScrollActionHandler("Shield", icon, "ItemShieldScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new ShieldBuffFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("ItemHasteScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemHasteScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new ScrollActionHandler("Haste", icon, "ItemHasteScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new HasteBuffFactory()));
			}
			else if (EnabledUpgrades.ContainsKey("ItemSummonMonsterScroll"))
			{
				Upgrade upgrade = EnabledUpgrades["ItemSummonMonsterScroll"];
				Texture2D iconTex = Content.Load<Texture2D>(upgrade.IconPath);
				Sprite icon = new Sprite(iconTex, new Rectangle(0, 0, iconTex.Width, iconTex.Height));
				gameEngine.SetAction(2, new ScrollActionHandler("Summon", icon, "ItemSummonMonsterScroll", upgrade.GetUpgradeState("velraria").Quantity, consumeItem,
					new SummonMonsterFactory(summonMonsterSelector)));
			}
			else
			{
				gameEngine.SetAction(2, null);
			}

			// The equipment dictionary is rebuilt from scratch, keyed by slot name. Dictionary.Add
			// throws if a key is already present, so this relies on at most one enabled upgrade
			// per slot. Upgrade names not listed below, such as spells and items, add nothing.
			gameInventory.Clear();
			foreach(String upgrade in EnabledUpgrades.Keys)
			{
				switch (upgrade)
				{
					case "ArmorNone":
						gameInventory.Add("armor", new Item(Item.ItemType.ArmorNone, gameEngine));
						break;
					case "ArmorCloth":
						gameInventory.Add("armor", new Item(Item.ItemType.ArmorCloth, gameEngine));
						break;
					case "ArmorRobe":
						gameInventory.Add("armor", new Item(Item.ItemType.ArmorRobe, gameEngine));
						break;
					case "ArmorLeather":
						gameInventory.Add("armor", new Item(Item.ItemType.ArmorLeather, gameEngine));
						break;
					case "ArmorChain":
						gameInventory.Add("armor", new Item(Item.ItemType.ArmorChain, gameEngine));
						break;
					case "ArmorPlate":
						gameInventory.Add("armor", new Item(Item.ItemType.ArmorPlate, gameEngine));
						break;
					case "HatFeatheredCap":
						gameInventory.Add("hat", new Item(Item.ItemType.HatFeatheredCap, gameEngine));
						break;
					case "HatHelmet":
						gameInventory.Add("hat", new Item(Item.ItemType.HatHelmet, gameEngine));
						break;
					case "HatHornedHelmet":
						gameInventory.Add("hat", new Item(Item.ItemType.HatHornedHelmet, gameEngine));
						break;
					case "HatBandana":
						gameInventory.Add("hat", new Item(Item.ItemType.HatBandana, gameEngine));
						break;
					case "HatCrown":
						gameInventory.Add("hat", new Item(Item.ItemType.HatCrown, gameEngine));
						break;
					case "HatWizard":
						gameInventory.Add("hat", new Item(Item.ItemType.HatWizard, gameEngine));
						break;
					case "HairBalding":
						gameInventory.Add("hair", new Item(Item.ItemType.HairBalding, gameEngine));
						break;
					case "HairFull":
						gameInventory.Add("hair", new Item(Item.ItemType.HairFull, gameEngine));
						break;
					case "HairDyeBlack":
						gameInventory.Add("hairDye", new Item(Item.ItemType.DyeBlack, gameEngine));
						break;
					case "HairDyeWhite":
						gameInventory.Add("hairDye", new Item(Item.ItemType.DyeWhite, gameEngine));
						break;
					case "HairDyeBrown":
						gameInventory.Add("hairDye", new Item(Item.ItemType.DyeBrown, gameEngine));
						break;
					case "HairDyeDarkRed":
						gameInventory.Add("hairDye", new Item(Item.ItemType.DyeDarkRed, gameEngine));
						break;
					case "HairDyePurple":
						gameInventory.Add("hairDye", new Item(Item.ItemType.DyePurple, gameEngine));
						break;
					case "FaceSkullMask":
						gameInventory.Add("face", new Item(Item.ItemType.FaceSkullMask, gameEngine));
						break;
					case "FaceGlasses":
						gameInventory.Add("face", new Item(Item.ItemType.FaceGlasses, gameEngine));
						break;
					case "FaceEyePatch":
						gameInventory.Add("face", new Item(Item.ItemType.FaceEyePatch, gameEngine));
						break;
					case "NeckAmuletStrength":
						gameInventory.Add("neck", new Item(Item.ItemType.NeckAmuletStrength, gameEngine));
						break;
					case "NeckAmuletIntellect":
						gameInventory.Add("neck", new Item(Item.ItemType.NeckAmuletIntellect, gameEngine));
						break;
					case "NeckAmuletVitality":
						gameInventory.Add("neck", new Item(Item.ItemType.NeckAmuletVitality, gameEngine));
						break;
					case "NeckCapeSpeed":
						gameInventory.Add("neck", new Item(Item.ItemType.NeckCapeSpeed, gameEngine));
						break;
					case "NeckCapeProtection":
						gameInventory.Add("neck", new Item(Item.ItemType.NeckCapeProtection, gameEngine));
						break;
					case "RHandSword":
						gameInventory.Add("rightHand", new Item(Item.ItemType.ItemSword, gameEngine));
						break;
					case "RHandDagger":
						gameInventory.Add("rightHand", new Item(Item.ItemType.ItemDagger, gameEngine));
						break;
					case "RHandStaff":
						gameInventory.Add("rightHand", new Item(Item.ItemType.ItemStaff, gameEngine));
						break;
					case "LHandShield":
						gameInventory.Add("leftHand", new Item(Item.ItemType.ItemShield, gameEngine));
						break;
					// The left-hand dagger uses the same ItemDagger item type as the right-hand
					// one. Only the slot key tells them apart.
					case "LHandDagger":
						gameInventory.Add("leftHand", new Item(Item.ItemType.ItemDagger, gameEngine));
						break;
					case "LHandOrb":
						gameInventory.Add("leftHand", new Item(Item.ItemType.ItemOrb, gameEngine));
						break;
				}
			}

			if (gameEngine != null)
				gameEngine.UpdateInventory(gameInventory);

			// Read by UpdateTile on the next Save to pick the tile style.
			personalizePin = EnabledUpgrades.ContainsKey("VelraRiaPersonalPin");
		}

		/// <summary>
		/// This one dictionary is passed to the engine in LoadLevel and again after each
		/// ResetUpgrades.
		/// </summary>
		Dictionary<String, SelsaVik.Objects.Item> gameInventory = new Dictionary<string,SelsaVik.Objects.Item>();
		/// <summary>
		/// One Random instance is shared by every loot roll on this screen.
		/// </summary>
		private Random random = new Random();


		/// <summary>
		/// Awards one random potion or scroll and returns it as an Unknown-type item showing the
		/// upgrade's icon. If the chosen group yields no upgrade, it returns null.
		/// </summary>
		public SelsaVik.Objects.Item GetConsumable(int coinValue)
		{
			UpgradeInventoryService upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

			// Next(0, 2) returns 0 or 1, so potions and scrolls are equally likely.
			UpgradeGroup group = (random.Next(0, 2) == 0) ? VelraRiaUpgrades.Potions : VelraRiaUpgrades.Scrolls;
			Upgrade upgrade = group.GetRandom(random);

			if (upgrade == null) return null;

			CollectUpgradeReward(upgrade, 1);

			return new SelsaVik.Objects.Item(SelsaVik.Objects.Item.ItemType.Unknown, Content.Load<Texture2D>(upgrade.IconPath), 
				1, gameEngine);
		}

		/// <summary>
		/// Makes up to 100 random draws looking for an upgrade not yet purchased on any level, and
		/// awards the first one found. If all 100 draws fail, it returns a coin item worth
		/// coinValue.
		/// </summary>
		public SelsaVik.Objects.Item GetUpgrade(int coinValue)
		{
			UpgradeInventoryService upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

			for (int i = 0; i < 100; i++)
			{
				Upgrade upgrade = VelraRiaUpgrades.Upgrades.GetRandom(random);
				// The upgrade is looked up again by SerializeName so that the purchase check uses
				// the inventory service's own upgrade object.
				upgrade = upgrades.GetUpgrade(upgrade.SerializeName);
				if (upgrade != null && !upgrade.IsUpgradePurchasedForAnyLevel)
				{
					CollectUpgradeReward(upgrade, 1);

					return new SelsaVik.Objects.Item(getItemTypeFromUpgrade(upgrade),
						Content.Load<Texture2D>(upgrade.IconPath), 1, gameEngine);
				}
			}
			
			return new SelsaVik.Objects.Item(SelsaVik.Objects.Item.ItemType.Coin, coinValue, gameEngine);
		}

		/// <summary>
		/// Awards the named upgrade. An unknown name yields a coin item worth 1 instead.
		/// </summary>
		public SelsaVik.Objects.Item GetUpgrade(string serializeName)
		{
			UpgradeInventoryService upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			Upgrade upgrade = upgrades.GetUpgrade(serializeName);
			if (upgrade == null)
			{
				return new SelsaVik.Objects.Item(SelsaVik.Objects.Item.ItemType.Coin, 1, gameEngine);
			}

			CollectUpgradeReward(upgrade, 1);

			return new SelsaVik.Objects.Item(getItemTypeFromUpgrade(upgrade),
				Content.Load<Texture2D>(upgrade.IconPath), 1, gameEngine);
		}

		/// <summary>
		/// Only the two elixirs map to concrete potion types; every other upgrade becomes Unknown.
		/// </summary>
		private SelsaVik.Objects.Item.ItemType getItemTypeFromUpgrade(Upgrade upgrade)
		{
			switch (upgrade.SerializeName)
			{
				case "ItemHealthElixir":
					return SelsaVik.Objects.Item.ItemType.PotionHealth;
				case "ItemManaElixir":
					return SelsaVik.Objects.Item.ItemType.PotionMana;
				default:
					return SelsaVik.Objects.Item.ItemType.Unknown;
			}
		}

		public void IncreaseScore(SelsaVik.Score.Type score, double amount)
		{
			// The enum member's name is used as the stat key, and amount is added to that stat's
			// current value.
			ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue(score.ToString(), amount);
		}

		public void SetTotalScore(SelsaVik.Score.Type score, double amount)
		{
			// Unlike IncreaseScore, this keeps the stored value unless the new amount is better.
			ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter(score.ToString(), amount);
		}

		private void UpgradeUnlockCallback(String upgradeId)
		{
			UpgradeInventoryService upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			Upgrade upgrade = upgrades.GetUpgrade(upgradeId);
			upgrade.TryAward(1);
		}

		/// <summary>
		/// Loot counts only while the level is running: coin 1, dollar 5, dollar stack 25, diamond
		/// 100, and upgrades are awarded. While the level runs, OnUpdate also assigns BonusCoins
		/// from the engine's collected-coin count each frame.
		/// </summary>
		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);

			if (!IsComplete)
			{
				if (loot is CoinLoot)
				{
					++BonusCoins;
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

			// Registering as a pre-render screen makes OnPreRender call the engine layer's PreDraw
			// each frame while the screen is active.
			TaptitudeGame.SpacialManager.RegisterPreRenderScreen(this);
		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();

			TaptitudeGame.SpacialManager.UnregisterPreRenderScreen(this);

			if (gameEngine != null)
			{
				// The engine is disposed here, but LoadLevel is what creates a new one.
				gameEngine.Dispose();
			}

			// updateTile is forced to true so that the Save run by this flush also refreshes the
			// tile.
			updateTile = true;
			_storage.FlushAsync(this);
		}

		public override void OnPhoneDeactivated()
		{
			base.OnPhoneDeactivated();

			// The tile refresh is suppressed only for the duration of this flush call, and the
			// flag is restored as soon as the call returns.
			updateTile = false;
			_storage.FlushAsync(this);
			updateTile = true;
		}

		public override void OnPhoneClosing()
		{
			base.OnPhoneClosing();
			
			// The same suppression as OnPhoneDeactivated, applied when the app is closing.
			updateTile = false;
			_storage.FlushAsync(this);
			updateTile = true;
		}

		public override void OnPreRender(GameEngineTime time)
		{
			// Guarded because the layer exists only after LoadLevel.
			if (GameEngineLayer != null)
				GameEngineLayer.PreDraw(time);
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);

			// The engine is advanced only once it has a player, while the level is not complete
			// and not paused; storage still updates every frame below.
			if (gameEngine.Player != null)
			{
				if (!IsComplete)
				{
					if (!IsPaused)
					{
						Matrix screenMatrix = ScreenManager.DrawingContext.ViewportMatrix;

						Matrix extraTransform = Matrix.Identity;
						// When the 720p adjustment is active, input is shifted 26.5 px down
						// through an extra transform passed alongside the viewport matrix.
						if (ScreenManager.Game.SpacialManager.Hack720pEnabled)
						{
							extraTransform = Matrix.CreateTranslation(new Vector3(0, 26.5f, 0));
						}

						// touchLocation is null when no finger is tracked, so the engine sees "no
						// touch".
						gameEngine.Update((float)time.ElapsedGameTime.TotalSeconds, touchLocation, ServiceCache<IInputManager>.Get(TaptitudeGame).Gestures, ref screenMatrix, ref extraTransform);
					}

					BonusCoins = gameEngine.CollectedCoins;

					// Engine changes mark storage dirty. If the engine wants to quit, the flush
					// starts now instead of waiting for the storage system's own schedule.
					if (gameEngine.IsDirty)
					{
						_storage.IsDirty = true;

						if (gameEngine.QuitOnceSaved)
						{
							_storage.FlushAsync(this);
						}
					}
				}
				else
				{
					// After completion, one particle per frame is spawned at a random point in the
					// 480x800 screen area on the UI layer.
					AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
				}
			}
			_storage.Update(time, this);

			// A clean storage state means everything is saved, so the engine's dirty flag is
			// cleared. A pending quit completes the level only at this point, after its save has
			// landed.
			if (!_storage.IsDirty)
			{
				gameEngine.IsDirty = false;
				if (gameEngine.QuitOnceSaved)
				{
					OnLevelComplete();
				}
			}
		}

		public override void UpdateScore()
		{
			// The score is the engine's monster kill count, or 0 before a player exists.
			Score = (gameEngine.Player != null) ? gameEngine.MonstersKilled : 0;
		}

		/// <summary>
		/// -1 means no finger is tracked. Only the first finger down is followed, and later fingers
		/// are ignored until it lifts.
		/// </summary>
		int _touchID = -1;
		Vector2? touchLocation = null;

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			// A touch that starts while the game is paused or complete is never tracked.
			if (!IsPaused && !IsComplete && _touchID == -1)
			{
				_touchID = id;
				touchLocation = position;
			}
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);

			if (!IsPaused && !IsComplete && id == _touchID)
			{
				touchLocation = position;
			}
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);

			// Release is handled even while paused, so a finger lifted during a pause still clears
			// tracking.
			if (_touchID == id)
			{
				_touchID = -1;
				touchLocation = null;
			}
		}

		private ScreenLayer UILayer
		{
			get;
			set;
		}

		private VelraRiaLayer GameEngineLayer
		{
			get;
			set;
		}

		#region IDataContext - Files:

		private StorageSystem _storage;


		#endregion

		#region Zoom UI

		/// <summary>
		/// One-shot result handler. It is invoked with the chosen option by the Summon button or
		/// with null on exit, then cleared, so it fires at most once per ShowSummonUI.
		/// </summary>
		private Action<SummonOption> _summonCallback;

		public void ShowSummonUI(List<SummonCategory> categories, Action<SummonOption> callback)
		{
			_summonCallback = callback;

			// The game is paused before the zoom UI is built, so the engine stops updating while
			// the menu is open.
			IsPaused = true;
			OnPaused();
			BeginShowZoomUI();

			Page mainPage = new Page(OverlayLayer, "Summon");

			Group gDescription = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);
			TextFlowItem tDescription = TaptitudeGame.ZoomUiBuilder.BuildDescription(OverlayLayer, new string[] { "Choose a creature to summon.  It will follow and fight for you." });
			gDescription.AddItem(tDescription);
			mainPage.AddGroup(gDescription);

			Group gCategories = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);
			mainPage.AddGroup(gCategories);

			foreach (SummonCategory category in categories)
			{
				// Copying the loop variables gives each closure below its own category and option.
				SummonCategory category2 = category;

				SuperSubpageButton bCategory = new SuperSubpageButton(OverlayLayer, category2.Text, TaptitudeGame.ZoomUIFont)
				{
					Icon = category2.Icon,
				};
				gCategories.AddItem(bCategory);

				Page categoryPage = new Page(OverlayLayer, category2.Text);

				Group gCategoryOptions = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);
				categoryPage.AddGroup(gCategoryOptions);

				bool categoryAnyAvailable = false;

				foreach (SummonOption option in category2.Options)
				{
					SummonOption option2 = option;

					SuperSubpageButton bOption = new SuperSubpageButton(OverlayLayer, option2.Text, TaptitudeGame.ZoomUIFont)
					{
						Icon = option2.Icon,
					};
					gCategoryOptions.AddItem(bOption);

					// Affordability is computed once, when the menu is built, and captured for the
					// Summon page.
					bool fCanAfford = option2.ResourceRequirement.CanAfford();
					if (!fCanAfford)
					{
						bOption.TextColor = Color.Red;
					}
					else
					{
						categoryAnyAvailable = true;
					}

					// The option's detail page is built each time the option is pressed and
					// assigned as its subpage.
					bOption.Pressed += (s2, e2) =>
					{
						Page monsterPage = new Page(OverlayLayer, option2.Text);

						Group gResourceRequirements = TaptitudeGame.ZoomUiBuilder.BuildResourceRequirementGroup(OverlayLayer, option2.ResourceRequirement);
						gResourceRequirements.Text = "Resource Requirements";
						monsterPage.AddGroup(gResourceRequirements);

						Group gMonsterOptions = new Group(OverlayLayer, TaptitudeGame.ZoomUIFont);
						monsterPage.AddGroup(gMonsterOptions);

						// The Summon button appears only for options that were affordable when the
						// menu was built; other options show an explanation instead.
						if (fCanAfford)
						{
							SuperSubpageButton bSummon = new SuperSubpageButton(OverlayLayer, "Summon", TaptitudeGame.ZoomUIFont)
							{
								Icon = option2.Icon,
								HideArrow = true,
							};
							gMonsterOptions.AddItem(bSummon);
							bSummon.Pressed += (s3, e3) =>
							{
								// The null check means a second press after a successful summon
								// does nothing.
								if (_summonCallback != null)
								{
									_summonCallback(option2);
									_summonCallback = null;
									mainPage.ZoomUI.Close();
								}
							};
						}
						else
						{
							TextFlowItem notAvailable = TaptitudeGame.ZoomUiBuilder.BuildDescription(OverlayLayer, new string[] { "You do not have the necessary resources to summon this monster.", "Resources can be crafted in Craftitude." });
							gMonsterOptions.AddItem(notAvailable);
						}

						bOption.SubPage = monsterPage;
					};
				}

				bCategory.SubPage = categoryPage;

				// A category is shown in red when none of its options is affordable, which
				// includes a category with no options.
				if (!categoryAnyAvailable)
				{
					bCategory.TextColor = Color.Red;
				}
			}

			ZoomUI.PushPage(mainPage);

			FinishShowZoomUI();
		}

		protected override void OnZoomUIExit(object sender, EventArgs e)
		{
			base.OnZoomUIExit(sender, e);

			// Leaving without choosing passes null, so the receiver must handle a null option.
			// After a summon the callback is already cleared, so it is not called a second time.
			if (_summonCallback != null)
			{
				_summonCallback(null);
				_summonCallback = null;
			}
		}

		#endregion
	}
}
