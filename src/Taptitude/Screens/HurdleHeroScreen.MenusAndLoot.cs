/*
 * Builds the Hurdle Hero zoom-UI menus and a long run of loot factory helpers for the runner
 * screen. The main menu stacks a quest button, a status group, an ability-points readout and one
 * button per ability; the quest and ability buttons build their subpages when pressed, from the
 * runner's state at that moment. Checkpoint buttons read the unlocked checkpoint IDs and the coin
 * balance, start a race and deduct the stage cost. Ability pages change the runner's ability
 * values and must refresh both the main-menu buttons passed down to them and their own local
 * copies. Each loot helper forwards a LootType and a float to CreateLoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Taptitude.Descriptors;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Util;
using Taptitude.Screens.Games;
using Taptitude.Sprites;
using Newtonsoft.Json;
using Taptitude.Upgrades;
using System.Xml.Linq;
using MiveNix.Screens;
using Taptitude.Layout;
using static Taptitude.Descriptors.LevelManager;
using Taptitude.Screens.Games.HurdleHero;
using MiveNix.Audio;
using System.Collections;

namespace Taptitude.Screens
{
	public partial class HurdleHeroScreen : RunnerSpriteScreen
	{
		/// <summary>
		/// Plain data for one checkpoint: Id is matched against RunnerSprite.CheckpointsUnlocked,
		/// Cost is charged in coins, and a Cost of 0 makes the stage usable even when its Id is not
		/// in the unlocked set.
		/// </summary>
		public class HurdleHeroStage
		{
			public string Name;
			public string Id;
			public int Cost;
			public HurdleHeroEquipment.SpellType SpellReward;
			public Func<IEnumerable<TrackSprite>>[] Milestones;
		}

		/// <summary>
		/// Groups are added in this order: quest button, status, ability points, abilities. The
		/// points button is created before the abilities group so that group can refresh its
		/// "remaining" text.
		/// </summary>
		private Page BuildMainMenu(ScreenLayer layer)
        {
            Page page = new Page(layer, "Hurdle Hero");
            
            {
                Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont);

				SubPageButton begin = new SubPageButton(layer, "Begin Quest", this.TaptitudeGame.ZoomUIFont);
				// The icon path is keyed by the level descriptor ID; unlocked checkpoint buttons
				// load the same texture.
				begin.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + LevelDescriptor.ID));

				// Height, text and icon are all scaled by 1.5 together so the enlarged button
				// keeps its proportions.
				begin.Height *= 1.5f;
				begin.TextScale *= 1.5f;
				begin.IconHeight *= 1.5f;
				begin.IconWidth *= 1.5f;
				// The checkpoints page is rebuilt on every press, so the lock state and
				// affordability reflect the coins and unlocks at that moment, not those from when
				// the main menu was built.
				begin.Pressed += (s, e) =>
				{
					begin.SubPage = BuildCheckpointsPage(layer);
				};
                group.AddItem(begin);
                page.AddGroup(group);
            }

			{
				Group group = BuildStatusGroup(layer);
				page.AddGroup(group);
			}

			Group aggroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
			// Kept in a local so that ability description pages can update this instance when
			// points are spent or returned.
			SuperSubpageButton apb = BuildAbilityPointsButton(layer);
			aggroup.AddItem(apb);
			page.AddGroup(aggroup);

			{
				Group group = BuildAbilitiesGroup(layer, apb);
				page.AddGroup(group);
			}

            return page;
        }

		/// <summary>
		/// Puts the shared upgrade-options button first, then one checkpoint button per entry of
		/// _stages, in list order, under a "Checkpoints" heading.
		/// </summary>
		private Page BuildCheckpointsPage(ScreenLayer layer)
		{
			Page page = new Page(layer, "Begin Quest");

			{
				Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont);

				// The options button comes from the shared UI builder and is given this level's
				// descriptor, the zoom UI parser and this screen.
				SubPageButton options = this.TaptitudeGame.ZoomUiBuilder.BuildUpgradeOptionsButton(layer, LevelDescriptor, base.ZoomUI.Parser, this);
				
				group.AddItem(options);
				page.AddGroup(group);
			}

			{
				Group g = new Group(layer, this.TaptitudeGame.ZoomUIFont);
				g.Text = "Checkpoints";
				foreach (HurdleHeroStage stage in _stages)
				{
					var stageButton = BuildCheckpointButton(layer, stage);
					g.AddItem(stageButton);
				}
				page.AddGroup(g);
			}

			return page;
		}

		private UpgradeStoreZoomUIButton BuildCheckpointButton(ScreenLayer layer, HurdleHeroStage stage)
		{
			// A stage counts as bought only if its Id is already in the runner's unlocked
			// checkpoint set.
			bool bought = RunnerSprite.CheckpointsUnlocked.Contains(stage.Id);

			// The fourth argument is true only for a bought stage with a positive cost; a free
			// stage passes false even when its Id is unlocked.
			UpgradeStoreZoomUIButton button = new UpgradeStoreZoomUIButton(layer, stage.Name, stage.Cost, bought && stage.Cost > 0, TaptitudeGame.ZoomUiBuilder.CoinIcon, this.TaptitudeGame.ZoomUIFont)
			{ HideArrow = true };
			
			var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			
			// Bought or free stages get the level icon and a press handler. Any other stage gets a
			// lock icon and no handler, so pressing it does nothing.
			if (bought || stage.Cost == 0)
			{
				// Evaluated once, when the button is built, and the handler uses this snapshot.
				// Example: with 50 coins and a Cost of 100 this is false, so a press neither
				// starts the race nor charges coins.
				bool canAfford = inventory.GetCoinCount() >= stage.Cost;
				button.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + LevelDescriptor.ID));
				button.Pressed +=
					(s, e) =>
					{
						if (canAfford)
						{
							// The race starts first, then the menu closes through the button's
							// page, then the cost is removed by adding its negative. Example: a
							// Cost of 100 calls AddCoinsAndFlush(-100), and a free stage adds 0.
							StartRace(stage.Id);
							button.Group.Page.ZoomUI.Close();
							inventory.AddCoinsAndFlush(-stage.Cost);
						}
					};
			}
			else
			{
				button.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\lock"));
			}
			return button;
		}

		/// <summary>
		/// Called by both the main menu and every description page, each call making a separate
		/// button; every instance needs its own call to SetAbilityPointsButtonValues after a
		/// change.
		/// </summary>
		private SuperSubpageButton BuildAbilityPointsButton(ScreenLayer layer)
		{
			SuperSubpageButton abilityPointsButton = new SuperSubpageButton(layer, "Ability Points", this.TaptitudeGame.ZoomUIFont)
			{ Icon = new Frame(Content.Load<Texture2D>("Icons\\HurdleHero\\AbilityPoints")), HideArrow = true } ;

			SetAbilityPointsButtonValues(abilityPointsButton);

			return abilityPointsButton;
		}

		private Group BuildStatusGroup(ScreenLayer layer)
		{
			Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont);

			SuperSubpageButton levelAndXpButton = new SuperSubpageButton(layer, "Level:  " + RunnerSprite.Level, this.TaptitudeGame.ZoomUIFont)
				{ HideArrow = true, Icon = new Frame(Content.Load<Texture2D>("Images\\HurdleHero\\head")) };
			levelAndXpButton.Height *= 1.25f;
			levelAndXpButton.SetValue1("Exp:  " + LevelManager.CountConverter(RunnerSprite.Experience));
			// At the level cap the second value reads "Max Level!" instead of the experience
			// needed for the next level.
			if (RunnerSprite.Level != RunnerSprite.LevelCap)
			{
				levelAndXpButton.SetValue2("Next Level:  " + LevelManager.CountConverter(RunnerSprite.ExperienceNeededForNextLevel));
			}
			else
			{
				levelAndXpButton.SetValue2("Max Level!");
			}

			// Progress is the share of the current level's span already earned, clamped above at
			// 1. Example: thresholds of 100 and 300 with 200 experience give (200-100)/(300-100) =
			// 0.5.
			levelAndXpButton.ShowProgress(Math.Min(1f, (((float)RunnerSprite.Experience - (float)RunnerSprite.ExperienceNeededForCurrentLevel) / ((float)RunnerSprite.ExperienceNeededForNextLevel - (float)RunnerSprite.ExperienceNeededForCurrentLevel))));
			group.AddItem(levelAndXpButton);

			// Total health button
			SuperSubpageButton totalHealthButton = new SuperSubpageButton(layer, "Total Health", this.TaptitudeGame.ZoomUIFont)
				{ HideArrow = true, Icon = new Frame(Content.Load<Texture2D>("Icons\\HurdleHero\\Health")) };
			totalHealthButton.SetValue1(LevelManager.CountConverter(RunnerSprite.TotalHealth));
			group.AddItem(totalHealthButton);

			// Total magic button
			SuperSubpageButton totalMagicButton = new SuperSubpageButton(layer, "Total Magic", this.TaptitudeGame.ZoomUIFont)
				{ HideArrow = true, Icon = new Frame(Content.Load<Texture2D>("Icons\\HurdleHero\\Magic")) };
			totalMagicButton.SetValue1(LevelManager.CountConverter(RunnerSprite.TotalMagic));
			group.AddItem(totalMagicButton);

			// Total stamina button:
			SuperSubpageButton totalStaminaButton = new SuperSubpageButton(layer, "Total Stamina", this.TaptitudeGame.ZoomUIFont)
				{ HideArrow = true, Icon = new Frame(Content.Load<Texture2D>("Icons\\HurdleHero\\Stamina")) };
			totalStaminaButton.SetValue1(LevelManager.CountConverter(RunnerSprite.TotalStamina));
			group.AddItem(totalStaminaButton);

			return group;
		}

		/// <summary>
		/// Adds one button per ability, in the enumeration order of Abilities.Values, and builds
		/// its description page on each press so the page shows current values.
		/// </summary>
		private Group BuildAbilitiesGroup(ScreenLayer layer, SuperSubpageButton abilityPointsButton)
		{
			Group abilitiesGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);

			foreach (HurdleHeroAbility ability in RunnerSprite.Abilities.Values)
			{
				// Each handler captures its own ability and button, so pressing a button opens the
				// page for that ability only.
				HurdleHeroAbility localAbility = ability;
				SuperSubpageButton abilityButton = BuildAbilityButton(layer, localAbility);
				abilityButton.Pressed += (s, e) =>
				{
					abilityButton.SubPage = BuildAbilityDescriptionPage(layer, localAbility, abilityButton, abilityPointsButton);
				};
				abilitiesGroup.AddItem(abilityButton);
			}

			return abilitiesGroup;
		}

		private SuperSubpageButton BuildAbilityButton(ScreenLayer layer, HurdleHeroAbility ability)
		{
			// ValuesOnSameRow puts the current value and the "/  max" text side by side.
			SuperSubpageButton abilityButton = new SuperSubpageButton(layer, ability.Name, this.TaptitudeGame.ZoomUIFont)
				{ Icon = new Frame(Content.Load<Texture2D>(ability.IconPath)), ValuesOnSameRow = true };

			SetAbilityButtonValues(abilityButton, ability);

			return abilityButton;
		}

		private void SetAbilityPointsButtonValues(SuperSubpageButton abilityPointsButton)
		{
			abilityPointsButton.SetValue1(RunnerSprite.AbilityPoints.ToString() + "  remaining");
		}

		/// <summary>
		/// Example: a Value of 3 with MaxAbilityValue 10 shows "3" and "/  10", with the progress
		/// bar taken from RunnerSprite.GetAbilityRatio.
		/// </summary>
		private void SetAbilityButtonValues(SuperSubpageButton abilityButton, HurdleHeroAbility ability)
		{
			abilityButton.SetValue1(ability.Value.ToString());
			abilityButton.SetValue2("/  " + RunnerSprite.Abilities.MaxAbilityValue.ToString());
			abilityButton.ShowProgress(RunnerSprite.GetAbilityRatio(ability));
		}

		/// <summary>
		/// Receives the main menu's ability and points buttons so that changes made here are
		/// already visible when the user goes back.
		/// </summary>
		private Page BuildAbilityDescriptionPage(ScreenLayer layer, HurdleHeroAbility ability, SuperSubpageButton abilityButton, SuperSubpageButton abilityPointsButton)
		{
			Page page = new Page(layer, ability.Name);

			// Description and button:
			Group descriptionGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
			// A separate copy of the ability button for this page; it is refreshed alongside the
			// main-menu button after every change.
			SuperSubpageButton localAbilityButton = BuildAbilityButton(layer, ability);
			localAbilityButton.HideArrow = true;
			descriptionGroup.AddItem(localAbilityButton);

			TextFlowItem descriptionItem = BuildDescriptionItem(layer, ability.Description);

			descriptionGroup.AddItem(descriptionItem);
			page.AddGroup(descriptionGroup);

			// Buttons:
			Group buttonGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
			SuperSubpageButton localAbilityPointsButton = BuildAbilityPointsButton(layer);
			buttonGroup.AddItem(localAbilityPointsButton);

			SuperSubpageButton increaseButton = 
				new SuperSubpageButton(layer, "Increase Ability", this.TaptitudeGame.ZoomUIFont)
						{ Icon = new Frame(Content.Load<Texture2D>("Icons\\HurdleHero\\LevelUp")), HideArrow = true };
			increaseButton.Pressed += (s, e) =>
			{
				// An increase needs at least one ability point and a value below MaxAbilityValue.
				// After a change, all four affected buttons (two points, two ability) are updated.
				if (RunnerSprite.AbilityPoints > 0 && ability.Value < RunnerSprite.Abilities.MaxAbilityValue)
				{
					RunnerSprite.IncreaseAbility(ability);
					SetAbilityPointsButtonValues(abilityPointsButton);
					SetAbilityPointsButtonValues(localAbilityPointsButton);
					SetAbilityButtonValues(abilityButton, ability);
					SetAbilityButtonValues(localAbilityButton, ability);
				}

				// Focus is reset on the page after every press, whether or not the value changed.
				page.LastFocusItem = null;
				page.HasFocus = true;
			};
			buttonGroup.AddItem(increaseButton);

			SuperSubpageButton decreaseButton = new SuperSubpageButton(layer, "Decrease Ability", this.TaptitudeGame.ZoomUIFont)
					{ Icon = new Frame(Content.Load<Texture2D>("Icons\\HurdleHero\\LevelDown")), HideArrow = true };
			decreaseButton.Pressed += (s, e) =>
			{
				// A decrease is allowed only while the value is above 1, so 1 is the floor, and it
				// does not check ability points. The same four buttons are refreshed afterwards.
				if (ability.Value > 1)
				{
					RunnerSprite.DecreaseAbility(ability);
					SetAbilityPointsButtonValues(abilityPointsButton);
					SetAbilityPointsButtonValues(localAbilityPointsButton);
					SetAbilityButtonValues(abilityButton, ability);
					SetAbilityButtonValues(localAbilityButton, ability);
				}

				page.LastFocusItem = null;
				page.HasFocus = true;
			};
			buttonGroup.AddItem(decreaseButton);

			page.AddGroup(buttonGroup);

			return page;
		}

		/// <summary>
		/// Builds a Text element with scale, colour and font attributes and puts two NewLine
		/// elements between consecutive strings, none after the last. Example: three strings give
		/// text, NL, NL, text, NL, NL, text. An empty sequence gives an element with no children.
		/// </summary>
		private TextFlowItem BuildDescriptionItem(ScreenLayer layer, IEnumerable<string> descs)
		{
			XElement descXml = new XElement("Text");
			descXml.SetAttributeValue("Scale", "0.5");
			descXml.SetAttributeValue("Color", Color.White);
			descXml.SetAttributeValue("Font", "Fonts\\TaptitudeZoomUI");
			int i = 0;
			foreach (string desc in descs)
			{
				string s = desc;
				XText descText = new XText(s);
				descXml.Add(descText);
				// The index is compared with the sequence count so the final string is not
				// followed by blank lines.
				if (i < descs.Count() - 1)
				{
					XElement newLine = new XElement("NewLine");
					descXml.Add(newLine);
					newLine = new XElement("NewLine");
					descXml.Add(newLine);
				}
				++i;
			}

			TextFlowItem descriptionItem = new TextFlowItem(layer, descXml);
			return descriptionItem;
		}

		/// <summary>
		/// Each helper returns CreateLoot with a fixed LootType and float. LowCoins helpers 1–9
		/// pass .75.
		/// </summary>
		private Loot CreateLowCoinsLoot1()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot2()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot3()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}
		
		private Loot CreateLowCoinsLoot4()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot5()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot6()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot7()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot8()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot9()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		/// <summary>
		/// LowCoins helper 10 passes 0, unlike helpers 1–9.
		/// </summary>
		private Loot CreateLowCoinsLoot10()
		{
			return CreateLoot(LootType.LowCoins, 0f);
		}

		/// <summary>
		/// Most MediumCoins helpers pass 0. Helpers 7, 14, 20–22 and 35–38 pass .75.
		/// </summary>
		private Loot CreateMediumCoinsLoot1()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot2()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot3()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot4()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot5()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot6()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot7()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot8()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot9()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot10()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot11()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot12()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot13()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot14()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot15()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot16()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot17()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		/// <summary>
		/// The LowCoins numbering resumes here at 11; helpers 11–13 pass .75, like 1–9.
		/// </summary>
		private Loot CreateLowCoinsLoot11()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot12()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		private Loot CreateLowCoinsLoot13()
		{
			return CreateLoot(LootType.LowCoins, .75f);
		}

		/// <summary>
		/// MediumCoins numbering resumes at 18 after the LowCoins helpers above.
		/// </summary>
		private Loot CreateMediumCoinsLoot18()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot19()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot20()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot21()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot22()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot23()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot24()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot25()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot26()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot27()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot28()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot29()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot30()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot31()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot32()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot33()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot34()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot35()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot36()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot37()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot38()
		{
			return CreateLoot(LootType.MediumCoins, .75f);
		}

		private Loot CreateMediumCoinsLoot39()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot40()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot41()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot42()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot43()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot44()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot45()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot46()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot47()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}

		private Loot CreateMediumCoinsLoot48()
		{
			return CreateLoot(LootType.MediumCoins, 0f);
		}


		/// <summary>
		/// The only HighCoins helper in this file, passing 0.
		/// </summary>
		private Loot CreateHighCoinsLoot1()
		{
			return CreateLoot(LootType.HighCoins, 0f);		
		}
	}
}
