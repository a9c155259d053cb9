using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Taptitude.Crafting;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Stats;
using Taptitude.Store;
using Taptitude.Upgrades;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using TalreRia;

namespace Taptitude.Layout
{
	public partial class TaptitudeZoomUIBuilder
	{
#if REPEAT_OF_TaptitudeZoomUIBuilder_cs // TaptitudeZoomUIBuilder.cs declares LeaderboardPageType
		public enum LeaderboardPageType
		{
			Local,
			Realtime,
			World,
			Weekly
		}
#endif

		private void BuildUpgradeInfoPage(ScreenLayer layer, LevelDescriptor lvl, UpgradeInventoryService inventory, UpgradeStoreZoomUIButton upgradeSubpageButton, int cost, bool forSale, Upgrade upgrade, Frame upgradeIcon, ZoomUIParser parser, object parsingContext)
		{
			UpgradeState upgradeState = upgrade.GetUpgradeState(lvl.ID);
			Page upgradeInfoPage = new Page(layer, upgrade.DisplayName);
			Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont);
			upgradeInfoPage.AddGroup(group);
			Action onPurchased = delegate
			{
				Group buttonGroup = upgradeSubpageButton.Group;
				if (buttonGroup != null)
				{
					RebuildUpgradeGroup(layer, lvl, inventory, upgradeSubpageButton, upgrade, buttonGroup, parser, parsingContext);
				}
				upgradeInfoPage.ZoomUI.PopPage();
			};
			// Not-yet-owned, non-consumable upgrades get buy options; owned or consumable ones get
			// the toggle, quantity and sell controls.
			if (!upgradeState.IsPurchased && !upgrade.IsConsumable)
			{
				StoreService storeService = ServiceCache<StoreService>.Get(this.TaptitudeGame);
				if (storeService.Enabled && upgrade.IsPurchasable)
				{
					// Store item id is the serialized name and level id joined by "!", so one
					// upgrade bought on different levels gives different ids.
					string itemId = upgrade.SerializeName + "!" + lvl.ID;
					UpgradeStoreZoomUIButton upgradeCreditPurchase = BuildPurchaseWithCreditsButton(layer, itemId, () => (int)upgrade.CreditCost, default(Frame), () => upgrade.GetAsset(lvl.ID, 1), delegate
					{
						onPurchased();
					});
					group.AddItem(upgradeCreditPurchase);
				}
				if (!upgrade.IsCreditOnly)
				{
					ItemBase purchaseButton = BuildPurchaseButton(layer, lvl, inventory, upgrade, upgradeSubpageButton, cost, upgradeIcon, parser, parsingContext);
					group.AddItem(purchaseButton);
				}
				TextFlowItem descriptionItem = BuildUpgradeDescription(layer, upgrade);
				group.AddItem(descriptionItem);
			}
			else
			{
				if (upgradeState.IsPurchased)
				{
					ToggleZoomUIButton enable = new ToggleZoomUIButton(layer, "Enabled", this.TaptitudeGame.ZoomUIFont)
					{
						On = upgradeState.IsEnabled,
						Icon = upgradeIcon,
						IsRadio = upgrade.IsRadioToggle
					};
					enable.Pressed += delegate
					{
						upgrade.SetIsEnabled(lvl.ID, enable.On);
						upgradeSubpageButton.SetEnabled(enable.On);
						// -1 is passed for non-consumables.
						upgradeSubpageButton.SetQuantity(upgrade.IsConsumable ? upgradeState.Quantity : (-1));
						Group buttonGroup = upgradeSubpageButton.Group;
						if (buttonGroup != null)
						{
							// Other purchased buttons in the same group are refreshed too, since
							// radio toggles can switch other upgrades off.
							for (int index = buttonGroup.ItemCount - 1; index >= 0; index--)
							{
								ItemBase item = buttonGroup.ItemAtIndex(index);
								if (((Element)item).Tag is Upgrade itemUpgrade && item is UpgradeStoreZoomUIButton itemButton)
								{
									UpgradeState itemState = itemUpgrade.GetUpgradeState(lvl.ID);
									if (itemState.IsPurchased)
									{
										itemButton.SetEnabled(itemState.IsEnabled);
									}
								}
							}
						}
					};
					// In a craftable game, upgrades with a craft category get no Enabled toggle.
					if (!IsCraftableGame(lvl) || upgrade.CraftCategory == null)
					{
						group.AddItem(enable);
					}
				}
				if (upgrade.IsConsumable)
				{
					long coinCount = inventory.GetCoinCount();
					bool canAfford = (long)cost <= coinCount;
					if (forSale)
					{
						Func<int> purchaseWithCreditsComputer = null;
						Group purchaseGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
						// Slider upper bound is coins/cost clamped to 10..100, so it never drops
						// below 10 even when fewer are affordable. E.g. 250 coins at cost 20 gives
						// 12; 5000 coins gives 100; 30 coins gives 10.
						long maxQuantity = Math.Max(10L, Math.Min(100L, coinCount / cost));
						SliderControl purchaseSlider = new SliderControl(layer, "Purchase Quantity", this.TaptitudeGame.ZoomUIFont, 1, (int)maxQuantity);
						purchaseGroup.AddItem(purchaseSlider);
						Func<int> purchaseValueComputer = () => purchaseSlider.Value * upgrade.Cost / upgrade.PurchaseQuantity;
						StoreService storeService = ServiceCache<StoreService>.Get(this.TaptitudeGame);
						if (storeService.Enabled)
						{
							purchaseWithCreditsComputer = () => (int)storeService.ExchangeCoinsForCredits(purchaseValueComputer.Invoke());
							// Finds the largest quantity that still costs the same number of
							// credits as the slider's current quantity, so a credit purchase
							// grants every unit that price covers. Never returns less than the
							// slider value.
							Func<int> maximizeQuanityForCredits = delegate
							{
								int quantity = purchaseSlider.Value;
								int startQuantity = quantity;
								int coinValue = quantity * upgrade.Cost / upgrade.PurchaseQuantity;
								// With a zero coin value the loop is skipped, because a zero price
								// may never change and the walk could run without end.
								if (coinValue > 0)
								{
									int baseCredits = purchaseWithCreditsComputer.Invoke();
									while (true)
									{
										// Walks upward one unit at a time until the exchanged
										// credit price changes; quantity - 1 is then the last
										// quantity at the original price.
										int credits = (int)storeService.ExchangeCoinsForCredits(coinValue);
										if (credits != baseCredits)
										{
											break;
										}
										quantity++;
										coinValue = quantity * upgrade.Cost / upgrade.PurchaseQuantity;
									}
								}
								return Math.Max(startQuantity, quantity - 1);
							};
							purchaseWithCreditsComputer();
							string assetID = upgrade.SerializeName + "!" + lvl.ID;
							UpgradeStoreZoomUIButton upgradeCreditPurchase = BuildPurchaseWithCreditsButton(layer, assetID, purchaseWithCreditsComputer, default(Frame), () => upgrade.GetAsset(lvl.ID, maximizeQuanityForCredits()), delegate
							{
								onPurchased();
							});
							upgradeCreditPurchase.BindCreditValue(purchaseWithCreditsComputer);
							purchaseGroup.AddItem(upgradeCreditPurchase);
						}
						if (canAfford)
						{
							UpgradeStoreZoomUIButton purchase = new UpgradeStoreZoomUIButton(layer, "Purchase", purchaseValueComputer(), true, this.CoinIcon, this.TaptitudeGame.ZoomUIFont)
							{
								HideArrow = true
							};
							purchase.BindCoinValue(purchaseValueComputer);
							bool didPurchase = false;
							((ZoomUIButton)purchase).Pressed += delegate
							{
								// The coin check uses cost times the slider value at press time,
								// since the slider may have moved after the page was built; the
								// page checks stop a purchase from a page that is no longer shown.
								if (!didPurchase && purchase.Group != null && purchase.Group.Page != null && purchase.Group.Page.ZoomUI != null && inventory.GetCoinCount() >= (long)(cost * purchaseSlider.Value))
								{
									this.TaptitudeGame.TalreRia.QueueTelemetry("upgrade", upgrade.SerializeName);
									// didPurchase blocks a second purchase from the same page only
									// when TryPurchase succeeded; a failed attempt leaves the
									// button usable.
									didPurchase = upgrade.TryPurchase(lvl.ID, purchaseSlider.Value);
									ServiceCache<StatsService>.Get(this.TaptitudeGame).AddStatValue("PurchasedCount_" + upgrade.SerializeName, purchaseSlider.Value);
									onPurchased();
								}
							};
							purchaseGroup.AddItem(purchase);
						}
						upgradeInfoPage.AddGroup(purchaseGroup);
					}
					// The recipe list is shown only when at least one recipe producing this
					// upgrade is unlocked.
					if (IsCraftableGame(lvl) && upgrade.RecipesThatProduceThis != null && upgrade.RecipesThatProduceThis.Count > 0 && upgrade.IsAnyRecipeUnlocked)
					{
						Group recipeGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont)
						{
							Text = "Recipe"
						};
						foreach (Recipe recipe in upgrade.RecipesThatProduceThis)
						{
							RecipeButton recipeButton = BuildRecipeButton(layer, recipe);
							recipeGroup.AddItem(recipeButton);
						}
						upgradeInfoPage.AddGroup(recipeGroup);
					}
					// State is read again here in case it is used after the purchase controls
					// above were built.
					UpgradeState upgradeState2 = upgrade.GetUpgradeState(lvl.ID);
					if (upgradeState2.Quantity > 0)
					{
						Group sellGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
						// The sell slider spans 1 to the quantity held, so it is built only when
						// at least one is owned.
						SliderControl sellSlider = new SliderControl(layer, "Sell Quantity", this.TaptitudeGame.ZoomUIFont, 1, upgradeState2.Quantity);
						sellGroup.AddItem(sellSlider);
						Func<int> sellValueComputer = () => sellSlider.Value * upgrade.SellValue;
						UpgradeStoreZoomUIButton sell = new UpgradeStoreZoomUIButton(layer, "Sell", sellValueComputer(), true, this.CoinIcon, this.TaptitudeGame.ZoomUIFont)
						{
							HideArrow = true,
							IgnoreCostColor = true
						};
						sell.BindCoinValue(sellValueComputer);
						bool didSell = false;
						((ZoomUIButton)sell).Pressed += delegate
						{
							// didSell is set before consuming, so a second press on this page does
							// nothing even if the first sale failed.
							if (!didSell)
							{
								didSell = true;
								this.TaptitudeGame.TalreRia.QueueTelemetry("sell", upgrade.SerializeName);
								// The upgrade is switched on before consuming.
								upgrade.SetIsEnabled(lvl.ID, true);
								if (upgrade.TryConsume(lvl.ID, sellSlider.Value))
								{
									// Coins are added only when TryConsume succeeds, using the
									// slider value at press time.
									inventory.AddCoins(sellValueComputer());
									Group buttonGroup = upgradeSubpageButton.Group;
									if (buttonGroup != null)
									{
										RebuildUpgradeGroup(layer, lvl, inventory, upgradeSubpageButton, upgrade, buttonGroup, parser, parsingContext);
										buttonGroup.Page.ZoomUI.PopPage();
									}
								}
							}
						};
						sellGroup.AddItem(sell);
						upgradeInfoPage.AddGroup(sellGroup);
					}
				}
				ItemBase extraButton = upgrade.BuildExtraButton(this, layer);
				if (extraButton != null)
				{
					group.AddItem(extraButton);
				}
				ItemBase statsButton = BuildStatsButton(layer, "taptitude_" + upgrade.SerializeName, parser, parsingContext);
				if (statsButton != null)
				{
					group.AddItem(statsButton);
				}
				TextFlowItem descriptionItem2 = BuildUpgradeDescription(layer, upgrade);
				group.AddItem(descriptionItem2);
			}
			upgradeInfoPage.AddGroup(BuildTotalMoneyzGroup(layer));
			upgradeSubpageButton.SubPage = upgradeInfoPage;
		}

		public UpgradeStoreZoomUIButton BuildPurchaseWithCreditsButton(ScreenLayer layer, string itemId, Func<int> creditCost, Frame icon, Func<List<RedeemAsset>> rewards, Action onPurchase)
		{
			StoreService storeService = ServiceCache<StoreService>.Get(this.TaptitudeGame);
			long? credits = storeService.Credits;
			bool canAffordCredits = credits.HasValue && credits.Value >= creditCost();
			int diffCredits = creditCost() - (credits.HasValue ? ((int)credits.Value) : 0);
			string spendCreditsText = "Purchase with Credits";
			// Shortfall text, e.g. cost 120 with 100 credits gives "Need 20 More Credits"; with no
			// credit balance known the full cost is the shortfall.
			spendCreditsText = (canAffordCredits ? spendCreditsText : ("Need " + string.Format("{0:n0}", diffCredits) + " More " + ((diffCredits > 1) ? "Credits" : "Credit")));
			UpgradeStoreZoomUIButton purchaseCredits = new UpgradeStoreZoomUIButton(layer, spendCreditsText, 0, false, default(Frame), creditCost(), true, this.CreditIcon, this.TaptitudeGame.ZoomUIFont)
			{
				HideArrow = canAffordCredits
			};
			// The button's icon is the credit icon (IconythingyShow, Image = null, Element.Clear and
			// Frame.ApplyToImage exist nowhere; setting Icon is what they came to).
			purchaseCredits.Icon = this.CreditIcon;
			purchaseCredits.BindCreditValue(creditCost);
			bool hasPurchased = false;
			((ZoomUIButton)purchaseCredits).Pressed += delegate
			{
				// Affordability is rechecked on each press because the credit cost may depend on
				// the slider and credits may have been refreshed after returning from the store
				// page.
				canAffordCredits = credits.HasValue && credits.Value >= creditCost();
				if (!hasPurchased && canAffordCredits)
				{
					// Cost and rewards are captured here, so the confirm page and SpendCredits use
					// the same values even if the slider moves afterwards.
					int confirmedCreditCost = creditCost();
					List<RedeemAsset> confirmedAssets = new List<RedeemAsset>();
					if (rewards != null)
					{
						confirmedAssets = rewards();
					}
					purchaseCredits.SubPage = BuildConfirmSpendPage(layer, 0, confirmedCreditCost, confirmedAssets, delegate
					{
						// Set before SpendCredits so a second confirm cannot spend twice; it is
						// never reset, even when the spend fails.
						hasPurchased = true;
						storeService.SpendCredits(itemId, confirmedCreditCost, delegate(bool success)
						{
							// Assets are awarded only when the spend succeeds, but onPurchase runs
							// either way.
							if (success && rewards != null)
							{
								AwardAssets(this.TaptitudeGame, confirmedAssets);
							}
							if (onPurchase != null)
							{
								onPurchase();
							}
						});
					});
				}
				else if (storeService.IsStoreAvailable)
				{
					purchaseCredits.SubPage = BuildStorePage(layer, "credits", delegate
					{
						// Runs when the credits store page closes: credits are read again, the
						// label and arrow refreshed, and the subpage cleared so the next press
						// builds a fresh one.
						credits = storeService.Credits;
						canAffordCredits = credits.HasValue && !(credits.Value < (long)creditCost());
						diffCredits = creditCost() - (credits.HasValue ? ((int)credits.Value) : 0);
						spendCreditsText = "Purchase with Credits";
						spendCreditsText = (canAffordCredits ? spendCreditsText : ("Need " + string.Format("{0:n0}", diffCredits) + " More " + ((diffCredits > 1) ? "Credits" : "Credit")));
						((ButtonBase)purchaseCredits).Text = spendCreditsText;
						purchaseCredits.HideArrow = canAffordCredits;
						purchaseCredits.SubPage = (Page)null;
					}, false);
				}
				else
				{
					Page page = new Page(layer, "Need credits.");
					Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont);
					TextFlowItem needCreditsText = new TextFlowItem(layer, XElement.Parse("<Text Font=\"Fonts\\TaptitudeZoomUI\" Scale=\"0.5\">You need more credits..</Text>"));
					group.AddItem(needCreditsText);
					page.AddGroup(group);
					purchaseCredits.SubPage = page;
				}
			};
			return purchaseCredits;
		}

