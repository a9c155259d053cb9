using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Upgrades;
using Taptitude.Stats;
using TalreRia;
using Taptitude.Descriptors;

using Taptitude.Screens;

using System.Xml.Linq;

using MiveNix.Core;



using SelsaVik;
using MiveNix.Input;




using ServiceBus;

using Taptitude.Store;


using Newtonsoft.Json.Linq;
using Taptitude.Crafting;

#if ANDROID
using Android.Preferences;
#endif


namespace Taptitude.Layout
{
    public partial class TaptitudeZoomUIBuilder
    {
        private SubPageButton _messagesButton;
        private ZoomUIButton _messagePlaceholder;

        private SubPageButton _dailyRewardButton;
        private TextFlowItem _dailyRewardDescription;
        private MiveNix.Graphics.Frame _star;
        private MiveNix.Graphics.Frame _coin;
        private MiveNix.Graphics.Frame _credit;
        
        private GameReleaseDescriptor _unlimitedReleaseDescriptor;

        private float _lastLevelSelectOffsetY = -1.0f;

#if REPEAT_OF_TaptitudeZoomUIBuilder_CraftingPages // TaptitudeZoomUIBuilder.CraftingPages.cs holds CoinIcon and CreditIcon with loading on first use
        public MiveNix.Graphics.Frame CoinIcon
        {
            get { return _coin; }
        }

        public MiveNix.Graphics.Frame CreditIcon
        {
            get { return _credit; }
        }
#endif

        private DateTime _lastRewardsCall = DateTime.MinValue;

        private DateTime _lastStatsUpdate = DateTime.Now;

        private Dictionary<string, LeaderboardStatsData> _leaderboardStats;
        
        public TaptitudeZoomUIBuilder(TaptitudeGame game)
        {
            TaptitudeGame = game;
            TaptitudeGame.GameMessagesReceived += OnGameMessagesReceived;
            TaptitudeGame.DailyRewardsReceived += OnDailyRewardsReceived;
        }

        public ItemBase BuildCreditsButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            string[] creditIcons = { 
                                  "Icons\\roryicon",
                                  "Icons\\milesicon",
                                  "Icons\\gwenicon",
                                  "Icons\\owenicon"
                              };


            SubPageButton creditsPage = new SubPageButton(layer, "Credits", TaptitudeGame.ZoomUIFont);
            creditsPage.Icon = new MiveNix.Graphics.Frame(TaptitudeGame.Content.Load<Texture2D>(creditIcons[MathUtil.RandomInt(0, creditIcons.Length)]));
            creditsPage.SubPage = parser.ParsePageFromContent("MainMenu\\credits", parsingContext);
            return creditsPage;
        }

#region Sign In

