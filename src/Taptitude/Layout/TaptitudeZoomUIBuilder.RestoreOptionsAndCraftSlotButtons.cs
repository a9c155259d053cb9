/*
 * Builds the zoom UI pieces for three areas: the cloud-restore page, the leaderboard name and
 * keyboard input pages, and the sound, background, ingredient and crafting slot buttons. The
 * restore page has three outcomes, decided when the page is built: blocked, allowed, or a backup
 * newer than the game. When restore is allowed, the work runs through two chained callbacks,
 * download then restore, and each one updates the same button in place. Sub pages are usually
 * built lazily in Pressed handlers. Crafting slot buttons bind delegates that read the slot's live
 * fields, so the progress and text shown follow crafting as it advances.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Taptitude.Crafting;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Store;
using Taptitude.Upgrades;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Storage;
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude.Layout
{
    public partial class TaptitudeZoomUIBuilder
    {
        public Page BuildRestoreDocPage(ScreenLayer layer, string blobName, string version, bool warning, bool blocked)
        {
            Page page = new Page(layer, "Restore Data");
            // Versions compare as decimal numbers, so "1.10" parses to 1.1 and ranks below "1.2".
            // On a failed parse TryParse writes 0 over the initial value, so an unreadable backup
            // version compares as 0.
            float currentVersion = 0f; float.TryParse(TaptitudeGame.LevelManager.GameReleaseDescriptor.Version, out currentVersion);
            float restoreVersion = 1f; float.TryParse(version, out restoreVersion);
            // Backups from the same or an older version may restore. A newer backup falls to the
            // final branch, which only explains that the app needs an update.
            if (restoreVersion <= currentVersion)
            {
                // The blocked state wins over the warning and skips the download entirely, so the
                // page only shows a message.
                if (blocked)
                {
                    Group summaryGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    TextFlowItem msgItemA = BuildDescription(layer, new[] { "Sorry, you have used Cloud Restore too frequently and it has been disabled to prevent possible cheating.", "Please contact JalviTix support." }, Color.Red);
                    summaryGroup.AddItem(msgItemA);
                    page.AddGroup(summaryGroup);
                }
                else
                {
                    Group summaryGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    if (warning)
                    {
                        TextFlowItem warningMsgItem = BuildDescription(layer, new[] { "Warning:  If this Cloud Restore is used too frequently it will be disabled." }, Color.Gold);
                        summaryGroup.AddItem(warningMsgItem);
                    }

                    TextFlowItem msgItem = BuildDescription(layer, new[] { "If you restore to this cloud backup your Taptitude data will reset to the state it was in when the backup was saved.", "To complete the cloud restore, press the Restore Now button when it becomes available." });
                    summaryGroup.AddItem(msgItem);
                    TextFlowItem msgItemB = BuildDescription(layer, new[] { "Remember, Cloud Restore should be used rarely. Abuse will result in banning." }, Color.Gold);
                    summaryGroup.AddItem(msgItemB);
                    page.AddGroup(summaryGroup);
                    Group restoreGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    // The button starts dimmed at half alpha with "Downloading..." and has no
                    // Pressed handler until the download callback attaches one, so pressing it
                    // early does nothing.
                    SuperSubpageButton restoreButton = new SuperSubpageButton(layer, "Downloading...", TaptitudeGame.ZoomUIFont) { HideArrow = true, TextColor = Color.White * .5f };
                    restoreGroup.AddItem(restoreButton);
                    page.AddGroup(restoreGroup);

                    // The download result arrives later in a callback. A null document is treated
                    // as a connection failure and leaves the button with no handler.
                    ServiceCache<CloudStorageManager>.Get(TaptitudeGame).DownloadBackup(blobName, (XDocument doc) => {
                        if (doc != null)
                        {
                            restoreButton.Text = "Restore Now";
                            restoreButton.TextColor = Color.White;
                            // The pressed flag is captured per download, so repeated presses start
                            // only one Restore call while the first is still running.
                            bool pressed = false;
                            restoreButton.Pressed += (s, e) =>
                            {
                                if (!pressed)
                                {
                                    restoreButton.Text = "Please Wait...";
                                    pressed = true;
                                    ServiceCache<CloudStorageManager>.Get(TaptitudeGame).Restore(blobName, doc, (bool success) =>
                                    {
                                        // The restore callback may arrive after the page has left
                                        // the UI. Nothing is updated unless the page still has a
                                        // ZoomUI.
                                        ZoomUI zoomUI = page.ZoomUI;
                                        if (zoomUI != null)
                                        {
                                            if (success)
                                            {
                                                restoreButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\check"));
                                                restoreButton.Text = "Successfully Restored!";
                                            }
                                            else
                                            {
                                                restoreButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\x"));
                                                restoreButton.Text = "Failed to Restore";
                                            }
                                            // The explanatory text is dropped once the outcome is
                                            // known, and focus is reset so the UI does not keep
                                            // pointing at a removed item.
                                            page.RemoveGroup(summaryGroup);
                                            page.LastFocusItem = null;
                                            zoomUI.HasFocus = true;
                                            // The Continue button and page reshuffle happen only
                                            // if the user is still looking at this page when the
                                            // restore finishes.
                                            if (zoomUI.CurrentPage == page)
                                            {
                                                Group successGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                                                SuperSubpageButton successSetButton = new SuperSubpageButton(layer, "Continue", TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\quit")), HideArrow = true };
                                                successSetButton.Pressed += (s2, e2) =>
                                                {
                                                    page.LastFocusItem = null;
                                                    zoomUI.HasFocus = true;
                                                    zoomUI.PopPage();
                                                };
                                                successGroup.AddItem(successSetButton);
                                                page.AddGroup(successGroup);
                                                // Three pops remove this page and the two pages
                                                // below it, and the push puts this page back alone
                                                // on top. The restore result then replaces that part
                                                // of the navigation stack. Finishing the scroll
                                                // animation skips the transition.
                                                zoomUI.PopPage();
                                                zoomUI.PopPage();
                                                zoomUI.PopPage();
                                                page.LastFocusItem = null;
                                                zoomUI.PushPage(page);
                                                zoomUI.FinishHorizontalScrollAnimation();
                                            }
                                        }
                                    });
                                }
                                // This runs on every press, including ignored repeat presses, so
                                // the UI keeps focus.
                                page.ZoomUI.HasFocus = true;
                            };
                        }
                        else
                        {
                            restoreButton.Text = "Connection Failed";
                            restoreButton.TextColor = Color.Red;
                            restoreButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\x"));
                        }
                    });

                }

            }
            else
            {
                Group summaryGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                TextFlowItem msgItemA = BuildDescription(layer, new[] { "Sorry, this cloud backup is from a newer version of Taptitude than the one you are playing now.", "To restore this backup, please update your Taptitude app to the latest version and try again." });
                summaryGroup.AddItem(msgItemA);
                page.AddGroup(summaryGroup);
            }

            return page;
        }

        /// <summary>
        /// The page has two groups: an icon chooser and a keyboard group that stores the name as it
        /// is typed.
        /// </summary>
        public Page BuildSetLeaderboardNamePage(ScreenLayer layer, Action<KeyboardSprite> onCompletedAction, bool popOnComplete)
        {
            Page lbPage = new Page(layer, "Leaderboard Name");
            Group group = new Group(layer, TaptitudeGame.ZoomUIFont);
            var iconChooseButton = new SubPageButton(layer, "Choose Icon", TaptitudeGame.ZoomUIFont) { Icon = TaptitudeGame.IconManager.GetCurrentLeaderboardIconFrame(layer.Screen.Content) };
            iconChooseButton.Pressed += (s, e) =>
            {
                // The icon select page is rebuilt on each press. Its callback refreshes this
                // button's icon, then pops pages until the leaderboard page is current again,
                // however deep the selection went.
                iconChooseButton.SubPage = BuildIconSelectPage(layer, () =>
                {
                    iconChooseButton.Icon = TaptitudeGame.IconManager.GetCurrentLeaderboardIconFrame(layer.Screen.Content);

                    while (lbPage.ZoomUI.CurrentPage != lbPage)
                        lbPage.ZoomUI.PopPage();
                });
            };

            group.AddItem(iconChooseButton);
            lbPage.AddGroup(group);

            Group leaderboardNameGroup = BuildSetLeaderboardNameGroup(layer, onCompletedAction, lbPage, popOnComplete);
            lbPage.AddGroup(leaderboardNameGroup);

            return lbPage;
        }

        /// <summary>
        /// Each keystroke writes the sanitized text into storage's LastLeaderboardName, so the name
        /// is saved even if the keyboard is never completed. The stored name also seeds the initial
        /// text.
        /// </summary>
        private Group BuildSetLeaderboardNameGroup(ScreenLayer layer, Action<KeyboardSprite> onCompletedKeyboard, Page page, bool popOnComplete)
        {
            var storage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);
            Group group = BuildKeyboardInputGroup(layer, "Set Name", storage.LastLeaderboardName, (KeyboardSprite kp) =>
            {
                storage.LastLeaderboardName = kp.Result;
            }, onCompletedKeyboard, page, popOnComplete);
            return group;
        }

        /// <summary>
        /// The display button mirrors the keyboard result and is skipped by focus navigation. Both
        /// callbacks and page may be null. Popping on completion needs both popOnComplete and a
        /// non-null page.
        /// </summary>
        public Group BuildKeyboardInputGroup(ScreenLayer layer, string groupText, string initialText, Action<KeyboardSprite> onKeyPressed, Action<KeyboardSprite> onCompletedKeyboard, Page page, bool popOnComplete)
        {
            Group group = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = groupText };
            ZoomUIButton currentText = new ZoomUIButton(layer, initialText, TaptitudeGame.ZoomUIFont) { SkipFocus=true};
            KeyboardItem keyboard = new KeyboardItem(layer);
            keyboard.Keyboard.Result = initialText;
            keyboard.Keyboard.OnKeyPressed = () =>
            {
                // A null result is treated as empty, and the result is run through SanitizeText
                // with 650f and the UI font.
                var curText = keyboard.Keyboard.Result == null ? string.Empty : keyboard.Keyboard.Result;
                var newText = SanitizeText(curText, 650f, TaptitudeGame.ZoomUIFont);
                // The sanitized text is written back into the keyboard and the display, so later
                // keystrokes edit the sanitized string, not the raw input.
                keyboard.Keyboard.Result = newText; currentText.Text = newText;
                if(onKeyPressed != null)
                    onKeyPressed(keyboard.Keyboard);
            };
            keyboard.Keyboard.OnCompleted = () =>
            {
                // The caller's completion callback runs before the optional pop, while the page is
                // still on the stack.
                if (onCompletedKeyboard != null)
                    onCompletedKeyboard(keyboard.Keyboard);
                if (popOnComplete && page != null)
                    page.ZoomUI.PopPage();
            };

            group.AddItem(currentText);
            group.AddItem(keyboard);
            return group;
        }

        /// <summary>
        /// The sub page comes from BuildIconSelectPage and is built on each press. The button icon
        /// comes from the current leaderboard icon frame, as on the leaderboard name page.
        /// </summary>
        private SubPageButton BuildBackgroundOptionsButton(ScreenLayer layer)
        {
            var bgOpt = new SubPageButton(layer, "Background Options", TaptitudeGame.ZoomUIFont);
            bgOpt.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\local"));
            bgOpt.Pressed += (s, e) =>
            {
                bgOpt.SubPage = BuildIconSelectPage(layer, () =>
                {
                    // After a choice, the button icon follows the chosen icon, and pages
                    // above the sub page are popped until it is current again.
                    Frame item = TaptitudeGame.IconManager.GetCurrentLeaderboardIconFrame(layer.Screen.Content);
                    bgOpt.Icon = item;
                    while (bgOpt.SubPage.ZoomUI.CurrentPage != bgOpt.SubPage)
                        bgOpt.SubPage.ZoomUI.PopPage();
                });
            };
            return bgOpt;
        }

        /// <summary>
        /// Unlike the other option buttons, the sound page is built once, up front, and reused on
        /// every press.
        /// </summary>
        private SubPageButton BuildSoundOptionsGroup(ScreenLayer layer)
        {
            var subPageButton = new SubPageButton(layer, "Sound Options", TaptitudeGame.ZoomUIFont);
            subPageButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\sound"));

            var soundPage = new Page(layer, "Sound Options");

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);
            var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            // The song setting is a bit mask: bit 1 is Song 1 and bit 2 is Song 2. For example, 2
            // means only Song 2 is on and 3 means both are.
            ToggleZoomUIButton song1Toggle = new ToggleZoomUIButton(layer, "Song 1", TaptitudeGame.ZoomUIFont) { On = (inventory.GetSongSetting() & 1) == 0 ? false : true};
            ToggleZoomUIButton song2Toggle = new ToggleZoomUIButton(layer, "Song 2", TaptitudeGame.ZoomUIFont) { On = (inventory.GetSongSetting() & 2) == 0 ? false : true };
            // Each handler rebuilds the whole mask from both toggles, so one toggle changing never
            // clears the other's bit. For example, with Song 1 on and Song 2 off the stored value
            // is 1.
            song1Toggle.Pressed += (s, e) => { inventory.SetSongSetting((song1Toggle.On ? 1 : 0) | (song2Toggle.On ? 2 : 0)); };
            song2Toggle.Pressed += (s, e) => { inventory.SetSongSetting((song1Toggle.On ? 1 : 0) | (song2Toggle.On ? 2 : 0)); };
            group.AddItem(song1Toggle);
            group.AddItem(song2Toggle);
            
            var group2 = new Group(layer, TaptitudeGame.ZoomUIFont);
            ToggleZoomUIButton effectsToggle = new ToggleZoomUIButton(layer, "Sound Effects", TaptitudeGame.ZoomUIFont) { On = inventory.GetSoundEffectsSetting() };
            effectsToggle.Pressed += (s, e) => { inventory.SetSoundEffectsSetting(effectsToggle.On); };
            group2.AddItem(effectsToggle);

            soundPage.AddGroup(group);
            soundPage.AddGroup(group2);

            subPageButton.SubPage = soundPage;

            return subPageButton;
        }

        /// <summary>
        /// The button shows the ingredient's name and icon, with the quantity formatted by
        /// CountConverter after an "x", for example "x5".
        /// </summary>
        public SuperSubpageButton BuildIngredientButton(ScreenLayer layer, Upgrade ingredient, int quantity)
        {
            var button = new SuperSubpageButton(layer, ingredient.DisplayName, TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>(ingredient.IconPath))};
            button.SetValue1("x" + LevelManager.CountConverter(quantity));
            return button;
        }

        /// <summary>
        /// There are three cases. An unlocked slot with no recipe becomes an empty "Available"
        /// button. An unlocked slot with a recipe becomes an active progress button. A locked slot
        /// becomes a purchase button. ForceRecipeUnlock treats every slot as unlocked.
        /// </summary>
        public TwoRowSubPageButton BuildCraftSlotButton(ScreenLayer layer, ZoomUI zoomUI, CraftSlot slot, Action onNewSlot, Action onSlotCanceled)
        {
            TwoRowSubPageButton button = null;
            if (slot.Unlocked || TaptitudeGame.ForceRecipeUnlock)
            {
                if (slot.RecipeID == null) //Newly unlocked slot
                {
                    button = new SuperSubpageButton(layer, "Available", TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\emptyslot")), HideArrow = true };
                    // The "Available" button does nothing when onNewSlot is null.
                    if (onNewSlot != null)
                        button.Pressed += (s, e) => { onNewSlot(); };
                }
                else
                {
                    var recipe = slot.Recipe;
                    var outputUpgrade = recipe.Output;
                    var upgradeButton = BuildActiveSlotButton(layer, slot, recipe, outputUpgrade);
                    upgradeButton.Pressed += (s, e) =>
                    {
                        // The active slot page is rebuilt on each press, so it reflects the slot's
                        // current state.
                        upgradeButton.SubPage = BuildActiveSlotPage(layer, zoomUI, slot, recipe, outputUpgrade, upgradeButton, onSlotCanceled);
                    };
                    button = upgradeButton;
                }
            }
            else
            {
                var upgradeButton = new UpgradeStoreZoomUIButton(layer, "Purchase Slot", slot.Cost, true, CoinIcon, TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\lock")) };
                // Affordability is checked once, when the button is built. If the player cannot
                // afford the slot, the button gets no sub page, and the button is not updated
                // later when coins rise.
                if (upgradeButton.CanAffordCoins)
                {
                    upgradeButton.SubPage = BuildConfirmationPage(layer, null,
                        () =>
                        {
                            var inventoryService = ServiceCache<UpgradeInventoryService>.Get(layer.Screen.ScreenManager.Game);
                            // The cost is subtracted by adding its negative, and then the slot at
                            // this index is unlocked. Afterwards onSlotCanceled is invoked.
                            inventoryService.AddCoinsAndFlush(-slot.Cost);
                            var workbench = ServiceCache<CraftingService>.Get(layer.Screen.ScreenManager.Game).WorkBench;
                            workbench.UnlockSlot(slot.Index);
                            onSlotCanceled();
                        },
                        () =>
                        {//pop page
                            // Cancelling clears the stored focus before popping, so the
                            // confirmation page does not reopen on a stale item.
                            upgradeButton.SubPage.LastFocusItem = null;
                            upgradeButton.SubPage.ZoomUI.PopPage();
                        });
                }
                button = upgradeButton;
            }
            // All three kinds of slot button are made 20% taller than the default.
            button.Height *= 1.2f;
            return button;
        }

        /// <summary>
        /// The progress and both value lines are delegates that read the slot's fields when
        /// invoked, rather than values captured at build time.
        /// </summary>
        public SuperSubpageButton BuildActiveSlotButton(ScreenLayer layer, CraftSlot slot, Recipe recipe, Upgrade outputUpgrade)
        {
            var superbutton = new SuperSubpageButton(layer, outputUpgrade.DisplayName, TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>(outputUpgrade.IconPath)) };
            superbutton.BindProgress(() =>
            {
                if (slot != null && slot.Recipe != null)
                {
                    // A pipeline slot is measured against the recipe's total craft points.
                    // Otherwise it uses the output upgrade's craft points.
                    var cp = slot.DoPipeline ? slot.Recipe.TotalCraftPoints : slot.Recipe.Output.CraftPoints;
                    // Progress is points earned over the points needed for the requested quantity.
                    // For example, with cp 100, Quantity 6 and OutputQuantity 2, the target is
                    // 300, so 150 points gives 0.5.
                    return (float)slot.CraftPoints / (float)(cp * (float)slot.Quantity / slot.Recipe.OutputQuantity);
                }
                return 0f;
            });
            superbutton.BindValue1(() =>
            {
                if (slot != null && slot.Recipe != null)
                {
                    var cp = slot.DoPipeline ? slot.Recipe.TotalCraftPoints : slot.Recipe.Output.CraftPoints;
                    var buildingString = LevelManager.CountConverter(slot.CraftPoints) + " / " + LevelManager.CountConverter(cp * slot.Quantity / slot.Recipe.OutputQuantity) + " CP";
                    // Reaching the same target adds "Finished!". The WorkBench is told through
                    // FinishNotified only while HasNotifiedFinished is unset.
                    if (slot.CraftPoints >= (cp * slot.Quantity / slot.Recipe.OutputQuantity))
                    {
                        if(!slot.HasNotifiedFinished)
                            ServiceCache<CraftingService>.Get(TaptitudeGame).WorkBench.FinishNotified(slot);
                        buildingString += " - Finished!";
                    }
                    return buildingString;
                }
                return "";
            });
            superbutton.BindValue2(() =>
            {
                return slot == null ? "" : "Quantity:  " + LevelManager.CountConverter(slot.Quantity); 
            });
            // The boost badge is decided once, at build time, from BoostMultiplier. A boost
            // applied later does not add it to this button.
            if (slot.BoostMultiplier > 1)
            {
                superbutton.AddStatus(new Frame(layer.Screen.Content.Load<Texture2D>("Images\\Craftitude\\boost")));
                superbutton.SetStatusAlignment(VerticalAlignment.Bottom);
            }
            return superbutton;
        }
    }
}
