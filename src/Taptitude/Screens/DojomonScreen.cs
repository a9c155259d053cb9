/*
 * Runs the creature-management screen: a stack of zoom-UI pages for the roster, recruiting, dojo
 * battles, server missions, abilities, stats, training and evolution, plus the result flow after a
 * battle. LoadLevel fills the fixed dojo table, the mission placeholder and the name pool, then
 * shows the management menu. After that, each action either pushes a page built on the spot or
 * rebuilds the whole menu through ShowManagementMenu, so values captured in buttons are read
 * again. Squad selection is shared state: `_squad`, `_squadCount` and `_squadBrowseIndex` are
 * written by the picker pages and the Add/Remove handlers, then read by the launch handlers, which
 * hand `_squad` to DojomonBattleSystem. Rival squads and new recruits both come from
 * CreateDojomon, which spends an experience budget on stats, prerequisites, evolutions and
 * abilities through the helper methods at the end.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using Taptitude.Upgrades;
using Taptitude.Descriptors;
using Taptitude.Dojomon;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Newtonsoft.Json.Linq;
using ServiceBus;

namespace Taptitude.Screens
{
    /// <summary>
    /// Keeps one menu at a time in GamePlayZoomUI. Once a dojo battle is launched, it also holds
    /// the running battle in BattleSystem and forwards frame updates to it.
    /// </summary>
    public class DojomonScreen : TaptitudeGameScreen
    {
        #region Public Fields

        /// <summary>
        /// Stays null until OnLaunchBattlePressed creates it, and each new launch replaces it.
        /// OnUpdate skips it while it is null, but OnBattleComplete and BuildRewardsPage read it
        /// directly, so they rely on a battle having been started first.
        /// </summary>
        public DojomonBattleSystem BattleSystem
        {
            get;
            private set;
        }

        /// <summary>
        /// Created in LoadLevel. Every page, group and button built in this class lives on this
        /// layer, and the particles shown after completion are spawned on it as well.
        /// </summary>
        public ScreenLayer UILayer { get; set; }
        /// <summary>
        /// Assigned in LoadLevel from the second overlay layer, which has its own camera manager.
        /// </summary>
        public ScreenLayer GameplayLayer { get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// The menu now attached to the UI layer's root element. Each Show*Menu method replaces it.
        /// OnEndAction reads its Parent and PageCount without a null check, so input handling
        /// assumes LoadLevel has already shown the first menu.
        /// </summary>
        private ZoomUI GamePlayZoomUI;
        /// <summary>
        /// Id of the one touch being followed, where -1 means none. OnTouchBegin claims it only
        /// while it is free, and OnTouchEnd frees it only for the same id.
        /// </summary>
        private int _touchID = -1;
        /// <summary>
        /// Filled once in LoadLevel. BuildRecruitOptionButton draws names from it by random index,
        /// so it must hold at least one entry.
        /// </summary>
        private List<string> Names;
        /// <summary>
        /// Fixed dojo table built in LoadLevel. The Battle page lists the dojos in this order.
        /// OnLaunchBattlePressed reads the chosen entry's experience range and element list, and
        /// OnBattleComplete reads its awards.
        /// </summary>
        private List<Dojo> Dojos;
        /// <summary>
        /// Kept observable so that a Missions page bound through SetItemSource redraws while
        /// OnMissionsReceived clears and refills it. A null entry is a placeholder row, not a
        /// mission.
        /// </summary>
        private ObservableCollection<Mission> Missions;
        /// <summary>
        /// Slots for the squad being assembled, where null means an empty slot. The dojo picker
        /// creates three slots and a mission detail page creates one. The same collection object is
        /// handed to DojomonBattleSystem when a battle starts.
        /// </summary>
        private ObservableCollection<Dojomon.Dojomon> _squad = new ObservableCollection<Dojomon.Dojomon>();
        /// <summary>
        /// The slot that the next "Add to Squad" press writes into. Tapping an Empty slot in the
        /// dojo picker sets it, and building a mission's Empty slot sets it to 0.
        /// </summary>
        private int _squadBrowseIndex;
        /// <summary>
        /// Number of filled slots in `_squad`, kept by hand. The pickers reset it, Add raises it
        /// and Remove lowers it. The Battle Now and Begin Mission buttons become active only when
        /// it equals their slot count.
        /// </summary>
        private int _squadCount;
        /// <summary>
        /// The dojo whose squad picker was opened last. OnLaunchBattlePressed uses its experience
        /// range and elements, and OnBattleComplete uses its awards and its name.
        /// </summary>
        private Dojo _selectedDojo;
        /// <summary>
        /// The mission whose detail page, with a squad slot, was opened last. OnBeginMissionPressed
        /// sends the Dojomon in slot 0 on this mission.
        /// </summary>
        private Mission _selectedMission;
        /// <summary>
        /// Set once the server reply has been handled, even when that reply was null or empty. The
        /// list builder reads it to choose the text for the null placeholder.
        /// </summary>
        private bool _fMissionsReceived;
        /// <summary>
        /// Set on the first press of the Missions button, so GetMissions is called at most once per
        /// screen instance.
        /// </summary>
        private bool _fMissionsRequested;

        #endregion

        #region enums

        /// <summary>
        /// Tells BuildDojomonPage and BuildDojomonAbilitiesGroup why a Dojomon is being shown.
        /// Manage adds Evolve, stat training, unlearned abilities and Sell. AddSquad and
        /// RemoveSquad add the matching squad button. ChooseAbility locks any ability the caster
        /// cannot pay for with its current AP.
        /// </summary>
        private enum DojomonButtonContext
        {
            Manage,
            AddSquad,
            RemoveSquad,
            ChooseAbility
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Before any level content loads, turns off the upgrade HUD's inventory and anchors the
        /// HUD to the bottom-left corner.
        /// </summary>
        public DojomonScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = false;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
            UpgradeHud.HorizontalAlignment = HorizontalAlignment.Left;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Order matters here: base loading comes first, then the two layers, then the dojo,
        /// mission and name data, and last the first menu, which needs UILayer to exist already.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            // Each of the two layers gets its own overlay camera manager, built from the current
            // presentation parameters.
            UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            // this is the layer for all our scene graph sprites
            CameraManager cameraManager = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            ScreenLayer layer = AddLayer(cameraManager);
            GameplayLayer = layer;

            // Dojos are listed in order of rising RequiredReputation, and the battle page shows
            // them in this order. Rival experience is drawn from the range between
            // DojomonExperienceMin and DojomonExperienceMax. A minimum of -1 makes CreateDojomon
            // skip all growth and zero out some stats.
            Dojos = new List<Dojo>();
            // A RequiredReputation of 0 keeps this dojo open from the start. Its -1 experience
            // bounds send its rivals through the negative-experience branch of CreateDojomon.
            Dojos.Add(
                new Dojo()
                {
                    Name = "Newb Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Brown * 0.33f,
                    RequiredReputation = 0,
                    DojomonExperienceMin = -1,
                    DojomonExperienceMax = -1,
                    ReputationAward = 1,
                    ExperienceAward = 100,
                    CoinAward = 500,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            // Needs 5 reputation. At 1 reputation per Newb Dojo win, that means five wins from a
            // fresh start.
            Dojos.Add(
                new Dojo()
                {
                    Name = "Beginner Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Brown * 0.66f,
                    RequiredReputation = 5,
                    DojomonExperienceMin = 1000,
                    DojomonExperienceMax = 1000,
                    ReputationAward = 2,
                    ExperienceAward = 150,
                    CoinAward = 750,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            // Needs 15 reputation. Starting from 5, at 2 per Beginner Dojo win, that takes five
            // wins. Rivals here get between 2250 and 2750 experience.
            Dojos.Add(
                new Dojo()
                {
                    Name = "Experienced Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Brown * 1f,
                    RequiredReputation = 15,
                    DojomonExperienceMin = 2250,
                    DojomonExperienceMax = 2750,
                    ReputationAward = 3,
                    ExperienceAward = 200,
                    CoinAward = 1500,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            // Needs 35 reputation. From 15, at 3 per Experienced Dojo win, the 20 reputation still
            // missing takes seven wins (6.67 rounded up).
            Dojos.Add(
                new Dojo()
                {
                    Name = "Regional Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Silver * 0.33f,
                    RequiredReputation = 35,
                    DojomonExperienceMin = 3500,
                    DojomonExperienceMax = 4000,
                    ReputationAward = 4,
                    ExperienceAward = 250,
                    CoinAward = 2500,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            // Needs 65 reputation. From 35, at 4 per Regional Dojo win, the 30 reputation still
            // missing takes eight wins (7.5 rounded up).
            Dojos.Add(
                new Dojo()
                {
                    Name = "National Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Silver * 0.66f,
                    RequiredReputation = 65,
                    DojomonExperienceMin = 5250,
                    DojomonExperienceMax = 6000,
                    ReputationAward = 5,
                    ExperienceAward = 300,
                    CoinAward = 3500,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            // Needs 100 reputation. Across the whole table, each entry's ReputationAward is one
            // higher than the entry before it.
            Dojos.Add(
                new Dojo()
                {
                    Name = "World Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Silver * 1f,
                    RequiredReputation = 100,
                    DojomonExperienceMin = 8000,
                    DojomonExperienceMax = 9000,
                    ReputationAward = 6,
                    ExperienceAward = 400,
                    CoinAward = 4500,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            Dojos.Add(
                new Dojo()
                {
                    Name = "Elite Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Gold * 0.33f,
                    RequiredReputation = 150,
                    DojomonExperienceMin = 13000,
                    DojomonExperienceMax = 15000,
                    ReputationAward = 7,
                    ExperienceAward = 500,
                    CoinAward = 5500,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            Dojos.Add(
                new Dojo()
                {
                    Name = "Epic Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Gold * 0.66f,
                    RequiredReputation = 250,
                    DojomonExperienceMin = 19000,
                    DojomonExperienceMax = 22000,
                    ReputationAward = 8,
                    ExperienceAward = 600,
                    CoinAward = 6500,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            Dojos.Add(
                new Dojo()
                {
                    Name = "Uber Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Gold * 1f,
                    RequiredReputation = 375,
                    DojomonExperienceMin = 30000,
                    DojomonExperienceMax = 34000,
                    ReputationAward = 9,
                    ExperienceAward = 700,
                    CoinAward = 8000,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            Dojos.Add(
                new Dojo()
                {
                    Name = "Solar Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Turquoise * 0.33f,
                    RequiredReputation = 475,
                    DojomonExperienceMin = 45000,
                    DojomonExperienceMax = 55000,
                    ReputationAward = 10,
                    ExperienceAward = 800,
                    CoinAward = 9000,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            Dojos.Add(
                new Dojo()
                {
                    Name = "Galactic Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Turquoise * 0.66f,
                    RequiredReputation = 600,
                    DojomonExperienceMin = 65000,
                    DojomonExperienceMax = 75000,
                    ReputationAward = 11,
                    ExperienceAward = 900,
                    CoinAward = 10000,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );
            // The last and hardest entry, with the widest experience range (100000 to 130000) and
            // the largest awards. Every dojo here offers the same three elements.
            Dojos.Add(
                new Dojo()
                {
                    Name = "Universal Dojo",
                    IconPath = "Icons\\Dojomon\\dojo",
                    IconColor = Color.Turquoise * 1f,
                    RequiredReputation = 750,
                    DojomonExperienceMin = 100000,
                    DojomonExperienceMax = 130000,
                    ReputationAward = 12,
                    ExperienceAward = 1000,
                    CoinAward = 11000,
                    Elementals = new List<DojomonElemental>()
                    {
                        DojomonElemental.Fire,
                        DojomonElemental.Water,
                        DojomonElemental.Nature
                    }
                }
            );

            Missions = new ObservableCollection<Mission>();
            // A null entry stands for the state where no mission has arrived yet. The mission list
            // builder renders it as "Downloading..." until OnMissionsReceived replaces it.
            Missions.Add(null);

            // Pool of random names offered when recruiting.
            Names = new List<string>();
            // Each recruit option picks one of these names by random index, so two options on the
            // same Recruit page can show the same name.
            Names.Add("Coopa");
            Names.Add("Elliot");
            Names.Add("Poodah");
            Names.Add("Bangor");
            Names.Add("Treek");
            Names.Add("Nathan");
            Names.Add("Tyler");
            Names.Add("Brandon");
            Names.Add("Steve");
            Names.Add("Gregor");
            Names.Add("Pudding");
            Names.Add("Xao");
            Names.Add("Jon");
            Names.Add("Wesley");
            Names.Add("Timmmy");
            Names.Add("Octo");
            Names.Add("Griff");
            Names.Add("Yolop");
            Names.Add("Ringo");
            Names.Add("Chester");
            Names.Add("Niles");
            Names.Add("Freddy");
            Names.Add("Doros");
            Names.Add("Quan");

            // Showing the first menu here sets GamePlayZoomUI, which OnEndAction reads on the next
            // input.
            ShowManagementMenu();
        }

        /// <summary>
        /// Only defers to the base class. No screen state is refreshed when the screen is
        /// activated.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
        }

        /// <summary>
        /// Rebuilds the mission list from the server reply. Entries with a difficulty other than 0,
        /// 1 or 2 are dropped. If the reply is null or has no valid entry, one null placeholder is
        /// left, and the list builder shows it as "No Missions Available" now that
        /// `_fMissionsReceived` is set. `Missions` is observable, so an open Missions page
        /// refreshes as the collection changes.
        /// </summary>
        private void OnMissionsReceived(JArray r)
        {
            // The flag is set before the list is refilled, so that the null placeholder added at
            // the end, if any, renders as "No Missions Available" and not "Downloading...".
            _fMissionsReceived = true;
            // This clears the placeholder added in LoadLevel, which until now was shown as
            // "Downloading...".
            Missions.Clear();

            bool fFoundValidMission = false;
            if(r != null)
            {
                foreach(JToken mission in r)
                {
                    Mission m = new Mission();
                    // The integer Difficulty picks the icon tint: 0 gives brown, 1 silver and 2
                    // gold. Any other value sets m to null, and the entry is skipped without
                    // reading its other fields.
                    switch((int)mission["Difficulty"])
                    {
                        case 0:
                            m.IconColor = Color.Brown;
                            break;
                        case 1:
                            m.IconColor = Color.Silver;
                            break;
                        case 2:
                            m.IconColor = Color.Gold;
                            break;

                        default:
                            m = null;
                            break;
                    }

                    if(m != null)
                    {
                        m.Id = (int)mission["Id"];
                        m.Title = (string)mission["Title"];
                        // The description is wrapped in a one-element array because
                        // BuildDescription, which shows it on the detail page, takes an array of
                        // lines.
                        m.Description = new string[] { (string)mission["Description"] };
                        m.IconPath = "Icons\\Dojomon\\mission";
                        // BuildMissionButton later subtracts DateTime.UtcNow from EndTime to
                        // display the time left.
                        m.EndTime = (DateTime)mission["EndTime"];

                        // BuildMissionButton and BuildMissionDetailPage both compare this value
                        // with the player's current reputation.
                        m.RequiredReputation = (int)mission["Reputation"];
                        // Class and element are parsed case-insensitively by enum name. An unknown
                        // name throws here instead of dropping the entry.
                        m.RequiredClass = (DojomonType)Enum.Parse(typeof(DojomonType), (string)mission["Class"], true);
                        m.RequiredElement = (DojomonElemental)Enum.Parse(typeof(DojomonElemental), (string)mission["Element"], true);

                        // This requirement object holds everything the mission costs and pays: the
                        // CP target, resources, experience and reward assets.
                        // OnBeginMissionPressed passes the whole object to BeginMission.
                        m.TrainingRequirement = new MissionTrainingRequirement(m.Title);
                        m.TrainingRequirement.CPRequirement = (int)mission["CP"];
                        // Experience reward is a quarter of the CP requirement, using integer
                        // division: for example, a CP of 1000 pays 250 and a CP of 3 pays 0.
                        m.TrainingRequirement.ExperienceReward = m.TrainingRequirement.CPRequirement / 4;

                        // ResourceRequirement is created only when the first requirement entry
                        // arrives. A mission with an empty Requirements array keeps it null, and
                        // both mission builders treat null as costing nothing.
                        foreach(JToken req in mission["Requirements"])
                        {
                            if(m.TrainingRequirement.ResourceRequirement == null)
                            {
                                m.TrainingRequirement.ResourceRequirement = new ResourceRequirement(TaptitudeGame);
                            }

                            string name = (string)req["Name"];
                            int quantity = (int)req["Quantity"];
                            // The name "Coins" becomes the coin cost. Every other name is treated
                            // as an upgrade ID and consumed as a resource.
                            if(name == "Coins")
                            {
                                // If "Coins" appears more than once, each entry overwrites the
                                // earlier amount rather than adding to it.
                                m.TrainingRequirement.ResourceRequirement.Coins = quantity;
                            }
                            else
                            {
                                if(m.TrainingRequirement.ResourceRequirement.ConsumableResources == null)
                                {
                                    m.TrainingRequirement.ResourceRequirement.ConsumableResources = new List<Taptitude.Upgrades.ConsumableResource>();
                                }

                                // Each entry that is not "Coins" adds its own resource, so a name
                                // listed twice produces two separate resource entries.
                                m.TrainingRequirement.ResourceRequirement.ConsumableResources.Add(
                                    new Taptitude.Upgrades.ConsumableResource()
                                    {
                                        Count = quantity,
                                        UpgradeID = name
                                    });
                            }
                        }
                        // Assets is created lazily, like ResourceRequirement, so an empty Rewards
                        // array leaves it null when it reaches CreateRewardsFromAssets.
                        foreach(JToken reward in mission["Rewards"])
                        {
                            string name = (string)reward["Name"];
                            int quantity = (int)reward["Quantity"];
                            if(m.TrainingRequirement.Assets == null)
                            {
                                m.TrainingRequirement.Assets = new List<TalreRia.RedeemAsset>();
                            }
                            m.TrainingRequirement.Assets.Add(
                                new TalreRia.RedeemAsset()
                                {
                                    Name = name,
                                    Quantity = quantity
                                });
                        }

                        // Adding to the observable collection lets a bound Missions page show the
                        // new row straight away.
                        Missions.Add(m);
                        fFoundValidMission = true;
                    }
                }
            }

            if(!fFoundValidMission)
            {
                Missions.Add(null);
            }
        }

        /// <summary>
        /// Adds no loading condition of its own and returns the base result unchanged.
        /// </summary>
        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete;
            }
        }

        /// <summary>
        /// Keeps the score off the HUD. OnBattleComplete still computes Score, and the rewards page
        /// shows it.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = false;
        }

        /// <summary>
        /// Each frame runs in this order: the base update, then the battle (when one exists and the
        /// screen is not paused), then a completion particle if the level is complete.
        /// </summary>
        protected override void OnUpdate(MiveNix.Core.GameEngineTime time)
        {
            base.OnUpdate(time);

            // Update the battle system
            if(!IsPaused && BattleSystem != null)
            {
                BattleSystem.Update(time);
            }

            if(IsComplete)
            {
                // Once the level is complete, one particle per update is spawned at a random point
                // inside a 480 by 800 area of the UI layer, tinted with the theme's particle
                // colour.
                AddParticle(UILayer, MiveNix.Util.MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
            }
        }

        /// <summary>
        /// Left empty so that no per-frame score logic runs here. Score is assigned only in
        /// OnBattleComplete.
        /// </summary>
        public override void UpdateScore()
        {
            // nothing
        }

        /// <summary>
        /// Pays out the selected dojo's awards only on a win. Every ally in the battle, fainted or
        /// not, gets the same experience, added to both the spendable and the total counts. The
        /// score rises with the rewards and falls with battle time: for example, 100 experience and
        /// 1 reputation in a 50 s battle give 500*100*1/50 = 1000. The Math.Max keeps the divisor
        /// at least 1 second.
        /// </summary>
        public void OnBattleComplete(bool playerWon)
        {
            // All three totals stay at 0 on a loss, so the rewards page receives zeros and nothing
            // is granted.
            int exp = 0;
            int rep = 0;
            int coins = 0;

            if(playerWon)
            {
                // These two stats are matched by the dojo's display name, so renaming these dojos
                // in LoadLevel stops these stats from being counted.
                if(_selectedDojo.Name == "Uber Dojo")
                {
                    MiveNix.Util.ServiceCache<Taptitude.Stats.StatsService>.Get(TaptitudeGame).AddStatValue("DojomonUberDojoVictories", 1);
                }
                else if(_selectedDojo.Name == "Universal Dojo")
                {
                    MiveNix.Util.ServiceCache<Taptitude.Stats.StatsService>.Get(TaptitudeGame).AddStatValue("DojomonUniversalDojoVictories", 1);
                }


                // The awards come from the dojo chosen in BuildSquadPickerPage. The int casts feed
                // reputation, coins and the score formula below.
                rep = (int)_selectedDojo.ReputationAward;
                coins = (int)_selectedDojo.CoinAward;
                exp = (int)_selectedDojo.ExperienceAward;

                // Reputation is added before the rewards page is built, so the next Battle page
                // sees the new total and may unlock the next dojo.
                DojomonManagerService dojomonMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
                dojomonMan.AddReputation(rep);
                // The same experience is added to each ally's Dojomon through its battle state.
                foreach(DojomonBattleState ally in BattleSystem.Allies)
                {
                    ally.Dojomon.Experience += exp;
                    ally.Dojomon.TotalExperience += exp;
                }

                // Coins are added through the upgrade inventory service, which is also the one
                // used when a Dojomon is sold.
                UpgradeInventoryService inv = MiveNix.Util.ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                inv.AddCoins(coins);

                // The float cast makes the division floating point. `500 * exp * rep` is still
                // computed in int, so the product must stay below int.MaxValue.
                Score = 500 * exp * rep / (float)Math.Max(1, BattleSystem.Time.TotalSeconds);
            }

            // Shown after both outcomes; playerWon decides the title and the contents of the page.
            ShowRewardsMenu(playerWon, exp, rep, coins);
        }

        #endregion

        #region Menu Logic

        /// <summary>
        /// Detaches the current menu from its parent. Every Show*Menu method calls this first, so
        /// only one ZoomUI is attached at a time. The cast assumes the parent's Children collection
        /// is a CopyOnWriteCollection.
        /// </summary>
        private void RemoveMenu()
        {
            // Does nothing when there is no menu or the menu is already detached, so the Continue
            // button and the rewards exit handler can both call it.
            if(GamePlayZoomUI != null && GamePlayZoomUI.Parent != null)
            {
                GamePlayZoomUI.HasFocus = true;
                // Remove the old UI
                ((CopyOnWriteCollection<MiveNix.Layout.Element>)GamePlayZoomUI.Parent.Children).Remove(GamePlayZoomUI);
            }
        }

        /// <summary>
        /// Uses the same construction steps as the other Show*Menu methods, but the page is the
        /// battle result, and backing out of it completes the level.
        /// </summary>
        private void ShowRewardsMenu(bool playerWon, int exp, int rep, int coins)
        {
            // Remove the old menu if there is one
            RemoveMenu();

            // When the top 80 pixels are unusable, an 85-pixel top margin keeps the menu below
            // them. OnClientSizeChanged applies the same rule again.
            float margin = TaptitudeGame.CanUseTop80Pixels() ? 0 : 85;
            // Every menu leaves 5 pixels free at the bottom, and OnClientSizeChanged uses the same
            // value.
            float safeBottomPixels = 5;
            // Create the new UI control with the default margings
            GamePlayZoomUI = new ZoomUI(UILayer, TaptitudeGame.ZoomUIFont)
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new MiveNix.Util.Thickness(0, margin, 0, safeBottomPixels)
            };
            // Exiting the rewards menu ends the level in the same way as pressing Continue.
            GamePlayZoomUI.ExitRequested += HandleRewardsMenuExitRequested;
            // Add it to the screen so it gets updated and rendered
            ((CopyOnWriteCollection<MiveNix.Layout.Element>)UILayer.LayoutManager.RootElement.Children).Add(GamePlayZoomUI);

            // Set the contents of the control
            GamePlayZoomUI.PushPage(BuildRewardsPage(playerWon, exp, rep, coins));

            // fix up the ui so that it looks and feels good
            GamePlayZoomUI.HasFocus = true;
            // The jump to the end of the scroll animation and the immediate layout pass make the
            // new menu appear in place, with no slide-in and no wrong layout on its first frame.
            GamePlayZoomUI.FinishHorizontalScrollAnimation();
            OverlayLayer.LayoutManager.Update(new MiveNix.Core.GameEngineTime());
        }

        /// <summary>
        /// Rebuilds the whole menu from current data. The recruit, sell, train, finish and
        /// begin-mission handlers call it, so values captured when buttons were built (status,
        /// prices, lock states) are read again.
        /// </summary>
        private void ShowManagementMenu()
        {
            // Remove the old menu if there is one
            RemoveMenu();

            float margin = TaptitudeGame.CanUseTop80Pixels() ? 0 : 85;
            float safeBottomPixels = 5;
            // Create the new UI control with the default margings
            GamePlayZoomUI = new ZoomUI(UILayer, TaptitudeGame.ZoomUIFont)
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new MiveNix.Util.Thickness(0, margin, 0, safeBottomPixels)
            };
            // Backing out of the top management page asks to return to the main menu.
            GamePlayZoomUI.ExitRequested += HandleManagementMenuExitRequested;
            // Add it to the screen so it gets updated and rendered
            ((CopyOnWriteCollection<MiveNix.Layout.Element>)UILayer.LayoutManager.RootElement.Children).Add(GamePlayZoomUI);

            // Set the contents of the control
            GamePlayZoomUI.PushPage(BuildManagementPage());

            // fix up the ui so that it looks and feels good
            GamePlayZoomUI.HasFocus = true;
            GamePlayZoomUI.FinishHorizontalScrollAnimation();
            OverlayLayer.LayoutManager.Update(new MiveNix.Core.GameEngineTime());
        }

        /// <summary>
        /// Re-applies the top-margin rule to the menu shown now, using the same 0 or 85 pixel
        /// choice as the Show*Menu methods. Menus built later work out their own margin.
        /// </summary>
        public override void OnClientSizeChanged()
        {
            base.OnClientSizeChanged();

            if(GamePlayZoomUI != null)
            {
                if(TaptitudeGame.CanUseTop80Pixels())
                {
                    GamePlayZoomUI.Margin = new MiveNix.Util.Thickness(0, 0, 0, 5);
                }
                else
                {
                    GamePlayZoomUI.Margin = new MiveNix.Util.Thickness(0, 85, 0, 5);
                }
            }
        }

        /// <summary>
        /// Public entry point that shows the action menu for one battle participant: a header with
        /// its name, HP and AP, then its abilities in ChooseAbility context.
        /// </summary>
        public void ShowBattleStateMenu(DojomonBattleState state)
        {
            // Remove the old menu if there is one
            RemoveMenu();

            float margin = TaptitudeGame.CanUseTop80Pixels() ? 0 : 85;
            float safeBottomPixels = 5;
            // Create the new UI control with the default margings
            GamePlayZoomUI = new ZoomUI(UILayer, TaptitudeGame.ZoomUIFont)
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new MiveNix.Util.Thickness(0, margin, 0, safeBottomPixels)
            };
            GamePlayZoomUI.ExitRequested += HandleBattleStateMenuExitRequested;
            // Add it to the screen so it gets updated and rendered
            ((CopyOnWriteCollection<MiveNix.Layout.Element>)UILayer.LayoutManager.RootElement.Children).Add(GamePlayZoomUI);

            // Set the contents of the control
            GamePlayZoomUI.PushPage(BuildBattleStatePage(state));

            // fix up the ui so that it looks and feels good
            GamePlayZoomUI.HasFocus = true;
            GamePlayZoomUI.FinishHorizontalScrollAnimation();
            OverlayLayer.LayoutManager.Update(new MiveNix.Core.GameEngineTime());
        }

        /// <summary>
        /// The only handler here that leaves the screen, by requesting the main menu.
        /// </summary>
        private void HandleManagementMenuExitRequested(object sender, EventArgs e)
        {
            OnExitRequested(new ExitRequestEventArgs(ExitRequestType.MainMenu));
        }

        /// <summary>
        /// Backing out of the battle action menu hands control to TryShowMenu instead of leaving
        /// the screen.
        /// </summary>
        private void HandleBattleStateMenuExitRequested(object sender, EventArgs e)
        {
            ShowPauseMenu(false);
        }

        /// <summary>
        /// Detaches the menu before OnLevelComplete, in the same order as the Continue button.
        /// </summary>
        private void HandleRewardsMenuExitRequested(object sender, EventArgs e)
        {
            RemoveMenu();
            OnLevelComplete();
        }

        /// <summary>
        /// The title depends on the outcome. The Continue group comes first in both cases. A win
        /// adds a Rewards group; a loss adds a short defeat message.
        /// </summary>
        private MiveNix.Layout.Page BuildRewardsPage(bool playerWon, int exp, int rep, int coins)
        {
            MiveNix.Layout.Page rewardsPage = new MiveNix.Layout.Page(UILayer, playerWon ? "Victory!" : "Defeat!");

            MiveNix.Layout.Group readyGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            SuperSubpageButton readyButton = new SuperSubpageButton(UILayer, "Continue", TaptitudeGame.ZoomUIFont)
            {
                HideArrow = true,
                Color = Color.Turquoise
            };
            // Continue detaches the menu first and then completes the level.
            readyButton.Pressed += (s, e) =>
                                   {
                                       RemoveMenu();
                                       OnLevelComplete();
                                   };
            readyGroup.AddItem(readyButton);
            rewardsPage.AddGroup(readyGroup);

            if(playerWon)
            {
                MiveNix.Layout.Group grp = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont)
                {
                    Text = "Rewards"
                };

                // Each reward row shows its amount formatted by LevelManager.CountConverter, with
                // its own icon.
                SuperSubpageButton expbut = new SuperSubpageButton(UILayer, "Experience", TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\xp"))
                };
                expbut.SetValue1(LevelManager.CountConverter(exp));
                grp.AddItem(expbut);

                SuperSubpageButton repbut = new SuperSubpageButton(UILayer, "Reputation", TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\dojomon"))
                };
                repbut.SetValue1(LevelManager.CountConverter(rep));
                grp.AddItem(repbut);

                SuperSubpageButton coinbut = new SuperSubpageButton(UILayer, "Coins", TaptitudeGame.ZoomUIFont)
                {
                    Icon = TaptitudeGame.ZoomUiBuilder.CoinIcon
                };
                coinbut.SetValue1(LevelManager.CountConverter(coins));
                grp.AddItem(coinbut);

                // Reads Score after OnBattleComplete has set it. The elapsed time comes from
                // BattleSystem.Time, formatted by FishFeederScreen.FormatTime.
                SuperSubpageButton score = new SuperSubpageButton(UILayer, "Score:  " + LevelManager.CountConverter(Score), TaptitudeGame.ZoomUIFont);
                score.SetValue1("Time:  " + FishFeederScreen.FormatTime(BattleSystem.Time));
                grp.AddItem(score);

                rewardsPage.AddGroup(grp);
            }
            else
            {
                MiveNix.Layout.Group mainGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                mainGroup.AddItem(TaptitudeGame.ZoomUiBuilder.BuildDescription(UILayer, new string[] { "Your Dojo has been defeated.", "Train harder and try again!" }));
                rewardsPage.AddGroup(mainGroup);
            }

            return rewardsPage;
        }

        /// <summary>
        /// Builds a header button with the participant's HP and AP, followed by its abilities in
        /// ChooseAbility context with `state` as the caster.
        /// </summary>
        private MiveNix.Layout.Page BuildBattleStatePage(DojomonBattleState state)
        {
            MiveNix.Layout.Page battlePage = new MiveNix.Layout.Page(UILayer, "Choose Action");

            MiveNix.Layout.Group battleGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            SuperSubpageButton battleButton = BuildDojomonBattleButton(state);
            battleGroup.AddItem(battleButton);
            battlePage.AddGroup(battleGroup);

            MiveNix.Layout.Group statsGroup = BuildDojomonAbilitiesGroup(state.Dojomon, DojomonButtonContext.ChooseAbility, state);
            battlePage.AddGroup(statsGroup);

            return battlePage;
        }

        /// <summary>
        /// Shared header used for the acting Dojomon, for target choices and for confirmation
        /// lists. HP and AP show current over base values from the battle state, formatted once
        /// when the button is built.
        /// </summary>
        private SuperSubpageButton BuildDojomonBattleButton(DojomonBattleState state)
        {
            SuperSubpageButton battleButton = new SuperSubpageButton(UILayer, 
                                                                     state.Dojomon.Name, 
                                                                     TaptitudeGame.ZoomUIFont)
                                              {
                                                  Icon = Dojomon.Dojomon.CreateIcon(state.Dojomon.DojomonType, state.Dojomon.Elemental, this),
                                                  HideArrow = true
                                              };
            // The status icon path is the element's enum name in lower case. For example, Fire
            // loads "Images\\Craftitude\\fire". Every element icon in this class follows the same
            // rule.
            battleButton.AddStatus(
                new MiveNix.Graphics.Frame(
                    Content.Load<Texture2D>("Images\\Craftitude\\" + state.Dojomon.Elemental.ToString().ToLower())));
            battleButton.SetValue1("HP:  " +
                                   LevelManager.CountConverter(state.CurrentStatValues[Dojomon.DojomonStats.ValueType.Health]) +
                                   " / " +
                                   LevelManager.CountConverter(state.BaseStatValues[Dojomon.DojomonStats.ValueType.Health]));
            battleButton.SetValue2("AP:  " +
                                   LevelManager.CountConverter(state.CurrentStatValues[Dojomon.DojomonStats.ValueType.AP]) +
                                   " / " +
                                   LevelManager.CountConverter(state.BaseStatValues[Dojomon.DojomonStats.ValueType.AP]));

            return battleButton;
        }

        /// <summary>
        /// The first group holds Battle and Missions. The second holds one button per roster
        /// member, in the manager's order, followed by a recruit button while there is room.
        /// </summary>
        private MiveNix.Layout.Page BuildManagementPage()
        {
            MiveNix.Layout.Page dojoPage = new MiveNix.Layout.Page(UILayer, "Dojomon");

            MiveNix.Layout.Group bMissions = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            {
                MiveNix.Layout.ItemBase battleButton = BuildBattleButton();
                bMissions.AddItem(battleButton);
                MiveNix.Layout.ItemBase missionsButton = BuildMissionsButton();
                bMissions.AddItem(missionsButton);
            }
            dojoPage.AddGroup(bMissions);

            MiveNix.Layout.Group dojomonToSetTrainingGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            DojomonManagerService dojomonMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
            // The recruit button appears only while the roster holds fewer than 12. Its index is
            // the next roster slot, and this index doubles the recruit price for each Dojomon
            // already owned.
            int count = 0;
            foreach(Dojomon.Dojomon dojomon in dojomonMan.Dojomons)
            {
                Dojomon.Dojomon d = dojomon;

                SuperSubpageButton button = BuildDojomonButton(d, DojomonButtonContext.Manage);

                dojomonToSetTrainingGroup.AddItem(button);

                ++count;
            }

            // With 12 Dojomon, count equals the cap and the recruit button is left out.
            const int MAX_DOJOMON = 12;
            if(count < MAX_DOJOMON)
            {
                // An empty roster passes 1 here, so the first recruit costs 500 * 2 = 1000 coins.
                MiveNix.Layout.ItemBase recruitButton = BuildRecruitButton(count + 1);
                dojomonToSetTrainingGroup.AddItem(recruitButton);
            }
            dojoPage.AddGroup(dojomonToSetTrainingGroup);

            return dojoPage;
        }

        private MiveNix.Layout.ItemBase BuildMissionsButton()
        {
            DojomonManagerService dojomonMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);

            SuperSubpageButton missionsButton = new SuperSubpageButton(UILayer, "Missions", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\mission"))
            };
            // The server is asked for missions only once per screen instance, on the first press.
            // Later presses reuse `Missions`, whose contents OnMissionsReceived replaces when the
            // reply arrives.
            missionsButton.Pressed += (s, e) =>
            {
                if(!_fMissionsRequested)
                {
                    _fMissionsRequested = true;
                    // The reply callback runs OnMissionsReceived, which replaces the contents of
                    // the same Missions collection that the page is bound to.
                    TaptitudeGame.ServiceBus.Get<DojomonMissionsService>().GetMissions(r => OnMissionsReceived(r));
                }

                MiveNix.Layout.Page p = new MiveNix.Layout.Page(UILayer, "Missions");
                MiveNix.Layout.Group g = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                p.AddGroup(g);

                // The page is bound to the live collection. The builder runs once per item: the
                // null placeholder becomes a text row, and each mission becomes a mission button.
                g.SetItemSource(Missions, (layer, obj) =>
                    {
                        if(obj == null)
                        {
                            return _fMissionsReceived ? new MiveNix.Layout.ZoomUIButton(UILayer, "No Missions Available", TaptitudeGame.ZoomUIFont) : new MiveNix.Layout.ZoomUIButton(UILayer, "Downloading...", TaptitudeGame.ZoomUIFont);
                        }
                        return BuildMissionButton(obj as Mission);
                    });
                // A new Missions page is built on every press and set as the sub-page before it
                // opens.
                missionsButton.SubPage = p;
            };

            return missionsButton;
        }

        /// <summary>
        /// A mission's class requirement accepts `All`, the exact class, or an advanced class that
        /// counts under it. For example, a Paladin meets both Soldier and Acolyte missions. Any
        /// other required class matches only itself.
        /// </summary>
        private bool IsRequiredMissionType(DojomonType missionType, Dojomon.Dojomon dojomon)
        {
            bool f = missionType == DojomonType.All || missionType == dojomon.DojomonType;
            if(!f)
            {
                // Each base class accepts two advanced classes: Soldier takes Paladin and Ninja,
                // Acolyte takes Paladin and Warlock, Mage takes Warlock and Shadowmancer, and
                // Rogue takes Shadowmancer and Ninja.
                switch(missionType)
                {
                    case DojomonType.Soldier:
                        f = dojomon.DojomonType == DojomonType.Paladin
                            || dojomon.DojomonType == DojomonType.Ninja;
                        break;
                    case DojomonType.Acolyte:
                        f = dojomon.DojomonType == DojomonType.Paladin
                            || dojomon.DojomonType == DojomonType.Warlock;
                        break;
                    case DojomonType.Mage:
                        f = dojomon.DojomonType == DojomonType.Warlock
                            || dojomon.DojomonType == DojomonType.Shadowmancer;
                        break;
                    case DojomonType.Rogue:
                        f = dojomon.DojomonType == DojomonType.Shadowmancer
                            || dojomon.DojomonType == DojomonType.Ninja;
                        break;
                }
            }
            return f;
        }

        /// <summary>
        /// Shows a lock icon unless reputation, resources and an eligible Dojomon are all present.
        /// The button can still be pressed, and it opens the detail page either way.
        /// </summary>
        private MiveNix.Layout.ItemBase BuildMissionButton(Mission mission)
        {
            DojomonManagerService dojomonMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
            // The requirements are read once, when the button is built. Changes to reputation,
            // resources or roster appear only after the list is rebuilt.
            bool fReputationMet = dojomonMan.Reputation >= mission.RequiredReputation;
            bool fResourcesMet = mission.TrainingRequirement.ResourceRequirement == null ||
                                 mission.TrainingRequirement.ResourceRequirement.CanAfford();
            bool fCanProvideDojomon = false;
            // A Dojomon is eligible when it passes IsRequiredMissionType, has exactly the required
            // element, and has Available status. One match is enough to unlock the mission.
            foreach(Dojomon.Dojomon d in dojomonMan.Dojomons)
            {
                if(IsRequiredMissionType(mission.RequiredClass, d) &&
                   mission.RequiredElement == d.Elemental &&
                   d.DojomonStatus == DojomonStatus.Available)
                {
                    fCanProvideDojomon = true;
                    break;
                }
            }

            // The mission's difficulty tint is kept even when the lock icon replaces the mission
            // icon.
            SuperSubpageButton button = new SuperSubpageButton(UILayer,
                                                                mission.Title,
                                                                TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>((fReputationMet && fResourcesMet && fCanProvideDojomon) ? mission.IconPath : "Icons\\lock")),
                IconColor = mission.IconColor,
            };
            button.SetValue1("Required Reputation:  " + LevelManager.CountConverter(mission.RequiredReputation));
            // The time left is worked out once from DateTime.UtcNow when the button is built, and
            // it does not count down afterwards.
            button.SetValue2("Expires:  " + FishFeederScreen.FormatTime(mission.EndTime - DateTime.UtcNow));
            button.Pressed += (s, e) =>
            {
                // The detail page is rebuilt on every press, but it receives fCanProvideDojomon as
                // captured when this button was made.
                MiveNix.Layout.Page p = BuildMissionDetailPage(mission, fCanProvideDojomon);
                button.SubPage = p;
            };
            return button;
        }

        /// <summary>
        /// Missions use a one-member squad sharing `_squad` and `_squadCount` with the dojo squad
        /// picker. Opening a mission detail page resets both, so only the page opened last keeps a
        /// valid squad.
        /// </summary>
        private MiveNix.Layout.Page BuildMissionDetailPage(Mission mission, bool fCanProvideDojomon)
        {
            DojomonManagerService dojomonManager = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
            // Reputation and resources are checked again here, while the Dojomon check comes from
            // the caller.
            bool fReputationMet = dojomonManager.Reputation >= mission.RequiredReputation;
            bool fResourcesMet = mission.TrainingRequirement.ResourceRequirement == null ||
                                 mission.TrainingRequirement.ResourceRequirement.CanAfford();
            MiveNix.Layout.Page missionPage = new MiveNix.Layout.Page(UILayer, mission.Title);

            // Only a mission the player can start gets the Begin Mission button and the squad
            // slot. Any other mission page shows only resources, type, description and rewards.
            if(fReputationMet && fResourcesMet && fCanProvideDojomon)
            {
                MiveNix.Layout.Group battleGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                // Resets the shared squad state to one empty slot, discarding whatever a dojo
                // picker had chosen before.
                _squad.Clear();
                _squadCount = 0;
                _selectedMission = mission;
                int maxSquadCount = 1;
                // Since `_squadCount` was just set to 0 and the maximum is 1, this adds exactly
                // one null slot.
                for(int i = _squadCount; i < maxSquadCount; ++i)
                {
                    _squad.Add(null);
                }

                // Starts dimmed to a quarter. The Value2 binding below brightens the button once
                // the slot is filled.
                SuperSubpageButton battleButton = new SuperSubpageButton(UILayer, "Begin Mission", TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>(mission.IconPath)),
                    HideArrow = true,
                    IconColor = mission.IconColor * 0.25f,
                    TextColor = Color.White * 0.25f
                };
                battleButton.SetValue1("CP:  " + LevelManager.CountConverter(mission.TrainingRequirement.CPRequirement));
                // BindValue2 runs on every refresh, so this flag ensures the press handler is
                // attached only once when the squad becomes full and detached only once when it
                // empties again. The colours dim to a quarter while the squad is incomplete.
                bool fPressedHandlerAdded = false;
                battleButton.BindValue2(() =>
                {
                    if(_squadCount == maxSquadCount &&
                       !fPressedHandlerAdded)
                    {
                        fPressedHandlerAdded = true;
                        battleButton.TextColor = Color.White;
                        battleButton.IconColor = mission.IconColor;
                        // OnBeginMissionPressed is attached as a method group, so the matching -=
                        // below removes this same handler.
                        battleButton.Pressed += OnBeginMissionPressed;
                    }
                    else if(fPressedHandlerAdded &&
                       _squadCount < maxSquadCount)
                    {
                        fPressedHandlerAdded = false;
                        battleButton.TextColor = Color.White * 0.25f;
                        battleButton.IconColor = mission.IconColor * 0.25f;
                        battleButton.Pressed -= OnBeginMissionPressed;
                    }


                    if(!fPressedHandlerAdded)
                    {
                        return "Choose Dojomon";
                    }
                    return "Ready!";
                });

                battleGroup.AddItem(battleButton);
                missionPage.AddGroup(battleGroup);

                MiveNix.Layout.Group squadGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                // This delegate builds each slot: an Empty button when the slot is null, otherwise
                // a RemoveSquad button for the chosen Dojomon.
                squadGroup.SetItemSource(_squad,
                    delegate(MiveNix.Screens.ScreenLayer layer, object o)
                    {
                        SuperSubpageButton button = null;

                        if(o == null)
                        {
                            // Mission squads have one slot, so the Empty slot always sits at index
                            // 0 and AddSquad writes there.
                            _squadBrowseIndex = 0;

                            button = new SuperSubpageButton(layer, "Empty", TaptitudeGame.ZoomUIFont);

                            button.Pressed +=
                                (s, e) =>
                                {
                                    MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, "Choose Dojomon");
                                    MiveNix.Layout.Group group = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                                    int addedCount = 0;
                                    // Uses the same eligibility test as BuildMissionButton, and
                                    // also leaves out any Dojomon already in the slot.
                                    foreach(Dojomon.Dojomon d in dojomonManager.Dojomons)
                                    {
                                        if(d.DojomonStatus == DojomonStatus.Available &&
                                            IsRequiredMissionType(mission.RequiredClass, d) &&
                                            d.Elemental == mission.RequiredElement &&
                                            !_squad.Contains(d))
                                        {
                                            ++addedCount;
                                            SuperSubpageButton dojomonButton = BuildDojomonButton(d, DojomonButtonContext.AddSquad);
                                            group.AddItem(dojomonButton);
                                        }
                                    }
                                    // When nothing qualifies, an explanation is shown in place of
                                    // an empty list.
                                    if(addedCount == 0)
                                    {
                                        MiveNix.Layout.TextFlowItem textItem =
                                            TaptitudeGame.ZoomUiBuilder.BuildDescription(
                                                UILayer,
                                                new string[]
                                                {
                                                    "You do not have a Dojomon of the required type available for this mission.",
                                                    "You will need to finish training or recruit more Dojomon to gain access to this quest."
                                                });
                                        group.AddItem(textItem);
                                    }
                                    page.AddGroup(group);
                                    // The choice page is rebuilt on each tap and attached as the
                                    // sub-page.
                                    button.SubPage = page;
                                };
                        }
                        else
                        {
                            // A filled slot opens that Dojomon's page with a Remove from Squad
                            // button.
                            Dojomon.Dojomon d = o as Dojomon.Dojomon;
                            button = BuildDojomonButton(d, DojomonButtonContext.RemoveSquad);
                        }

                        return button;
                    });
                missionPage.AddGroup(squadGroup);
            }

            // The resources group appears only when the mission lists at least one requirement.
            if(mission.TrainingRequirement.ResourceRequirement != null)
            {
                MiveNix.Layout.Group resGroup = TaptitudeGame.ZoomUiBuilder.BuildResourceRequirementGroup(UILayer, mission.TrainingRequirement.ResourceRequirement);
                resGroup.Text = "Required Resources";
                missionPage.AddGroup(resGroup);
            }

            MiveNix.Layout.Group typeGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            typeGroup.Text = "Required Dojomon Type";
            // A class of All is shown as "Any" and drawn with the Apprentice icon, since All has
            // no icon of its own here.
            string str = (mission.RequiredClass == DojomonType.All) ? "Any" : mission.RequiredClass.ToString();
            DojomonType type = mission.RequiredClass == DojomonType.All ? DojomonType.Apprentice : mission.RequiredClass;
            SuperSubpageButton typeButton = new SuperSubpageButton(UILayer,
                                                                   str,
                                                                   TaptitudeGame.ZoomUIFont)
            {
                HideArrow = true,
                Icon = Dojomon.Dojomon.CreateIcon(type, mission.RequiredElement, this)
            };
            typeButton.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Images\\Craftitude\\" + mission.RequiredElement.ToString().ToLower())));
            typeButton.ShrinkToNormalHeight();
            typeGroup.AddItem(typeButton);
            missionPage.AddGroup(typeGroup);

            MiveNix.Layout.Group descriptionGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            MiveNix.Layout.TextFlowItem textItem2 = TaptitudeGame.ZoomUiBuilder.BuildDescription(UILayer, mission.Description);
            descriptionGroup.AddItem(textItem2);
            missionPage.AddGroup(descriptionGroup);

            MiveNix.Layout.Group rewardsGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            rewardsGroup.Text = "Rewards";
            // The reward rows come from the mission's assets. The Experience row added after them
            // shows the quarter of the CP target set in OnMissionsReceived.
            TaptitudeGame.ZoomUiBuilder.CreateRewardsFromAssets(GamePlayZoomUI, rewardsGroup, mission.TrainingRequirement.Assets);
            SuperSubpageButton expButton = new SuperSubpageButton(UILayer, "Experience", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\xp")),
                HideArrow = true
            };
            expButton.SetValue1(LevelManager.CountConverter(mission.TrainingRequirement.ExperienceReward));
            rewardsGroup.AddItem(expButton);
            missionPage.AddGroup(rewardsGroup);

            return missionPage;
        }

        /// <summary>
        /// The reputation value is captured when this button is built. Pressing it builds a page
        /// with one button per dojo, in table order.
        /// </summary>
        private MiveNix.Layout.ItemBase BuildBattleButton()
        {
            DojomonManagerService dojomonMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);

            SuperSubpageButton battleButton = new SuperSubpageButton(UILayer, "Battle", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\dojo"))
            };
            // Shows the player's reputation at build time; it is refreshed when ShowManagementMenu
            // rebuilds the menu.
            battleButton.SetValue1("Reputation:  " + LevelManager.CountConverter(dojomonMan.Reputation));
            battleButton.Pressed += (s, e) =>
                                    {
                                        MiveNix.Layout.Page battlePage = new MiveNix.Layout.Page(UILayer, "Battle");

                                        MiveNix.Layout.Group dojoGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                                        battlePage.AddGroup(dojoGroup);

                                        foreach(Dojo dojo in Dojos)
                                        {
                                            Dojo d = dojo;
                                            MiveNix.Layout.ItemBase dojoButton = BuildDojoButton(d);
                                            dojoGroup.AddItem(dojoButton);
                                        }

                                        // The Battle page is rebuilt on every press, so the lock
                                        // states follow the current reputation.
                                        battleButton.SubPage = battlePage;
                                    };

            return battleButton;
        }

        private MiveNix.Layout.ItemBase BuildDojoButton(Dojo dojo)
        {
            DojomonManagerService dojomonMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
            // A dojo whose requirement is not met shows a lock icon, keeps its arrow hidden and
            // gets no press handler, so it cannot be opened.
            bool fReputationMet = dojomonMan.Reputation >= dojo.RequiredReputation;

            SuperSubpageButton dojoButton = new SuperSubpageButton(UILayer, 
                                                                    dojo.Name, 
                                                                    TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>(fReputationMet ? dojo.IconPath : "Icons\\lock")),
                IconColor = dojo.IconColor,
                HideArrow = true
            };
            // The requirement is shown whether or not the dojo is locked.
            dojoButton.SetValue1("Required Reputation:  " + LevelManager.CountConverter(dojo.RequiredReputation));
            if(fReputationMet)
            {
                dojoButton.HideArrow = false;
                dojoButton.Pressed += 
                    (s, e) =>
                    {
                        MiveNix.Layout.Page p = BuildSquadPickerPage(dojo);
                        dojoButton.SubPage = p;
                    };
            }

            return dojoButton;
        }

        /// <summary>
        /// Opens the squad picker for `dojo`, setting it as the one battle results refer to. The
        /// squad is filled in advance with up to three active Dojomon marked UsedInLastBattle, in
        /// roster order. Any remaining slots are padded with null, which shows as "Empty", so
        /// `_squad` always has exactly three entries.
        /// </summary>
        private MiveNix.Layout.Page BuildSquadPickerPage(Dojo dojo)
        {
            DojomonManagerService dojomonManager = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);

            // Stored before the squad is built. The battle setup and the reward payout later use
            // this dojo.
            _selectedDojo = dojo;
            // Clearing the shared collection discards any mission choice. Whichever page was
            // opened last decides what the launch handlers see.
            _squad.Clear();
            _squadCount = 0;
            int maxSquadCount = 3;
            // The pre-fill walks the roster in order and stops after three matches. Add to Squad
            // sets UsedInLastBattle and Remove from Squad clears it.
            foreach(Dojomon.Dojomon dojomon in dojomonManager.Dojomons)
            {
                if(dojomon.DojomonStatus == DojomonStatus.Available &&
                   dojomon.UsedInLastBattle)
                {
                    _squad.Add(dojomon);
                    ++_squadCount;
                    
                    if(_squadCount >= maxSquadCount)
                    {
                        break;
                    }
                }
            }
            // Pads the squad to three slots: with one Dojomon pre-filled, two null slots are
            // added.
            for(int i = _squadCount; i < maxSquadCount; ++i)
            {
                _squad.Add(null);
            }

            MiveNix.Layout.Page dojoPage = new MiveNix.Layout.Page(UILayer, dojo.Name);
            MiveNix.Layout.Group group = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);

            // Starts dimmed. The Value1 binding brightens it and attaches OnLaunchBattlePressed
            // only when all three slots are filled.
            SuperSubpageButton battleButton = new SuperSubpageButton(UILayer,
                                                                     "Battle Now",
                                                                     TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>(dojo.IconPath)),
                HideArrow = true,
                IconColor = dojo.IconColor * 0.25f,
                TextColor = Color.White * 0.25f
            };
            // Same toggle as on the mission page: the flag makes sure the handler is attached and
            // detached at most once per change, even though the binding is read again on each
            // refresh.
            bool fPressedHandlerAdded = false;
            battleButton.BindValue1(() =>
            {
                if(_squadCount == maxSquadCount &&
                   !fPressedHandlerAdded)
                {
                    fPressedHandlerAdded = true;
                    battleButton.TextColor = Color.White;
                    battleButton.IconColor = dojo.IconColor;
                    // Attached as a method group, so the matching -= removes this same handler
                    // when a slot is emptied.
                    battleButton.Pressed += OnLaunchBattlePressed;
                }
                else if(fPressedHandlerAdded &&
                   _squadCount < maxSquadCount)
                {
                    fPressedHandlerAdded = false;
                    battleButton.TextColor = Color.White * 0.25f;
                    battleButton.IconColor = dojo.IconColor * 0.25f;
                    battleButton.Pressed -= OnLaunchBattlePressed;
                }


                if(!fPressedHandlerAdded)
                {
                    return "Choose Squad Members";
                }
                return "Ready!";
            });
            group.AddItem(battleButton);

            dojoPage.AddGroup(group);

            group = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            group.Text = "Squad";
            // The slots render from `_squad`. When Add or Remove replaces a slot's value, the
            // delegate builds the matching button for that slot.
            group.SetItemSource(_squad,
                delegate(MiveNix.Screens.ScreenLayer layer, object o)
                {
                    SuperSubpageButton button = null;

                    if(o == null)
                    {
                        button = new SuperSubpageButton(layer, "Empty", TaptitudeGame.ZoomUIFont);

                        button.Pressed +=
                            (s, e) =>
                            {
                                // Remembers which slot was tapped, so the Add to Squad handler
                                // writes its choice into that slot.
                                _squadBrowseIndex = group.IndexOfItem(button);
                                MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, "Choose Dojomon");
                                MiveNix.Layout.Group group2 = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                                int addedCount = 0;
                                foreach(Dojomon.Dojomon d in dojomonManager.Dojomons)
                                {
                                    // Every active Dojomon not yet in the squad is offered, with
                                    // no class or element filter, unlike missions.
                                    if(d.DojomonStatus == DojomonStatus.Available &&
                                        !_squad.Contains(d))
                                    {
                                        ++addedCount;
                                        SuperSubpageButton dojomonButton = BuildDojomonButton(d, DojomonButtonContext.AddSquad);
                                        group2.AddItem(dojomonButton);
                                    }
                                }
                                // Shown when no further Dojomon can join the squad.
                                if(addedCount == 0)
                                {
                                    MiveNix.Layout.TextFlowItem textItem =
                                        TaptitudeGame.ZoomUiBuilder.BuildDescription(
                                            UILayer,
                                            new string[]
                                            {
                                                "You do not have any more Dojomon available for battle.",
                                                "You will need to finish training or recruit more Dojomon to create a full squad."
                                            });
                                    group2.AddItem(textItem);
                                }
                                page.AddGroup(group2);
                                button.SubPage = page;
                            };
                    }
                    else
                    {
                        Dojomon.Dojomon d = o as Dojomon.Dojomon;
                        button = BuildDojomonButton(d, DojomonButtonContext.RemoveSquad);
                    }

                    return button;
                });
            dojoPage.AddGroup(group);

            return dojoPage;
        }

        /// <summary>
        /// Starts the mission only when a mission was selected, then rebuilds the menu so the
        /// Dojomon shows its Mission status.
        /// </summary>
        private void OnBeginMissionPressed(object sender, EventArgs e)
        {
            // Missions use one slot only, so slot 0 holds the Dojomon sent on the mission. This
            // handler is attached only while the squad is full.
            if(_squad.Count > 0 &&
                _selectedMission != null)
            {
                // BeginMission receives the full requirement built in OnMissionsReceived: CP
                // target, resources, experience reward and assets.
                _squad[0].BeginMission(_selectedMission.TrainingRequirement);
            }

            ShowManagementMenu();
        }

        /// <summary>
        /// Builds three random rivals for the selected dojo and starts the battle with the current
        /// `_squad`. This handler is attached only while all three slots are filled. The four
        /// classes are equally likely, in bands of 0.25.
        /// </summary>
        private void OnLaunchBattlePressed(object sender, EventArgs e)
        {
            // The menu is removed before the battle starts. Later menus come from
            // ShowBattleStateMenu and ShowRewardsMenu.
            RemoveMenu();

            // build enemy squad
            List<Dojomon.Dojomon> enemySquad = new List<Dojomon.Dojomon>();
            DojomonManagerService dojomonMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
            // Builds exactly three rivals, matching the three player slots.
            for(int i = 0; i < 3; ++i)
            {
                float rnd = MiveNix.Util.MathUtil.RandomFloat(0, 1);
                DojomonType type = rnd < 0.25f ? DojomonType.Apprentice :
                                   rnd < 0.50f ? DojomonType.Ninja :
                                   rnd < 0.75f ? DojomonType.Mage :
                                                 DojomonType.Soldier;

                // Assumes RandomInt(min, max) excludes max, like the element index below. For
                // equal bounds such as 1000 and 1000, the experience comes out exactly 1000.
                int exp = MiveNix.Util.MathUtil.RandomInt(_selectedDojo.DojomonExperienceMin, 
                                                             _selectedDojo.DojomonExperienceMax);
                // A null name makes CreateDojomon label the rival with its final class name. The
                // element is picked by RandomInt(0, Count) over the dojo's element list.
                Dojomon.Dojomon enemy = CreateDojomon(type, 
                                                  _selectedDojo.Elementals[MiveNix.Util.MathUtil.RandomInt(0, _selectedDojo.Elementals.Count)], 
                                                  null, 
                                                  exp,
                                                  dojomonMan);
                enemySquad.Add(enemy);
            }

            // `_squad` is passed as the collection itself, so the battle gets the same object the
            // picker filled.
            BattleSystem = new DojomonBattleSystem(this, _squad, enemySquad);
            // BeginBattle's sequence runs through ExecuteSequence, and from then on OnUpdate
            // forwards frame updates to the battle.
            ExecuteSequence(BattleSystem.BeginBattle());
        }

        /// <summary>
        /// Offers three recruits, one per element, all of them Apprentices. recruitIndex sets the
        /// price of every option.
        /// </summary>
        private MiveNix.Layout.ItemBase BuildRecruitButton(int recruitIndex)
        {
            SuperSubpageButton recruitButton = new SuperSubpageButton(UILayer, "Recruit New Dojomon", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\basic"))
            };
            recruitButton.Pressed += (s, e) =>
            {
                MiveNix.Layout.Page recruitPage = new MiveNix.Layout.Page(UILayer, "Recruit");
                MiveNix.Layout.Group recruitGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                recruitPage.AddGroup(recruitGroup);

                recruitGroup.AddItem(BuildRecruitOptionButton(DojomonType.Apprentice, DojomonElemental.Fire, recruitIndex));
                recruitGroup.AddItem(BuildRecruitOptionButton(DojomonType.Apprentice, DojomonElemental.Nature, recruitIndex));
                recruitGroup.AddItem(BuildRecruitOptionButton(DojomonType.Apprentice, DojomonElemental.Water, recruitIndex));

                recruitButton.SubPage = recruitPage;
            };

            return recruitButton;
        }

        /// <summary>
        /// Each option gets its own price check, a random name and an element, and a confirm page
        /// that spends the coins and adds the recruit.
        /// </summary>
        private MiveNix.Layout.ItemBase BuildRecruitOptionButton(DojomonType type, DojomonElemental elemental, int recruitIndex)
        {
            const long COST_MIN = 500;
            // Cost doubles per slot: recruiting the 4th Dojomon (index 4) costs 500 * 2^4 = 8000
            // coins. Math.Pow returns a double, and the cast to long truncates it.
            long cost = COST_MIN * (long)Math.Pow(2, recruitIndex);

            // The same requirement object shows the price and is consumed on purchase, so both use
            // the same coin amount.
            Taptitude.Upgrades.ResourceRequirement resourceReq = new Taptitude.Upgrades.ResourceRequirement(TaptitudeGame)
            {
                Coins = cost,
            };
            // Affordability is checked when the option is built. If coins change while the page is
            // open, its state is out of date until the menu is rebuilt.
            bool canAfford = resourceReq.CanAfford();

            // Each option button draws its own random name. The name shown on the option is the
            // one the recruit keeps.
            string name = Names[MiveNix.Util.MathUtil.RandomInt(0, Names.Count)];

            SuperSubpageButton button = new SuperSubpageButton(UILayer, 
                                                                name, 
                                                                TaptitudeGame.ZoomUIFont)
            {
                Icon = Dojomon.Dojomon.CreateIcon(type, elemental, this)
            };
            button.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Images\\Craftitude\\" + elemental.ToString().ToLower())));

            button.Pressed += 
                delegate(object s, EventArgs e)
                {
                    MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, name);
                    MiveNix.Layout.Group group = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                    page.AddGroup(group);

                    // the all-important CONFIRM button!
                    Layout.UpgradeStoreZoomUIButton purchaseButton = new Layout.UpgradeStoreZoomUIButton(
                        UILayer,
                        "Recruit Now",
                        (int)resourceReq.Coins,
                        true,
                        TaptitudeGame.ZoomUiBuilder.CoinIcon,
                        TaptitudeGame.ZoomUIFont)
                    {
                        HideArrow = true
                    };

                    group.AddItem(purchaseButton);
                    // If the player could not afford it when the option was built, the button
                    // shows its price but nothing is attached to its press.
                    if(canAfford)
                    {
                        purchaseButton.Pressed +=
                            (s2, e2) =>
                            {
                                // Coins are consumed first. The new Dojomon gets 0 experience, so
                                // CreateDojomon returns a plain Apprentice with the displayed name
                                // and element.
                                resourceReq.ConsumeResources();

                                float randomness = MiveNix.Util.MathUtil.RandomFloat(0, 1);
                                DojomonManagerService dojoMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
                                Dojomon.Dojomon dojomon = CreateDojomon(DojomonType.Apprentice,
                                                            elemental, 
                                                            name, 
                                                            0,
                                                            dojoMan);
                                // Adding the Dojomon before the rebuild makes it appear in the
                                // roster and raises the price of the next recruit.
                                dojoMan.AddNewDojomon(dojomon);

                                ShowManagementMenu();
                            };
                    }

                    button.SubPage = page;
                };

            return button;
        }

        /// <summary>
        /// The progress bar appears only on Dojomon training or on a mission with a task, and the
        /// button is made 25% taller to fit it. The status text in Value1 is taken when the button
        /// is built.
        /// </summary>
        private SuperSubpageButton BuildDojomonButton(Dojomon.Dojomon dojomon, DojomonButtonContext context)
        {
            // Shared roster and squad button: name, status, live experience, element icon, and a
            // progress bar for active tasks. Pressing it builds the Dojomon page for `context`.
            SuperSubpageButton button = new SuperSubpageButton(UILayer, dojomon.Name, TaptitudeGame.ZoomUIFont)
            {
                Icon = Dojomon.Dojomon.CreateIcon(dojomon.DojomonType, dojomon.Elemental, this)
            };
            // The binding makes the button text follow renames, while the status in Value1 stays
            // as it was when built.
            BindingManager.CreateBinding(button, "Text", dojomon, "Name");
            button.SetValue1(dojomon.DojomonStatus.ToString());
            // The binding reads experience again on every refresh, so battle and training gains
            // appear without a rebuild.
            button.BindValue2(() => "EXP:  " + LevelManager.CountConverter(dojomon.Experience));
            button.Pressed += (s, e) =>
            {
                button.SubPage = BuildDojomonPage(dojomon, context);
            };
            button.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Images\\Craftitude\\" + dojomon.Elemental.ToString().ToLower())));

            if(dojomon.DojomonStatus == DojomonStatus.Training ||
                dojomon.DojomonStatus == DojomonStatus.Mission)
            {
                if(dojomon.TrainingTask != null)
                {
                    if(dojomon.DojomonStatus == DojomonStatus.Mission)
                    {
                        // Missions draw their progress bar in silver, while training keeps the
                        // default colour.
                        button.ProgressColor = Color.Silver;
                    }
                    button.Height *= 1.25f;
                    // Progress is TrainingCP divided by the CP target: for example, 300 of 1200
                    // fills a quarter of the bar. The task is checked for null only when the
                    // button is built.
                    button.BindProgress(() => (float)dojomon.TrainingCP / (float)dojomon.TrainingTask.CPRequirement);
                }
            }

            return button;
        }

        /// <summary>
        /// Groups in order: the squad action for AddSquad or RemoveSquad, then class and Evolve,
        /// then training or mission status, abilities and stats, and Sell for Manage.
        /// </summary>
        private MiveNix.Layout.Page BuildDojomonPage(Dojomon.Dojomon dojomon, DojomonButtonContext context)
        {
            MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, dojomon.Name);

            if(context == DojomonButtonContext.AddSquad)
            {
                MiveNix.Layout.Group gadd = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);

                SuperSubpageButton addButton = new SuperSubpageButton(UILayer,
                                                                      "Add to Squad",
                                                                      TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\dojomon")),
                    HideArrow = true,
                    TextColor = Color.Turquoise
                };

                // The flag ignores a second tap during the page-pop animation, which could
                // otherwise add the same Dojomon twice and push `_squadCount` above the slot
                // count.
                bool hasPressed = false;
                addButton.Pressed += (s, e) =>
                {
                    if(!hasPressed)
                    {
                        hasPressed = true;

                        // Marking the Dojomon lets BuildSquadPickerPage put it back in the squad
                        // automatically next time.
                        dojomon.UsedInLastBattle = true;
                        // Writes into the slot recorded when an Empty slot was tapped, which is
                        // slot 0 for missions.
                        _squad[_squadBrowseIndex] = dojomon;
                        ++_squadCount;

                        page.LastFocusItem = null;
                        MiveNix.Layout.ZoomUI ui = page.ZoomUI;
                        // The first pop closes this page and the second closes the "Choose
                        // Dojomon" list, returning to the squad page.
                        ui.PopPage();
                        ui.PopPage();
                        ui.FinishHorizontalScrollAnimation();
                    }
                };

                gadd.AddItem(addButton);
                page.AddGroup(gadd);
            }
            else if(context == DojomonButtonContext.RemoveSquad)
            {
                MiveNix.Layout.Group gremove = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);

                SuperSubpageButton removeButton = new SuperSubpageButton(UILayer,
                                                                      "Remove from Squad",
                                                                      TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\dojomon")),
                    HideArrow = true,
                    TextColor = Color.Turquoise
                };

                // Same double-tap guard as the add button, so `_squadCount` is lowered only once.
                bool hasPressed = false;
                removeButton.Pressed += (s, e) =>
                {
                    if(!hasPressed)
                    {
                        hasPressed = true;

                        dojomon.UsedInLastBattle = false;
                        // The slot is cleared to null instead of removed, so `_squad` keeps its
                        // fixed length and the slot shows as "Empty" again.
                        _squad[_squad.IndexOf(dojomon)] = null;
                        // Matches the increment in the add handler, so the launch buttons see the
                        // correct number of filled slots.
                        --_squadCount;

                        page.LastFocusItem = null;
                        MiveNix.Layout.ZoomUI ui = page.ZoomUI;
                        ui.PopPage();
                        ui.FinishHorizontalScrollAnimation();
                    }
                };

                gremove.AddItem(removeButton);
                page.AddGroup(gremove);
            }

            MiveNix.Layout.Group groupClass = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);

            // A null evolution option makes this the current-class button, whose page offers
            // Rename.
            MiveNix.Layout.ItemBase classButton = BuildDojomonClassButton(dojomon.DojomonType, null, dojomon);
            groupClass.AddItem(classButton);

            // Evolve is offered only from the roster view, and only when the Dojomon reports that
            // it can evolve.
            if(dojomon.CanEvolve &&
               context == DojomonButtonContext.Manage)
            {
                SuperSubpageButton evolveButton = new SuperSubpageButton(UILayer, "Evolve", TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\evolve"))
                };
                evolveButton.ShrinkToNormalHeight();
                evolveButton.Pressed += (s, e) =>
                {
                    evolveButton.SubPage = BuildDojomonEvolutionPage(dojomon);
                };
                groupClass.AddItem(evolveButton);
            }
            page.AddGroup(groupClass);

            // is actively training?  then show the training group here
            if(dojomon.DojomonStatus == DojomonStatus.Training &&
               dojomon.TrainingTask != null)
            {
                groupClass = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                groupClass.Text = "Training";

                SuperSubpageButton trainingStatusButton = BuildTrainingStatusButton(dojomon);
                groupClass.AddItem(trainingStatusButton);

                // Finishing early costs 3 per CP, and the purchase button reads that price through
                // its callback. Finishing is offered only while the CP requirement is still unmet.
                int coinCostPerCP = 3;
                if(dojomon.TrainingTask.CPRequirement > dojomon.TrainingCP)
                {
                    // Built only while the CP achieved is below the target.
                    MiveNix.Layout.ItemBase finishNowButton = BuildFinishTrainingCreditsButton(dojomon, coinCostPerCP);
                    groupClass.AddItem(finishNowButton);
                }

                page.AddGroup(groupClass);
            }

            // The mission group appears only for a Dojomon on a mission that has a task.
            if(dojomon.DojomonStatus == DojomonStatus.Mission &&
               dojomon.TrainingTask != null)
            {
                groupClass = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                groupClass.Text = "Mission";

                SuperSubpageButton missionStatusButton = BuildMissionStatusButton(dojomon);
                groupClass.AddItem(missionStatusButton);

                page.AddGroup(groupClass);
            }

            // No battle state is passed here, so the AP lock of ChooseAbility does not apply.
            MiveNix.Layout.Group groupAbilities = BuildDojomonAbilitiesGroup(dojomon, context, null);
            page.AddGroup(groupAbilities);

            // Stats are computed and capped for the Dojomon's current class.
            MiveNix.Layout.Group groupStats = BuildDojomonStatsGroup(dojomon, dojomon.DojomonType, context);
            page.AddGroup(groupStats);

            // The manager is fetched once, and the sell confirmation below uses it to remove the
            // Dojomon.
            DojomonManagerService dojoMan = MiveNix.Util.ServiceCache<DojomonManagerService>.Get(TaptitudeGame);
            // Selling is hidden once the roster is down to three, so a full three-member battle
            // squad can always be formed.
            if(context == DojomonButtonContext.Manage &&
               dojoMan.Dojomons.Count > 3)
            {
                MiveNix.Layout.Group groupSell = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);

                // Shows the Dojomon's SellValue as the price, with IgnoreCostColor set on this
                // button.
                Layout.UpgradeStoreZoomUIButton sellButton = new Layout.UpgradeStoreZoomUIButton(UILayer,
                                                                                    "Sell", 
                                                                                    (int)dojomon.SellValue, 
                                                                                    true,
                                                                                    TaptitudeGame.ZoomUiBuilder.CoinIcon,
                                                                                    TaptitudeGame.ZoomUIFont)
                {
                    IgnoreCostColor = true
                };
                sellButton.Pressed += delegate(object s, EventArgs e)
                {
                    // Confirming pays SellValue, removes the Dojomon from the manager and rebuilds
                    // the menu. Cancelling pops the confirmation page.
                    sellButton.SubPage = TaptitudeGame.ZoomUiBuilder.BuildConfirmationPage(
                        UILayer,
                        "Are you sure you want to sell this Dojomon?  He will leave your Dojo forever.",
                        () =>
                        {
                            MiveNix.Util.ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).AddCoins(dojomon.SellValue);
                            dojoMan.RemoveDojomon(dojomon);
                            ShowManagementMenu();
                        },
                        () =>
                        {
                            sellButton.SubPage.LastFocusItem = null;
                            sellButton.SubPage.ZoomUI.PopPage();
                        });
                };

                groupSell.AddItem(sellButton);
                page.AddGroup(groupSell);
            }

            return page;
        }

        /// <summary>
        /// Buys instant completion with credits under the "dojomon_training" id. The price callback
        /// returns `cost` exactly as passed in. A completed purchase finishes the training and
        /// rebuilds the menu.
        /// </summary>
        private MiveNix.Layout.ItemBase BuildFinishTrainingCreditsButton(Dojomon.Dojomon dojomon, int cost)
        {
            Layout.UpgradeStoreZoomUIButton ret = 
                TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(
                    UILayer,
                    "dojomon_training",
                    () => cost,
                    TaptitudeGame.ZoomUiBuilder.CreditIcon,
                    null,
                    () =>
                        {
                            dojomon.FinishTraining();
                            ShowManagementMenu();
                        });
            ret.Text = "Finish Now";
            return ret;
        }

        /// <summary>
        /// Needs a non-null TrainingTask, since its name, icon path and Detail are read at build
        /// time. BuildDojomonPage checks this before calling.
        /// </summary>
        private SuperSubpageButton BuildTrainingStatusButton(Dojomon.Dojomon dojomon)
        {
            SuperSubpageButton button = new SuperSubpageButton(UILayer, 
                                                               dojomon.TrainingTask.Name + " Training", 
                                                               TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>(dojomon.TrainingTask.IconPath)),
                HideArrow = true
            };
            button.Height *= 1.25f; // progress bar
            // When TrainingTask becomes null, the bar shows as full, which also avoids dividing by
            // a null requirement.
            button.BindProgress(() => dojomon.TrainingTask == null ? 1 : (float)dojomon.TrainingCP / (float)dojomon.TrainingTask.CPRequirement);

            bool fPressHandler = false;
            // Value1 is re-read every refresh. The first time training is complete, a
            // tap-to-finish handler is attached, and the flag keeps it from being attached again.
            button.BindValue1(delegate()
                              {
                                  if(dojomon.TrainingTask != null &&
                                     dojomon.TrainingCP < dojomon.TrainingTask.CPRequirement)
                                  {
                                      return LevelManager.CountConverter(dojomon.TrainingCP) + " / " + LevelManager.CountConverter(dojomon.TrainingTask.CPRequirement);
                                  }

                                  if(!fPressHandler)
                                  {
                                      fPressHandler = true;
                                      // Once training is complete, tapping finishes it for free
                                      // and rebuilds the menu.
                                      button.Pressed += (s, e) =>
                                                        {
                                                            dojomon.FinishTraining();
                                                            ShowManagementMenu();
                                                        };
                                  }

                                  return "Tap to Finish!";
                              });
            // Detail is captured once and does not follow later changes.
            button.SetValue2(dojomon.TrainingTask.Detail);

            return button;
        }

        /// <summary>
        /// Mirrors the training status button, except that once the CP target is reached, a tap
        /// opens the mission complete page instead of finishing at once.
        /// </summary>
        private SuperSubpageButton BuildMissionStatusButton(Dojomon.Dojomon dojomon)
        {
            SuperSubpageButton button = new SuperSubpageButton(UILayer,
                                                               dojomon.TrainingTask.Name,
                                                               TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>(dojomon.TrainingTask.IconPath)),
                HideArrow = true
            };
            button.ProgressColor = Color.Silver;
            button.Height *= 1.25f; // progress bar
            button.BindProgress(() => dojomon.TrainingTask == null ? 1 : (float)dojomon.TrainingCP / (float)dojomon.TrainingTask.CPRequirement);

            bool fPressHandler = false;
            button.BindValue1(delegate()
            {
                if(dojomon.TrainingTask != null &&
                   dojomon.TrainingCP < dojomon.TrainingTask.CPRequirement)
                {
                    return LevelManager.CountConverter(dojomon.TrainingCP) + " / " + LevelManager.CountConverter(dojomon.TrainingTask.CPRequirement);
                }

                if(!fPressHandler)
                {
                    // The arrow appears only once a tap will open the complete page.
                    button.HideArrow = false;
                    fPressHandler = true;
                    button.Pressed += (s, e) =>
                    {
                        // The task is cast with `as`, and the page then reads its Name, IconPath,
                        // Assets and ExperienceReward.
                        MiveNix.Layout.Page page = BuildMissionCompletePage(dojomon, dojomon.TrainingTask as MissionTrainingRequirement);
                        button.SubPage = page;
                    };
                }

                return "Tap to Finish!";
            });
            button.SetValue2(dojomon.TrainingTask.Detail);

            return button;
        }

        /// <summary>
        /// Finish Mission calls FinishTraining and rebuilds the menu. The rewards shown are the
        /// mission's assets and its experience reward.
        /// </summary>
        private MiveNix.Layout.Page BuildMissionCompletePage(Dojomon.Dojomon dojomon, MissionTrainingRequirement mission)
        {
            MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, mission.Name);

            MiveNix.Layout.Group battleGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            SuperSubpageButton battleButton = new SuperSubpageButton(UILayer, "Finish Mission", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>(mission.IconPath)),
                HideArrow = true
            };
            battleButton.Pressed += (s, e) =>
            {
                dojomon.FinishTraining();
                ShowManagementMenu();
            };

            battleGroup.AddItem(battleButton);
            page.AddGroup(battleGroup);

            MiveNix.Layout.Group rewardsGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont)
            {
                Text = "Rewards"
            };
            // Reward rows are built from the mission's assets, with GamePlayZoomUI passed to the
            // builder.
            TaptitudeGame.ZoomUiBuilder.CreateRewardsFromAssets(GamePlayZoomUI, rewardsGroup, mission.Assets);

            SuperSubpageButton expButton = new SuperSubpageButton(UILayer, "Experience", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\xp")),
                HideArrow = true
            };
            expButton.SetValue1(LevelManager.CountConverter(mission.ExperienceReward));
            rewardsGroup.AddItem(expButton);

            page.AddGroup(rewardsGroup);

            return page;
        }

        /// <summary>
        /// Any category not listed here yields only the folder prefix, with no file name.
        /// </summary>
        private string GetCatIconPath(string cat)
        {
            // The match is exact and case-sensitive: for example, "Sorcery" gives
            // "Icons\\Dojomon\\sorcery", but "sorcery" does not.
            string path = "Icons\\Dojomon\\";
            switch(cat)
            {
                case "Basic Moves":
                    path += "basic";
                    break;
                case "Sorcery":
                    path += "sorcery";
                    break;
                case "Tactical Combat":
                    path += "combat";
                    break;
                case "Stealth Techniques":
                    path += "sneak";
                    break;
                case "Divine Power":
                    path += "divine";
                    break;
                case "Holy Might":
                    path += "holymight";
                    break;
                case "Ninjitsu":
                    path += "ninjitsu";
                    break;
                case "Curse":
                    path += "curse";
                    break;
                case "Illusion":
                    path += "illusion";
                    break;
            }
            return path;
        }

        /// <summary>
        /// Builds one button per category of the Dojomon's learned abilities. Each press builds
        /// that category's ability page on the spot.
        /// </summary>
        private MiveNix.Layout.Group BuildDojomonAbilitiesGroup(Dojomon.Dojomon dojomon, DojomonButtonContext context, DojomonBattleState state)
        {
            MiveNix.Layout.Group abilitiesGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            abilitiesGroup.Text = "Abilities";
            // The ability categories appear in the order the Dojomon's abilities first mention
            // them. Inside a category, abilities are sorted by AP cost.
            foreach(var category in dojomon.Abilities.GroupBy(a => a.Category).Select(c => c))
            {
                string path = GetCatIconPath(category.Key);

                SuperSubpageButton catButton = new SuperSubpageButton(UILayer,
                                                                      category.Key,
                                                                      TaptitudeGame.ZoomUIFont)
                                               {
                                                   Icon = new Frame(Content.Load<Texture2D>(path))
                                               };
                catButton.Pressed += delegate(object s, EventArgs e)
                                     {
                                         MiveNix.Layout.Page abilityPage = new MiveNix.Layout.Page(UILayer, category.Key);
                                         MiveNix.Layout.Group abilityGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                                         // The page is built on each press, so the AP locks
                                         // reflect the caster's AP at that moment.
                                         foreach(DojomonAbility ab in category.OrderBy(a => a.AP))
                                         {

                                             // During battle, abilities costing more AP than the
                                             // caster has now are shown as locked. Outside battle,
                                             // this check locks nothing.
                                             bool fLocked = context == DojomonButtonContext.ChooseAbility ? ab.AP > state.CurrentStatValues[DojomonStats.ValueType.AP] : false;
                                             SuperSubpageButton abilityButton = BuildDojomonAbilityButton(ab, dojomon, fLocked, true, state);
                                             abilityGroup.AddItem(abilityButton);
                                         }

                                    if(context == DojomonButtonContext.Manage)
                                         {
                                        // The Manage page also lists abilities of this category
                                        // that the Dojomon hasn't learned, always shown as locked
                                        // so their training page can be opened.
                                        foreach(DojomonAbility ab in dojomon.DojomonManager.Abilities.Where(a => a.Category == category.Key && !category.Contains(a)))
                                        {
                                            SuperSubpageButton abilityButton = BuildDojomonAbilityButton(ab, dojomon, true, true, state);
                                            abilityGroup.AddItem(abilityButton);
                                        }
                                    }

                                         abilityPage.AddGroup(abilityGroup);
                                         catButton.SubPage = abilityPage;
                                     };

                abilitiesGroup.AddItem(catButton);
            }

            return abilitiesGroup;
        }

        /// <summary>
        /// Locked abilities are drawn in red. The arrow shows only when fDoDescriptionPage is true,
        /// which is also the only case that gets a press handler.
        /// </summary>
        private SuperSubpageButton BuildDojomonAbilityButton(DojomonAbility ability, Dojomon.Dojomon dojomon, bool fLocked, bool fDoDescriptionPage, DojomonBattleState caster)
        {
            string path = GetCatIconPath(ability.Category);
            SuperSubpageButton abilityButton = new SuperSubpageButton(UILayer, ability.Name, TaptitudeGame.ZoomUIFont)
                                               {
                                                   Icon = new Frame(Content.Load<Texture2D>(path)),
                                                   HideArrow = !fDoDescriptionPage
                                               };
            if(fLocked)
            {
                abilityButton.TextColor = Color.Red;
                // The "ready" marker shows only when a locked ability can be learned right away:
                // the Dojomon is active, the resources are affordable, it has enough experience,
                // and every prerequisite is already known.
                if(fDoDescriptionPage &&
                   dojomon.DojomonStatus == DojomonStatus.Available &&
                   !dojomon.Abilities.Contains(ability))
                {
                    DojomonTrainingRequirement trainingReq = ability.TrainingRequirement;
                    // Resources are checked first. Experience and prerequisites are looked at only
                    // when the cost can be paid.
                    bool fCanLearn = trainingReq.ResourceRequirement.CanAfford();
                    if(fCanLearn)
                    {
                        if(dojomon.Experience < trainingReq.ExperienceRequirement)
                        {
                            fCanLearn = false;
                        }
                        if(fCanLearn)
                        {
                            foreach(DojomonAbility preReq in trainingReq.Prerequisites)
                            {
                                // With no prerequisites the loop does not run and fCanLearn stays
                                // true. Otherwise the loop stops at the first prerequisite that is
                                // not yet learned.
                                fCanLearn = dojomon.Abilities.Contains(preReq);
                                if(!fCanLearn)
                                {
                                    break;
                                }
                            }
                            if(fCanLearn)
                            {
                                abilityButton.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Images\\FishFeeder\\UpgradeReady")));
                            }
                        }
                    }
                }
            }
            if(fDoDescriptionPage)
            {
                abilityButton.Pressed += delegate(object s, EventArgs e)
                                         {
                                             // Ally and Enemy target abilities go through the
                                             // description page, where a target is picked one at a
                                             // time. Any other target type goes straight to
                                             // confirmation with every option from
                                             // GetTargetOptions. Outside battle, when caster is
                                             // null, only the description page is shown.
                                             bool fMatchesCasterState = caster == null || (ability.Target == DojomonAbility.TargetType.Ally || ability.Target == DojomonAbility.TargetType.Enemy);
                                             if(fMatchesCasterState || fLocked)
                                             {
                                                 // just show description page
                                                 abilityButton.SubPage = BuildAbilityDescriptionPage(ability, dojomon, fLocked, caster);
                                             }
                                             else
                                             {
                                                 // you can use it, maybe more than one option (confirmation page)
                                                 List<DojomonBattleState> enemies = caster.BattleSystem.GetTargetOptions(ability, caster);
                                                 // The whole option list is passed as the target
                                                 // list, so the confirmation page shows every target
                                                 // at once.
                                                 abilityButton.SubPage = BuildConfirmTargetPage(ability, caster, enemies);
                                             }
                                         };
            }
            return abilityButton;
        }

        /// <summary>
        /// In battle with an unlocked ability, the page begins with the caster header and a target
        /// list. Every page shows the description, the AP cost and the effects. A locked ability
        /// outside battle also shows its training requirements.
        /// </summary>
        private MiveNix.Layout.Page BuildAbilityDescriptionPage(DojomonAbility ability, Dojomon.Dojomon dojomon, bool fLocked, DojomonBattleState caster)
        {
            MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, ability.Name);
            string path = GetCatIconPath(ability.Category);

            // if we're battling, and this is unlocked, put in a header with the dojomon and targeting options
            if(caster != null && !fLocked)
            {
                MiveNix.Layout.Group gRef = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                SuperSubpageButton dojomonButton = BuildDojomonBattleButton(caster);
                gRef.AddItem(dojomonButton);
                page.AddGroup(gRef);

                MiveNix.Layout.Group gTarget = BuildTargetGroup(ability, caster);
                page.AddGroup(gTarget);
            }

            MiveNix.Layout.Group gDesc = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            MiveNix.Layout.TextFlowItem textItem = TaptitudeGame.ZoomUiBuilder.BuildDescription(UILayer, ability.Description);
            gDesc.AddItem(textItem);
            SuperSubpageButton abilityButton = new SuperSubpageButton(UILayer, "AP", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\ap")),
                HideArrow = true
            };
            abilityButton.SetValue2(LevelManager.CountConverter(ability.AP));
            abilityButton.ShrinkToNormalHeight();
            gDesc.AddItem(abilityButton);

            foreach(DojomonEffect effect in ability.Effects)
            {
                DojomonEffect e = effect;
                SuperSubpageButton eButton = BuildEffectButton(e);
                gDesc.AddItem(eButton);
            }

            page.AddGroup(gDesc);

            // Training requirements appear only outside battle, where there is no caster.
            if(fLocked && caster == null)
            {
                MiveNix.Layout.Group gTrain = BuildTrainingRequirementGroup(ability.TrainingRequirement, dojomon);
                page.AddGroup(gTrain);
            }

            return page;
        }

        /// <summary>
        /// One row per effect: qualifier and effect as the title, the amount in Value1, and the
        /// duration in Value2.
        /// </summary>
        private SuperSubpageButton BuildEffectButton(DojomonEffect effect)
        {
            SuperSubpageButton eButton = new SuperSubpageButton(UILayer,
                                                                effect.Qualifier.ToString() + " " + effect.Effect.ToString(),
                                                                TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\effect")),
                HideArrow = true
            };
            // A Modifier of None shows Value as an integer followed by the effect name. Any other
            // modifier shows Value times that stat, for example "1.5  x  Health".
            if(effect.Modifier == DojomonStats.ValueType.None)
            {
                eButton.SetValue1(LevelManager.CountConverter((int)effect.Value) + " " + effect.Effect.ToString());
            }
            else
            {
                eButton.SetValue1(effect.Value + "  x  " + effect.Modifier.ToString());
            }
            // A Duration of 0 or less leaves Value2 empty.
            if(effect.Duration > 0)
            {
                eButton.SetValue2("Duration:  " + LevelManager.CountConverter(effect.Duration) + " Turns");
            }

            return eButton;
        }

        /// <summary>
        /// Target options come from the battle system. Each target button leads to a confirmation
        /// for that one target alone.
        /// </summary>
        private MiveNix.Layout.Group BuildTargetGroup(DojomonAbility ability, DojomonBattleState caster)
        {
            MiveNix.Layout.Group gTarget = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont)
                                              {
                                                  Text = "Choose Target"
                                              };
            List<DojomonBattleState> targetOptions = caster.BattleSystem.GetTargetOptions(ability, caster);
            for(int i = 0; i < targetOptions.Count; ++i)
            {
                DojomonBattleState option = targetOptions[i];
                SuperSubpageButton dojomonButton = BuildDojomonBattleButton(option);
                gTarget.AddItem(dojomonButton);

                // The confirmation page is built on each press, wrapping the chosen option in a
                // one-element list.
                dojomonButton.Pressed += (s, e) =>
                {
                    dojomonButton.SubPage = BuildConfirmTargetPage(ability, caster, new List<DojomonBattleState>() { option });
                };
            }

            return gTarget;
        }

        /// <summary>
        /// Confirm runs the ability on the given targets and ends the turn. The page also lists the
        /// targets, the description, the AP cost and the effects.
        /// </summary>
        private MiveNix.Layout.Page BuildConfirmTargetPage(DojomonAbility ability, DojomonBattleState state, List<DojomonBattleState> targets)
        {
            MiveNix.Layout.Page confirmPage = new MiveNix.Layout.Page(UILayer, ability.Name);
            MiveNix.Layout.Group readyGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            SuperSubpageButton readyButton = new SuperSubpageButton(UILayer, "Confirm", TaptitudeGame.ZoomUIFont)
                                             {
                                                 Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\confirm")),
                                                 HideArrow = true,
                                                 Color = Color.Turquoise
                                             };
            // The flag keeps a double tap from running the ability twice before the menu is
            // removed.
            bool fPressed = false;
            readyButton.Pressed += (s, e) =>
            {
                if(!fPressed)
                {
                    fPressed = true;
                    // The ability sequence is started before the menu is removed, which leaves no
                    // action menu on screen while the turn plays out.
                    ExecuteSequence(state.BattleSystem.DoAbilityAndEndTurn(ability, state, targets));
                    RemoveMenu();
                }
            };
            readyGroup.AddItem(readyButton);
            confirmPage.AddGroup(readyGroup);

            MiveNix.Layout.Group enemyGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            enemyGroup.Text = "Targets";
            for(int i = 0; i < targets.Count; ++i)
            {
                DojomonBattleState enemy = targets[i];
                SuperSubpageButton button = BuildDojomonBattleButton(enemy);
                enemyGroup.AddItem(button);
            }
            confirmPage.AddGroup(enemyGroup);
            MiveNix.Layout.Group group = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            MiveNix.Layout.TextFlowItem textItem = TaptitudeGame.ZoomUiBuilder.BuildDescription(UILayer, ability.Description);
            group.AddItem(textItem);
            SuperSubpageButton button2 = new SuperSubpageButton(UILayer, "AP", TaptitudeGame.ZoomUIFont)
                                         {
                                             Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\ap")),
                                             HideArrow = true
                                         };
            button2.SetValue2(LevelManager.CountConverter(ability.AP));
            button2.ShrinkToNormalHeight();
            group.AddItem(button2);
            foreach(DojomonEffect effect in ability.Effects)
            {
                group.AddItem(BuildEffectButton(effect));
            }
            confirmPage.AddGroup(group);

            return confirmPage;
        }

        /// <summary>
        /// Shared by the ability, evolution and stat pages. It shows resources, then the experience
        /// row, then one row per prerequisite, and a Train Now button when learning is allowed.
        /// </summary>
        private MiveNix.Layout.Group BuildTrainingRequirementGroup(DojomonTrainingRequirement trainingReq, Dojomon.Dojomon dojomon)
        {
            MiveNix.Layout.Group resGroup = TaptitudeGame.ZoomUiBuilder.BuildResourceRequirementGroup(UILayer, trainingReq.ResourceRequirement);
            resGroup.Text = "Training Requirements";
            // `canLearn` combines affordable resources, enough experience and known prerequisites.
            // UnlockOverride skips all three. The Train Now button appears only for active
            // Dojomon.
            bool canLearn = trainingReq.ResourceRequirement.CanAfford();

            SuperSubpageButton expButton = new SuperSubpageButton(UILayer, "Experience", TaptitudeGame.ZoomUIFont)
                                           {
                                               Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\xp")),
                                               HideArrow = true
                                           };
            expButton.SetValue1("Requires:  " + LevelManager.CountConverter(trainingReq.ExperienceRequirement));
            expButton.SetValue2("You Have:  " + LevelManager.CountConverter(dojomon.Experience));
            resGroup.AddItem(expButton);
            // Shows a check mark when experience is enough and a cross otherwise. The cross also
            // clears canLearn.
            if(dojomon.Experience >= trainingReq.ExperienceRequirement)
            {
                expButton.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Icons\\check")));
            }
            else
            {
                canLearn = false;
                expButton.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Icons\\x")));
            }

            foreach(DojomonAbility prereq in trainingReq.Prerequisites)
            {
                bool locked = !dojomon.Abilities.Contains(prereq);
                // Prerequisite buttons have no caster, so tapping one opens its description page.
                // For a locked prerequisite, that page nests its own requirements.
                SuperSubpageButton prereqButton = BuildDojomonAbilityButton(prereq, dojomon, locked, true, null);
                prereqButton.SetValue1("Prerequisite");
                resGroup.AddItem(prereqButton);
                if(!locked)
                {
                    prereqButton.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Icons\\check")));
                }
                else
                {
                    prereqButton.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Icons\\x")));
                }
                // Any missing prerequisite turns canLearn off for good.
                canLearn = canLearn && !locked;
            }
            if(canLearn ||
               Dojomon.Dojomon.UnlockOverride)
            {
                // buy now!
                if(dojomon.DojomonStatus == DojomonStatus.Available)
                {
                    SuperSubpageButton buyButton = new SuperSubpageButton(UILayer, "Train Now", TaptitudeGame.ZoomUIFont)
                                                   {
                                                       Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\evolve")),
                                                       HideArrow = true
                                                   };
                    buyButton.SetValue1("CP:  " + LevelManager.CountConverter(trainingReq.CPRequirement));
					buyButton.SetValue2(trainingReq.Detail);
                    buyButton.Pressed +=
                        (s, e) =>
                        {
                            // BeginTraining receives the requirement, and the rebuild then shows
                            // the Dojomon as Training.
                            dojomon.BeginTraining(trainingReq);
                            ShowManagementMenu();
                        };
                    resGroup.AddItem(buyButton);
                }
            }

            return resGroup;
        }

        /// <summary>
        /// Builds one class button per option from GetEvolutionOptions, each leading to that
        /// class's requirements.
        /// </summary>
        private MiveNix.Layout.Page BuildDojomonEvolutionPage(Dojomon.Dojomon dojomon)
        {
            MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, "Evolve");

            MiveNix.Layout.Group group = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            foreach(DojomonEvolutionOption option in dojomon.GetEvolutionOptions())
            {
                MiveNix.Layout.ItemBase dojomonButton = BuildDojomonClassButton(option.Type, option, dojomon);
                group.AddItem(dojomonButton);
            }
            page.AddGroup(group);

            return page;
        }

        /// <summary>
        /// With an option, the button is titled with the target class. Without one, it shows the
        /// Dojomon's name (bound so renames show) and its current class as Value1.
        /// </summary>
        private MiveNix.Layout.ItemBase BuildDojomonClassButton(DojomonType dojomonType, DojomonEvolutionOption evolutionOption, Dojomon.Dojomon dojomon)
        {
            string name = evolutionOption != null ? dojomonType.ToString() : dojomon.Name;
            SuperSubpageButton classButton = new SuperSubpageButton(UILayer, name, TaptitudeGame.ZoomUIFont)
                                             {
                                                 Icon = Dojomon.Dojomon.CreateIcon(dojomonType, dojomon.Elemental, this)
                                             };
            if(evolutionOption == null)
            {
                classButton.SetValue1(dojomonType.ToString());
                BindingManager.CreateBinding(classButton, "Text", dojomon, "Name");
            }
            classButton.AddStatus(new MiveNix.Graphics.Frame(Content.Load<Texture2D>("Images\\Craftitude\\" + dojomon.Elemental.ToString().ToLower())));

            classButton.Pressed += delegate(object s, EventArgs e)
                                   {
                                       classButton.SubPage = BuildDojomonClassPage(dojomonType, evolutionOption, dojomon);
                                   };

            return classButton;
        }

        /// <summary>
        /// Shows the class description, then either the evolution's requirement group or, for the
        /// current class, a Rename entry.
        /// </summary>
        private MiveNix.Layout.Page BuildDojomonClassPage(DojomonType dojomonType, DojomonEvolutionOption evolutionOption, Dojomon.Dojomon dojomon)
        {
            MiveNix.Layout.Page page = new MiveNix.Layout.Page(UILayer, dojomonType.ToString());

            MiveNix.Layout.Group group = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            MiveNix.Layout.TextFlowItem description = TaptitudeGame.ZoomUiBuilder.BuildDescription(UILayer,
                                                                                                       Dojomon.Dojomon.GetDescription(
                                                                                                           dojomonType));
            group.AddItem(description);
            page.AddGroup(group);

            if(evolutionOption != null)
            {
                // evolution group
                MiveNix.Layout.Group greq = BuildTrainingRequirementGroup(evolutionOption.TrainingRequirement, dojomon);
                page.AddGroup(greq);
            }
            else
            {
                // up-close for current class
                MiveNix.Layout.Group renameGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);

                SuperSubpageButton renameSubpageButton = new SuperSubpageButton(UILayer, "Rename", TaptitudeGame.ZoomUIFont)
                                                         {
                                                             HideArrow = false
                                                         };
                MiveNix.Layout.Page renamePage = new MiveNix.Layout.Page(UILayer, "Name Dojomon");
                // The keyboard group is built once, starting from the name at that moment. Its
                // result callback renames the Dojomon only when sanitising leaves some text.
                MiveNix.Layout.Group keyboardGroup = TaptitudeGame.ZoomUiBuilder.BuildKeyboardInputGroup(
                    UILayer,
                    "Set Name",
                    dojomon.Name,
                    kb =>
                        {
                            // An empty keyboard result leaves the name unchanged.
                            if(!String.IsNullOrEmpty(kb.Result))
                            {
                                // Names are sanitised to a width of 400 for the UI font. Input
                                // left empty by sanitising is ignored, so the name stays
                                // unchanged.
                                string validText = Layout.TaptitudeZoomUIBuilder.SanitizeText(kb.Result, 400, TaptitudeGame.ZoomUIFont);
                                if(!String.IsNullOrEmpty(validText))
                                {
                                    dojomon.SetName(validText);
                                }
                            }
                        },
                    (completedName) => { },
                    renamePage,
                    true);
                renamePage.AddGroup(keyboardGroup);

                renameSubpageButton.SubPage = renamePage;
                renameGroup.AddItem(renameSubpageButton);
                page.AddGroup(renameGroup);
            }

            return page;
        }

        /// <summary>
        /// Builds one button per stat type from EnumValueTypes, showing the computed value for
        /// `dojomonType` at the current level and that level against the class cap.
        /// </summary>
        private MiveNix.Layout.Group BuildDojomonStatsGroup(Dojomon.Dojomon dojomon, DojomonType dojomonType, DojomonButtonContext context)
        {
            string path = "";
            DojomonStats maxStats = DojomonStats.GetMaxStats(dojomonType);
            DojomonStats stats = dojomon.Stats;

            MiveNix.Layout.Group statsGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
            statsGroup.Text = "Stats";
            foreach(DojomonStats.ValueType v in DojomonStats.EnumValueTypes())
            {
                DojomonStats.ValueType type = v;
                string name = type.ToString();
                int curLevel = stats.GetStatLevel(type);
                int maxLevel = maxStats.GetStatLevel(type);
                // The displayed value is worked out for the given class at the current level, not
                // read from the Dojomon.
                int value = DojomonStats.GetComputedValue(type, curLevel, dojomonType);

                SuperSubpageButton statButton = new SuperSubpageButton(UILayer, path + name, TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\Dojomon\\" + name.ToLower()))
                };
                statButton.SetValue1(LevelManager.CountConverter(value));
                statButton.SetValue2("Training Level:  " + LevelManager.CountConverter(curLevel) + " / " + LevelManager.CountConverter(maxLevel));
                statButton.Pressed +=
                    (s, e) =>
                    {
                        MiveNix.Layout.Page sPage = new MiveNix.Layout.Page(UILayer, name);

                        MiveNix.Layout.Group sGroup = new MiveNix.Layout.Group(UILayer, TaptitudeGame.ZoomUIFont);
                        MiveNix.Layout.TextFlowItem sDescription = TaptitudeGame.ZoomUiBuilder.BuildDescription(UILayer,
                                                                                                                   DojomonStats.GetDescription(type));
                        sGroup.AddItem(sDescription);
                        sPage.AddGroup(sGroup);

                        // Training the next level is offered only from the Manage view and only
                        // below the class cap for that stat.
                        if(dojomon != null &&
                            context == DojomonButtonContext.Manage &&
                            curLevel < maxLevel)
                        {
                            // The requirement shown is for the next level, curLevel + 1.
                            MiveNix.Layout.Group tGroup = BuildTrainingRequirementGroup(DojomonStats.GetTrainingRequirement(type, curLevel + 1, TaptitudeGame),
                                                                                           dojomon);
                            sPage.AddGroup(tGroup);
                        }

                        statButton.SubPage = sPage;
                    };

                statsGroup.AddItem(statButton);
            }

            return statsGroup;
        }

        #endregion
                
        #region Input

        /// <summary>
        /// While a sub-page is open (PageCount above 1), end actions go to the menu layout so they
        /// scroll it instead of reaching the screen. Otherwise the base handling applies.
        /// </summary>
        protected override void OnEndAction(object sender, MiveNix.Input.ActionEventArgs e)
        {
            // When the screen is complete or paused, when the menu is detached (as after Confirm
            // removes it during a turn), or when the menu is on its first page, the base screen
            // handles the action.
            if(IsComplete ||
               IsPaused ||
               GamePlayZoomUI.Parent == null ||
               GamePlayZoomUI.PageCount <= 1)
            {
                base.OnEndAction(sender, e);
                return;
            }

            // user is possibly scrolling through the menu - don't queue up.
            UILayer.LayoutManager.RouteEndAction(sender, e);
        }

        /// <summary>
        /// Only records which touch came first; the touch still goes to the base class.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            bool fForward = true;

            if(!IsPaused)
            {
                if(!IsComplete)
                {
                    // Tracks the first touch only, ignoring other fingers until that touch ends.
                    // Every touch is still passed to the base class.
                    if(_touchID == -1)
                    {
                        _touchID = id;
                    }
                }
            }

            if(fForward)
            {
                base.OnTouchBegin(id, position);
            }
        }
        /// <summary>
        /// Frees the tracked id only when the matching touch ends, and only while the screen is
        /// unpaused and not complete. Otherwise the id stays as it was.
        /// </summary>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            bool fForward = true;

            if(!IsPaused)
            {
                if(!IsComplete)
                {
                    if(_touchID == id)
                    {
                        _touchID = -1;
                    }
                }
            }

            if(fForward)
            {
                base.OnTouchEnd(id, position);
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// Builds a Dojomon that always starts as an Apprentice and, for a positive experience
        /// budget, spends that budget to grow it toward the requested class. The sequence is: put
        /// about 25% of the experience into stats, learn the promotion prerequisites, evolve if
        /// possible, optionally evolve once more, then split what is left between abilities and
        /// stats. A negative budget produces a weak enemy with no experience to spend, and zero
        /// leaves a plain Apprentice. For a null name the final class name is used, which is how
        /// generated rivals get their labels.
        /// </summary>
        private Dojomon.Dojomon CreateDojomon(DojomonType type, DojomonElemental elemental, string name, int experience, DojomonManagerService dojomonMan)
        {
            // Every generated Dojomon starts as an Apprentice. It reaches the requested type only
            // through the evolution steps below.
            Dojomon.Dojomon dojomon = new Dojomon.Dojomon(DojomonType.Apprentice, elemental, name, dojomonMan);
            // Both counters start at the full budget. Only Experience goes down as it is spent, so
            // TotalExperience keeps the whole budget.
            dojomon.Experience = experience;
            dojomon.TotalExperience = experience;

            // The lowest dojo passes -1 as both experience bounds, so its rivals land here with
            // negative experience. Their accuracy, evasion and speed levels are then forced to
            // zero.
            if(experience < 0)
            {
                // don't let a Dojo give us silly stats
                dojomon.Stats.SetStatLevel(DojomonStats.ValueType.Accuracy, 0);
                dojomon.Stats.SetStatLevel(DojomonStats.ValueType.Evasion, 0);
                dojomon.Stats.SetStatLevel(DojomonStats.ValueType.Speed, 0);
            }
            else if(experience > 0)
            {
                // first we have to promote him a little bit
                // first train for 25%, then evolve, then train 50%
                DojomonEvolutionOption promotion = dojomon.GetEvolutionOption(type, elemental);
                // Collects the unlearned prerequisites of the promotion toward `type`, so they can
                // be trained before the evolution is tried.
                List<DojomonAbility> preReqs = new List<DojomonAbility>();
                // Only a quarter goes to stats before the evolution, so the promotion's own
                // experience cost can still be paid. For example, 1000 experience gives 250 to
                // stats, leaving at most 750 for the prerequisites and the evolution.
                int preExpid = (int)(dojomon.Experience * 0.25f);
                ApplyExpTowardStats(dojomon, type, preExpid);
                // BuildPrereqList collects the chain depth first, and TrainPrereqs then learns it
                // deepest first within the experience left.
                BuildPrereqList(dojomon, promotion.TrainingRequirement.Prerequisites, preReqs);
                TrainPrereqs(preReqs, dojomon);

                bool fEvolved = false;
                // Evolution happens only if the prerequisites were actually learned and enough
                // experience remains. Otherwise the Dojomon stays an Apprentice and the later
                // steps spend its experience as an Apprentice.
                if(promotion.TrainingRequirement.ExperienceRequirement <= dojomon.Experience &&
                    promotion.TrainingRequirement.HasMetPreqs(dojomon))
                {
                    promotion.TrainingRequirement.Award(dojomon);
                    // Award does not deduct experience itself, so each spend here and in the
                    // helpers subtracts the cost by hand.
                    dojomon.Experience -= promotion.TrainingRequirement.ExperienceRequirement;
                    // evolved!
                    fEvolved = true;
                }

                // sequential evolution
                DojomonType originalClass = dojomon.DojomonType;
                if(fEvolved)
                {
                    List<DojomonEvolutionOption> options = dojomon.GetEvolutionOptions().ToList();
                    // The second step is picked at random from whatever the new class offers. When
                    // it succeeds, `type` is overwritten, so the stat targets below aim at the
                    // upgraded class.
                    DojomonEvolutionOption upgrade = options[MiveNix.Util.MathUtil.RandomInt(0, options.Count)];
                    preReqs.Clear();
                    BuildPrereqList(dojomon, upgrade.TrainingRequirement.Prerequisites, preReqs);
                    TrainPrereqs(preReqs, dojomon);
                    if(upgrade.TrainingRequirement.ExperienceRequirement <= dojomon.Experience &&
                        upgrade.TrainingRequirement.HasMetPreqs(dojomon))
                    {
                        upgrade.TrainingRequirement.Award(dojomon);
                        dojomon.Experience -= upgrade.TrainingRequirement.ExperienceRequirement;
                        // evolved!
                        type = upgrade.Type;
                        // After a second evolution, another quarter of the remaining experience
                        // goes to stats, aimed at the new class.
                        preExpid = (int)(dojomon.Experience * 0.25f);
                        ApplyExpTowardStats(dojomon, type, preExpid);
                    }
                }

                // The first ability pass stops once experience falls to half of what is left.
                // Stats then take the remainder, and a final pass with a floor of zero spends any
                // leftovers on abilities.
                int expRemainder = (int)(dojomon.Experience * 0.5f);
                // For example, with 800 experience left, expRemainder is 400. Abilities are
                // learned until experience drops to 400 or below, stats may then spend everything
                // left, and the final pass spends any remainder on abilities.
                TrainAvailableAbilities(dojomon, dojomon.DojomonType, originalClass, dojomonMan, expRemainder);
                ApplyExpTowardStats(dojomon, type, dojomon.Experience);
                TrainAvailableAbilities(dojomon, dojomon.DojomonType, originalClass, dojomonMan, 0);
            }

            if(name == null)
            {
                // Generated rivals take their final class name, such as Ninja after a successful
                // promotion.
                dojomon.SetName(dojomon.DojomonType.ToString());
            }

            return dojomon;
        }

        /// <summary>
        /// Keeps learning random abilities the Dojomon can afford until its experience is no higher
        /// than `expDontGoBelow`. Choices are tried in order: the starter category of `type`, then
        /// the starter category of `fallback`, then the Apprentice starter category. The first
        /// query matches only while the current class equals `type`. The loop stops as soon as none
        /// of the three categories offers an affordable ability that has not been learned yet.
        /// </summary>
        private void TrainAvailableAbilities(Dojomon.Dojomon dojomon, DojomonType type, DojomonType fallback, DojomonManagerService dojomonMan, int expDontGoBelow)
        {
            // Reused on each pass to hold the chosen ability and its missing prerequisites.
            List<DojomonAbility> availableAbilities = new List<DojomonAbility>();

            // The three starter abilities are looked up by ID in the manager's list. Their
            // categories decide where new abilities are drawn from.
            DojomonAbility starterApprentice = dojomonMan.Abilities.Where(a => a.ID == dojomon.GetStarterAbility(DojomonType.Apprentice)).FirstOrDefault();
            DojomonAbility starterDesired = dojomonMan.Abilities.Where(a => a.ID == dojomon.GetStarterAbility(type)).FirstOrDefault();
            DojomonAbility starterDesiredFallback = dojomonMan.Abilities.Where(a => a.ID == dojomon.GetStarterAbility(fallback)).FirstOrDefault();

            while(dojomon.Experience > expDontGoBelow)
            {
                List<DojomonAbility> abils;

                abils = dojomonMan.Abilities.Where(a => dojomon.DojomonType == type && 
                                                        a.Category == starterDesired.Category && 
                                                        a.TrainingRequirement.ExperienceRequirement <= dojomon.Experience && 
                                                        !dojomon.Abilities.Contains(a)).ToList();
                if(abils.Count <= 0)
                {
                    abils = dojomonMan.Abilities.Where(a => a.Category == starterDesiredFallback.Category && 
                                                            a.TrainingRequirement.ExperienceRequirement <= dojomon.Experience &&
                                                            !dojomon.Abilities.Contains(a)).ToList();
                    if(abils.Count <= 0)
                    {
                        abils = dojomonMan.Abilities.Where(a => a.Category == starterApprentice.Category && 
                                                                a.TrainingRequirement.ExperienceRequirement <= dojomon.Experience && 
                                                                !dojomon.Abilities.Contains(a)).ToList();
                    }
                }
                if(abils.Count <= 0)
                {
                    return; // nothing to train
                }

                // One affordable candidate is picked at random, so two rivals with the same budget
                // can end up with different abilities.
                DojomonAbility ab = abils[MiveNix.Util.MathUtil.RandomInt(0, abils.Count)];
                availableAbilities.Clear();
                // The chosen ability is wrapped in a list so that BuildPrereqList collects it
                // together with any missing prerequisites. Each pass therefore tries to learn the
                // whole chain.
                BuildPrereqList(dojomon, new List<DojomonAbility>(new DojomonAbility[] { ab }), availableAbilities);
                TrainPrereqs(availableAbilities, dojomon);
            }
        }
        /// <summary>
        /// `preReqs` comes from BuildPrereqList, which lists each ability before its prerequisites.
        /// Walking it from the end learns the deepest prerequisites first, so HasMetPreqs can pass
        /// for the abilities that depend on them. Entries that are too costly or already known are
        /// skipped, without any retry.
        /// </summary>
        private void TrainPrereqs(List<DojomonAbility> preReqs, Dojomon.Dojomon dojomon)
        {
            // work backwards so we get the prereqs in order
            for(int i = preReqs.Count - 1; i >= 0; --i)
            {
                // An ability is learned only when it is affordable now, not yet known, and has its
                // prerequisites met. Award is followed by an experience deduction done here.
                DojomonAbility ab = preReqs[i];
                if(ab.TrainingRequirement.ExperienceRequirement <= dojomon.Experience &&
                   !dojomon.Abilities.Contains(ab) &&
                    ab.TrainingRequirement.HasMetPreqs(dojomon))
                {
                    ab.TrainingRequirement.Award(dojomon);
                    dojomon.Experience -= ab.TrainingRequirement.ExperienceRequirement;
                }
            }
        }
        /// <summary>
        /// Spends up to `expLimit` experience raising stat levels one at a time, staying within the
        /// caps of the current class. The stat chosen each time is the one furthest below the cap
        /// of the `type` class. The loop ends when no stat below its cap has a next level costing
        /// `expLimit` or less.
        /// </summary>
        private void ApplyExpTowardStats(Dojomon.Dojomon dojomon, DojomonType type, int expLimit)
        {
            // Stat levels are capped by the current class, while the caps of `type` only set the
            // priority. For example, if Speed is 2 below the target class's cap and Health is 5
            // below, Health is raised first, as long as its next level fits the budget.
            DojomonStats maxStats = DojomonStats.GetMaxStats(dojomon.DojomonType);
            DojomonStats maxDesiredStats = DojomonStats.GetMaxStats(type);

            //while we have at least enough exp for one upgrade
            while(true)
            {
                // get stat whether it's the one furthest behind the desired class level or the highest priority upgrade
                DojomonStats.ValueType highestComparativePriorityStat = 
                    DojomonStats.EnumValueTypes().Where(s => dojomon.Stats.GetStatLevel(s) < maxStats.GetStatLevel(s) &&
                        !(DojomonStats.GetTrainingRequirement(s, dojomon.Stats.GetStatLevel(s) + 1, TaptitudeGame).ExperienceRequirement > expLimit))
                        .OrderByDescending(s => maxDesiredStats.GetStatLevel(s) - dojomon.Stats.GetStatLevel(s))
                        .FirstOrDefault();

                // FirstOrDefault returns the enum default when nothing qualifies. The break relies
                // on None being that default value.
                if(highestComparativePriorityStat == DojomonStats.ValueType.None)
                {
                    break;
                }
                DojomonTrainingRequirement trainingReq = DojomonStats.GetTrainingRequirement(highestComparativePriorityStat, dojomon.Stats.GetStatLevel(highestComparativePriorityStat) + 1, TaptitudeGame);
                // The filter above already excludes costs above expLimit, so this repeats that
                // test on the chosen stat's requirement.
                if(trainingReq.ExperienceRequirement > expLimit)
                {
                    break;
                }
                trainingReq.Award(dojomon);
                // The budget and the Dojomon's experience both go down, keeping the loop bounded
                // by `expLimit`.
                expLimit -= trainingReq.ExperienceRequirement;
                dojomon.Experience -= trainingReq.ExperienceRequirement;
            }
        }
        /// <summary>
        /// Appends to `list` every ability in `preReqs` that is not yet learned, each followed by
        /// its own unlearned prerequisites, depth first. Abilities already known, and everything
        /// under them, are skipped. A prerequisite shared by two abilities can be added twice, but
        /// TrainPrereqs ignores abilities already learned.
        /// </summary>
        private void BuildPrereqList(Dojomon.Dojomon dojomon, List<DojomonAbility> preReqs, List<DojomonAbility> list)
        {
            // A null list, such as the prerequisites of an ability that has none, adds nothing.
            if(preReqs != null)
            {
                foreach(DojomonAbility ab in preReqs)
                {
                    if(!dojomon.Abilities.Contains(ab))
                    {
                        list.Add(ab);
                        BuildPrereqList(dojomon, ab.TrainingRequirement.Prerequisites, list);
                    }
                }
            }
        }

        #endregion


    }
}