        public Page BuildSignInPage(ScreenLayer layer, string[] descs, Action onSignInComplete)
        {
            
            Page signInPage = new Page(layer,"Sign In");

                        Group descriptionGroup = new Group(layer,TaptitudeGame.ZoomUIFont);
            TextFlowItem description = BuildDescription(layer, descs);
            descriptionGroup.AddItem( description );
            
            signInPage.AddGroup( descriptionGroup );

            Group signInGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
            SuperSubpageButton signinButton = new SuperSubpageButton(
                layer,
                "Sign In",
                TaptitudeGame.ZoomUIFont
                ) { 
                    HideArrow = true,
                    Icon = new MiveNix.Graphics.Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\taptitude164x64")),
                    IconColor = TaptitudeGame.LevelManager.GameReleaseDescriptor.AccentColor
                };
            
            signInGroup.AddItem( signinButton );

            signinButton.Pressed += ( s, e ) => {

                MiveNix.Util.ServiceCache<MiveNix.Core.PlatformServices>.Get(TaptitudeGame).AuthManager.Login(
                    () =>
                    {
                        if (null != signInPage.ZoomUI)
                        {
                            signInPage.LastFocusItem = null;
                            signInPage.ZoomUI.HasFocus = true;
                            signInPage.ZoomUI.PopPage();
                        }

                        onSignInComplete();
                    }
                    );
            };

            signInPage.AddGroup(signInGroup);
            return signInPage;
        }
#endregion

#region Redeem Code
        public ItemBase BuildRedeemNowButton(ScreenLayer layer, ZoomUI zoomUI, object parsingContext)
        {
            SubPageButton redeemNowButton = new SubPageButton(layer, "Redeem Code Now!", TaptitudeGame.ZoomUIFont);
            redeemNowButton.Icon = new MiveNix.Graphics.Frame( TaptitudeGame.Content.Load<Texture2D>("Icons\\redeem"));
            redeemNowButton.Pressed += ( s, e ) =>
            {
                if (MiveNix.Util.ServiceCache<MiveNix.Core.PlatformServices>.Get(TaptitudeGame).AuthManager.IsSignedIn)
                {
                    Page confirmRedeemPage = new Page(layer, "Enter Redeem");
                    Group keyboardInputGroup = BuildKeyboardInputGroup(layer, "Code", "", (kp) => { }, (c) =>
                    {
                        Page redeemCodePage = zoomUI.Parser.ParsePageFromContent("MainMenu\\confirmRedeem",parsingContext);

                        zoomUI.PopPage();
                        zoomUI.PushPage(redeemCodePage);

                        RequestRedeemCode(zoomUI, redeemCodePage,c.Result);
                    }, confirmRedeemPage, false);
                    confirmRedeemPage.AddGroup(keyboardInputGroup);
                    redeemNowButton.SubPage = confirmRedeemPage;
                }
                else
                {
                    Page newSignInPage = BuildSignInPage(layer, new string[] { "You must be signed in to use Redeem Codes."}, () => { });
                    redeemNowButton.SubPage = newSignInPage;
                }
            };
            return redeemNowButton;

        }

        private void RequestRedeemCode(ZoomUI zoomUI,Page confirmRedeemPage, string value)
        {
            try
            {
                try
                {
                    string redeemCode = value;
                    if (null != redeemCode)
                    {
                        TaptitudeGame.ServiceBus.Get<RedeemService>().VerifyRedeem(redeemCode, (JContainer result) =>
                        {
                            if (null != result)
                            {
                                if (null != result["ExceptionMsg"])
                                {
                                    ShowRedeemError("Error accessing network.",confirmRedeemPage,redeemCode);
                                }
                                else if (null != (string)result["Error"])
                                {
                                    ShowRedeemError((string)result["Error"], confirmRedeemPage, redeemCode);
                                }
                                else
                                {
                                    ShowRedeemResults(result,zoomUI,confirmRedeemPage, redeemCode);
                                }
                            }
                            else
                            {
                                ShowRedeemError("Error attempting redeem.", confirmRedeemPage,null);
                            }
                        }
                        );
                    }
                    else
                    {
                        confirmRedeemPage.ZoomUI.PopPage();
                    }
                }
                catch
                {
                    ShowRedeemError("Error attempting redeem.", confirmRedeemPage, null);
                }
            }
            catch (Exception)
            {
            }
        }
        private void ShowRedeemResults(JContainer redeemResponse, ZoomUI zoomUI, Page confirmRedeemPage, string redeemCode)
        {
            confirmRedeemPage.GroupAtIndex(0).Text = "Results";

            TextFlowItem descItem = confirmRedeemPage.GroupAtIndex(0).ItemAtIndex(0) as TextFlowItem;
            
            if (null != descItem)
            {
                descItem.TextFlow.Content = XElement.Parse("<Text Font=\"Fonts\\TaptitudeZoomUI\" Color=\"Green\" Scale=\"0.75\">" + (string)redeemResponse["Name"] + "</Text>");
            }
            confirmRedeemPage.GroupAtIndex(0).AddItem(new TextFlowItem(confirmRedeemPage.ScreenLayer,XElement.Parse("<Text Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.5\">" + (string)redeemResponse["Description"] + "</Text>")));
            
            Group continueGroup = new Group(confirmRedeemPage.ScreenLayer, TaptitudeGame.ZoomUIFont);
            ZoomUIButton continueButton = new ZoomUIButton(confirmRedeemPage.ScreenLayer, "Continue", TaptitudeGame.ZoomUIFont);
            continueButton.Icon = new MiveNix.Graphics.Frame( TaptitudeGame.Content.Load<Texture2D>("Icons\\redeem"));
            continueButton.Pressed += (s, e) =>
            {
                confirmRedeemPage.ScreenLayer.Screen.RequestExit(new ExitRequestEventArgs(TaptitudeGame.CreateMainMenuScreen()));
            };
            continueButton.Height = continueButton.Height * 1.75f;
            continueButton.TextScale = continueButton.TextScale * 1.75f;
            
            continueGroup.AddItem(continueButton);
            confirmRedeemPage.AddGroup(continueGroup);

            Group resultsGroup = new Group(confirmRedeemPage.ScreenLayer, TaptitudeGame.ZoomUIFont) {
                Text = "Rewards"
            };

            List<RedeemAsset> assets = GetAssetsFromJContainer(redeemResponse);
            CreateRewardsFromAssets( zoomUI,resultsGroup, assets);
            
            confirmRedeemPage.AddGroup(resultsGroup);

            ConfirmRedeem(confirmRedeemPage, redeemCode,assets);
            AwardAssets(TaptitudeGame, assets);
        }