#if REPEAT_OF_TaptitudeZoomUIBuilder_CloudBackupAndIconPages // no caller: TaptitudeZoomUIBuilder.CloudBackupAndIconPages.cs builds the requirement rows and the unlock button inline; BuildIconUnlockButton, Requirement.IsRequirementMet/DisplayName and a five-argument SuperSubpageButton exist nowhere
		public SuperSubpageButton BuildRequirementPage(ScreenLayer layer, IconDescriptor icon, Requirement r, Action onUnlocked)
		{
			ZoomUIButton unlockButton = BuildIconUnlockButton(layer, icon);
			((ZoomUIControl)unlockButton).TextColor = ((!r.IsRequirementMet) ? Color.Red : Color.Green);
			SuperSubpageButton button = new SuperSubpageButton(layer, r.DisplayName, null, null, null)
			{
				Icon = unlockButton.Icon,
				TextColor = ((ZoomUIControl)unlockButton).TextColor
			};
			button.PrePressed += delegate
			{
				// The unlock page is built fresh on every press so it reflects the current
				// requirement; a null IsMet counts as met.
				button.SubPage = r.UnlockPage(layer, delegate
				{
					if (r.IsMet == null || r.IsMet())
					{
						((ZoomUIControl)button).TextColor = Color.Green;
					}
					else
					{
						((ZoomUIControl)button).TextColor = Color.Red;
					}
					UpdateIconUnlockButton(icon, unlockButton, onUnlocked);
				});
			};
			return button;
		}

#endif
		private void ShowBgOptions(ScreenLayer layer, SubPageButton bgOpt)
		{
			// The options page is rebuilt on every press so the toggle shows the stored mode.
			bgOpt.Pressed += delegate
			{
				TaptitudeGameStorage storage = ServiceCache<TaptitudeGameStorage>.Get(this.TaptitudeGame);
				Page page = new Page(layer, ((ButtonBase)bgOpt).Text);
				Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont);
				ToggleZoomUIButton toggleMarble = new ToggleZoomUIButton(layer, "Marble Background", this.TaptitudeGame.ZoomUIFont)
				{
					On = (storage.BackgroundMode == 1)
				};
				toggleMarble.Pressed += delegate
				{
					// Background mode 1 is marble and 0 is the other style; the game is told at
					// once so the change shows without restarting.
					storage.BackgroundMode = (toggleMarble.On ? 1 : 0);
					this.TaptitudeGame.OnBackgroundModeChanged();
				};
				group.AddItem(toggleMarble);
				page.AddGroup(group);
				bgOpt.SubPage = page;
			};
		}
	}
}
