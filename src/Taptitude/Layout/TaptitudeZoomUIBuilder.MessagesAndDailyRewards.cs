namespace Taptitude.Layout
{
    using MiveNix.Graphics;
    using MiveNix.Layout;
    using System;
    using System.Linq;
    using Taptitude.Layout;
    using MiveNix.Core;
    using Taptitude.Descriptors;
    using Taptitude.Store;
    using System.Xml.Linq;
    using Taptitude.Screens;
    using MiveNix.Util;
    using MiveNix.Screens;
    using System.Collections.Generic;
    using MiveNix.Animation;
    using TalreRia;

    public partial class TaptitudeZoomUIBuilder
    {
        /* The purchase buy now button page and all the proper events are handled here. */
        Page BuildStoreItemPurchasePage(ScreenLayer layer, StoreItem storeItem, Action afterPurchase)
        {
            var page = new Page(layer, storeItem.Title);
            if (!storeItem.Owned)
            {
                var group = new Group(layer, TaptitudeGame.ZoomUIFont);
                var getNow = new SuperSubpageButton(layer, "Get Now!", TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D> 
                        ("Icons\\store"))
                    {
                        
                    },
                    HideArrow = true
                };

                // The flag is captured by the press handler so repeated taps while a purchase is
                // pending start no second purchase; it is never reset, so the button works once
                // per page.
                bool purchasing = false;
                getNow.Pressed += delegate
                {
                    if (purchasing) return;

                    getNow.HideArrow = true;
                    getNow.Text = "Purchasing...";
                    purchasing = true;
                    var storeService = ServiceCache<StoreService>.Get(TaptitudeGame);
                    storeService.PurchaseItem(storeItem, delegate(bool success)
                    {
                        // afterPurchase runs whether or not the purchase succeeded and even if
                        // this page is no longer shown.
                        if (afterPurchase != null) afterPurchase();
                        // Pages are only popped if this purchase page is still on top; otherwise
                        // the user has navigated away and the stack is left alone.
                        if (page.ZoomUI != null && page.ZoomUI.CurrentPage == page)
                        {
                            var zoomUI = page.ZoomUI;
                            page.LastFocusItem = null;
                            zoomUI.HasFocus = true;
                            // The first pop removes this purchase page; on success a second pop
                            // below also removes the page beneath it before the confirmation page
                            // is pushed.
                            zoomUI.PopPage();
                            
                            if (success)
                            {
                                zoomUI.HasFocus = true;
                                zoomUI.PopPage();
                                
                                var pageConfirmed = new Page(layer, "Purchase Completed!");
                                pageConfirmed.AddGroup(BuildTotalMoneyzGroup(layer));
                                var rewardsGroup = new Group(layer, TaptitudeGame.ZoomUIFont)
                                {
                                    Text = "Rewards"
                                };
                                rewardsGroup.AddItem(BuildDescription(layer, new[] { "The purchase was successful and your inventory has been updated." }));
                                CreateRewardsFromAssets(zoomUI, rewardsGroup, storeItem.Rewards);
                                
                                pageConfirmed.AddGroup(rewardsGroup);
                                var okGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                                var okButton = new ZoomUIButton(layer, "Continue", TaptitudeGame.ZoomUIFont);
                                okButton.Pressed += (s2, e2) =>
                                {
                                    // Clearing the last focus item before popping keeps focus from
                                    // being restored to the button of a page that is closing.
                                    pageConfirmed.LastFocusItem = null;
                                    pageConfirmed.ZoomUI.HasFocus = true;
                                    pageConfirmed.ZoomUI.PopPage();
                                };
                                okButton.Height *= 1.75f;
                                okButton.TextScale *= 1.75f;
                                okGroup.AddItem(okButton);
                                pageConfirmed.AddGroup(okGroup);
                                zoomUI.PushPage(pageConfirmed);
                            }
                        }
                    });
                };
                group.AddItem(getNow);
                page.AddGroup(group);
            }
            {
                var group = new Group(layer, TaptitudeGame.ZoomUIFont);
                {
                    var itemButton = new SuperSubpageButton(layer, null, TaptitudeGame.ZoomUIFont);
                    itemButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(storeItem.Icon));
                    itemButton.HideArrow = true;
                    itemButton.Text = storeItem.Title;
                    itemButton.SetValue1(SanitizeText(storeItem.Cost, -1, TaptitudeGame.ZoomUIFont));
                    if (storeItem.Owned)
                    {
                        itemButton.AddStatus(new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\check")));
                    }
                    else if (storeItem.OnSale)
                    {
                        itemButton.AddStatus(new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\onsale")));
                    }

                    group.AddItem(itemButton);
                    // The description is trimmed first so leading or trailing newlines do not
                    // produce empty lines after the split.
                    group.AddItem(BuildDescription(layer, storeItem.Description.Trim().Split('\n')));
                    page.AddGroup(group);
                }

                // Items with no rewards show no rewards group at all.
                if (storeItem.Rewards != null)
                {
                    var rewardsGroup = new Group(page.ScreenLayer, TaptitudeGame.ZoomUIFont) { Text = "Rewards" };
                    CreateRewardsFromAssets(page.ZoomUI, rewardsGroup, storeItem.Rewards);
                    page.AddGroup(rewardsGroup);
                }
            }

            return page;
        }

        SubPageButton BuildGetUnlimitedButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            var getFullGame = new SubPageButton(layer, "Get Full Game FREE!", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\taptitude164x64")),
                SubPage = parser.ParsePageFromContent("MainMenu\\unlimited", parsingContext)
            };
            var g = getFullGame;
            g.Height *= 1.75f;
            g.TextScale *= 1.5f;
            // The icon spins at random intervals to draw attention to the button.
            StartRandomIconSpinner(layer.Screen.ClockManager, g, false);
            return g;
        }

        void OnGameMessagesReceived(object sender, EventArgs e)
        {
            //When this happens, put the game messages into the game messages button
            var storage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);

            // The button and placeholder fields are set only while BuildMessagesButton is
            // building, so messages arriving with no button being built are ignored.
            if (_messagesButton != null)
            {
                //Enable animation
                var iconAnimation = new FloatFromToAnimation(_messagesButton.ScreenLayer.Screen.ClockManager);
                // Pressing the messages button stops the pulsing, so the animation lasts only
                // until the user opens the page.
                _messagesButton.Pressed += (s2, e2) =>
                {
                    iconAnimation.Stop();
                };

                // The placeholder reads "None" unless there is at least one message, in which case
                // it is removed and replaced by the messages.
                _messagePlaceholder.Text = "None";
                if (TaptitudeGame.GameMessages != null)
                {
                    var gameMessages = TaptitudeGame.GameMessages;
                    if (gameMessages.Messages.Count > 0)
                    {
                        var group = _messagePlaceholder.Group;
                        group.RemoveItem(_messagePlaceholder);
                        // The earliest possible date is the starting point so any real message
                        // timestamp is later.
                        var latestDate = new DateTime(1, 1, 1);

                        //Add in messages with the proper files
                        foreach (var message in gameMessages.Messages)
                        {
                            var messageItem = new SubPageButton(group.ScreenLayer, message.Title, TaptitudeGame.ZoomUIFont);
                            var messagePlaceHolder = _messagePlaceholder;

                            messageItem.IconWidth = 0;
                            // The message is copied to a local so each press handler parses its
                            // own message.
                            var mLambda = message;
                            messageItem.Pressed += (s3, e3) =>
                            {
                                // Messages are parsed into a page only when pressed, so a message
                                // that fails to parse affects only that press.
                                var xdoc = XDocument.Parse(mLambda.Message);

                                if (group.Page.ZoomUI != null)
                                {
                                    var p = group.Page.ZoomUI.Parser.ParsePage(xdoc.Element("Page"), messagePlaceHolder.ScreenLayer.Screen);

                                    if (p != null)
                                    {
                                        messageItem.SubPage = p;
                                        // The parsed page and all its groups get a static layout
                                        // so the message content is not re-laid out.
                                        messageItem.SubPage.StaticLayout = true;
                                        for (int i = 0; i < p.GroupCount; i++)
                                        {
                                            var subGroup = p.GroupAtIndex(i);
                                            subGroup.StaticLayout = true;
                                        }
                                    }
                                }
                            };
                            group.AddItem(messageItem);

                            if (message.Timestamp > latestDate)
                            {
                                latestDate = message.Timestamp;
                                // Focus lands on the newest message, the one with the latest
                                // timestamp.
                                group.Page.LastFocusItem = messageItem;
                            }
                        }

                        //Animate the icon only the first time after the messages are fetched
                        if (latestDate > storage.LastMessageDate)
                        {
                            TaptitudeGame.SetLastMessageDate(DateTime.UtcNow);
                            // The pulse starts only while the button's page is not yet attached to
                            // a UI.
                            if (group.Page.ZoomUI == null)
                            {
                                //Start Animation
                                var messageButton = _messagesButton;
                                {
                                    var b = messageButton;
                                    // The button is grown by a quarter so the icon can swell to
                                    // 1.5 times its height without clipping.
                                    b.Height *= 1.25f;
                                }
                                iconAnimation.From = messageButton.IconHeight;
                                iconAnimation.To = messageButton.IconHeight * 1.5f;
                                iconAnimation.Duration = .5;
                                // With an effectively endless repeat count and auto reverse, the
                                // icon keeps growing and shrinking until the button is pressed.
                                iconAnimation.RepeatCount = int.MaxValue;
                                iconAnimation.AutoReverse = true;
                                iconAnimation.ProgressTransform = ProgressTransforms.Snake;
                                iconAnimation.Apply = v =>
                                {
                                    messageButton.IconHeight = v;
                                    messageButton.IconWidth = v;
                                };
                                iconAnimation.Start();
                            }
                        }
                    }
                }

                // Clearing the fields makes this handler do nothing on later events until a new
                // button is built.
                _messagesButton = null;
                _messagePlaceholder = null;
            }
        }

        public ItemBase BuildMessagesButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            // Messages are refetched at most once every five minutes when the button is built.
            if (DateTime.UtcNow - TaptitudeGame.LastMessagesCall > TimeSpan.FromMinutes(5))
                TaptitudeGame.DoGetGameMessages();

            var storage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);

            var button = new SubPageButton(layer, "Messages", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\messages")),
            };
            _messagesButton = button;
            var page = new Page(layer, "Messages");
            var group = new Group(page.ScreenLayer, TaptitudeGame.ZoomUIFont);
            page.AddGroup(group);

            _messagePlaceholder = new ZoomUIButton(page.ScreenLayer, "Downloading...", TaptitudeGame.ZoomUIFont);
            group.AddItem(_messagePlaceholder);

            if (TaptitudeGame.GameMessages != null)
            {
                // If messages were already downloaded, the page is filled right away instead of
                // waiting for the event.
                OnGameMessagesReceived(null, EventArgs.Empty);
            }

            button.SubPage = page;

            //Fix the button if the animation wasn't running
            float origHeight = button.Height;
            float origIconHeight = button.IconHeight;
            button.Pressed += (s, e) =>
            {
                button.Height = origHeight;
                button.IconHeight = origIconHeight;
                button.IconWidth = origIconHeight;
            };

            return button;
        }

        public ItemBase BuildDailyRewardsButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            // Daily rewards are refetched at most once every five minutes when the button is
            // built.
            if (DateTime.UtcNow - TaptitudeGame.LastDailyRewardsCall > TimeSpan.FromMinutes(5))
                TaptitudeGame.DoGetDailyRewards();

            var storage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);

            var button = new SubPageButton(layer, "Daily Rewards", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\dailyrewards")),
            };
            // The field lets OnDailyRewardsReceived find this button; it is cleared again once the
            // rewards are handled.
            _dailyRewardButton = button;
            var page = new Page(layer, "Daily Rewards");
            var group = new Group(page.ScreenLayer, TaptitudeGame.ZoomUIFont);
            page.AddGroup(group);

            group.AddItem(new ImageItem(page.ScreenLayer, button.Icon));

            _dailyRewardDescription = new TextFlowItem(layer, XElement.Parse("<Text Scale='0.5' Color='White' Font='Fonts\\TaptitudeZoomUI'>Downloading...</Text>"));
            group.AddItem(_dailyRewardDescription);

            if (TaptitudeGame.DailyRewards != null)
            {
                // If rewards were already downloaded, the page is filled now instead of waiting
                // for the event.
                OnDailyRewardsReceived(null, EventArgs.Empty);
            }

            button.SubPage = page;

            //Fix the button if the animation wasn't running
            float origHeight = button.Height;
            float origIconHeight = button.IconHeight;
            button.Pressed += (s, e) =>
            {
                button.Height = origHeight;
                button.IconHeight = origIconHeight;
                button.IconWidth = origIconHeight;
            };

            return button;
        }

        void OnDailyRewardsReceived(object sender, EventArgs e)
        {
            // Rewards arriving while no daily rewards button is being built are ignored.
            if (_dailyRewardButton != null)
            {
                var storage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);

                //Enable animation
                var iconAnimation = new FloatFromToAnimation(_dailyRewardButton.ScreenLayer.Screen.ClockManager);
                // Pressing the button stops the pulse once the user opens the page.
                _dailyRewardButton.Pressed += (s2, e2) =>
                {
                    iconAnimation.Stop();
                };

                // The default text is replaced below only when rewards data is present.
                _dailyRewardDescription.TextFlow.Content = XElement.Parse("<Text Scale='0.5' Color='White' Font='Fonts\\TaptitudeZoomUI'>No rewards available.</Text>");
                if (TaptitudeGame.DailyRewards != null)
                {
                    var rewards = TaptitudeGame.DailyRewards;
                    // diffTime is measured on the server clock, so a claim is judged by the time
                    // the server reports rather than the device clock; under one day means the
                    // last claim was less than 24 hours ago.
                    var diffTime = rewards.ServerTime - storage.LastClaimedDailyRewardTime;
                    if (diffTime.TotalDays < 1)
                    {
                        //Already claimed today
                        if (diffTime.TotalDays < -10)
                        {

                            //This is to fix the build 1.1 purchase reset bug
                            storage.LastClaimedDailyRewardTime = rewards.ServerTime + TimeSpan.FromDays(1);
                        }

                        SetRewardDescriptionToAlreadyClaimed(_dailyRewardDescription, rewards);
                    }
                    else
                    {
                        //Animate the icon
                        var dailyRewardButton = _dailyRewardButton;
                        {
                            var b = dailyRewardButton;
                            // The button is grown so the pulsing icon, up to 1.5 times its height,
                            // fits.
                            b.Height *= 1.25f;
                        }
                        iconAnimation.From = dailyRewardButton.IconHeight;
                        iconAnimation.To = dailyRewardButton.IconHeight * 1.5f;
                        iconAnimation.Duration = .5;
                        iconAnimation.RepeatCount = int.MaxValue;
                        iconAnimation.AutoReverse = true;
                        iconAnimation.ProgressTransform = ProgressTransforms.Snake;
                        iconAnimation.Apply = v =>
                        {
                            dailyRewardButton.IconHeight = v;
                            dailyRewardButton.IconWidth = v;
                        };
                        iconAnimation.Start();

                        int rewardLevel = storage.RewardLevel;
                        // A gap between one day and 2.1 days counts as a consecutive day and
                        // raises the level by one; a longer gap resets to 0, so the streak
                        // restarts at bronze. For example, a gap of 1.5 days after silver (level
                        // 1) gives level 2 and the gold reward.
                        if (diffTime.TotalDays < 2.1)
                        {
                            rewardLevel++;
                        }
                        else
                            rewardLevel = 0;
                        List<RedeemAsset> rewardList;

                        var bronze = Microsoft.Xna.Framework.Color.SaddleBrown;
                        var silver = Microsoft.Xna.Framework.Color.Silver;
                        var gold = Microsoft.Xna.Framework.Color.Gold;

                        string rewardTitle;
                        var rewardColor = gold;
                        string badgeFilename;
                        // Level 0 maps to bronze, 1 to silver and every level from 2 up to gold,
                        // so the stored level can keep growing while the reward stays gold.
                        switch (rewardLevel)
                        {
                            case 0:
                                _dailyRewardDescription.TextFlow.Content = XElement.Parse("<Text Scale='0.5' Color='White' Font='Fonts\\TaptitudeZoomUI'>Thanks for playing Taptitude.  Press the 'Claim Reward' button below to get the <Text Color='SaddleBrown'>Bronze</Text> Reward.<NewLine/><NewLine/>If you come back tomorrow you'll get a bigger reward!</Text>");
                                rewardList = rewards.BronzePrize;
                                rewardTitle = "Bronze Reward";
                                rewardColor = bronze;
                                badgeFilename = "Icons\\badge_bronze";
                                break;
                            case 1:
                                _dailyRewardDescription.TextFlow.Content = XElement.Parse("<Text Scale='0.5' Color='White' Font='Fonts\\TaptitudeZoomUI'>You've played two days in a row, so you can claim the <Text Color='Silver'>Silver</Text> Reward by pressing 'Claim Reward' below.<NewLine/><NewLine/>If you come back tomorrow you'll get a bigger reward!</Text>");
                                rewardList = rewards.SilverPrize;
                                rewardTitle = "Silver Reward";
                                rewardColor = silver;
                                badgeFilename = "Icons\\badge_silver";
                                break;
                            // rewardColor keeps its initial gold value here, which is why this
                            // branch does not assign it.
                            default:
                                _dailyRewardDescription.TextFlow.Content = XElement.Parse("<Text Scale='0.5' Color='White' Font='Fonts\\TaptitudeZoomUI'>You can claim the <Text Color='Gold'>Gold</Text> Reward below.<NewLine/><NewLine/>If you forget to collect a daily reward, you'll have to start over.</Text>");
                                rewardList = rewards.GoldPrize;
                                rewardTitle = "Gold Reward";
                                badgeFilename = "Icons\\badge_gold";
                                break;
                        }

                        var collectRewardsPage = _dailyRewardDescription.Group.Page;
                        var rewardsGroup = new Group(collectRewardsPage.ScreenLayer, TaptitudeGame.ZoomUIFont) { Text = rewardTitle, TextColor = rewardColor };
                        CreateRewardsFromAssets(collectRewardsPage.ZoomUI, rewardsGroup, rewardList);
                        collectRewardsPage.AddGroup(rewardsGroup);

                        var claimGroup = new Group(collectRewardsPage.ScreenLayer, TaptitudeGame.ZoomUIFont);
                        collectRewardsPage.AddGroup(claimGroup);
                        var claimButton = new ZoomUIButton(collectRewardsPage.ScreenLayer, "Claim Reward", TaptitudeGame.ZoomUIFont);
                        claimButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(badgeFilename));
                        var c = claimButton;
                        var dailyRewardDescription = _dailyRewardDescription;
                        c.Pressed += (s, e2) =>
                        {
                            // Focus is released and the collect page popped before the reward is
                            // stored and granted.
                            dailyRewardDescription.Group.Page.LastFocusItem = null;
                            collectRewardsPage.ZoomUI.PopPage();
                            var storageInternal = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);
                            // The claim time is stored as the server time from the fetched
                            // rewards, not the device time, so the next one-day check compares two
                            // server values.
                            storageInternal.LastClaimedDailyRewardTime = rewards.ServerTime;
                            // rewardLevel was computed when the page was built, so the level saved
                            // is the one whose reward the player was shown.
                            storageInternal.RewardLevel = rewardLevel;
#if NOT_IN_THIS_GAME_DailyRewardSummary // XP, revive uses, slot tokens, designs, powerups, store bucks and trophies, the gesture
                            // reset and the game's grant/complete events exist in no part of this game; the reward
                            // list is granted below as the redeem path grants it.
                            rewardsGroup.UpdateGesture(GestureType.Empty);

                            //Give the player their reward
                            var xp = GiveMultiplier(diffTime.TotalDays >= 1 && diffTime.TotalDays <= 3,
                                rewardList.Xp);
                            var coins = GiveMultiplier(diffTime.TotalDays >= 1 && diffTime.TotalDays <= 3,
                                rewardList.Coins);
                            var reviveUses = GiveMultiplier(diffTime.TotalDays >= 1 && diffTime.TotalDays <= 3,
                                rewardList.ReviveUses);
                            var refillTokens = GiveMultiplier(diffTime.TotalDays >= 1 && diffTime.TotalDays <= 3,
                                rewardList.RefillTokens);
                            var items = rewardList.Items;

                            // The summary page is built only when the game raises RewardComplete
                            // after the grant below, so it is subscribed before DailyRewardGranted
                            // is called.
                            TaptitudeGame.RewardComplete += delegate(object s3, EventArgs e3)
                            {
                                var page = new Page(collectRewardsPage.ScreenLayer, "Rewards!");
                                page.AddGroup(BuildTotalMoneyzGroup(collectRewardsPage.ScreenLayer));
                                if (diffTime.TotalDays >= 1 && diffTime.TotalDays <= 3)
                                {
                                    var streakGroup = new Group(collectRewardsPage.ScreenLayer, TaptitudeGame.ZoomUIFont) { Text = "Streak Bonus!" };
                                    var streakDescription = "1.5x=";
                                    // The bonus title only names silver or gold for levels 1 and 2
                                    // exactly; higher levels show the plain title.
                                    if (rewardLevel == 1)
                                        streakGroup.Text += " Silver Bonus";
                                    else if (rewardLevel == 2)
                                        streakGroup.Text += " Gold Bonus";
                                    streakGroup.AddItem(new ImageItem(collectRewardsPage.ScreenLayer, GetMoneyzIcon().Icon, new Vector(120, 35)));
                                    streakGroup.AddItem(new TextItem(collectRewardsPage.ScreenLayer, false, streakDescription));
                                    streakGroup.AddItem(new ImageItem(collectRewardsPage.ScreenLayer, StarIcon, new Vector(120, 35)));
                                    page.AddGroup(streakGroup);
                                }
                                var rewardsGroup2 = new Group(collectRewardsPage.ScreenLayer, TaptitudeGame.ZoomUIFont) { Text = "Rewards" };
                                page.AddGroup(rewardsGroup2);

                                // Zero amounts are left off the summary so only rewards actually
                                // given are listed.
                                if (xp != 0)
                                    rewardsGroup2.AddItem(new TextItem(collectRewardsPage.ScreenLayer, false, "" + xp + " XP"));
                                if (coins != 0)
                                    AddMoneyzItem(rewardsGroup2, coins);
                                if (reviveUses != 0)
                                {
                                    rewardsGroup2.AddItem(new ImageItem(collectRewardsPage.ScreenLayer,
                                        new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\Powerups\\heal"))));
                                    rewardsGroup2.AddItem(new TextItem(collectRewardsPage.ScreenLayer, false, "Revive x " + reviveUses));
                                }
                                if (refillTokens != 0)
                                {
                                    rewardsGroup2.AddItem(new ImageItem(collectRewardsPage.ScreenLayer,
                                        new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\Powerups\\roulette"))));
                                    rewardsGroup2.AddItem(new TextItem(collectRewardsPage.ScreenLayer, false, "Slot Token x " + refillTokens));
                                }
                                // Each reward item ID is matched first against featured store
                                // designs, powerups and store-bucks packages, and only if none
                                // match against achievement trophies; an ID matching nothing adds
                                // no item.
                                foreach (var reward in items)
                                {
                                    bool founditem = false;
                                    var rewardsGroup3 = new Group(collectRewardsPage.ScreenLayer, TaptitudeGame.ZoomUIFont);
                                    var owneditem = false;
                                    foreach (var store in MiveNix.Util.ServiceCache<Taptitude.Store.StoreService>.Get(TaptitudeGame).FindFeaturedItems())
                                    {
                                        if (store.Type == StoreItemType.Design)
                                        {
                                            var design = store.ReferencedItem as Look;
                                            if (design != null && design.ID == reward)
                                            {
                                                // The icon is masked when the design is already in
                                                // the local inventory.
                                                owneditem = storageInternal.GetLocalInventory().InventoryCustomDesigns.Contains(design.ID);
                                                //Add the design item to the page
                                                var pageItem = new SuperSubpageButton(collectRewardsPage.ScreenLayer, design.Name, TaptitudeGame.ZoomUIFont)
                                                {
                                                    Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\cat")),
                                                    MaskIcon = owneditem
                                                };
                                                rewardsGroup3.AddItem(pageItem);
                                                page.AddGroup(rewardsGroup3);
                                                pageItem.ScreenSpaceDrawer = delegate(GraphicsManager gm)
                                                {
                                                    var spriteRenderer = TaptitudeGame.Components.GetFirst<Taptitude.Graphics.SpriteRenderer>();
                                                    // The cat frame is drawn offset to the icon centre
                                                    // and scaled to 44/64 of the icon width; for a 64
                                                    // pixel icon that is a 44 by 44 sprite shifted by 35
                                                    // across and 33 down.
                                                    gm.Translate((pageItem.Icon.Width + 6) / 2,
                                                                 +pageItem.Icon.Height * 33 / 64,0);
                                                    var f = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\cat"));
                                                    design.Colors.Apply(f);
                                                    spriteRenderer.Draw(gm.SpriteBatch, f, new Vector(pageItem.Icon.Width * 44 / 64, pageItem.Icon.Width * 44 / 64),
                                                        Microsoft.Xna.Framework.Color.White);
                                                };
                                                founditem = true;
                                                break;
                                            }
                                        }
                                        else if (store.Type == StoreItemType.Powerup)
                                        {
                                            var powerup = store.ReferencedItem as PowerupDescriptor;
                                            if (powerup != null && powerup.ID == reward)
                                            {
                                                //Reward is a token
                                                var powerupPage = BuildPowerupPage(collectRewardsPage.ScreenLayer, powerup, null, new RewardList
                                                {
                                                    Coins = 0, Xp = 0, Items = new System.Collections.Generic.List<string> { reward }
                                                }, false);
                                                rewardsGroup3.AddItem(powerupPage.Item1);
                                                page.AddGroup(rewardsGroup3);
                                                founditem = true;
                                                break;
                                            }
                                        }
                                        else if (store.Type == StoreItemType.StoreBucks)
                                        {
                                            var multiplier = store.ReferencedItem as MoneyzPackage;
                                            if (multiplier != null && multiplier.ID == reward)
                                            {
                                                //Reward is store bucks
                                                AddMoneyzItem(rewardsGroup2, multiplier.Amount);
                                                founditem = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!founditem)
                                    {
                                        foreach (var achievement in Achievement.Achievements)
                                        {
                                            if (achievement.TrophyItemReward == reward)
                                            {
                                                owneditem = storageInternal.GetLocalInventory().InventoryTrophies.Contains(achievement.TrophyItemReward);
                                                //=====[ IT'S A TROPHY ]======
                                                var pageItem = new SuperSubpageButton(collectRewardsPage.ScreenLayer, achievement.Name, TaptitudeGame.ZoomUIFont)
                                                {
                                                    Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\cup_gold")), MaskIcon = owneditem
                                                };
                                                rewardsGroup3.AddItem(pageItem);
                                                page.AddGroup(rewardsGroup3);
                                                break;
                                            }
                                        }
                                    }
                                };
                                // When the money total changes after the grant, the rewards page
                                // replaces the collect page so the totals shown are current.
                                TaptitudeGame.MoneyzChanged += delegate(object s4, EventArgs e4) { collectRewardsPage.LastFocusItem = page.LastFocusItem; collectRewardsPage.SwitchToPage(page); };
                                collectRewardsPage.ZoomUI.PushPage(page);
                            };

                            TaptitudeGame.DailyRewardGranted(xp, coins, reviveUses, refillTokens, items);
#else
                            AwardAssets(TaptitudeGame, rewardList);
#endif
                        };
                        claimButton.Height *= 1.75f;
                        claimButton.TextScale *= 1.75f;
                        claimGroup.AddItem(claimButton);
                    }
                }

                _dailyRewardButton = null;
                _dailyRewardDescription = null;
            }
        }

        void SetRewardDescriptionToAlreadyClaimed(TextFlowItem dailyRewardDescription, DailyRewards rewards)
        {
            // Time left until the next claim is 24 hours minus the time since the last claim; for
            // example 9 hours elapsed gives 15 hours left.
            var storage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);
            var diffTime2 = TimeSpan.FromHours(24) - (DateTime.UtcNow - storage.LastClaimedDailyRewardTime);
            // Outside the 0 to 24 hour range the countdown would be negative or over a day, so a
            // generic message is shown instead.
            if (diffTime2 > TimeSpan.Zero && diffTime2 < TimeSpan.FromHours(24))
            {
                dailyRewardDescription.TextFlow.Content = XElement.Parse("<Text Scale='0.5' Color='White' Font='Fonts\\TaptitudeZoomUI'>Today's reward has already been claimed.<NewLine/><NewLine/>Tomorrow's reward can be claimed in: <Text Color='Turquoise'>"
                    + FishFeederScreen.FormatTime(diffTime2) + " </Text></Text>");
            }
            else
            {
                dailyRewardDescription.TextFlow.Content = XElement.Parse("<Text Scale='0.5' Color='White' Font='Fonts\\TaptitudeZoomUI'>Today's reward has already been claimed.<NewLine/><NewLine/>Come back tomorrow to claim another reward.</Text>");
            }
        }

        ItemBase BuildPlayButton(ScreenLayer layer, VolumeDescriptor volume, LevelDescriptor lvl)
        {
            var playButton = new StarHolderZoomUIButton(layer, "Play", TaptitudeGame.ZoomUIFont, StarIcon)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\Levels\\" + lvl.ID)),
                Tag = lvl,
                StaticLayout = true,
                HideArrow = true,
                Stars = lvl.ScoreToStars(TaptitudeGame.GetHighScore(lvl.ID))
            };

            playButton.Height *= 1.25f;
            playButton.TextScale *= 1.5f;

            // A level is locked for the first reason that applies: server maintenance, then a
            // missing touch screen, then a missing accelerometer.
            bool disabled = false;
            if (TaptitudeGame.IsGameDisabledByServer(lvl.ID))
            {
                playButton.Text = "Down For Maintenance";
                // Dividing by 1.5 undoes the enlargement above so the longer warning text fits.
                playButton.TextScale /= 1.5f;
                playButton.TextColor = Microsoft.Xna.Framework.Color.Red;
                disabled = true;
            }
            else if (lvl.RequiresTouch && !ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Touch))
            {
                playButton.Text = "Requires Touch Device";
                playButton.TextScale /= 1.5f;
                playButton.TextColor = Microsoft.Xna.Framework.Color.Red;
                disabled = true;
            }
            else if (lvl.RequiresAccelerometer && !ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Accelerometer))
            {
                playButton.Text = "Requires Accelerometer";
                playButton.TextScale /= 1.5f;
                playButton.TextColor = Microsoft.Xna.Framework.Color.Red;
                disabled = true;
            }
            else
            {
                // Only enabled levels get a press handler, so a locked button does nothing when
                // pressed.
                playButton.Pressed += (s, e) =>
                {
                    LaunchLevel(lvl, layer.Screen);
                };
            }

            if (disabled)
            {
                // The 48 pixel lock image is pinned to the top right corner of a disabled button.
                var lock1 = new Image(new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\lock")))
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    ShouldMaintainAspectRatio = true,
                    Margin = new Thickness(0, 0, 0, 0),
                    Width = 48,
                    Height = 48
                };
                playButton.Children.Add(lock1);
            }

            return playButton;
        }

        void LaunchLevel(LevelDescriptor lvl, Screen curScreen)
        {
            // The level's theme colours are copied into the shared theme before the level screen
            // is created, so the countdown and level use them.
            Theme.CircleColor = lvl.Theme.CircleColor;
            Theme.SecondaryCircleColor = lvl.Theme.SecondaryCircleColor;
            Theme.CircleStrokeColor = lvl.Theme.CircleStrokeColor;
            Theme.ParticleColor = lvl.Theme.ParticleColor;

            TaptitudeGame.LevelManager.LastPlayed = lvl;
            // The level is wrapped in a countdown screen that replaces the current screen.
            curScreen.RequestExit(new ExitRequestEventArgs(new CountDownScreen(curScreen.ScreenManager, lvl.Create(curScreen.ScreenManager, lvl))));
        }
    }
}
