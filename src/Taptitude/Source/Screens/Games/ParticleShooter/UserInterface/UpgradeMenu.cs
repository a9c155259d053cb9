/*
 * Builds the paged menus of the ship-shooter minigame. These are the sector and warp page, the
 * ship and squadron modification pages, the game-over continue page, and the shop, paint, rename,
 * evolution and code-entry pages beneath them. Every page is built on the screen's overlay layer
 * with one shared font and reaches the screen's zoom UI either by an explicit PushPage or by being
 * assigned as a button's SubPage when that button is pressed. Many pages refill their groups in
 * NavigatedTo handlers, so values read from screen.Storage are current again each time a purchase
 * pops back to them. Anything with a price goes through createPurchaseButton and an
 * allowPurchasePage overload, which builds a requirement page with BuildResourceRequirementGroup
 * and runs the caller's callback once the cost is paid or confirmed. Stored Bits double as the
 * cost system's experience through the delegates wired up in the constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Layout;
using Taptitude.Upgrades;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Screens;
using Taptitude.Screens.Games.ParticleShooter;
using XNAEngine.PixelArt;
using Taptitude.Descriptors;


namespace Taptitude.Source.Screens.Games.ParticleShooter.UserInterface
{
	/// <summary>
	/// The class keeps only the shared screen, layer, font, icons and cost factory as fields; every
	/// create method returns a new Page, so a page can be rebuilt as often as a button is pressed
	/// without stale items carrying over.
	/// </summary>
	public class UpgradeMenu
	{
		/// <summary>
		/// Level cap for weapon strength, shield strength and shield regeneration; progress bars
		/// for those systems divide the stored level by this value, so level 15 fills the bar.
		/// </summary>
		const int maxLevel = 15;
		/// <summary>
		/// Level cap for energy regeneration, absorption strength and absorption radius. It is also
		/// used as the ten-percent-per-level multiplier in the displayed percentages, so level 4 of
		/// any system shows 100 + 4 * 10 = 140%.
		/// </summary>
		const int maxCappedLevel = 10;
		
		/// <summary>
		/// Loads every icon once up front and wires the experience interface before the cost
		/// factory is created, because the factory receives that interface and the costs it builds
		/// rely on it.
		/// </summary>
		public UpgradeMenu(ParticleShooterScreen screen)
		{
			this.screen = screen;
			this.layer = screen.OverlayLayer;
			this.font = screen.TaptitudeGame.ZoomUIFont;
			this.bitIcon = new Frame(screen.Content.Load<Texture2D>(@"Images\ParticleShooter\pixel"));
			// The small bit icon uses the same pixel texture as bitIcon but with its own source
			// rectangle and origin; it is the one shown next to bit counts and absorption rows.
			this.smallBitIcon = new Frame(
				screen.Content.Load<Texture2D>(@"Images\ParticleShooter\pixel"),
				new Rectangle(-8, -8, 32, 32),
				new Vector2(8, 8),
				SpriteEffects.None);
			this.coinIcon = new Frame(screen.Content.Load<Texture2D>(@"Icons\coin"));
			this.creditIcon = new Frame(screen.Content.Load<Texture2D>(@"Icons\credit"));

			// Cost objects that carry this interface read and spend experience through the two
			// delegates below, which point at the stored Bits count; a cost of 300 experience
			// therefore removes 300 Bits from storage.
			ExperienceInterface = new BitShipResourceRequirement.ExperienceInterface();

			ExperienceInterface.ConsumeExperience = (exp) => {				
				screen.Storage.Bits -= exp;
			};

			ExperienceInterface.GetExperience = () => {
				return screen.Storage.Bits;
			};
			
			// The factory gets the same interface, so every cost it returns draws on stored Bits
			// for its experience part.
			costFactory = new BitShipCostFactory(screen.TaptitudeGame, ExperienceInterface);
		}
		
		/// <summary>
		/// Doubles the rate and truncates to an integer percentage: 0.5 shows "Assimilation Rate:
		/// 100%", 0.25 shows 50%, and 0.999 shows 199%.
		/// </summary>
		protected string describeStability(float rate)
		{
			string desc = "Assimilation Rate: " + (int)(rate * 200) + "%";
			
			return desc;
		}
		
		/// <summary>
		/// Scales the rate by 100 without rounding and appends the float's own string form, so 0.25
		/// yields "Regeneration Factor: 25%".
		/// </summary>
		protected string describeHealingFactor(float rate)
		{
			string desc = "Regeneration Factor: ";
			desc += (rate * 100) + "%";
			return desc;
		}
		
		/// <summary>
		/// The three public entry points each build a fresh top-level page and push it onto the
		/// screen's zoom UI; nothing is cached between calls.
		/// </summary>
		public void ShowHyperspace()
		{
			Page page = createSectorPage();
			screen.ZoomUI.PushPage(page);
		}
		
		public void ShowUpgrades()
		{
			Page page = createUpgradePage();
			screen.ZoomUI.PushPage(page);
		}
		
		public void ShowContinue()
		{
			Page page = createContinuePage();
			screen.ZoomUI.PushPage(page);
		}
		
		/// <summary>
		/// Lists every stored ship whose Alive flag is true; pressing one of these buttons selects
		/// that ship and continues at no cost (see createContinueLiveShipButton).
		/// </summary>
		protected Page createContinueNewShipPage()
		{
			var nextPage = new Page(layer, "Next Ship");
			var listGroup = new Group(layer, font) { Text="Reserve Ships" };
			SuperSubpageButton shipButton;
			foreach (int i in screen.Storage.Ships.Keys)
			{
				if (screen.Storage.Ships[i].Alive == true)
				{
					shipButton = createContinueLiveShipButton(i);
					listGroup.AddItem(shipButton);
				}
			}
			
			nextPage.AddGroup(listGroup);
			return nextPage;
		}
		
		/// <summary>
		/// Lists every stored ship whose Alive flag is false; each entry is a priced repair button
		/// built by createContinueDeadShipButton.
		/// </summary>
		protected Page createContinueDeadShipPage()
		{
			var nextPage = new Page(layer, "Repair Destroyed Ship");
			var listGroup = new Group(layer, font) { Text="Destroyed Ships" };
			BitShipUpgradeButton shipButton;
			foreach (int i in screen.Storage.Ships.Keys)
			{
				if (screen.Storage.Ships[i].Alive == false)
				{
					shipButton = createContinueDeadShipButton(i);
					listGroup.AddItem(shipButton);
				}
			}
			
			nextPage.AddGroup(listGroup);
			return nextPage;
		}
		
		/// <summary>
		/// Counts living and destroyed ships first, because those counts decide which continue
		/// options appear and what their value lines say; "End Game" is always added last.
		/// </summary>
		protected Page createContinuePage()
		{
			var Page = new Page(layer, "Game Over");
			var optsGroup = new Group(layer, font);
			int numAlive = 0;
			int numDead = 0;
			foreach (int i in screen.Storage.Ships.Keys)
			{
				if (screen.Storage.Ships[i].Alive)
				{ numAlive++; } else { numDead++; }
			}

				// The reserve-ship list is built only when the button is pressed, so it reflects
				// storage at that moment rather than when the game-over page was made.
				if (numAlive > 0)
				{
					SuperSubpageButton aliveBtn = new SuperSubpageButton(layer, "Continue with Reserve Ship", font);
					aliveBtn.SetValue1(numAlive + " ships available");
					aliveBtn.SetValue2("Free to Continue");
					aliveBtn.Pressed += (object s, EventArgs e) =>
					{
						aliveBtn.SubPage = createContinueNewShipPage();
					};
					optsGroup.AddItem(aliveBtn);
				}
				else if (screen.Storage.Ships.Count == 1)
				{
					var desc = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] {
						"Purchase additional ships for free continues, every game."
					});
					optsGroup.AddItem(desc);
				}

				// Repair is offered whenever at least one ship is destroyed, independently of the
				// reserve option above, so both buttons can appear together.
				if (numDead > 0)
				{
					SuperSubpageButton aliveBtn = new SuperSubpageButton(layer, "Continue by Repairing Ship", font);
					aliveBtn.SetValue1(numDead + " ships available");
					aliveBtn.SetValue2("Spend Resources to Continue");
					aliveBtn.Pressed += (object s, EventArgs e) =>
					{
						aliveBtn.SubPage = createContinueDeadShipPage();
					};
					optsGroup.AddItem(aliveBtn);
				}
			
				{
					// Closing the whole zoom UI ends the menu without continuing; no ship state is
					// changed.
					SuperSubpageButton endButton = new SuperSubpageButton(layer, "End Game", font) { HideArrow=true };
					endButton.Pressed += (object s, EventArgs e) =>
					{
						Page.ZoomUI.Close();
					};
					optsGroup.AddItem(endButton);

			Page.AddGroup(optsGroup);
			return Page;
				}
		}
		
		/// <summary>
		/// The three groups are added to the page empty and in a fixed order, then filled by the
		/// NavigatedTo handler, so the layout order stays the same however often the page is
		/// revisited.
		/// </summary>
		protected Page createSectorPage()
		{
			var page = new Page(layer, "Bit Ship");
			var doneGroup = new Group(layer, font);
			page.AddGroup(doneGroup);
			
			var upgradeGroup = new Group(layer, font);

			SuperSubpageButton upgrade = new SuperSubpageButton(layer, "Configure Bit Ship", font) { HideArrow=true, IconColor=Color.White, TextColor=Color.White };
			upgrade.Pressed += (object s, EventArgs e) =>
			{
				upgrade.SubPage = createUpgradePage();
			};
			upgradeGroup.AddItem(upgrade);

			page.AddGroup(upgradeGroup);

			var warpGroup = new Group(layer, font);
			page.AddGroup(warpGroup);

			// Everything that depends on the current sector, level or active ship is rebuilt here
			// on each visit, after clearGroup empties the old items.
			page.NavigatedTo += (object s, EventArgs e) => {
				int sector = screen.Sector;
				int level = screen.Level;

				// The configure button's icon is regenerated from the seed stored at key 0, so a
				// change to the active ship shows the next time this page is shown.
				var playerShip = new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[0].Seed);
				playerShip.Rebuild();
				upgrade.Icon = new Frame(playerShip.Texture, new Vector2(playerShip.Texture.Width/2, playerShip.Texture.Height/2), SpriteEffects.FlipVertically);

				clearGroup(doneGroup);
				clearGroup(warpGroup);
				
				// Sector and level are stored zero-based and shown one-based, so sector 1, level 2
				// is labelled "Sector 2-3".
				doneGroup.Text = "Sector " + (sector+1) + "-" + (level+1);
				var doneBtn = new SuperSubpageButton(layer, "Enter Sector " + (sector+1) + "-" + (level+1), font);
				doneBtn.Icon = new Frame(screen.Content.Load<Texture2D>(@"Icons\play"));
				doneBtn.HideArrow = true;
				doneBtn.IconColor = Color.White;
				doneBtn.TextColor = Color.White;
				doneBtn.Pressed += (object s2, EventArgs e2) => {
					page.ZoomUI.Close();
				};
				doneGroup.AddItem(doneBtn);

				// Works out the level after the current one, with three levels per sector; from
				// sector 1, level 2 the next is sector 2, level 0.
				int nSector = sector;
				int nLevel = level + 1;
				if (nLevel == 3) {
					nSector++;
					nLevel = 0;
				}
				// The warp button appears only if that next position is below sector 8 and its
				// flat index (sector * 3 + level) does not exceed MaxSector. For example, with
				// next 2-0 the index is 6, so MaxSector must be at least 6.
				if (nSector < 8 && (nSector * 3 + nLevel <= screen.Storage.MaxSector)) {
					int max = screen.Storage.MaxSector;
					// The target is then moved to the furthest reached position rather than the
					// next one: MaxSector 7 gives sector 7 / 3 = 2 and level 7 - 6 = 1, labelled
					// "Warp to Sector 3-2".
					nSector = screen.Storage.MaxSector / 3;
					nLevel = max - (nSector * 3);
					var cost = costFactory.GetWarpCost(nSector);
					var warpBtn = createPurchaseButton("Warp to Sector " + (nSector + 1) + "-" + (nLevel + 1), cost);
					// Once paid for, the callback only moves the screen to the target sector and
					// level; the player still enters it with the button above.
					allowPurchasePage(warpBtn, "warp", null, () => {
						screen.Sector = nSector;
						screen.Level = nLevel;
					});
					warpGroup.AddItem(warpBtn);
				}
			};

			return page;
		}
		
		/// <summary>
		/// Top-level modification page: a live Bits counter, then entries for the main ships and
		/// the squadron, whose icons, progress and offense are refreshed in NavigatedTo.
		/// </summary>
		protected Page createUpgradePage()
		{
			var upgradePage = new Page(layer, "Bit Ship Modification");
			
			var bitsGroup = new Group(layer, font);
			var bitsButton = new SuperSubpageButton(layer, "", font) { Icon=smallBitIcon, HideArrow=true, IconColor=Color.White, TextColor=Color.White };
			// The value is bound as a function rather than set once, so the displayed Bits count
			// can follow spending made on deeper pages.
			bitsButton.BindValue1(() => "Bits Remaining: " + string.Format("{0:n0}", screen.Storage.Bits));
			bitsGroup.AddItem(bitsButton);
			upgradePage.AddGroup(bitsGroup);

			var blueprintGroup = new Group(layer, font);
			var shapeBtn = new SuperSubpageButton(layer, "Ships", font) { Icon=new Frame(screen.PlayerShip.Ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically), IconColor=Color.White, TextColor=Color.White };
			shapeBtn.Pressed += (object s, EventArgs e) =>
			{
				shapeBtn.SubPage = createShipSubpage();
			};
			blueprintGroup.AddItem(shapeBtn);

			var squadBtn = new SuperSubpageButton(layer, "Squadron Ships", font) { IconColor=Color.White, TextColor=Color.White };
			squadBtn.Pressed += (object s, EventArgs e) =>
			{
				squadBtn.SubPage = createSquadronPage();
			};
			blueprintGroup.AddItem(squadBtn);

			upgradePage.AddGroup(blueprintGroup);

			// Rebuilds the active ship from the seed at key 0 and installs it on the screen before
			// reading its texture and offense, so edits made on subpages show here and in play.
			upgradePage.NavigatedTo += (object s, EventArgs e) => {
				var playerShip = new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[0].Seed);
				playerShip.Rebuild();
				screen.PlayerShip.SetShip(playerShip);
				shapeBtn.Icon = new Frame(screen.PlayerShip.Ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically);
				// The progress bar is the average upgrade level across all five ship slots (see
				// getShipsPercent).
				shapeBtn.ShowProgress(getShipsPercent());
				int offense = calculateOffense(screen.PlayerShip.Ship);
				shapeBtn.SetValue2("Offense: " + offense);

				squadBtn.ShowProgress(getMinisPercent());
				// Sums offense over every living squadron ship; the first living one found also
				// supplies the icon, cropped by 8 pixels on each side.
				bool first = false;
				offense = 0;
				foreach (int i in screen.Storage.Squad.Keys)
				{
					var squadDes = screen.Storage.Squad[i];
					if (squadDes != null && squadDes.Alive == true)
					{
						var squadShip = new PixelSpaceship(screen.PixelScreen, squadDes.Seed);
						squadShip.Rebuild();
						offense += calculateMiniOffense(squadShip);
						if (!first)
						{
							squadBtn.Icon = new Frame(squadShip.Texture, new Rectangle(8, 8, squadShip.Texture.Width-16, squadShip.Texture.Height-16), new Vector2(squadShip.Texture.Width/2 - 8, squadShip.Texture.Height/2 - 8), SpriteEffects.FlipVertically);
							first = true;
						}
					}
				}
				// The offense line is written only when some living squadron ship adds offense;
				// otherwise the line is left untouched.
				if (offense > 0)
				{
		        	squadBtn.SetValue2("Offense: " + offense);
				}
			};
			return upgradePage;
		}


		/// <summary>
		/// Ship list with one active slot and up to four storage slots. The five slots are laid out
		/// as active ship, unlocked reserves, one purchasable unlock, and then locked placeholders.
		/// </summary>
		protected Page createShipSubpage()
		{ 
			const int maxSlots = 5;
			var page = new Page(layer, "Bit Ship");

			var currentGroup = new Group(layer, font) { Text="Active Ship" };
			page.AddGroup(currentGroup);

			var reserveGroup = new Group(layer, font) { Text="Ships In Storage" };
			page.AddGroup(reserveGroup);

			// slot mirrors the buttons by slot index; it is reused across visits and overwritten
			// each time the page is navigated to.
			var slot = new TwoRowSubPageButton[maxSlots];

			page.NavigatedTo += (object s, EventArgs e) => {
				clearGroup(currentGroup);
				// Slot 0 is always the active ship; its bar shows its own average system level
				// rather than the all-ships figure.
				var activeButton = createReserveShipButton(0);
				activeButton.ShowProgress(getSystemsPercent(0)); 
				slot[0] = activeButton;
				currentGroup.AddItem(slot[0]);

				clearGroup(reserveGroup);
				// ReserveSlots counts unlocked storage slots, so the reserve indices run from 1 to
				// ReserveSlots; with ReserveSlots 2 these are slots 1 and 2.
				for(int i=1; i<screen.Storage.ReserveSlots+1; i++)
				{
					var reserveButton = createReserveShipButton(i);
					slot[i] = reserveButton;
					reserveGroup.AddItem(slot[i]);
				}
				
				// Only the slot right after the unlocked ones can be bought. With ReserveSlots 2
				// that is slot 3 at the cost of GetUnlockReserveSlotCost(3), with purchase id
				// "reserve_slot_2".
				if (screen.Storage.ReserveSlots+1 < maxSlots)
				{
					var unlockSlotBtn = createUnlockReserveSlotButton(screen.Storage.ReserveSlots+1);
					slot[screen.Storage.ReserveSlots+1] = unlockSlotBtn;
					allowPurchasePage(unlockSlotBtn, "reserve_slot_" + screen.Storage.ReserveSlots, null, () => {
						screen.Storage.ReserveSlots++;
						screen.Storage.IsDirty = true;
					});
					reserveGroup.AddItem(slot[screen.Storage.ReserveSlots+1]);
				}

				// Every slot beyond the purchasable one gets the same unlock button, recoloured
				// dim red with its arrow hidden and no purchase handler, so it reads as locked.
				// With ReserveSlots 2 only slot 4 is locked.
				for (int i=screen.Storage.ReserveSlots+2; i<maxSlots; i++) {
					slot[i] = createUnlockReserveSlotButton(i);
					slot[i].HideArrow = true;
					slot[i].Text = "Locked Ship Slot";
					slot[i].IconColor = Color.Red * 0.5f;
					slot[i].TextColor = Color.Red * 0.5f;
					reserveGroup.AddItem(slot[i]);
				}
			};

			return page;
		}
		
		/// <summary>
		/// Picks which of the six per-ship levels a generic upgrade page reads and raises; the same
		/// six fields exist on main ships and squadron ships.
		/// </summary>
		protected enum SystemType
		{
			WeaponStrength,
			EnergyRegen,
			ShieldStrength,
			ShieldRegen,
			AbsorbStrength,
			AbsorbRadius,
		}

		/// <summary>
		/// Offers buying 1, 2 or 5 levels of one system of main ship i. The level and the cap are
		/// read once when the page is built, so the prices and choices reflect the state at that
		/// moment.
		/// </summary>
		protected Page createPowerUpgradeSubpage(int i, SystemType powerType)
		{
			var page = new Page(layer, "Upgrade System");
			var upgradeGroup = new Group(layer, font);

			int level = 0;
			int cap = 0;
			// Weapon strength, shield strength and shield regeneration cap at maxLevel (15); the
			// other three cap at maxCappedLevel (10).
			switch (powerType)
			{
				case SystemType.WeaponStrength:
				level = screen.Storage.Ships[i].WeaponStrength;
				cap = maxLevel;
				break;
				case SystemType.EnergyRegen:
				level = screen.Storage.Ships[i].EnergyRegen;
				cap = maxCappedLevel;
				break;
				case SystemType.ShieldStrength:
				level = screen.Storage.Ships[i].ShieldStrength;
				cap = maxLevel;
				break;
				case SystemType.ShieldRegen:
				level = screen.Storage.Ships[i].ShieldRegen;
				cap = maxLevel;
				break;
				case SystemType.AbsorbStrength:
				level = screen.Storage.Ships[i].AbsorbStrength;
				cap = maxCappedLevel;
				break;
				case SystemType.AbsorbRadius:
				level = screen.Storage.Ships[i].AbsorbRadius;
				cap = maxCappedLevel;
				break;
			}

			// The single-level option is added without checking the cap; only the larger steps are
			// limited below.
			var upgCost = costFactory.GetSystemUpgradeCost(level, 1);
			var upgBtn = createPurchaseButton("Upgrade +10%", upgCost);
			upgradeGroup.AddItem(upgBtn);
			// After the level is raised, the callback pops one page; the purchase confirmation
			// also pops one after running the callback, so the user lands back behind the purchase
			// page.
			allowPurchasePage(upgBtn, "system_upgrade_" + powerType.ToString(), null, () => {
				int count = 1;
				switch (powerType)
				{
					case SystemType.WeaponStrength:
					screen.Storage.Ships[i].WeaponStrength += count;
					break;
					case SystemType.EnergyRegen:
					screen.Storage.Ships[i].EnergyRegen += count;
					break;
					case SystemType.ShieldStrength:
					screen.Storage.Ships[i].ShieldStrength += count;
					break;
					case SystemType.ShieldRegen:
					screen.Storage.Ships[i].ShieldRegen += count;
					break;
					case SystemType.AbsorbStrength:
					screen.Storage.Ships[i].AbsorbStrength += count;
					break;
					case SystemType.AbsorbRadius:
					screen.Storage.Ships[i].AbsorbRadius += count;
					break;
				}
				page.ZoomUI.PopPage();
			});
			
			// A step is offered only if it stays within the cap. At level 12 of a cap-15 system
			// the +20% option appears (14 <= 15) but +50% does not (17 > 15); at level 9 of a
			// cap-10 system neither appears.
			if (level+2 <= cap) {
				upgCost = costFactory.GetSystemUpgradeCost(level, 2);
				upgBtn = createPurchaseButton("Upgrade +20%", upgCost);
				upgradeGroup.AddItem(upgBtn);
				allowPurchasePage(upgBtn, "system_upgrade_" + powerType.ToString(), null, () => {
					int count = 2;
					switch (powerType)
					{
						case SystemType.WeaponStrength:
						screen.Storage.Ships[i].WeaponStrength += count;
						break;
						case SystemType.EnergyRegen:
						screen.Storage.Ships[i].EnergyRegen += count;
						break;
						case SystemType.ShieldStrength:
						screen.Storage.Ships[i].ShieldStrength += count;
						break;
						case SystemType.ShieldRegen:
						screen.Storage.Ships[i].ShieldRegen += count;
						break;
						case SystemType.AbsorbStrength:
						screen.Storage.Ships[i].AbsorbStrength += count;
						break;
						case SystemType.AbsorbRadius:
						screen.Storage.Ships[i].AbsorbRadius += count;
						break;
					}
					page.ZoomUI.PopPage();
				});
			}

			// Same rule for five levels: level 10 of a cap-15 system still allows +50% (15 <= 15).
			if (level+5 <= cap) {
				upgCost = costFactory.GetSystemUpgradeCost(level, 5);
				upgBtn = createPurchaseButton("Upgrade +50%", upgCost);
				upgradeGroup.AddItem(upgBtn);
				allowPurchasePage(upgBtn, "system_upgrade_" + powerType.ToString(), null, () => {
					int count = 5;
					switch (powerType)
					{
						case SystemType.WeaponStrength:
						screen.Storage.Ships[i].WeaponStrength += count;
						break;
						case SystemType.EnergyRegen:
						screen.Storage.Ships[i].EnergyRegen += count;
						break;
						case SystemType.ShieldStrength:
						screen.Storage.Ships[i].ShieldStrength += count;
						break;
						case SystemType.ShieldRegen:
						screen.Storage.Ships[i].ShieldRegen += count;
						break;
						case SystemType.AbsorbStrength:
						screen.Storage.Ships[i].AbsorbStrength += count;
						break;
						case SystemType.AbsorbRadius:
						screen.Storage.Ships[i].AbsorbRadius += count;
						break;
					}
					page.ZoomUI.PopPage();
				});
			}
			
			page.AddGroup(upgradeGroup);
			return page;
		}

		/// <summary>
		/// Per-system page for main ship i, listing all six systems with their level as a bar and
		/// percentage, each row buying one level for 10%.
		/// </summary>
		protected Page createPowerSubpage(int i)
		{
			var page = new Page(layer, "Power Systems");
			
			var descGroup = new Group(layer, font);
			var descText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "Power Systems" });
			descGroup.AddItem(descText);
			page.AddGroup(descGroup);

			// The handler clears the group (including the placeholder description) and rebuilds
			// all six rows on every visit, so after a purchase pops back the bars, percentages and
			// next prices reflect the new level.
			page.NavigatedTo += delegate(object s, EventArgs e) {
				clearGroup(descGroup);
					var weaponBtn = new SuperSubpageButton(layer, "Weapon Strength", font) { Icon=new Frame(screen.PixelContent.BulletTexture, new Rectangle(128, 64, 60, 64), new Vector2(32, 28), SpriteEffects.None) };
					// Bar = level / 15 and label = 100 + level * 10: weapon level 3 shows a 0.2
					// bar and "130%".
					weaponBtn.ShowProgress(screen.Storage.Ships[i].WeaponStrength * 1.0f / maxLevel);
					weaponBtn.SetValue1((100 + screen.Storage.Ships[i].WeaponStrength * maxCappedLevel) + "%");
					descGroup.AddItem(weaponBtn);
					// Below the cap the row becomes a purchase button priced from the current
					// level; this overload captures the cost computed here, which stays right
					// because the row is rebuilt after each purchase.
					if (screen.Storage.Ships[i].WeaponStrength < maxLevel)  {
						var cost = costFactory.GetSystemUpgradeCost(screen.Storage.Ships[i].WeaponStrength, 1);
						allowPurchasePage(weaponBtn, cost, "system_upgrade_weapon_strength", "Increase by 10%?", () => {
							screen.Storage.Ships[i].WeaponStrength++;
							screen.Storage.IsDirty = true;
						});
					} else {
						weaponBtn.HideArrow = true;
						weaponBtn.ProgressColor = Color.Gold;
						weaponBtn.SetValue2("At Current Maximum");
					}
					// Energy regeneration both caps and scales its bar at maxCappedLevel, so level
					// 5 gives a half-filled bar and "150%".
					var energyRegenBtn = new SuperSubpageButton(layer, "Energy Regeneration", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\energy")) };
					energyRegenBtn.ShowProgress(screen.Storage.Ships[i].EnergyRegen * 1.0f / maxCappedLevel);
					energyRegenBtn.SetValue1((100 + screen.Storage.Ships[i].EnergyRegen * maxCappedLevel) + "%");
					descGroup.AddItem(energyRegenBtn);
					if (screen.Storage.Ships[i].EnergyRegen < maxCappedLevel)  {
						var cost = costFactory.GetSystemUpgradeCost(screen.Storage.Ships[i].EnergyRegen, 1);
						allowPurchasePage(energyRegenBtn, cost, "system_upgrade_energy_regen", "Increase by 10%?", () => {
							screen.Storage.Ships[i].EnergyRegen++;
							screen.Storage.IsDirty = true;
						});
					} else {
						energyRegenBtn.HideArrow = true;
						energyRegenBtn.ProgressColor = Color.Gold;
						energyRegenBtn.SetValue2("At Current Maximum");
					}
					var shieldStrengthBtn = new SuperSubpageButton(layer, "Shield Strength", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\electron")) };
					shieldStrengthBtn.ShowProgress(screen.Storage.Ships[i].ShieldStrength * 1.0f / maxLevel);
					shieldStrengthBtn.SetValue1((100 + screen.Storage.Ships[i].ShieldStrength * maxCappedLevel) + "%");
					descGroup.AddItem(shieldStrengthBtn);
					if (screen.Storage.Ships[i].ShieldStrength < maxLevel)  {
						var cost = costFactory.GetSystemUpgradeCost(screen.Storage.Ships[i].ShieldStrength, 1);
						allowPurchasePage(shieldStrengthBtn, cost, "system_upgrade_shield_strength", "Increase by 10%?", () => {
							screen.Storage.Ships[i].ShieldStrength++;
							screen.Storage.IsDirty = true;
						});
					} else {
						shieldStrengthBtn.HideArrow = true;
						shieldStrengthBtn.ProgressColor = Color.Gold;
						shieldStrengthBtn.SetValue2("At Current Maximum");
					}
					var shieldRegenBtn = new SuperSubpageButton(layer, "Shield Regeneration", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\energy")) };
					shieldRegenBtn.ShowProgress(screen.Storage.Ships[i].ShieldRegen * 1.0f / maxLevel);
					shieldRegenBtn.SetValue1((100 + screen.Storage.Ships[i].ShieldRegen * maxCappedLevel) + "%");
					descGroup.AddItem(shieldRegenBtn);
					if (screen.Storage.Ships[i].ShieldRegen < maxLevel)  {
						var cost = costFactory.GetSystemUpgradeCost(screen.Storage.Ships[i].ShieldRegen, 1);
						allowPurchasePage(shieldRegenBtn, cost, "system_upgrade_shield_regen", "Increase by 10%?", () => {
							screen.Storage.Ships[i].ShieldRegen++;
							screen.Storage.IsDirty = true;
						});
					} else {
						shieldRegenBtn.HideArrow = true;
						shieldRegenBtn.ProgressColor = Color.Gold;
						shieldRegenBtn.SetValue2("At Current Maximum");
					}
					// The two absorption rows also cap at maxCappedLevel and use the small bit
					// icon.
					var absorbStrengthBtn = new SuperSubpageButton(layer, "Absorbtion Strength", font) { Icon=smallBitIcon };
					absorbStrengthBtn.ShowProgress(screen.Storage.Ships[i].AbsorbStrength * 1.0f / maxCappedLevel);
					absorbStrengthBtn.SetValue1((100 + screen.Storage.Ships[i].AbsorbStrength * maxCappedLevel) + "%");
					descGroup.AddItem(absorbStrengthBtn);
					if (screen.Storage.Ships[i].AbsorbStrength < maxCappedLevel)  {
						var cost = costFactory.GetSystemUpgradeCost(screen.Storage.Ships[i].AbsorbStrength, 1);
						allowPurchasePage(absorbStrengthBtn, cost, "system_upgrade_absorb_strength", "Increase by 10%?", () => {
							screen.Storage.Ships[i].AbsorbStrength++;
							screen.Storage.IsDirty = true;
						});
					} else {
						absorbStrengthBtn.HideArrow = true;
						absorbStrengthBtn.ProgressColor = Color.Gold;
						absorbStrengthBtn.SetValue2("At Current Maximum");
					}
					var absorbRadiusBtn = new SuperSubpageButton(layer, "Absorbtion Radius", font) { Icon=smallBitIcon };
					absorbRadiusBtn.ShowProgress(screen.Storage.Ships[i].AbsorbRadius * 1.0f / maxCappedLevel);
					absorbRadiusBtn.SetValue1((100 + screen.Storage.Ships[i].AbsorbRadius * maxCappedLevel) + "%");
					descGroup.AddItem(absorbRadiusBtn);
					if (screen.Storage.Ships[i].AbsorbRadius < maxCappedLevel)  {
						var cost = costFactory.GetSystemUpgradeCost(screen.Storage.Ships[i].AbsorbRadius, 1);
						allowPurchasePage(absorbRadiusBtn, cost, "system_upgrade_absorb_radius", "Increase by 10%?", () => {
							screen.Storage.Ships[i].AbsorbRadius++;
							screen.Storage.IsDirty = true;
						});
					} else {
						absorbRadiusBtn.HideArrow = true;
						absorbRadiusBtn.ProgressColor = Color.Gold;
						absorbRadiusBtn.SetValue2("At Current Maximum");
					}
			};

			return page;
		}

		/// <summary>
		/// Squadron counterpart of createPowerUpgradeSubpage: same caps and step rules, but it
		/// reads and writes Squad[i], prices through the mini-ship cost schedule, and uses purchase
		/// ids prefixed "system_mini_upgrade_".
		/// </summary>
		protected Page createMiniPowerUpgradeSubpage(int i, SystemType powerType)
		{
			var page = new Page(layer, "Upgrade System");
			var upgradeGroup = new Group(layer, font);
			
			int level = 0;
			int cap = 0;
			switch (powerType)
			{
				case SystemType.WeaponStrength:
				level = screen.Storage.Squad[i].WeaponStrength;
				cap = maxLevel;
				break;
				case SystemType.EnergyRegen:
				level = screen.Storage.Squad[i].EnergyRegen;
				cap = maxCappedLevel;
				break;
				case SystemType.ShieldStrength:
				level = screen.Storage.Squad[i].ShieldStrength;
				cap = maxLevel;
				break;
				case SystemType.ShieldRegen:
				level = screen.Storage.Squad[i].ShieldRegen;
				cap = maxLevel;
				break;
				case SystemType.AbsorbStrength:
				level = screen.Storage.Squad[i].AbsorbStrength;
				cap = maxCappedLevel;
				break;
				case SystemType.AbsorbRadius:
				level = screen.Storage.Squad[i].AbsorbRadius;
				cap = maxCappedLevel;
				break;
			}
			
			// As on the main-ship page, the +10% choice is always present; +20% and +50% depend on
			// level + 2 and level + 5 staying within the cap.
			var upgCost = costFactory.GetMiniSystemUpgradeCost(level, 1);
			var upgBtn = createPurchaseButton("Upgrade +10%", upgCost);
			upgradeGroup.AddItem(upgBtn);
			allowPurchasePage(upgBtn, "system_mini_upgrade_" + powerType.ToString(), null, () => {
				int count = 1;
				switch (powerType)
				{
					case SystemType.WeaponStrength:
					screen.Storage.Squad[i].WeaponStrength += count;
					break;
					case SystemType.EnergyRegen:
					screen.Storage.Squad[i].EnergyRegen += count;
					break;
					case SystemType.ShieldStrength:
					screen.Storage.Squad[i].ShieldStrength += count;
					break;
					case SystemType.ShieldRegen:
					screen.Storage.Squad[i].ShieldRegen += count;
					break;
					case SystemType.AbsorbStrength:
					screen.Storage.Squad[i].AbsorbStrength += count;
					break;
					case SystemType.AbsorbRadius:
					screen.Storage.Squad[i].AbsorbRadius += count;
					break;
				}
				page.ZoomUI.PopPage();
			});
			
			if (level+2 <= cap) {
				upgCost = costFactory.GetMiniSystemUpgradeCost(level, 2);
				upgBtn = createPurchaseButton("Upgrade +20%", upgCost);
				upgradeGroup.AddItem(upgBtn);
				allowPurchasePage(upgBtn, "system_mini_upgrade_" + powerType.ToString(), null, () => {
					int count = 2;
					switch (powerType)
					{
						case SystemType.WeaponStrength:
						screen.Storage.Squad[i].WeaponStrength += count;
						break;
						case SystemType.EnergyRegen:
						screen.Storage.Squad[i].EnergyRegen += count;
						break;
						case SystemType.ShieldStrength:
						screen.Storage.Squad[i].ShieldStrength += count;
						break;
						case SystemType.ShieldRegen:
						screen.Storage.Squad[i].ShieldRegen += count;
						break;
						case SystemType.AbsorbStrength:
						screen.Storage.Squad[i].AbsorbStrength += count;
						break;
						case SystemType.AbsorbRadius:
						screen.Storage.Squad[i].AbsorbRadius += count;
						break;
					}
					page.ZoomUI.PopPage();
				});
			}

			if (level+5 <= cap) {
				upgCost = costFactory.GetMiniSystemUpgradeCost(level, 5);
				upgBtn = createPurchaseButton("Upgrade +50%", upgCost);
				upgradeGroup.AddItem(upgBtn);
				allowPurchasePage(upgBtn, "system_mini_upgrade_" + powerType.ToString(), null, () => {
					int count = 5;
					switch (powerType)
					{
						case SystemType.WeaponStrength:
						screen.Storage.Squad[i].WeaponStrength += count;
						break;
						case SystemType.EnergyRegen:
						screen.Storage.Squad[i].EnergyRegen += count;
						break;
						case SystemType.ShieldStrength:
						screen.Storage.Squad[i].ShieldStrength += count;
						break;
						case SystemType.ShieldRegen:
						screen.Storage.Squad[i].ShieldRegen += count;
						break;
						case SystemType.AbsorbStrength:
						screen.Storage.Squad[i].AbsorbStrength += count;
						break;
						case SystemType.AbsorbRadius:
						screen.Storage.Squad[i].AbsorbRadius += count;
						break;
					}
					page.ZoomUI.PopPage();
				});
			}
			
			page.AddGroup(upgradeGroup);
			return page;
		}
		
		/// <summary>
		/// Averages the six systems of main ship i, each as a fraction of its own cap. A ship with
		/// only weapon strength maxed (15/15) and every other level at zero scores 1/6, about
		/// 0.167.
		/// </summary>
		protected float getSystemsPercent(int i)
		{
			float percent = ((screen.Storage.Ships[i].WeaponStrength * 1.0f / maxLevel) +
			                 (screen.Storage.Ships[i].EnergyRegen * 1.0f / maxCappedLevel) +
			                 (screen.Storage.Ships[i].ShieldStrength * 1.0f / maxLevel) +
			                 (screen.Storage.Ships[i].ShieldRegen * 1.0f / maxLevel) +
			                 (screen.Storage.Ships[i].AbsorbStrength * 1.0f / maxCappedLevel) +
			                 (screen.Storage.Ships[i].AbsorbRadius * 1.0f / maxCappedLevel)) / 6;
			return percent;
		}
		
		/// <summary>
		/// Sums the averages of the ships found in slots 0 to ReserveSlots and divides by 5, the
		/// most ship slots createShipSubpage can show. Empty and locked slots count as zero, so a
		/// single fully upgraded active ship scores 0.2.
		/// </summary>
		protected float getShipsPercent()
		{
			float percent = 0;
			for (int i = 0; i < screen.Storage.ReserveSlots+1; i++) {
				if (screen.Storage.Ships.ContainsKey(i))
					percent += getSystemsPercent(i);
			}
			percent = percent / (5);
			return percent;
		}
		
		/// <summary>
		/// Same scheme for the squadron: the sum over unlocked squadron slots is divided by 4, the
		/// squadron page's slot limit.
		/// </summary>
		protected float getMinisPercent()
		{
			float percent = 0;
			for (int i = 0; i < screen.Storage.SquadronSlots; i++) {
				if (screen.Storage.Squad.ContainsKey(i))
					percent += getMiniSystemsPercent(i);
			}
			percent = percent / (4);
			return percent;
		}

		/// <summary>
		/// Squadron counterpart of getSystemsPercent, reading Squad[i] with the same caps.
		/// </summary>
		protected float getMiniSystemsPercent(int i)
		{
			float percent = ((screen.Storage.Squad[i].WeaponStrength * 1.0f / maxLevel) +
			                 (screen.Storage.Squad[i].EnergyRegen * 1.0f / maxCappedLevel) +
			                 (screen.Storage.Squad[i].ShieldStrength * 1.0f / maxLevel) +
			                 (screen.Storage.Squad[i].ShieldRegen * 1.0f / maxLevel) +
			                 (screen.Storage.Squad[i].AbsorbStrength * 1.0f / maxCappedLevel) +
			                 (screen.Storage.Squad[i].AbsorbRadius * 1.0f / maxCappedLevel)) / 6;
			return percent;
		}
		
		/// <summary>
		/// Squadron counterpart of createPowerSubpage: it is rebuilt on each visit and each row
		/// buys one level through the mini cost schedule, with purchase ids prefixed
		/// "system_mini_upgrade_".
		/// </summary>
		protected Page createMiniPowerSubpage(int i)
		{
			var page = new Page(layer, "Power Systems");
			
			var descGroup = new Group(layer, font);
			var descText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "Power Systems" });
			descGroup.AddItem(descText);
			page.AddGroup(descGroup);

			page.NavigatedTo += delegate(object s, EventArgs e) {
				clearGroup(descGroup);
					var weaponBtn = new SuperSubpageButton(layer, "Weapon Strength", font) { Icon=new Frame(screen.PixelContent.BulletTexture, new Rectangle(128, 64, 60, 64), new Vector2(32, 28), SpriteEffects.None) };
					weaponBtn.ShowProgress(screen.Storage.Squad[i].WeaponStrength * 1.0f / maxLevel);
					weaponBtn.SetValue1((100 + screen.Storage.Squad[i].WeaponStrength * maxCappedLevel) + "%");
					descGroup.AddItem(weaponBtn);
					if (screen.Storage.Squad[i].WeaponStrength < maxLevel)  {
						var cost = costFactory.GetMiniSystemUpgradeCost(screen.Storage.Squad[i].WeaponStrength, 1);
						allowPurchasePage(weaponBtn, cost, "system_mini_upgrade_weapon_strength", "Increase by 10%?", () => {
							screen.Storage.Squad[i].WeaponStrength++;
							screen.Storage.IsDirty = true;
						});
					} else {
						weaponBtn.HideArrow = true;
						weaponBtn.ProgressColor = Color.Gold;
					}
					var energyRegenBtn = new SuperSubpageButton(layer, "Energy Regeneration", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\energy")) };
					energyRegenBtn.ShowProgress(screen.Storage.Squad[i].EnergyRegen * 1.0f / maxCappedLevel);
					energyRegenBtn.SetValue1((100 + screen.Storage.Squad[i].EnergyRegen * maxCappedLevel) + "%");
					descGroup.AddItem(energyRegenBtn);
					if (screen.Storage.Squad[i].EnergyRegen < maxCappedLevel)  {
						var cost = costFactory.GetMiniSystemUpgradeCost(screen.Storage.Squad[i].EnergyRegen, 1);
						allowPurchasePage(energyRegenBtn, cost, "system_mini_upgrade_energy_regen", "Increase by 10%?", () => {
							screen.Storage.Squad[i].EnergyRegen++;
							screen.Storage.IsDirty = true;
						});
					} else {
						energyRegenBtn.HideArrow = true;
						energyRegenBtn.ProgressColor = Color.Gold;
					}
					var shieldStrengthBtn = new SuperSubpageButton(layer, "Shield Strength", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\electron")) };
					shieldStrengthBtn.ShowProgress(screen.Storage.Squad[i].ShieldStrength * 1.0f / maxLevel);
					shieldStrengthBtn.SetValue1((100 + screen.Storage.Squad[i].ShieldStrength * maxCappedLevel) + "%");
					descGroup.AddItem(shieldStrengthBtn);
					if (screen.Storage.Squad[i].ShieldStrength < maxLevel)  {
						var cost = costFactory.GetMiniSystemUpgradeCost(screen.Storage.Squad[i].ShieldStrength, 1);
						allowPurchasePage(shieldStrengthBtn, cost, "system_mini_upgrade_shield_strength", "Increase by 10%?", () => {
							screen.Storage.Squad[i].ShieldStrength++;
							screen.Storage.IsDirty = true;
						});
					} else {
						shieldStrengthBtn.HideArrow = true;
						shieldStrengthBtn.ProgressColor = Color.Gold;
					}
					var shieldRegenBtn = new SuperSubpageButton(layer, "Shield Regeneration", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\energy")) };
					shieldRegenBtn.ShowProgress(screen.Storage.Squad[i].ShieldRegen * 1.0f / maxLevel);
					shieldRegenBtn.SetValue1((100 + screen.Storage.Squad[i].ShieldRegen * maxCappedLevel) + "%");
					descGroup.AddItem(shieldRegenBtn);
					if (screen.Storage.Squad[i].ShieldRegen < maxLevel)  {
						var cost = costFactory.GetMiniSystemUpgradeCost(screen.Storage.Squad[i].ShieldRegen, 1);
						allowPurchasePage(shieldRegenBtn, cost, "system_mini_upgrade_shield_regen", "Increase by 10%?", () => {
							screen.Storage.Squad[i].ShieldRegen++;
							screen.Storage.IsDirty = true;
						});
					} else {
						shieldRegenBtn.HideArrow = true;
						shieldRegenBtn.ProgressColor = Color.Gold;
					}
					var absorbStrengthBtn = new SuperSubpageButton(layer, "Absorbtion Strength", font) { Icon=smallBitIcon };
					absorbStrengthBtn.ShowProgress(screen.Storage.Squad[i].AbsorbStrength * 1.0f / maxCappedLevel);
					absorbStrengthBtn.SetValue1((100 + screen.Storage.Squad[i].AbsorbStrength * maxCappedLevel) + "%");
					descGroup.AddItem(absorbStrengthBtn);
					if (screen.Storage.Squad[i].AbsorbStrength < maxCappedLevel)  {
						var cost = costFactory.GetMiniSystemUpgradeCost(screen.Storage.Squad[i].AbsorbStrength, 1);
						allowPurchasePage(absorbStrengthBtn, cost, "system_mini_upgrade_absorb_strength", "Increase by 10%?", () => {
							screen.Storage.Squad[i].AbsorbStrength++;
							screen.Storage.IsDirty = true;
						});
					} else {
						absorbStrengthBtn.HideArrow = true;
						absorbStrengthBtn.ProgressColor = Color.Gold;
					}
					var absorbRadiusBtn = new SuperSubpageButton(layer, "Absorbtion Radius", font) { Icon=smallBitIcon };
					absorbRadiusBtn.ShowProgress(screen.Storage.Squad[i].AbsorbRadius * 1.0f / maxCappedLevel);
					absorbRadiusBtn.SetValue1((100 + screen.Storage.Squad[i].AbsorbRadius * maxCappedLevel) + "%");
					descGroup.AddItem(absorbRadiusBtn);
					if (screen.Storage.Squad[i].AbsorbRadius < maxCappedLevel)  {
						var cost = costFactory.GetMiniSystemUpgradeCost(screen.Storage.Squad[i].AbsorbRadius, 1);
						allowPurchasePage(absorbRadiusBtn, cost, "system_mini_upgrade_absorb_radius", "Increase by 10%?", () => {
							screen.Storage.Squad[i].AbsorbRadius++;
							screen.Storage.IsDirty = true;
						});
					} else {
						absorbRadiusBtn.HideArrow = true;
						absorbRadiusBtn.ProgressColor = Color.Gold;
					}
			};

			return page;
		}
		
		/// <summary>
		/// Empties a group so that a NavigatedTo handler can refill it. Focus is cleared first so
		/// the page does not hold a removed item as its last focus, and if the group itself had
		/// focus it moves to the zoom UI. Items are then removed from the front until none remain.
		/// </summary>
		protected void clearGroup(Group group)
		{
			if (group.Page != null) {
				group.Page.LastFocusItem = null;
				if (group.HasFocus) {
					group.Page.ZoomUI.HasFocus = true;
				}
			}
			while (group.ItemCount > 0)
				group.RemoveItem(group.ItemAtIndex(0));
		}

		/// <summary>
		/// Sets the label and hint lines to match the deployed flag; the wording switches between
		/// "is" and "will be" depending on whether any squadron ship is stored.
		/// </summary>
		private void UpdateSquadronStatus(SuperSubpageButton button) {
			var hasSquads = screen.Storage.Squad.Count > 0;
			var finalString = hasSquads ? "is" : "will be";
			if (screen.Storage.SquadronDeployed)
			{
				button.Text = "Squadron " + finalString + " deployed";
				button.SetValue1("");
				button.SetValue2("Tap to Recall Squadron...");
			}
			else
			{
				button.Text = "Squadron " + finalString + " held in reserve";
				button.SetValue1("Tap to Deploy Squadron...");
				button.SetValue2("");
			}
		}

		/// <summary>
		/// Squadron page: a toggle for deploying the squadron, then up to four ship slots laid out
		/// like the ship subpage (unlocked, one purchasable unlock, locked).
		/// </summary>
		protected Page createSquadronPage()
		{
			var page = new Page(layer, "Squadron");
			var descGroup = new Group(layer, font);
			var desc = new SuperSubpageButton(layer, "Squadron is currently...", font) { HideArrow = true };
			UpdateSquadronStatus(desc);
			// Pressing flips the stored flag, refreshes the label in place and marks storage
			// dirty; focus goes back to the zoom UI instead of opening a subpage.
			desc.Pressed += delegate(object s, EventArgs e) {
				screen.Storage.SquadronDeployed = !screen.Storage.SquadronDeployed;
				UpdateSquadronStatus(desc);
				screen.Storage.IsDirty = true;
				screen.ZoomUI.HasFocus = true;
			};
			descGroup.AddItem(desc);
			page.AddGroup(descGroup);
			
			// Four squadron slots; getMinisPercent divides by the same count.
			const int maxSlots = 4;
			var blueprintGroup = new Group(layer, font);
			var slot = new TwoRowSubPageButton[maxSlots];
			page.AddGroup(blueprintGroup);
			page.NavigatedTo += delegate(object s, EventArgs e) {
				clearGroup(blueprintGroup);
				// SquadronSlots counts unlocked slots starting at 0, so with SquadronSlots 2 the
				// slots are 0 and 1.
				for (int i=0; i<screen.Storage.SquadronSlots; i++) {
					var shipButton = createEditSquadShipButton(i);
					slot[i] = shipButton;
					blueprintGroup.AddItem(slot[i]);
				}
				// The next slot (index SquadronSlots) can be bought; the purchase id carries that
				// index, for example "squad_slot_2".
				if (screen.Storage.SquadronSlots < maxSlots)
				{
					var unlockSlotBtn = createUnlockSquadSlotButton(screen.Storage.SquadronSlots);
					slot[screen.Storage.SquadronSlots] = unlockSlotBtn;
					allowPurchasePage(unlockSlotBtn, "squad_slot_" + screen.Storage.SquadronSlots, null, () => {
						screen.Storage.SquadronSlots++;
						screen.Storage.IsDirty = true;
					});
					blueprintGroup.AddItem(slot[screen.Storage.SquadronSlots]);
				}
				// Everything beyond the purchasable slot is shown as a dim red locked entry with
				// no purchase handler; with SquadronSlots 2 only slot 3 is locked.
				for (int i=screen.Storage.SquadronSlots+1; i<maxSlots; i++) {
					slot[i] = createUnlockSquadSlotButton(i);
					slot[i].HideArrow = true;
					slot[i].Text = "Locked Squadron Slot";
					slot[i].IconColor = Color.Red * 0.5f;
					slot[i].TextColor = Color.Red * 0.5f;
					blueprintGroup.AddItem(slot[i]);
				}
			};
			return page;
		}

		/// <summary>
		/// Random ship shop: shows up to four generated ships within the given weapon and offense
		/// ranges; "More..." pops this page and pushes a new one built with the same arguments,
		/// which rolls a new set.
		/// </summary>
		protected Page createShipBlueprintPage(int minWeapons, int maxWeapons, int minOffense, int maxOffense, Action<PixelSpaceship> callback)
		{
			var Page = new Page(layer, "Available Ships");
			
			var groupList = new Group(layer, font);
			populateShipGroup(groupList, minWeapons, maxWeapons, minOffense, maxOffense, callback);
			Page.AddGroup(groupList);
			
			var doneGroup = new Group(layer, font);
			var doneBtn = new SuperSubpageButton(layer, "More...", font);
			doneBtn.Pressed += (object s, EventArgs e) => {
				screen.ZoomUI.PopPage();
				screen.ZoomUI.PushPage(createShipBlueprintPage(minWeapons, maxWeapons, minOffense, maxOffense, callback));
			};
			doneGroup.AddItem(doneBtn);
			Page.AddGroup(doneGroup);
			
			return Page;
		}
		
		/// <summary>
		/// Squadron shop with the same reroll behaviour; the seed and cost are passed through
		/// unchanged, so every offered mini ship has the same price.
		/// </summary>
		protected Page createMiniShipPage(SpaceshipSeed seed, BitShipResourceRequirement cost, int minWeapons, int maxWeapons, int minOffense, int maxOffense, Action<PixelSpaceship> callback)
		{
			var Page = new Page(layer, "Available Ships");
			var groupList = new Group(layer, font);
			populateMiniShipGroup(seed, cost, groupList, minWeapons, maxWeapons, minOffense, maxOffense, callback);
			Page.AddGroup(groupList);
			
			var doneGroup = new Group(layer, font);
			var doneBtn = new SuperSubpageButton(layer, "More...", font);
			doneBtn.Pressed += (object s, EventArgs e) => {
				screen.ZoomUI.PopPage();
				screen.ZoomUI.PushPage(createMiniShipPage(seed, cost, minWeapons, maxWeapons, minOffense, maxOffense, callback));
			};
			doneGroup.AddItem(doneBtn);
			Page.AddGroup(doneGroup);
			
			return Page;
		}

		/// <summary>
		/// Each weapon adds its width divided by 4, with at least 1. Two weapons 20 and 2 pixels
		/// wide give 5 + max(1, 0) = 6.
		/// </summary>
		protected int calculateOffense(PixelSpaceship ship)
		{
			int offense = 0;
			for (int w = 0; w < ship.Weapons.Count; w++) {
				offense += Math.Max(1, (ship.Weapons[w].Location.Width / 4));
			}

			return offense;
		}

		/// <summary>
		/// Mini ships count 2 less per weapon, still at least 1: a 20-pixel weapon adds 3 and a
		/// 12-pixel one adds 1.
		/// </summary>
		protected int calculateMiniOffense(PixelSpaceship ship)
		{
			int offense = 0;
			for (int w = 0; w < ship.Weapons.Count; w++) {
				offense += Math.Max(1, (ship.Weapons[w].Location.Width / 4) - 2);
			}
			
			return offense;
		}

		/// <summary>
		/// Tries to fill four entries; for each one it draws random seeds until a ship meets the
		/// limits or 100 attempts have been used.
		/// </summary>
		protected void populateShipGroup(Group group, int minWeapons, int maxWeapons, int minOffense, int maxOffense, Action<PixelSpaceship> callback)
		{
			const int maxTries = 100;
			// Display 4 random ships!
			for (int shipIdx = 0; shipIdx < 4; shipIdx++)
			{
				int tries = 0;
				PixelSpaceship ship = null;
				// generate a new ship blueprint!
				SpaceshipSeed seed = null;
				int offense = 0;
				// Offense is recomputed inside the loop, so the condition tests the ship drawn
				// last; the loop also runs at least once, because ship starts out null.
				while (tries < maxTries && (ship == null || ship.Weapons.Count < minWeapons || ship.Weapons.Count > maxWeapons || offense < minOffense || offense > maxOffense))
				{
					seed = new SpaceshipSeed();
					SpaceshipSeedHelper.RandomizeSeed(seed);
					ship = new PixelSpaceship(screen.PixelScreen, seed);
					ship.Rebuild();
					offense = calculateOffense(ship);
					tries++;
				}

				// An entry whose search ran out of attempts is left out, so the page can show
				// fewer than four ships or none.
				if (tries < maxTries) {
					var cost = costFactory.GetCostForBlueprint(ship, offense);
					ship.Rebuild();
					BitShipUpgradeButton shipDesign = createPurchaseButton("Select This Ship", cost);
					shipDesign.Icon = new Frame(ship.Texture, new Rectangle(0, 0, ship.Texture.Width, ship.Texture.Height), new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically);
					// The lambda captures this iteration's ship, so each button hands its own ship
					// to the callback.
					allowPurchasePage(shipDesign, "ship_shop", "Create a new ship, that is a copy of this ship.", () => {
						callback(ship);
					});
					group.AddItem(shipDesign);
				}
			}
		}

		/// <summary>
		/// Like populateShipGroup but draws seeds of the Mini class and tests mini offense; the
		/// cost object passed in is shared by all four buttons.
		/// </summary>
		protected void populateMiniShipGroup(SpaceshipSeed oldSeed, BitShipResourceRequirement cost, Group group, int minWeapons, int maxWeapons, int minOffense, int maxOffense, Action<PixelSpaceship> callback)
		{
			const int maxTries = 100;
			// Display 4 random ships!
			for (int shipIdx = 0; shipIdx < 4; shipIdx++)
			{
				int tries = 0;
				PixelSpaceship mini = null;
				// generate a new ship blueprint!
				SpaceshipSeed seed = null;
				// Mini offense is computed twice per check here because no local holds it; the
				// result is the same.
				while (tries < maxTries && (mini == null || mini.Weapons.Count < minWeapons || mini.Weapons.Count > maxWeapons || calculateMiniOffense(mini) < minOffense || calculateMiniOffense(mini) > maxOffense))
				{
					if (oldSeed == null) {
						seed = new SpaceshipSeed();
						seed.Class = SpaceshipSeed.SeedClass.Mini;
						SpaceshipSeedHelper.RandomizeSeed(seed);
					} else {
						seed = new SpaceshipSeed();
						seed.Class = SpaceshipSeed.SeedClass.Mini;
						SpaceshipSeedHelper.RandomizeSeed(seed);
					}
					mini = new PixelSpaceship(screen.PixelScreen, seed);
					mini.Rebuild();
					tries++;
				}
				// Color is decided only after a ship passes. With an old seed, its color is copied
				// over; otherwise one random hue from 0 to 255 is written to all four color parts,
				// so the whole ship shares one hue.
				if (tries < maxTries) {
					if (oldSeed != null)
					{
						seed.Color = oldSeed.Color;
					}
					else
					{
						int newColor = screen.Random.Next(256);
						SpaceshipSeedHelper.SetBackColor(seed, newColor);
						SpaceshipSeedHelper.SetCockpitColor(seed, newColor);
						SpaceshipSeedHelper.SetFrontColor(seed, newColor);
						SpaceshipSeedHelper.SetMidColor(seed, newColor);
					}

					// Rebuilt after recoloring so the button icon shows the final colors.
					mini.Rebuild();
			    	BitShipUpgradeButton shipDesign = createPurchaseButton("Select This Ship", cost);
					shipDesign.Icon = new Frame(mini.Texture, new Rectangle(8, 8, mini.Texture.Width-16, mini.Texture.Height-16), new Vector2(mini.Texture.Width/2 - 8, mini.Texture.Height/2 - 8), SpriteEffects.FlipVertically);
					// The purchase id carries the entry's position on the page (0 to 3), not a
					// squadron slot.
					allowPurchasePage(shipDesign, "squad_ship_" + shipIdx, null, () => {
						callback(mini);
					});
					group.AddItem(shipDesign);
				}
			}
		}

		/// <summary>
		/// The repair price depends on how many extra lives have been used this game, through
		/// GetContinueCost(screen.ExtraLives).
		/// </summary>
		protected BitShipUpgradeButton createContinueDeadShipButton(int i)
		{
			
			var contCost = costFactory.GetContinueCost(screen.ExtraLives);
			
			var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[i].Seed);
			ship.Rebuild();
			
			int offense = calculateOffense(ship);
			string shipName = screen.Storage.Ships[i].Name ?? "Unnamed Ship";
			BitShipUpgradeButton shipDesign = createPurchaseButton(shipName, contCost);
			shipDesign.Icon = new Frame(ship.Texture, new Rectangle(0, 0, ship.Texture.Width, ship.Texture.Height), new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically);
			shipDesign.IconColor = Color.Red;
			
			// SelectShip first moves ship i to key 0, so the Alive flag set next lands on the
			// chosen ship. ExtraLives is then raised, so the next repair is priced from the higher
			// count, and the menu closes to resume play.
			allowPurchasePage(shipDesign, "continue_repair", "Repair this ship, and continue the game using it?", () => {
				SelectShip(i);
				screen.Storage.Ships[0].Alive = true;
				screen.ExtraLives++;
				screen.ZoomUI.Close();
			});
			return shipDesign;
		}
		
		/// <summary>
		/// Free continue: the chosen ship is moved into slot 0, marked alive, and the menu closes
		/// without charging anything.
		/// </summary>
		protected SuperSubpageButton createContinueLiveShipButton(int i)
		{
			var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[i].Seed);
			ship.Rebuild();
			
			int offense = calculateOffense(ship);
			string shipName = screen.Storage.Ships[i].Name ?? "Unnamed Ship";
			SuperSubpageButton shipDesign = new SuperSubpageButton(layer, shipName, font) { Icon=new Frame(ship.Texture, new Rectangle(0, 0, ship.Texture.Width, ship.Texture.Height), new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically), IconColor=Color.White, TextColor=Color.White };
			string offenseString = "Offense: " + offense;
			shipDesign.SetValue2(offenseString);
			shipDesign.ShowProgress(getSystemsPercent(i));
			shipDesign.Pressed += (object s, EventArgs e) => {
				SelectShip(i);
				screen.Storage.Ships[0].Alive = true;
				screen.ZoomUI.Close();
			};
			
			return shipDesign;
		}
		
		/// <summary>
		/// Makes one slot button in three forms. A living ship opens the edit page, a destroyed
		/// ship (drawn in red) opens the repair page, and an empty slot opens the page for creating
		/// a new ship.
		/// </summary>
		protected SuperSubpageButton createReserveShipButton(int i)
		{
			SuperSubpageButton button;
			if (screen.Storage.Ships.ContainsKey(i))
			{
				PixelSpaceship ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[i].Seed);
				ship.Rebuild();
				int offense = calculateOffense(ship);
				string shipName = screen.Storage.Ships[i].Name ?? "Unnamed Ship";
				button = new SuperSubpageButton(layer, shipName, font) { Icon=new Frame(ship.Texture, new Rectangle(0, 0, ship.Texture.Width, ship.Texture.Height), new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically), IconColor=Color.White, TextColor=Color.White };
				string offenseString = "Offense: " + offense;
				button.SetValue2(offenseString);
				button.ShowProgress(getSystemsPercent(i));
				if (screen.Storage.Ships[i].Alive)
				{
					button.Pressed += (object s, EventArgs e) => {
						button.SubPage = createUseBlueprintPage(i);
					};
				} else {
					button.IconColor = Color.Red;
					button.TextColor = Color.Red;
					button.Pressed += (object s, EventArgs e) => {
						button.SubPage = createDeadBlueprintPage(i);
					};
				}
			} else {
				button = new SuperSubpageButton(layer, "Empty Slot", font) { IconColor=Color.White, TextColor=Color.White };
				button.Pressed += (object s, EventArgs e) => {
					button.SubPage = createFillBlueprintPage(i);
				};
			}
			return button;
		}
		
		/// <summary>
		/// Repair page for destroyed ship i. It uses the same ExtraLives-based price as the
		/// game-over repair but does not change ExtraLives; after purchase it only sets Alive and
		/// pops a page.
		/// </summary>
		protected Page createDeadBlueprintPage(int i)
		{
			var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[i].Seed);
			ship.Rebuild();
			string shipName = screen.Storage.Ships[i].Name ?? "Unnamed Ship";
			var Page = new Page(layer, "Edit Ship");
			
			var descGroup = new Group(layer, font);
			// The icon is cropped by 8 pixels on each side and centred on the cropped area, then
			// tinted red to mark the ship as destroyed.
			var icon = new ImageItem(layer, new Frame(ship.Texture, new Rectangle(8, 8, ship.Texture.Width-16, ship.Texture.Height-16), new Vector2(ship.Texture.Width/2 - 8, ship.Texture.Height/2 - 8), SpriteEffects.FlipVertically));
			icon.Color = Color.Red;
			descGroup.AddItem(icon);
			var descText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "This ship has been destroyed. It will be repaired automatically next game, or you can repair it now or when you want to continue." });
			descGroup.AddItem(descText);
			Page.AddGroup(descGroup);

			var buttonGroup = new Group(layer, font);
			var contCost = costFactory.GetContinueCost(screen.ExtraLives);
			var regen = createPurchaseButton("Repair Ship", contCost);
			allowPurchasePage(regen, "_regen_ship_" + i, null, () => {
				screen.Storage.Ships[i].Alive = true;
				screen.ZoomUI.PopPage();
			});
			buttonGroup.AddItem(regen);
			Page.AddGroup(buttonGroup);
			return Page;
		}

		/// <summary>
		/// Random mutation page for ship i, plus, when other ships exist, a list of them that leads
		/// to evolving ship i toward the one chosen.
		/// </summary>
		protected Page createEvolutionPage(int i)
		{

			var Page = new Page(layer, "Evolution");
			var group = new Group(layer, font) { Text="Unguided Mutation" };

			var slider = new RandomShipSliderControl(layer, null, font, screen.Storage.Ships[i].Seed, screen.PixelScreen);
			group.AddItem(slider);

			// The button is created while each price part is 1, and all parts are set back to 0
			// right afterwards. The slider handler below later writes its prices into this same
			// object.
			var cost = new BitShipResourceRequirement(screen.TaptitudeGame);
			cost.ExpInterface = ExperienceInterface;
			cost.Coins = 1;
			cost.Experience = 1;
			cost.Credits = 1;
			var btn = createPurchaseButton("Mutate", cost);
			cost.Coins = 0;
			cost.Experience = 0;
			cost.Credits = 0;

			group.AddItem(btn);
			allowPurchasePage(btn, "blueprint_evolve", null, () => {
				screen.Storage.Ships[i].Seed = slider.Seed;
				screen.PlayerShip.SetShip(new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[i].Seed));
				screen.PlayerShip.Rebuild();
				screen.Storage.IsDirty = true;
				screen.ZoomUI.PopPage();
			});
			
			// Each slider move reprices the mutation from how far the slider is from the original
			// (slider.Difference) by copying the factory's coins, experience and credits into the
			// shared cost.
			slider.ValueChanged += (s, e) => {
				var cost1 = costFactory.GetEvolutionCost(slider.Difference);
				cost.Coins = cost1.Coins;
				cost.Experience = cost1.Experience;
				cost.Credits = cost1.Credits;
			};

			Page.AddGroup(group);

			// Only shown when there is at least one other ship to evolve toward.
			if (screen.Storage.Ships.Count > 1)
			{
				var evolveGroup = new Group(layer, font) { Text="Evolve Towards Other Ship" };
				foreach (var x in screen.Storage.Ships.Keys)
				{
					// The key is copied into a local so each button's lambda keeps its own target
					// index.
					int idx = x;
					if (idx != i)
					{
						var shipBtn = createReserveShipButton(idx);
						// This adds a second Pressed handler to a button that
						// createReserveShipButton already wired, and this one assigns the
						// evolution page as the SubPage.
						shipBtn.Pressed += (s, e) => {
							shipBtn.SubPage = createEvolutionPage(i, idx);
						};
						evolveGroup.AddItem(shipBtn);
					}
				}
				Page.AddGroup(evolveGroup);
			}

			return Page;
		}

		/// <summary>
		/// Same price scheme as the mutation page, but the slider blends ship i's seed with ship
		/// j's seed.
		/// </summary>
		protected Page createEvolutionPage(int i, int j)
		{
			var Page = new Page(layer, "Evolution");
			var group = new Group(layer, font) { Text="Evolution" };

			var slider = new ShipSliderControl(
				layer, 
				null, 
				font, 
				screen.Storage.Ships[i].Seed,
				screen.Storage.Ships[j].Seed,
				screen.PixelScreen);
			group.AddItem(slider);

			var cost = new BitShipResourceRequirement(screen.TaptitudeGame);
			cost.ExpInterface = ExperienceInterface;
			cost.Coins = 1;
			cost.Experience = 1;
			cost.Credits = 1;
			var btn = createPurchaseButton("Evolve", cost);
			cost.Coins = 0;
			cost.Experience = 0;
			cost.Credits = 0;

			group.AddItem(btn);
			// The result is written to ship i and shown at once on the screen's player ship. Two
			// pops leave both this page and the list page that led here; the purchase confirmation
			// then pops one more.
			allowPurchasePage(btn, "blueprint_evolve", null, () => {
				screen.Storage.Ships[i].Seed = slider.Seed;
				screen.PlayerShip.SetShip(new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[i].Seed));
				screen.PlayerShip.Rebuild();
				screen.Storage.IsDirty = true;
				screen.ZoomUI.PopPage();
				screen.ZoomUI.PopPage();
			});
			
			slider.ValueChanged += (s, e) => {
				var cost1 = costFactory.GetEvolutionCost(slider.Difference);
				cost.Coins = cost1.Coins;
				cost.Experience = cost1.Experience;
				cost.Credits = cost1.Credits;
			};

			Page.AddGroup(group);
			return Page;
		}

		/// <summary>
		/// Moves ship i to slot 0 and pushes the others down until it reaches the first empty slot.
		/// With ships at 0, 1, 2, selecting 2 gives 0:ship2, 1:ship0, 2:ship1. With ships at 0 and
		/// 2 only, selecting 2 gives 0:ship2, 1:ship0.
		/// </summary>
		private void SelectShip(int i)
		{
			var primary = screen.Storage.Ships[i];
			screen.Storage.Ships.Remove(i);
			ParticleShooterStorage.DesignData secondary = null;
			// The parameter i is reused as the loop counter; the chosen ship was already taken out
			// above, so its slot is free when the loop reaches it.
			for (i = 0; i < screen.Storage.ReserveSlots+1; i++) {
				if (screen.Storage.Ships.ContainsKey(i))
				{
					secondary = screen.Storage.Ships[i];
					screen.Storage.Ships.Remove(i);
					screen.Storage.Ships.Add(i, primary);
					primary = secondary;
				} else {
					screen.Storage.Ships.Add(i, primary);
					break;
				}
			}
			screen.Storage.IsDirty = true;
		}

		/// <summary>
		/// Edit page for ship i: name, offense, share code, power systems, assimilation slider,
		/// evolution and painting, plus select and remove for storage ships.
		/// </summary>
		protected Page createUseBlueprintPage(int i)
		{
			var page = new Page(layer, "Edit Ship");
			
			var descGroup = new Group(layer, font);
			SuperSubpageButton blueprint = new SuperSubpageButton(layer, "Edit Ship", font) { HideArrow=true };
			descGroup.AddItem(blueprint);

			page.AddGroup(descGroup);
			
			var slotGroup = new Group(layer, font);
			page.AddGroup(slotGroup);
			// Only storage ships (i > 0) get a remove option; the active ship cannot be sold from
			// here.
			Group sellGroup = null;
			if (i > 0) {
				sellGroup = new Group(layer, font);
				page.AddGroup(sellGroup);
			}

			// Everything is rebuilt from storage on each visit, so a rename, evolution or repaint
			// made on a subpage shows when the user comes back.
			page.NavigatedTo += delegate(object s, EventArgs e) {
				// If the slot has been emptied, for example by the Remove Ship purchase, the
				// handler stops before reading the missing entry.
				if (!screen.Storage.Ships.ContainsKey(i))
					return;
				clearGroup(descGroup);
				var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Ships[i].Seed);
				ship.Rebuild();
				blueprint = new SuperSubpageButton(layer, i == 0 ? "Active Ship" : "Reserve Ship", font) { Icon=new Frame(ship.Texture, new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically), HideArrow=true };
				var shipName = screen.Storage.Ships[i].Name;
				if (shipName == null)
					blueprint.Text = i == 0 ? "Active Ship" : "Reserve Ship";
				else
					blueprint.Text = shipName;
				int offense = calculateOffense(ship);
				blueprint.SetValue2("Offense: " + offense);

				descGroup.AddItem(blueprint);

				// Selecting a storage ship moves it to slot 0 with SelectShip and returns to the
				// list.
				if (i > 0) {
					var selectButton = new SubPageButton(layer, "Select This Ship", font);
					selectButton.Pressed += (object s2, EventArgs e2) => {
						SelectShip(i);
						page.ZoomUI.PopPage();
					};
					descGroup.AddItem(selectButton);
				}
				
				var renameButton = new SubPageButton(layer, "Rename Ship", font);
				renameButton.Pressed += (object s2, EventArgs e2) => {
					renameButton.SubPage = createRenameBlueprintSubpage(i);
				};
				descGroup.AddItem(renameButton);
				// The share text contains the seed's code form as produced by
				// SpaceshipName.ConvertSeed.
				string codeStr = SpaceshipName.ConvertSeed(screen.Storage.Ships[i].Seed, false);
				var codeBtn = screen.TaptitudeGame.ZoomUiBuilder.BuildShareButton(layer, "Bit Ship Blueprint", "Check out my #BitShip in #Taptitude: " + codeStr, new Uri("http://taptitude.example"));
				descGroup.AddItem(codeBtn);

				clearGroup(slotGroup);

				SuperSubpageButton weaponBtn = new SuperSubpageButton(layer, "Power Systems", font) { Icon=new Frame(screen.PixelContent.BulletTexture, new Rectangle(128, 64, 60, 64), new Vector2(32, 28), SpriteEffects.None), IconColor=Color.White, TextColor=Color.White };
				weaponBtn.ShowProgress(getSystemsPercent(i));
				weaponBtn.Pressed += (object s2, EventArgs e2) => {
					weaponBtn.SubPage = createPowerSubpage(i);
				};
				slotGroup.AddItem(weaponBtn);
				
				// The slider runs from 1 to 101, so a stored rate of 0 to 1 fits in steps of 0.01.
				var assimSlide = new SliderControl(layer, "Assimilation Engine", font, 1, 101);
				
				// Value 51 gives (51 - 1) / 100 = 0.5, which describeStability shows as 100%. Each
				// change is written straight into storage and is not charged.
				assimSlide.ValueChanged += (s2, e2) => {
					screen.Storage.Ships[i].AssimilationRate = (assimSlide.Value - 1) / 100f;
				};
				
				// The handler is attached before this assignment, so if setting Value raises
				// ValueChanged, the stored rate is written back after truncation to whole
				// hundredths.
				assimSlide.Value = (int)(screen.Storage.Ships[i].AssimilationRate * 100) + 1;
				assimSlide.BindValue1(() => screen.Storage.Ships.ContainsKey(i) ? describeStability(screen.Storage.Ships[i].AssimilationRate) : "");
				slotGroup.AddItem(assimSlide);

				SuperSubpageButton evoBtn = new SuperSubpageButton(layer, "Evolution", font);
				evoBtn.Pressed += (object s2, EventArgs e2) =>
				{
					evoBtn.SubPage = createEvolutionPage(i);
				};
				slotGroup.AddItem(evoBtn);
				
				var paintBtn = new SuperSubpageButton(layer, "Paint Ship", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\colors")), IconColor=Color.White, TextColor=Color.White };
				paintBtn.Pressed += (object s2, EventArgs e2) =>
				{
					paintBtn.SubPage = createPaintSubpage(i);
				};
				slotGroup.AddItem(paintBtn);
			};
			
			// This second NavigatedTo handler fills the remove group; it reuses the same guard,
			// because the slot may have been emptied.
			if (i > 0) {
				page.NavigatedTo += (object s, EventArgs e) => {
					if (!screen.Storage.Ships.ContainsKey(i))
						return;
					clearGroup(sellGroup);
					// The ship's price is halved and made negative, so
					// BuildResourceRequirementGroup lists it as a grant. A ship valued at 1000
					// coins shows "You Get: 500". Consumables and credits are cleared so that only
					// coins and bits come back.
					var cost = costFactory.GetCostForShip(screen.Storage.Ships[i]);
					cost.Coins = (int)(cost.Coins * -0.5f);
					cost.Experience = (int)(cost.Experience * -0.5f);
					cost.ConsumableResources.Clear();
					cost.Credits = 0;

					var sell = createPurchaseButton("Remove Ship", cost);
					allowPurchasePage(sell, "sell_ship", "Delete this ship forever?", () => {
						screen.Storage.Ships.Remove(i);
						screen.Storage.IsDirty = true;
						screen.ZoomUI.PopPage();
					});
					sellGroup.AddItem(sell);
				};
			}
			return page;
		}
		
		/// <summary>
		/// Pre-fills the current name (or "Unnamed Ship"); the sanitized result is stored only if
		/// it is not empty, so an empty entry leaves the old name.
		/// </summary>
		protected Page createRenameBlueprintSubpage(int i)
		{
			var page = new Page(layer, "Rename Ship");
			var shipName = screen.Storage.Ships[i].Name ?? "Unnamed Ship";
			var keyboardGroup = screen.TaptitudeGame.ZoomUiBuilder.BuildKeyboardInputGroup(layer, "Rename Ship", shipName, null, kb => {
				// Keyboard input is passed through SanitizeText with this font and a limit of 400
				// before it is stored.
				var result = TaptitudeZoomUIBuilder.SanitizeText(kb.Result, 400, font);
				if (!string.IsNullOrEmpty(result))
				{
					screen.Storage.Ships[i].Name = result;
					screen.Storage.IsDirty = true;
				}
			}, page, true);
			page.AddGroup(keyboardGroup);
			return page;
		}
		
		protected Page createRenameSquadSubpage(int i)
		{
			var page = new Page(layer, "Rename Squad Ship");
			var shipName = screen.Storage.Squad[i].Name ?? "Unnamed Ship";
			var keyboardGroup = screen.TaptitudeGame.ZoomUiBuilder.BuildKeyboardInputGroup(layer, "Rename Squad Ship", shipName, null, kb => {
				var result = TaptitudeZoomUIBuilder.SanitizeText(kb.Result, 400, font);
				if (!string.IsNullOrEmpty(result))
				{
					screen.Storage.Squad[i].Name = result;
					screen.Storage.IsDirty = true;
				}
			}, page, true);
			page.AddGroup(keyboardGroup);
			return page;
		}
		
		/// <summary>
		/// Turns a typed code into a seed. A code that is empty or cannot be converted leads to the
		/// invalid-code page; a valid one leads to a priced copy page.
		/// </summary>
		protected Page createBlueprintCodePage(int i)
		{
			var page = new Page(layer, "Enter Shape Code");
			var group = new Group(layer, font);
			var desc = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] { "Codes are not case-sensitive, and dashes may be omitted." });
			group.AddItem(desc);
			page.AddGroup(group);
			
			var textinputGroup = screen.TaptitudeGame.ZoomUiBuilder.BuildKeyboardInputGroup(layer, "Enter Shape Code", "", null, kb => {
				var result = TaptitudeZoomUIBuilder.SanitizeText(kb.Result, 400, font);
				SpaceshipSeed seed = null;
				if (!string.IsNullOrEmpty(result))
				{
					seed = SpaceshipName.ConvertSeed(result);
				}
				// ConvertSeed returning null and an empty input both take this branch.
				if (seed == null)
				{
					page.ZoomUI.PushPage(createBadCodeSubpage());
					return;
				}
				
				PixelSpaceship seedShip = new PixelSpaceship(screen.PixelScreen, seed);
				seedShip.Rebuild();
				page.ZoomUI.PushPage(createBlueprintPage(seedShip, i));
			}, page, false);
			page.AddGroup(textinputGroup);
			
			return page;
		}
		
		/// <summary>
		/// Ways to fill empty slot i: copy the active ship, copy a recent enemy, pick from random
		/// ships, or enter a code.
		/// </summary>
		protected Page createFillBlueprintPage(int i)
		{
			var page = new Page(layer, "Create New Ship");

			var shipsGroup = new Group(layer, font);
			// Copying the current ship costs half its blueprint price in coins and bits; the
			// credit price is then recomputed from the reduced cost.
			var cost = costFactory.GetCostForBlueprint(screen.PlayerShip.Ship, calculateOffense(screen.PlayerShip.Ship));
			cost.Coins = (long)(cost.Coins * 0.5f);
			cost.Experience = (long)(cost.Experience * 0.5f);
			cost.Credits = costFactory.GetCreditCost(cost);
			BitShipUpgradeButton copyBtn = createPurchaseButton("Copy Current Ship", cost);
			copyBtn.Icon = new Frame(
				screen.PlayerShip.Ship.Texture, 
				new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), 
				SpriteEffects.FlipVertically);

			allowPurchasePage(copyBtn, "new_ship_current", "Create a copy of your current ship.", () => {
				// The new entry stores a copy of the active seed, so later changes to the active
				// ship do not alter it; it starts with assimilation rate 0.5 and the next
				// generated name.
				screen.Storage.Ships.Add(i, new ParticleShooterStorage.DesignData() {
					Seed = SpaceshipSeedHelper.Copy(screen.PlayerShip.Ship.Seed),
					Name = GetNextShipName(),
					AssimilationRate = 0.5f
				});
				screen.Storage.IsDirty = true;
				screen.ZoomUI.PopPage();
			});
			shipsGroup.AddItem(copyBtn);

			SuperSubpageButton enemyBtn = new SuperSubpageButton(layer, "Copy Recent Enemy", font);
			// The icon shows the first recent enemy; without recent enemies the button stays inert
			// with a hint.
			if (screen.Storage.RecentEnemies.Count > 0) {
				enemyBtn.Pressed += (object s, EventArgs e) => {
					enemyBtn.SubPage = createEnemyBlueprintSubpage(i);
				};
				var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.RecentEnemies[0]);
				ship.Rebuild();
				enemyBtn.Icon = new Frame(ship.Texture, new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically);
			} else {
				enemyBtn.TextColor = Color.Red * 0.5f;
				enemyBtn.HideArrow = true;
				enemyBtn.SetValue2("No recent enemies to record.");
			}
			shipsGroup.AddItem(enemyBtn);
			
			var shopBtn = new SuperSubpageButton(layer, "Select Other Ships", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Icons\howtoplay")), IconColor=Color.White, TextColor=Color.White };
			shopBtn.Pressed += delegate(object s, EventArgs e) {
				// Random ships are limited to 1 to 6 weapons and 1 to 6 offense. After a pick, two
				// pops plus the confirmation's own pop leave the shop and this fill page.
				shopBtn.SubPage = createShipBlueprintPage(1, 6, 1, 6, newship => {
					screen.Storage.Ships.Add(i, new ParticleShooterStorage.DesignData() {
						Seed = newship.Seed,
						Name = GetNextShipName(),
						AssimilationRate = 0.5f
					});
					screen.Storage.IsDirty = true;
					screen.ZoomUI.PopPage();
					screen.ZoomUI.PopPage();
				});
			};
			shipsGroup.AddItem(shopBtn);

			SubPageButton renameButton = new SubPageButton(layer, "Create Ship from Code", font);
			renameButton.Icon = new Frame(screen.Content.Load<Texture2D>(@"Icons\share"));
			renameButton.Pressed += (object s, EventArgs e) => {
				renameButton.SubPage = createBlueprintCodePage(i);
			};
			shipsGroup.AddItem(renameButton);

			page.AddGroup(shipsGroup);
			return page;
		}
		
		/// <summary>
		/// Priced copy of a ship decoded from a code, at its full blueprint price.
		/// </summary>
		protected Page createBlueprintPage(PixelSpaceship ship, int i)
		{
			var page = new Page(layer, "Code Accepted");

			var descGroup = new Group(layer, font);
			var desc = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] { "Code accepted." });
			descGroup.AddItem(desc);
			page.AddGroup(descGroup);

			var groupList = new Group(layer, font);
			BitShipResourceRequirement cost = costFactory.GetCostForBlueprint(ship, calculateOffense(ship));
			var shipDesign = createPurchaseButton("Copy this Ship", cost);
			shipDesign.Icon = new Frame(ship.Texture, new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically);
			// Three pops plus the confirmation's own pop remove the purchase, code-accepted,
			// code-entry and fill pages in turn.
			allowPurchasePage(shipDesign, "ship_code", "Create a copy of this ship.", () => {
				screen.Storage.Ships.Add(i, new ParticleShooterStorage.DesignData() {
					Seed = SpaceshipSeedHelper.Copy(ship.Seed),
					Name = GetNextShipName(),
					AssimilationRate = 0.5f
				});
				screen.Storage.IsDirty = true;
				screen.ZoomUI.PopPage();
				screen.ZoomUI.PopPage();
				screen.ZoomUI.PopPage();
			});
			groupList.AddItem(shipDesign);
			page.AddGroup(groupList);
			
			return page;
		}
		
		/// <summary>
		/// "Okay..." pops twice, leaving this page and the code-entry page beneath it.
		/// </summary>
		protected Page createBadCodeSubpage()
		{
			var page = new Page(layer, "Invalid Code");

			var descGroup = new Group(layer, font);
			var desc = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] { "That is not a valid code." });
			descGroup.AddItem(desc);
			page.AddGroup(descGroup);

			var doneGroup = new Group(layer, font);
			var doneBtn = new SuperSubpageButton(layer, "Okay...", font);
			doneBtn.Pressed += (object s, EventArgs e) => {
				screen.ZoomUI.PopPage();
				screen.ZoomUI.PopPage();
			};
			doneGroup.AddItem(doneBtn);
			page.AddGroup(doneGroup);
			
			return page;
		}
		
		/// <summary>
		/// One priced button per recent enemy, each charged at 80% of its blueprint price in coins
		/// and bits, with credits recomputed from that.
		/// </summary>
		protected Page createEnemyBlueprintSubpage(int i)
		{
			var page = new Page(layer, "Recent Enemies");
			
			var groupList = new Group(layer, font);
			for (int j=0; j<screen.Storage.RecentEnemies.Count; j++) {
				var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.RecentEnemies[j]);
				ship.Rebuild();
				BitShipResourceRequirement cost = costFactory.GetCostForBlueprint(ship, calculateOffense(ship));
				cost.Coins = (long)(cost.Coins * 0.8f);
				cost.Experience = (long)(cost.Experience * 0.8f);
				cost.Credits = costFactory.GetCreditCost(cost);
				var shipDesign = createPurchaseButton("Select Enemy Ship", cost);
				shipDesign.Icon = new Frame(ship.Texture, new Vector2(ship.Texture.Width/2, ship.Texture.Height/2), SpriteEffects.FlipVertically);
				
				allowPurchasePage(shipDesign, "ship_enemy", "Create a ship that is a copy of this enemy.", () => {
					// Each callback stores the seed of the ship built in its own loop iteration.
					screen.Storage.Ships.Add(i, new ParticleShooterStorage.DesignData() {
						Seed = ship.Seed,
						Name = GetNextShipName(),
						AssimilationRate = 0.5f
					});
					screen.Storage.IsDirty = true;
					screen.ZoomUI.PopPage();
					screen.ZoomUI.PopPage();
				});
				
				groupList.AddItem(shipDesign);
			}

			page.AddGroup(groupList);
			return page;
		}

		/// <summary>
		/// Squadron slot button: a living ship opens the edit page, a destroyed ship is marked
		/// "(Destroyed)" in red and opens repair, and an empty slot opens the mini ship shop.
		/// </summary>
		protected SuperSubpageButton createEditSquadShipButton(int i)
		{
			SuperSubpageButton button;
			if (screen.Storage.Squad.ContainsKey(i))
			{
				PixelSpaceship ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Squad[i].Seed);
				ship.Rebuild();
				int offense = calculateMiniOffense(ship);
				string shipName = screen.Storage.Squad[i].Name ?? "Unnamed Ship";
				button = new SuperSubpageButton(layer, shipName, font) { Icon=new Frame(ship.Texture, new Rectangle(8, 8, ship.Texture.Width-16, ship.Texture.Height-16), new Vector2(ship.Texture.Width/2 - 8, ship.Texture.Height/2 - 8), SpriteEffects.FlipVertically), IconColor=Color.White, TextColor=Color.White };
				string offenseString = "Offense: " + offense;
				button.SetValue1(offenseString);
				button.ShowProgress(getMiniSystemsPercent(i));
				if (screen.Storage.Squad[i].Alive)
				{
					button.Pressed += (object s, EventArgs e) => {
						button.SubPage = createEditSquadPage(i);
					};
				} else {
					button.Text += " (Destroyed)";
					button.IconColor = Color.Red;
					button.TextColor = Color.Red;
					button.Pressed += (object s, EventArgs e) => {
						button.SubPage = createDeadSquadPage(i);
					};
				}
			} else {
				button = new SuperSubpageButton(layer, "Empty Slot", font) { IconColor=Color.White, TextColor=Color.White };
				button.Pressed += (object s, EventArgs e) => {
					// An empty slot passes a null seed, so each offered mini gets a random hue.
					// The price is GetCostForMiniShip(1), and the shop is limited to 1 or 2
					// weapons and 1 or 2 offense. The purchased mini is stored alive with the next
					// generated name.
					button.SubPage = createMiniShipPage(null, costFactory.GetCostForMiniShip(1), 1, 2, 1, 2, mini => {
						ParticleShooterStorage.DesignData design = new ParticleShooterStorage.DesignData();
						design.Seed = mini.Seed;
						design.Alive = true;
						design.Name = GetNextShipName();
						screen.Storage.Squad.Add(i, design);
						screen.Storage.IsDirty = true;
						screen.ZoomUI.PopPage();
					});
				};
			}
			return button;
		}

		/// <summary>
		/// Edit page for squadron ship i; the icon, upgrade entries and remove option are rebuilt
		/// on every visit.
		/// </summary>
		protected Page createEditSquadPage(int i)
		{
			var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Squad[i].Seed);
			ship.Rebuild();
			int offense = calculateMiniOffense(ship);
			string shipName = screen.Storage.Squad[i].Name ?? "Unnamed Ship";
			var Page = new Page(layer, shipName);
			
			var descGroup = new Group(layer, font);
			// The icon starts with an empty frame and gets the cropped ship texture in
			// NavigatedTo.
			var icon = new ImageItem(layer, new Frame());
			descGroup.AddItem(icon);
			Page.AddGroup(descGroup);

			var renameGroup = new Group(layer, font);
			var renameButton = new SubPageButton(layer, "Rename", font);
			renameButton.Pressed += (object s2, EventArgs e2) => {
				renameButton.SubPage = createRenameSquadSubpage(i);
			};
			renameGroup.AddItem(renameButton);
			Page.AddGroup(renameGroup);
			
			var upgradeGroup = new Group(layer, font);
			Page.AddGroup(upgradeGroup);
			var buttonGroup = new Group(layer, font);
			Page.AddGroup(buttonGroup);
			
			Page.NavigatedTo += delegate(object s2, EventArgs e2) {
				// Stops if the slot has been emptied, for example by the remove purchase below.
				if (!screen.Storage.Squad.ContainsKey(i))
					return;
				
				ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Squad[i].Seed);
				ship.Rebuild();

				icon.Image.Frame = new Frame(ship.Texture, new Rectangle(8, 8, ship.Texture.Width-16, ship.Texture.Height-16), new Vector2(ship.Texture.Width/2 - 8, ship.Texture.Height/2 - 8), SpriteEffects.FlipVertically);
				offense = calculateMiniOffense(ship);

				clearGroup(upgradeGroup);

				SuperSubpageButton weaponBtn = new SuperSubpageButton(layer, "Power Systems", font) { Icon=new Frame(screen.PixelContent.BulletTexture, new Rectangle(128, 64, 60, 64), new Vector2(32, 28), SpriteEffects.None), IconColor=Color.White, TextColor=Color.White };
				weaponBtn.ShowProgress(getMiniSystemsPercent(i));
				weaponBtn.Pressed += (object s, EventArgs e) => {
					weaponBtn.SubPage = createMiniPowerSubpage(i);
				};
				upgradeGroup.AddItem(weaponBtn);

				var paintBtn = new SuperSubpageButton(layer, "Paint Ship", font) { Icon=new Frame(screen.Content.Load<Texture2D>(@"Images\Craftitude\colors")), IconColor=Color.White, TextColor=Color.White };
				paintBtn.Pressed += (object s, EventArgs e) =>
				{
					paintBtn.SubPage = createPaintMiniSubpage(i);
				};
				upgradeGroup.AddItem(paintBtn);

				clearGroup(buttonGroup);

					// Removing a squadron ship refunds half of its price in coins and bits as
					// negative costs, with consumables and credits cleared, as for main ships.
					var cost = costFactory.GetCostForMiniShip(screen.Storage.Squad[i]);
					cost.Coins = (int)(-cost.Coins * 0.5f);
					cost.Experience = (int)(-cost.Experience * 0.5f);
					cost.ConsumableResources.Clear();
					cost.Credits = 0;


					var select = createPurchaseButton("Remove Ship", cost);
					allowPurchasePage(select, "_sell_destroyed_squad_" + i, "Delete this ship forever?", () => {
						screen.Storage.Squad.Remove(i);
						screen.Storage.IsDirty = true;
						screen.ZoomUI.PopPage();
					});
					buttonGroup.AddItem(select);
			};
			
			return Page;
		}

		/// <summary>
		/// Repair for a destroyed squadron ship, priced from ExtraSquads. Paying raises that count,
		/// so the next squadron repair is priced from the higher count.
		/// </summary>
		protected Page createDeadSquadPage(int i)
		{
			var ship = new PixelSpaceship(screen.PixelScreen, screen.Storage.Squad[i].Seed);
			ship.Rebuild();
			string shipName = screen.Storage.Squad[i].Name ?? "Unnamed Ship";
			var Page = new Page(layer, shipName);
			
			var descGroup = new Group(layer, font);
			var icon = new ImageItem(layer, new Frame(ship.Texture, new Rectangle(8, 8, ship.Texture.Width-16, ship.Texture.Height-16), new Vector2(ship.Texture.Width/2 - 8, ship.Texture.Height/2 - 8), SpriteEffects.FlipVertically));
			icon.Color = Color.Red;
			descGroup.AddItem(icon);
			var descText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "This ship has been destroyed. It will be repaired next game, automatically, or you can pay to repair it now." });
			descGroup.AddItem(descText);
			Page.AddGroup(descGroup);

			var buttonGroup = new Group(layer, font);
			var contCost = costFactory.GetContinueCost(screen.ExtraSquads);
			var regen = createPurchaseButton("Repair Ship", contCost);
			allowPurchasePage(regen, "_regen_squad_" + i, null, () => {
				screen.Storage.Squad[i].Alive = true;
				screen.ExtraSquads++;
				screen.Storage.IsDirty = true;
				screen.ZoomUI.PopPage();
			});

			buttonGroup.AddItem(regen);
			Page.AddGroup(buttonGroup);
			return Page;
		}

		/// <summary>
		/// Price of unlocking the reserve slot with index i; the same button form, recoloured, also
		/// serves as the locked placeholder.
		/// </summary>
		protected BitShipUpgradeButton createUnlockReserveSlotButton(int i) {
			var cost = costFactory.GetUnlockReserveSlotCost(i);
			var slotButton = createPurchaseButton("Unlock Ship Slot", cost);
			slotButton.Icon = new Frame(screen.Content.Load<Texture2D>(@"Icons\lock"));
			return slotButton;
		}

		/// <summary>
		/// Squadron counterpart of createUnlockReserveSlotButton, priced by GetUnlockSquadCost(i).
		/// </summary>
		protected BitShipUpgradeButton createUnlockSquadSlotButton(int i) {
			var cost = costFactory.GetUnlockSquadCost(i);
			var slotButton = createPurchaseButton("Unlock Squadron Slot", cost);
			slotButton.Icon = new Frame(screen.Content.Load<Texture2D>(@"Icons\lock"));
			return slotButton;
		}

		/// <summary>
		/// Paint page for main ship i. The sliders edit a copy of the seed and rebuild a preview
		/// ship; the stored seed is replaced only when the paint purchase completes.
		/// </summary>
		protected Page createPaintSubpage(int i)
		{
			var seed = SpaceshipSeedHelper.Copy(screen.Storage.Ships[i].Seed);	
			var ship = new PixelSpaceship(screen.PixelScreen, seed);
			ship.Rebuild();
			var page = new Page(layer, "Paint Hull");

			var descGroup = new Group(layer, font);
			// The preview's origin is taken from the active ship's texture size rather than the
			// preview's.
			var icon = new ImageItem(layer, new Frame(ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically));
			descGroup.AddItem(icon);
			page.AddGroup(descGroup);

			var groupList = new Group(layer, font);

			// Each part gets a slider from 1 to 256, which maps to hue index 0 to 255 by
			// subtracting 1.
			var frontSlide = new SliderControl(layer, "Nose", font, 1, 256);
			
			frontSlide.BindValue1(() => null);
			frontSlide.ValueChanged += (s, e) => {
				// The slider bar is tinted with the chosen hue at saturation and lightness 0.5
				// (hue index 128 gives hue 128 / 255, about 0.5), and the preview is rebuilt from
				// the edited copy.
				frontSlide.SliderColor = ColorConverter.HSL_to_RGB((frontSlide.Value-1) / 255.0, 0.5, 0.5);
				SpaceshipSeedHelper.SetFrontColor(seed, frontSlide.Value-1);
				ship.Rebuild();
				icon.Image.Frame = new Frame(ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically);
			}; 
			// The slider starts at the stored color plus 1; the handler is attached first, so if
			// this assignment raises ValueChanged, the tint and preview are set up at once.
			frontSlide.Value = SpaceshipSeedHelper.GetFrontColor(screen.Storage.Ships[i].Seed) + 1;
			groupList.AddItem(frontSlide);

			var midSlide = new SliderControl(layer, "Body", font, 1, 256);
			
			midSlide.BindValue1(() => null);
			midSlide.ValueChanged += (s, e) => {
				midSlide.SliderColor = ColorConverter.HSL_to_RGB((midSlide.Value-1) / 255.0, 0.5, 0.5);
				SpaceshipSeedHelper.SetMidColor(seed, midSlide.Value-1);
				ship.Rebuild();
				icon.Image.Frame = new Frame(ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically); 
			};
			midSlide.Value = SpaceshipSeedHelper.GetMidColor(screen.Storage.Ships[i].Seed) + 1;
			groupList.AddItem(midSlide);

			var backSlide = new SliderControl(layer, "Tail", font, 1, 256);
			
			backSlide.BindValue1(() => null);
			backSlide.ValueChanged += (s, e) => {
				backSlide.SliderColor = ColorConverter.HSL_to_RGB((backSlide.Value-1) / 255.0, 0.5, 0.5);
				SpaceshipSeedHelper.SetBackColor(seed, backSlide.Value-1);
				ship.Rebuild();
				icon.Image.Frame = new Frame(ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically);
			}; 
			backSlide.Value = SpaceshipSeedHelper.GetBackColor(screen.Storage.Ships[i].Seed) + 1;
			groupList.AddItem(backSlide);
			
			page.AddGroup(groupList);

			var doneGroup = new Group(layer, font);
			var cost = costFactory.GetPaintCost();
			var repaintBtn = createPurchaseButton("Paint", cost);
			// For a ship with an assimilation rate above 0, the purchase page warns that the paint
			// only lasts until the shape changes.
			allowPurchasePage(repaintBtn, "repaint_ship", screen.Storage.Ships[i].AssimilationRate > 0? "Note: Paint will only last until shape changes." : null, () => {
				screen.Storage.Ships[i].Seed = seed;
				screen.Storage.IsDirty = true;
				
				page.ZoomUI.PopPage();
			});
			doneGroup.AddItem(repaintBtn);
			page.AddGroup(doneGroup);
			return page;
		}
		
		/// <summary>
		/// Raises the stored counter before building the name, and the name uses the counter plus
		/// one: a counter at 0 becomes 1 and yields "Ship #2".
		/// </summary>
		protected string GetNextShipName()
		{
			screen.Storage.ShipsCreated += 1;
			return "Ship #" + (screen.Storage.ShipsCreated + 1);
		}
		
		/// <summary>
		/// Paint page for squadron ship i with a single slider that writes one hue to all four
		/// color parts of a seed copy.
		/// </summary>
		protected Page createPaintMiniSubpage(int i)
		{
			var seed = SpaceshipSeedHelper.Copy(screen.Storage.Squad[i].Seed);	
			var ship = new PixelSpaceship(screen.PixelScreen, seed);
			ship.Rebuild();
			var page = new Page(layer, "Paint Ship");

			var descGroup = new Group(layer, font);
			var icon = new ImageItem(layer, new Frame(ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically));
			descGroup.AddItem(icon);
			page.AddGroup(descGroup);

			var groupList = new Group(layer, font);

			var midSlide = new SliderControl(layer, "Body", font, 1, 256);
			
			midSlide.BindValue1(() => null);
			midSlide.ValueChanged += (s, e) => {
				midSlide.SliderColor = ColorConverter.HSL_to_RGB((midSlide.Value-1) / 255.0, 0.5, 0.5);
				// Back, cockpit, front and mid colors all receive the same hue index, so the whole
				// mini ship is one color.
				SpaceshipSeedHelper.SetBackColor(seed, midSlide.Value-1);
				SpaceshipSeedHelper.SetCockpitColor(seed, midSlide.Value-1);
				SpaceshipSeedHelper.SetFrontColor(seed, midSlide.Value-1);
				SpaceshipSeedHelper.SetMidColor(seed, midSlide.Value-1);
				ship.Rebuild();
				icon.Image.Frame = new Frame(ship.Texture, new Vector2(screen.PlayerShip.Ship.Texture.Width/2, screen.PlayerShip.Ship.Texture.Height/2), SpriteEffects.FlipVertically); 
			};
			midSlide.Value = SpaceshipSeedHelper.GetMidColor(screen.Storage.Squad[i].Seed) + 1;
			groupList.AddItem(midSlide);

			page.AddGroup(groupList);

			var doneGroup = new Group(layer, font);
			// The price is fixed at 500 bits and 500 coins, with the experience interface attached
			// so the bits part is drawn from stored Bits.
			var cost = new BitShipResourceRequirement(screen.TaptitudeGame);
			cost.ExpInterface = ExperienceInterface;
			cost.Experience = 500;
			cost.Coins = 500;
			var shipButton = createPurchaseButton("Paint", cost);
			allowPurchasePage(shipButton, "repaint_squad_" + i, null, () => {
				screen.Storage.Squad[i].Seed = seed;
				screen.Storage.IsDirty = true;
				
				page.ZoomUI.PopPage();
			});
			doneGroup.AddItem(shipButton);
			page.AddGroup(doneGroup);
			return page;
		}

		/// <summary>
		/// Describes a price in one of three ways: a short note when only credits or nothing is
		/// involved, a "You Get" list when coins or bits are negative, or a "Requires / You Have"
		/// list with check or cross marks otherwise.
		/// </summary>
		public Group BuildResourceRequirementGroup(BitShipResourceRequirement resourceRequirement)
		{
			var resourceRequirementGroup = new Group(layer, font);
			// With no bits, coins or consumables, the group holds only a note: credits-only when
			// Credits is above zero, a plain confirmation prompt otherwise.
			if (resourceRequirement.Experience == 0 &&
			    resourceRequirement.Coins == 0 &&
			    (resourceRequirement.ConsumableResources == null || resourceRequirement.ConsumableResources.Count == 0))
			{
				if (resourceRequirement.Credits > 0)
				{
					var enoughCreditsText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] {
						"This can only be purchased with credits."
					});
					resourceRequirementGroup.AddItem(enoughCreditsText);
				}
				else
				{
					var enoughCreditsText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] {
						"Please confirm."
					});
					resourceRequirementGroup.AddItem(enoughCreditsText);
				}

				return resourceRequirementGroup;
			}

			// A negative coin or bit amount marks a grant, such as the remove-ship refunds, and
			// each negative part is shown negated: Coins -500 shows "You Get: 500".
			if (resourceRequirement.Experience < 0 || resourceRequirement.Coins < 0)
			{
				var descText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] {
					"This will grant you the following:"
				});
				resourceRequirementGroup.AddItem(descText);
			
			
				var upgradeInventoryService = ServiceCache<UpgradeInventoryService>.Get(screen.TaptitudeGame);
			
				if (resourceRequirement.Experience < 0)
				{
					var experienceName = "Bits";
					var sosayButton = new SuperSubpageButton(layer, experienceName, font)
					{
						HideArrow = true,
						Icon = smallBitIcon
					};
					sosayButton.SetValue1("You Get:  " + LevelManager.CountConverter(-resourceRequirement.Experience));
					resourceRequirementGroup.AddItem(sosayButton);
				}
			
				if (resourceRequirement.Coins < 0)
				{
					var coinsButton = new SuperSubpageButton(layer, "Coins", screen.TaptitudeGame.ZoomUIFont)
					{
						HideArrow = true,
						Icon = coinIcon
					};
					coinsButton.SetValue1("You Get:  " + LevelManager.CountConverter(-resourceRequirement.Coins));
					resourceRequirementGroup.AddItem(coinsButton);
				}
			
				if (resourceRequirement.ConsumableResources != null && resourceRequirement.ConsumableResources.Count > 0)
				{
					foreach (var cres in resourceRequirement.ConsumableResources)
					{
						ConsumableResource crescopy = cres;
						var upgrade = upgradeInventoryService.GetUpgrade(crescopy.UpgradeID);
						var itemButton = new SuperSubpageButton(layer, upgrade.DisplayName, font)
						{
							HideArrow = true,
							Icon = new Frame(layer.Screen.Content.Load<Texture2D>(upgrade.IconPath))
						};
						itemButton.SetValue1("You Get:  " + LevelManager.CountConverter(-crescopy.Count));
						resourceRequirementGroup.AddItem(itemButton);
					}
				}
			}
			else
			{
				// Normal price: each positive part shows the required amount, how much the player
				// has, and a check or cross from the matching CanAfford test.
				var upgradeInventoryService = ServiceCache<UpgradeInventoryService>.Get(screen.TaptitudeGame);
			
				if (resourceRequirement.Experience > 0)
				{
					var experienceName = "Bits";
					
					var sosayButton = new SuperSubpageButton(layer, experienceName, font)
					{
						HideArrow = true,
						Icon = smallBitIcon
					};
					
					sosayButton.SetValue1("Requires:  " + LevelManager.CountConverter(resourceRequirement.Experience));
					// The current amount is read through ExperienceInterface, which is the stored
					// Bits count.
					sosayButton.SetValue2("You Have:  " + LevelManager.CountConverter(ExperienceInterface.GetExperience()));
					
					if (resourceRequirement.CanAffordExperience())
					{
						sosayButton.AddStatus(new Frame(screen.TaptitudeGame.Content.Load<Texture2D>(@"Icons\check")));
					}
					else
					{
						sosayButton.AddStatus(new Frame(screen.TaptitudeGame.Content.Load<Texture2D>(@"Icons\x")));
					}
					
					resourceRequirementGroup.AddItem(sosayButton);
				}
			
				if (resourceRequirement.Coins > 0)
				{
					var coinsButton = new SuperSubpageButton(layer, "Coins", screen.TaptitudeGame.ZoomUIFont)
					{
						HideArrow = true,
						Icon = coinIcon
					};
					coinsButton.SetValue1("Requires:  " + LevelManager.CountConverter(resourceRequirement.Coins));
					coinsButton.SetValue2("You Have:  " + LevelManager.CountConverter(upgradeInventoryService.GetCoinCount()));
					
					if (resourceRequirement.CanAffordCoins())
					{
						coinsButton.AddStatus(new Frame(screen.TaptitudeGame.Content.Load<Texture2D>(@"Icons\check")));
					}
					else
					{
						coinsButton.AddStatus(new Frame(screen.TaptitudeGame.Content.Load<Texture2D>(@"Icons\x")));
					}
					
					resourceRequirementGroup.AddItem(coinsButton);
				}
			
				if (resourceRequirement.ConsumableResources != null && resourceRequirement.ConsumableResources.Count > 0)
				{
					foreach (var cres in resourceRequirement.ConsumableResources)
					{
						var crescopy = cres;
						var upgrade = upgradeInventoryService.GetUpgrade(crescopy.UpgradeID);
						var itemButton = new SuperSubpageButton(layer, upgrade.DisplayName, font)
						{
							HideArrow = true,
							Icon = new Frame(layer.Screen.Content.Load<Texture2D>(upgrade.IconPath))
						};
						itemButton.SetValue1("Required:  " + LevelManager.CountConverter(crescopy.Count));
						// Held quantities of consumables come from each upgrade's state under the
						// "craftitude" key.
						itemButton.SetValue2("You Have:  " + LevelManager.CountConverter(upgrade.GetUpgradeState("craftitude").Quantity));
						
						if (resourceRequirement.CanAffordConsumableResource(crescopy))
						{
							itemButton.AddStatus(new Frame(screen.TaptitudeGame.Content.Load<Texture2D>(@"Icons\check")));
						}
						else
						{
							itemButton.AddStatus(new Frame(screen.TaptitudeGame.Content.Load<Texture2D>(@"Icons\x")));
						}
						resourceRequirementGroup.AddItem(itemButton);
					}
				}
			}

			return resourceRequirementGroup;
		}

		/// <summary>
		/// Wires a button so that pressing it builds the purchase page for a cost captured now. A
		/// price shows requirements and then a purchase button, a shortfall note, a credits button,
		/// or several of these; with no price a plain confirmation page is shown.
		/// </summary>
		protected void allowPurchasePage(SuperSubpageButton button, BitShipResourceRequirement cost, string purchase_id, string description, Action callback)
		{
			button.Pressed += (s2, e2) => {
				// Both flags are evaluated when pressed. The credits-only flag is true when only
				// Credits is non-zero, for example Coins 0, Experience 0, no consumables and
				// Credits 5.
				bool canAffordWithoutCredits = cost.CanAffordWithoutCredits();
				bool canAffordOnlyWithCredits = cost.Coins == 0 && cost.Experience == 0 && (cost.ConsumableResources == null || cost.ConsumableResources.Count == 0) && cost.Credits > 0;

				if (cost.HasCost)
				{
					var page = new Page(this.layer, button.Text);
					if (description != null)
					{
						var descgroup = new Group(this.layer, font);
						var desctext = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] {
							description
						});
						descgroup.AddItem(desctext);
						page.AddGroup(descgroup);
					}
	
					var failGroup = BuildResourceRequirementGroup(cost);
					if (cost.HasCost)
						failGroup.Text = "Resource Requirements";
					page.AddGroup(failGroup);
	
					var confirmGroup = new Group(layer, font);
					page.AddGroup(confirmGroup);
	
					// Pay-with-resources appears when the player can afford it without credits and
					// the price is not credits-only. If not affordable and not credits-only, a
					// shortfall explanation is shown instead.
					if (canAffordWithoutCredits && !canAffordOnlyWithCredits)
					{
						string confirmText = "Purchase";
						// The label says "Confirm" instead of "Purchase" when neither coins nor
						// bits are positive, as with the negative refund prices.
						if (cost.Coins <= 0 && cost.Experience <= 0)
						{
							confirmText = "Confirm";
						}
						var doPurchase = new SuperSubpageButton(layer, confirmText, font) {
							HideArrow = true
						};
						confirmGroup.AddItem(doPurchase);
						doPurchase.Pressed += (object s3, EventArgs e3) =>
						{
							// Resources are consumed before the callback runs, and the purchase
							// page is popped after it, so callbacks that pop further pages do so
							// beneath this one.
							cost.ConsumeResources();
							if (callback != null)
								callback();
							screen.ZoomUI.PopPage();
						};
					}
					else if (!canAffordOnlyWithCredits)
					{
						var nopeText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] {
							"You do not have the necessary resources to purchase this upgrade.",
							"Bits are collected from enemy ships. Coins can be earned in any Taptitude game. Other resources can be crafted in Craftitude or collected as prizes in other games."
						});
						confirmGroup.AddItem(nopeText);
					}

					// The credits button can sit next to the resource purchase. Its path runs the
					// callback and pops without calling ConsumeResources, and the credit amount is
					// read from the cost each time through the lambda.
					if (cost.Credits > 0)
					{
						var creditsButton = screen.TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "bitship_" + purchase_id, () => (int)cost.Credits, new Frame(), null, () => {
							if (callback != null)
								callback();
							screen.ZoomUI.PopPage();
						});
						confirmGroup.AddItem(creditsButton);
					}

					button.SubPage = page;
				}
				else
				{
					// When HasCost is false, the description is shown on a simple confirmation
					// page; confirming runs the callback and pops, while cancelling only pops.
					button.SubPage = screen.TaptitudeGame.ZoomUiBuilder.BuildConfirmationPage(layer, description, () =>
					{
						if (callback != null)
							callback();
						screen.ZoomUI.PopPage();
					}, () => {
						screen.ZoomUI.PopPage();
					});
				}
			};
		}

		/// <summary>
		/// Same flow as the overload above, but every check reads button.Cost when pressed, so
		/// changes made to the button's cost after wiring (as on the evolution pages) are taken
		/// into account.
		/// </summary>
		protected void allowPurchasePage(BitShipUpgradeButton button, string purchase_id, string description, Action callback)
		{
			button.Pressed += (s2, e2) => {
				bool canAffordWithoutCredits = button.Cost.CanAffordWithoutCredits();
				bool canAffordOnlyWithCredits = button.Cost.Coins == 0 && button.Cost.Experience == 0 && (button.Cost.ConsumableResources == null || button.Cost.ConsumableResources.Count == 0) && button.Cost.Credits > 0;

				if (button.Cost.HasCost)
				{
					var page = new Page(this.layer, button.Text);
					if (description != null)
					{
						var descgroup = new Group(this.layer, font);
						var desctext = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] {
							description
						});
						descgroup.AddItem(desctext);
						page.AddGroup(descgroup);
					}
	
					var failGroup = BuildResourceRequirementGroup(button.Cost);
					if (button.Cost.HasCost)
						failGroup.Text = "Resource Requirements";
					page.AddGroup(failGroup);
	
					var confirmGroup = new Group(layer, font);
					page.AddGroup(confirmGroup);
	
					if (canAffordWithoutCredits && !canAffordOnlyWithCredits)
					{
						string confirmText = "Purchase";
						if (button.Cost.Coins <= 0 && button.Cost.Experience <= 0)
						{
							confirmText = "Confirm";
						}
						var doPurchase = new SuperSubpageButton(layer, confirmText, font) {
							HideArrow = true
						};
						confirmGroup.AddItem(doPurchase);
						doPurchase.Pressed += (object s3, EventArgs e3) =>
						{
							button.Cost.ConsumeResources();
							if (callback != null)
								callback();
							screen.ZoomUI.PopPage();
						};
					}
					else if (!canAffordOnlyWithCredits)
					{
						var nopeText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] {
							"You do not have the necessary resources to purchase this upgrade.",
							"Bits are collected from enemy ships. Coins can be earned in any Taptitude game. Other resources can be crafted in Craftitude or collected as prizes in other games."
						});
						confirmGroup.AddItem(nopeText);
					}

					if (button.Cost.Credits > 0)
					{
						var creditsButton = screen.TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "bitship_" + purchase_id, () => (int)button.Cost.Credits, new Frame(), null, () => {
							if (callback != null)
								callback();
							screen.ZoomUI.PopPage();
						});
						confirmGroup.AddItem(creditsButton);
					}

					button.SubPage = page;
				}
				else
				{
					button.SubPage = screen.TaptitudeGame.ZoomUiBuilder.BuildConfirmationPage(layer, description, () =>
					{
						if (callback != null)
							callback();
						screen.ZoomUI.PopPage();
					}, () => {
						screen.ZoomUI.PopPage();
					});
				}
			};
		}

		/// <summary>
		/// Variant of the BitShipUpgradeButton flow that puts another button at the top of the
		/// purchase page instead of a description; without a price its confirmation page has no
		/// description.
		/// </summary>
		protected void allowPurchasePageWithButton(BitShipUpgradeButton button, string purchase_id, BitShipUpgradeButton otherButton, Action callback)
		{
			button.Pressed += (s2, e2) => {
				bool canAffordWithoutCredits = button.Cost.CanAffordWithoutCredits();
				bool canAffordOnlyWithCredits = button.Cost.Coins == 0 && button.Cost.Experience == 0 && (button.Cost.ConsumableResources == null || button.Cost.ConsumableResources.Count == 0) && button.Cost.Credits > 0;

				if (button.Cost.HasCost)
				{
					var page = new Page(this.layer, button.Text);
					if (otherButton != null)
					{
						var descgroup = new Group(this.layer, font);
						descgroup.AddItem(otherButton);
						page.AddGroup(descgroup);
					}
	
					var failGroup = BuildResourceRequirementGroup(button.Cost);
					if (button.Cost.HasCost)
						failGroup.Text = "Resource Requirements";
					page.AddGroup(failGroup);
	
					var confirmGroup = new Group(layer, font);
					page.AddGroup(confirmGroup);
	
					if (canAffordWithoutCredits && !canAffordOnlyWithCredits)
					{
						string confirmText = "Purchase";
						if (button.Cost.Coins <= 0 && button.Cost.Experience <= 0)
						{
							confirmText = "Confirm";
						}
						var doPurchase = new SuperSubpageButton(layer, confirmText, font) {
							HideArrow = true
						};
						confirmGroup.AddItem(doPurchase);
						doPurchase.Pressed += (object s3, EventArgs e3) =>
						{
							button.Cost.ConsumeResources();
							if (callback != null)
								callback();
							screen.ZoomUI.PopPage();
						};
					}
					else if (!canAffordOnlyWithCredits)
					{
						var nopeText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] {
							"You do not have the necessary resources to purchase this upgrade.",
							"Bits are collected from enemy ships. Coins can be earned in any Taptitude game. Other resources can be crafted in Craftitude or collected as prizes in other games."
						});
						confirmGroup.AddItem(nopeText);
					}

					if (button.Cost.Credits > 0)
					{
						var creditsButton = screen.TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "bitship_" + purchase_id, () => (int)button.Cost.Credits, new Frame(), null, () => {
							if (callback != null)
								callback();
							screen.ZoomUI.PopPage();
						});
						confirmGroup.AddItem(creditsButton);
					}

					button.SubPage = page;
				}
				else
				{
					button.SubPage = screen.TaptitudeGame.ZoomUiBuilder.BuildConfirmationPage(layer, null, () =>
					{
						if (callback != null)
							callback();
						screen.ZoomUI.PopPage();
					}, () => {
						screen.ZoomUI.PopPage();
					});
				}
			};
		}

		/// <summary>
		/// Wraps a cost in a priced button with the shared icons. Unaffordable items get red text,
		/// judged once at creation, so the colour does not change if resources change while the
		/// button is shown.
		/// </summary>
		protected BitShipUpgradeButton createPurchaseButton(string text, BitShipResourceRequirement cost)
		{
			var shipButton = new BitShipUpgradeButton(screen, layer, text, cost, font, bitIcon, coinIcon, creditIcon);
			bool canAfford = cost.CanAfford();
			if (!canAfford) {
				shipButton.TextColor = Color.Red;
			}

			return shipButton;
		}
		
		/// <summary>
		/// Display-only button for a fixed rate: the bar is the rate itself, and 0.25 reads
		/// "Assimilation Rate: 50%" and "Regeneration Factor: 25%".
		/// </summary>
		protected SuperSubpageButton createShowAssimilationButton(float rate)
		{
			var assimButton = new SuperSubpageButton(layer, null, font);

			assimButton.BindProgress(() => rate);
			assimButton.BindValue1(() => describeStability(rate));
			assimButton.BindValue2(() => describeHealingFactor(rate));

			return assimButton;
		}

		protected SuperSubpageButton createSetAssimilationButton(float rate)
		{
			// Pressing applies the rate to the screen's player ship and pops one page; storage is
			// not changed here.
			var assimButton = createShowAssimilationButton(rate);
			assimButton.Pressed += (s, e) => {
				screen.PlayerShip.AssimilationRate = rate;
				screen.ZoomUI.PopPage();
			};
			return assimButton;
		}

		/// <summary>
		/// Offers five preset assimilation rates, from 0.1 to 1.0; each button applies its rate to
		/// the player ship and returns.
		/// </summary>
		protected Page createAssimilationSubpage()
		{
			var page = new Page(layer, "Assimilation Engine");
			
			var descGroup = new Group(layer, font);
			var descText = screen.TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "Your Bit Ship aborbs Bits of other ships to repair itself. Doing this alters its shape, as well. You may adjust how much of the enemy ship is assimilated into your own ship, but this also affects how well your ship repairs itself." });
			descGroup.AddItem(descText);
			page.AddGroup(descGroup);
			
			var groupList = new Group(layer, font);
			groupList.AddItem(createSetAssimilationButton(0.1f));
			groupList.AddItem(createSetAssimilationButton(0.25f));
			groupList.AddItem(createSetAssimilationButton(0.5f));
			groupList.AddItem(createSetAssimilationButton(0.75f));
			groupList.AddItem(createSetAssimilationButton(1.0f));
			
			page.AddGroup(groupList);
			return page;
		}

		/// <summary>
		/// The screen supplies storage, content, the zoom UI and the player ship; every page reads
		/// and writes game state through it.
		/// </summary>
		ParticleShooterScreen screen;
		ScreenLayer layer;
		SpriteFont font;
		
		/// <summary>
		/// Links cost experience to stored Bits; it is set up in the constructor and attached to
		/// costs built here.
		/// </summary>
		BitShipResourceRequirement.ExperienceInterface ExperienceInterface;

		Frame bitIcon;
		Frame coinIcon;
		Frame smallBitIcon;
		Frame creditIcon;
		
		/// <summary>
		/// Source of all prices except the evolution placeholder costs and the fixed squadron paint
		/// cost; it is built with the same experience interface.
		/// </summary>
		BitShipCostFactory costFactory;
	}
}