        public List<RedeemAsset> GetAssetsFromJContainer(JContainer data)
        {
            List<RedeemAsset> assets = new List<RedeemAsset>();

            if (null != data)
            {
                JArray assetArray = (JArray)data["Assets"];
                
                if (null != assetArray)
                {
                    foreach (JObject asset in assetArray )
                    {
                        string name = (string)asset["Name"];
                        int quantity = (int)asset["Quantity"];

                        if (!string.IsNullOrEmpty(name))
                        {
                            assets.Add(new RedeemAsset() { Name = name,Quantity = quantity } );
                        }
                    }
                }
            }
            return assets;
        }

        public void CreateRewardsFromAssets(ZoomUI zoomUI, Group group, List<RedeemAsset> assets)
        {
            List<GameReward> rwds = new List<GameReward>();
            UpgradeInventoryService ugs = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            StatsService ss = ServiceCache<StatsService>.Get(TaptitudeGame);

            GameReward reward;
            string name;
            string condition;

            foreach (RedeemAsset asset in assets)
            {
                reward = new GameReward();

                name = asset.Name;
                condition = String.Empty;
                if (name.Contains("!"))
                {
                    string[] splits = name.Split(new char[]{'!'});

                    name = splits[0];
                    condition = splits[1];
                }
                Upgrade upgrade = ugs.GetUpgrade(name);
                Stat stat = ss.Stats.ContainsKey(name)?ss.Stats[name]:null;

                if (asset.Name == "Coins")
                {
                    reward.Icon = TaptitudeGame.ZoomUiBuilder.CoinIcon;
                    reward.Text = asset.Quantity > 1? "Coins":"Coin";
                    reward.Count = asset.Quantity;
                    rwds.Add(reward);
                }
                else if (asset.Name == "Credits")
                {
                    reward.Icon = TaptitudeGame.ZoomUiBuilder.CreditIcon;
                    reward.Text = asset.Quantity > 1 ? "Credits" : "Credit";
                    reward.Count = asset.Quantity;
                    rwds.Add(reward);
                }
                else if (asset.Name == "TaptitudeGold")
                {
                    reward.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\badge_gold"));
                    reward.Text = "Taptitude Gold Membership";
                    reward.Count = asset.Quantity;
                    rwds.Add(reward);
                }
                else if (stat != null)
                {
                    reward.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\badge_gold"));
                    reward.Text = stat.DisplayName;
                    reward.Count = 1;
                    rwds.Add(reward);
                }
                else if (null != upgrade)
                {
                    reward = new UpgradeGameReward(
                        new Frame( TaptitudeGame.Content.Load<Texture2D>(upgrade.IconPath)),
                        upgrade.IsConsumable?asset.Quantity:1,
                        upgrade.DisplayName
                        ) {
                            Upgrade = upgrade
                        };
                    rwds.Add(reward);
                }
                else
                {
                    RecipeBook recipeBook = MiveNix.Util.ServiceCache<CraftingService>.Get(TaptitudeGame).RecipeBook;
                    Recipe recipe = recipeBook.GetRecipe(asset.Name);
                    if (null != recipe)
                    {
                        reward = new RecipeGameReward(recipe)
                        {
                            HideCraftitude = true
                        };
                        rwds.Add(reward);
                    }
                }
            }
            CreateRewardButtons(zoomUI, group, rwds);
        }

        private void ConfirmRedeem(Page confirmRedeemPage, string redeemCode, List<RedeemAsset> assets)
        {
            TaptitudeGame.ServiceBus.Get<RedeemService>().ConfirmRedeem(redeemCode, (JContainer jo) => {
                if (null != jo)
                {
                    string failed = null;

                    if (null != jo["Error"])
                    {
                        failed = (string)jo["Error"];
                    }
                    else if (null != jo["ExceptionMsg"])
                    {
                        failed = (string)jo["ExceptionMsg"];
                    }
                    else if (null != (string)jo["Error"])
                    {
                        failed = (string)jo["Error"];
                    }

                    if (null != failed)
                    {
                        TaptitudeGame.TalreRia.QueueTelemetry("redeemerrornetwork", failed);
                    }
                }
            }
              );
        }

        public void AwardAssets(TaptitudeGame game,List<RedeemAsset> assets)
        {
            UpgradeInventoryService ugs = ServiceCache<UpgradeInventoryService>.Get(game);
            StatsService ss = ServiceCache<StatsService>.Get(game);

            foreach (RedeemAsset asset in assets)
            {

                string name = asset.Name;
                string condition = String.Empty;
                if (name.Contains("!"))
                {
                    string[] splits = name.Split(new char[]{'!'});

                    name = splits[0];
                    condition = splits[1];
                }

                Upgrade upgrade = ugs.GetUpgrade(name);
                Stat stat = ss.Stats.ContainsKey(name)?ss.Stats[name]:null;

                // handle coins and credits
                StoreService storeService = MiveNix.Util.ServiceCache<StoreService>.Get(TaptitudeGame);

                if (name == "Coins")
                {
                    ugs.AddCoinsAndFlush(asset.Quantity);
                }
                else if (storeService.Enabled && name == "Credits")
                {
                    storeService.AddCredits(asset.Quantity);
                    storeService.FlushStorage();
                }
                else if (storeService.Enabled && name == "TaptitudeGold")
                {
                    storeService.ActivateDurable("taptitude_gold", true);
                    storeService.FlushStorage();
                }
                else if (null != upgrade)
                {
                    upgrade.TryAward(condition,asset.Quantity);
                }
                else if (null != stat)
                {
                    if (!stat.IsPurchased)
                    {
                        stat.Award();
                        ss.FlushStorage();
                    }
                }
                else
                {
                    RecipeBook recipeBook = MiveNix.Util.ServiceCache<CraftingService>.Get(TaptitudeGame).RecipeBook;
                    Recipe recipe = recipeBook.GetRecipe(asset.Name);
                    if (null != recipe)
                    {
                        recipeBook.UnlockRecipe(recipe.ID);
                        recipeBook.FlushStorage();
                    }
                    else
                    {
                        TaptitudeGame.TalreRia.QueueTelemetry("redeemunknown", asset.Name);
                    }
                }
            }
        }


        private void ShowRedeemError(string failureMessaage, Page confirmRedeemPage, string redeemCode)
        {
            TaptitudeGame.TalreRia.QueueTelemetry("redeemerror",redeemCode);

            confirmRedeemPage.LastFocusItem = null;
            while (confirmRedeemPage.GroupCount > 1)
            {
                confirmRedeemPage.RemoveGroup(confirmRedeemPage.GroupAtIndex( 1 ));
            }

            Group resultsGroup = confirmRedeemPage.GroupAtIndex(0);
            while (resultsGroup.ItemCount > 1)
            {
                resultsGroup.RemoveItem(resultsGroup.ItemAtIndex( 1 ));
            }

            confirmRedeemPage.OnGotFocus();
            resultsGroup.Text = "Error";
            TextFlowItem descItem = resultsGroup.ItemAtIndex(0) as TextFlowItem;
            if (null != descItem)
            {
                descItem.TextFlow.Content = XElement.Parse("<Text Font=\"Fonts\\TaptitudeZoomUI\" Color=\"Red\" Scale=\"0.5\">" + failureMessaage + "</Text>");
            }
        }

#endregion

#region Leaderboards
        ItemBase BuildGameOfTheDayButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            var lastPlayed = new HotnessStarHolderZoomUIButton(layer, "Game of the Day", TaptitudeGame.ZoomUIFont, new Frame(), TaptitudeGame.Content);
            
            var lvl = TaptitudeGame.LevelManager.GameOfTheDay;
            var volume = FindVolumeDescriptor(lvl);

            if (_leaderboardStats != null && _leaderboardStats.ContainsKey(lvl.ID))
            {
                lastPlayed.Hotness = _leaderboardStats[lvl.ID].Hotness;
            }

            lastPlayed.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + lvl.ID));
            lastPlayed.Pressed += (s, e) => { lastPlayed.SubPage = BuildLevelPage(layer, volume, lvl, false, parser, parsingContext); };
            return lastPlayed;
        }

        ItemBase BuildGameOfTheHourButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            var lastPlayed = new HotnessStarHolderZoomUIButton(layer, "Game of the Hour", TaptitudeGame.ZoomUIFont, new Frame(), TaptitudeGame.Content);

            var lvl = TaptitudeGame.LevelManager.GameOfTheHour;
            var volume = FindVolumeDescriptor(lvl);

            if (_leaderboardStats != null && _leaderboardStats.ContainsKey(lvl.ID))
            {
                lastPlayed.Hotness = _leaderboardStats[lvl.ID].Hotness;
            }

            lastPlayed.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + lvl.ID));
            lastPlayed.Pressed += (s, e) => { lastPlayed.SubPage = BuildLevelPage(layer, volume, lvl, false, parser, parsingContext); };
            return lastPlayed;
        }
        ItemBase BuildLastPlayedButton(ScreenLayer layer, ZoomUIParser parser,object parsingContext)
        {
            var lastPlayed = new SubPageButton(layer, "Last Played", TaptitudeGame.ZoomUIFont);

            var lvl = TaptitudeGame.LevelManager.LastPlayed;
            var volume = FindVolumeDescriptor(lvl);

            lastPlayed.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + lvl.ID));
            lastPlayed.Pressed += (s, e) => { lastPlayed.SubPage = BuildLevelPage(layer, volume, lvl, false, parser, parsingContext); };
            return lastPlayed;
        }

        public enum LeaderboardPageType { World, Weekly, Realtime, Local };

        public Page BuildLeaderboardPage(ScreenLayer layer, LevelDescriptor lvl, LeaderboardPageType type, ClockManager clockManager)
        {
            var page = new Page(layer, "Top Scores");
            Group group = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = type == LeaderboardPageType.Weekly ? "Weekly" : type == LeaderboardPageType.Realtime ? "Realtime" : type == LeaderboardPageType.Local ? "My Device" : "World" };

            int numToShow = type == LeaderboardPageType.Realtime?10:25;

            for (int i = 0; i < numToShow; i++)
            {
                group.AddItem(new LeaderboardZoomUIItem(layer, TaptitudeGame.ZoomUIFont,TaptitudeGame.Content) { Score = i == 0 ? "Loading..." : "...", Name = "..." });
            }

            Action<List<ServiceBusLeaderboardResult>> onEntries = entries => UpdateGroupWithEntries(layer, lvl.ConvertScore, clockManager, group, numToShow, entries);

            if (type == LeaderboardPageType.World)
            {
                lvl.GetOnlineLeaderboardAsync(TaptitudeGame, DateTime.MinValue,Taptitude.Stats.LeaderboardStat.LeaderboardStatType.World,onEntries);
            }
            else if (type == LeaderboardPageType.Weekly)
            {
                lvl.GetOnlineLeaderboardAsync(TaptitudeGame, DateTime.UtcNow - TimeSpan.FromDays(7), Taptitude.Stats.LeaderboardStat.LeaderboardStatType.Weekly, onEntries);
            }
            else if (type == LeaderboardPageType.Realtime)
            {
                lvl.GetOnlineLeaderboardAsync(TaptitudeGame, DateTime.MaxValue, Taptitude.Stats.LeaderboardStat.LeaderboardStatType.Realtime, onEntries);
            }
            else
            {
                lvl.GetLocalLeaderboardAsync(TaptitudeGame,onEntries);
            }

            page.AddGroup(group);
            return page;
        }
#endregion
    }
}
