/*
 * Central game object that wires the Taptitude services, server calls and app lifecycle together.
 * The constructor builds the server-property map, the telemetry client and the level and icon
 * managers. Initialize runs once: it opens the service-bus connection, switches thread culture,
 * registers each game service, initializes descriptors, restores saved telemetry, and two seconds
 * later starts ads and pings the server. The ping reply fills ServerGameProperties, GameMessages
 * and DailyRewards and raises the matching events. Lifecycle and crash handlers flush every
 * service's storage and persist telemetry, and the statistic properties count stars, upgrades and
 * recipes from the level descriptor and the registered services.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using ServiceBus;
using Taptitude.Advertising;
using Taptitude.Crafting;
using Taptitude.Descriptors;
using Taptitude.Dojomon;
using Taptitude.Layout;
using Taptitude.ProgressTracker;
using Taptitude.Screens;
using Taptitude.Stats;
using Taptitude.Storage;
using Taptitude.Store;
using Taptitude.Tutorials;
using Taptitude.Upgrades;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Storage;
using MiveNix.Util;
using static MiveNix.Util.Settings;
using TalreRia;
using ZoomShell;
using Newtonsoft.Json;
using System.Globalization;

namespace Taptitude
{
	public class TaptitudeGame : ZoomGame
	{
		/// <summary>
		/// Set on the first Initialize call so that any later call does nothing.
		/// </summary>
		private bool _fInitialized = false;
		public int CoinsPerStar = 5; //default value for this
		public int StarPowerMultiplier = 250; //default value for this
		public int GameOfTheDayMultiplier = 10; //default value for this
		public int GameOfTheHourMultiplier = 40; //default value for this
		public int AllStarCoinReward = 5000; //default value for this

		/// <summary>
		/// LevelManager is built here, not in Initialize, because Initialize reads its
		/// GameReleaseDescriptor.Version for the service-bus connection. ServerGameProperties
		/// starts empty so IsGameDisabledByServer and the ping callback can use it before any reply
		/// arrives.
		/// </summary>
		public TaptitudeGame(IGraphicsDeviceService device) : base(device)
		{
			ServerGameProperties = new Dictionary<string, List<string>>();
			TalreRia = new TalreRiaClient(new Uri("http://talreria.example/Zoom.svc/"), 
												  SynchronizationContext);

			InitLevelManager();
			InitIconManager();
		}

		public override void OnClientSizeChanged(object sender, EventArgs e)
		{
			base.OnClientSizeChanged(sender, e);
		}

		public override void Update(GameEngineTime gameTime)
		{
			// ServiceBus is only created in Initialize, so this assumes Initialize has already
			// run.
			ServiceBus.Update(gameTime);
			base.Update(gameTime);
		}

		public override MiveNix.Screens.Screen CreateMainMenuScreen()
		{
			return new TaptitudeMainMenuScreen(ScreenManager, LevelManager);
		}

		public override MiveNix.Screens.Screen CreateTitleScreen()
		{
			// After tombstone recovery the title screen is skipped once. Clearing the flag makes
			// every later call return the title screen again.
			if(!DidTombstoneRecovery)
				return new TaptitudeTitleScreen(ScreenManager);
			else
			{
				DidTombstoneRecovery = false;
				return CreateMainMenuScreen();
			}
		}

		public LeaderboardEffect2 GetLeaderboardEffect()
		{
			var leaderboard = HasTaptitudeGold() ? LeaderboardEffect2.Gold : LeaderboardEffect2.None;
			return leaderboard;
		}

		/// <summary>
		/// True only when the level's server property list has "Disabled" as its first entry.
		/// Unknown level ids and empty lists give false. Example: {"lvl1": ["Disabled"]} gives true
		/// for "lvl1" and false for "lvl2".
		/// </summary>
		public bool IsGameDisabledByServer(string lvlId)
		{
			var temp = ServerGameProperties;
			if( temp != null
				&& temp.ContainsKey(lvlId)
				&& temp[lvlId].Count > 0
				&& temp[lvlId][0] == "Disabled" )
			{
				return true;
			}

			return false;
		}

		public bool CanUseTop80Pixels()
		{
			var platformServices = ServiceCache<PlatformServices>.Get(this);

			return platformServices.IsFeatureEnabled(PlatformFeatures.CanUseTop80Pixels);
		}

		public bool HasTaptitudeGold()
		{
			var storeManager = ServiceCache<StoreService>.Get(this);

			// A missing store service counts as not owning gold.
			return storeManager != null && 
				   storeManager.ActiveDurables.Contains( "taptitude_gold" );
		}

		public void FlushTelemetry()
		{
			// Fire-and-forget: a fresh Cancelation is passed and the result callback ignores its
			// argument.
			TalreRia.FlushTelemetryAsync(new Cancelation(),
											 "taptitude",
											 LevelManager.GameReleaseDescriptor.Version,
											 GetPlayerKey(),
											 (r) => {});
		}

		/// <summary>
		/// Returns an empty string when the platform service is missing or does not supply the
		/// parameter. Otherwise it returns the value's ToString().
		/// </summary>
		public string GetDeviceProperty(string property)
		{
			string result = string.Empty;

			PlatformServices platformServices = ServiceCache<PlatformServices>.Get(this);
			object obj;
			if (platformServices != null &&
				platformServices.TryGetDeviceParameter(property, out obj))
			{
				result = obj.ToString();
			}

			return result;
		}

		/// <summary>
		/// Falls back to "NULL_DEVICE_ID" when the service is missing, the parameter is absent, the
		/// value is not a string, or any exception is thrown.
		/// </summary>
		public string GetDeviceUniqueId()
		{
			string result = "NULL_DEVICE_ID";

			try {
				PlatformServices platformServices = ServiceCache<PlatformServices>.Get(this);
				object obj;
				if ( platformServices != null &&
					 platformServices.TryGetDeviceParameter("DeviceUniqueId", out obj) )
				{
					result = obj as string;
					if ( result == null )
						result = "NULL_DEVICE_ID";
				}
			}
			catch { }

			return result;
		}

		public float GetHighScore(string gameid)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			return gameStorage.GetHighScore(gameid);
		}

		/// <summary>
		/// Inverse of GetXDocumentFromObject. LoadTelemetry uses the pair to restore the telemetry
		/// list written by SaveTelemetry.
		/// </summary>
		public static T GetObjectFromXDocument<T>(XDocument doc)
		{
			var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
			return (T)serializer.ReadObject(doc.CreateReader());
		}

		/// <summary>
		/// This key becomes the service-bus player id and is sent with telemetry flushes. Any
		/// failure leaves the "NULL_PLAYER_KEY" fallback.
		/// </summary>
		public string GetPlayerKey()
		{
			string result = "NULL_PLAYER_KEY";

			try {
				//try to get the users anonymous id, since its not supported for
				//these developer mode cases.
				PlatformServices platformServices = ServiceCache<PlatformServices>.Get(this);
				object obj;
				if ( platformServices != null &&
					 platformServices.TryGetUserParameter("ANID", out obj) )
				{
					result = obj as string;
					if ( result == null )
						result = "NULL_PLAYER_KEY";
				}
			}
			catch { }

			return result;
		}

		/// <summary>
		/// Supplies no transition object for any pair of screens.
		/// </summary>
		protected override MiveNix.Screens.ScreenTransition GetTransition(Screen oldScreen, Screen newScreen)
		{
			return null;
		}

		public static XDocument GetXDocumentFromObject(object o)
		{
			using (var stream = new MemoryStream())
			{
				var serializer = new System.Runtime.Serialization.DataContractSerializer(o.GetType());
				serializer.WriteObject(stream, o);
				// WriteObject leaves the stream positioned at its end, so it is rewound before
				// XDocument reads it.
				stream.Seek(0, SeekOrigin.Begin);
				return XDocument.Load(stream);
			}
		}

		protected override string GetZoomUIFontAsset()
		{
			return "Fonts\\TaptitudeZoomUI";
		}

		/// <summary>
		/// songState is a bit mask: bit 0x01 adds the first song and 0x02 the second. A value of 3
		/// queues both, and 0 passes an empty array.
		/// </summary>
		public void PlaySong(int songState)
		{
			List<string> songList = new List<string>();

			if ((songState & 0x01) != 0)
				songList.Add("Sounds\\NoSleepSong");

			if ((songState & 0x02) != 0)
				songList.Add("Sounds\\MakeARoomSong");

			SoundManager.PlaySong(songList.ToArray(), 1.0f);
		}

		public void StopSong()
		{
			SoundManager.StopSong();
		}

		/// <summary>
		/// Crash path: queue a "crash" entry, write the telemetry queue to disk, then block until
		/// storage has flushed so the write can finish before the process goes down.
		/// </summary>
		public void OnCurrentUnhandledException(Exception e, string message)
		{
			TalreRia.QueueTelemetry(	"crash",
											e.GetType() + "\n" + 
											e.Message + "\n" + 
											e.StackTrace + "\n" +
											"Message:  " + "\n" +
											message );

			SaveTelemetry();

			ServiceCache<IStorageManager>.Get(this).WaitForFlush();
		}

		public void OnPhoneActivated()
		{
            // The upgrade inventory's music-setting hook runs first, then ads and screens are told
            // the app is active again.
            ServiceCache<UpgradeInventoryService>.Get(this).OnMusicSettingChange();

			AdManager adManager = ServiceCache<AdManager>.Get(this);
			if (adManager != null)
				adManager.OnPhoneActivated();

			ScreenManager.OnPhoneActivated();
		}

		/// <summary>
		/// Stops music, notifies ads and screens, then flushes all game storage and blocks until
		/// the write completes.
		/// </summary>
		public void OnPhoneDeactivated()
		{
			StopSong();

			AdManager adManager = ServiceCache<AdManager>.Get(this);
			if (adManager != null)
				adManager.OnPhoneDeactivated();

			ScreenManager.OnPhoneDeactivated();
			FlushStorage(true);
        }

		public void OnPhoneClosing()
		{
			ScreenManager.OnPhoneClosing();
			FlushStorage(true);
        }

		/// <summary>
		/// Each of these services must already be registered by Initialize, because the lookups are
		/// not null-checked. With wait set, this blocks on the shared IStorageManager flush.
		/// </summary>
		public void FlushStorage(bool wait)
		{
			ServiceCache<TaptitudeGameStorage>.Get(this).FlushStorage();
			ServiceCache<StatsService>.Get(this).FlushStorage();
			ServiceCache<CraftingService>.Get(this).FlushStorage();
			ServiceCache<DojomonManagerService>.Get(this).FlushStorage();
			ServiceCache<UpgradeInventoryService>.Get(this).FlushStorage();
			ServiceCache<StoreService>.Get(this).FlushStorage();

			if (wait)
				ServiceCache<IStorageManager>.Get(this).WaitForFlush();
		}

		private void InitMainStorage()
		{
			TaptitudeGameStorage gameStorage = new TaptitudeGameStorage(this);
			Services.AddService(typeof(TaptitudeGameStorage), gameStorage);
		}

		private void InitInventory()
		{
			UpgradeInventoryService upgradeInventory = new UpgradeInventoryService(this);
			Services.AddService(typeof(UpgradeInventoryService), upgradeInventory);
		}

		private void InitStats()
		{
			StatsService statsService = new StatsService(this);
			Services.AddService(typeof(StatsService), statsService);
		}

		/// <summary>
		/// When a durable purchase activates gold, ads are disabled and a client-size change is
		/// raised again on SpacialManager so layout is recomputed without ads.
		/// </summary>
		private void InitStore()
		{
			StoreService store = new StoreService(this);
			Services.AddService(typeof(StoreService), store);

			store.DurableActivated += (s, e) => 
			{
				if (store.ActiveDurables.Contains("taptitude_gold"))
				{
					ServiceCache<AdManager>.Get(this).DisableAds();
					SpacialManager.OnClientSizeChanged(SpacialManager, EventArgs.Empty);
				}
			};
		}

		private void InitTutorial()
		{
			TutorialService tutorialService = new TutorialService(this);
			Services.AddService(typeof(TutorialService), tutorialService);
		}

		private void InitCrafting()
		{
			CraftingService craftingService = new CraftingService(this);
			Services.AddService(typeof(CraftingService), craftingService);
		}

		private void InitDojomonManager()
		{
			DojomonManagerService dojomonManager = new DojomonManagerService(this);
			Services.AddService(typeof(DojomonManagerService), dojomonManager);
		}

		private void InitCloudStorageManager()
		{
			CloudStorageManager storageManager = new CloudStorageManager(this);
			Services.AddService(typeof(CloudStorageManager), storageManager);
		}

		private void InitProgressTracker()
		{
			ProgressTrackerService tracker = new ProgressTrackerService(this);
			Services.AddService(typeof(ProgressTrackerService), tracker);
		}

		/// <summary>
		/// Selected items and selected text share the descriptor's accent colour.
		/// </summary>
		private static void InitZoomUIDefaults(GameReleaseDescriptor descriptor)
		{
			ZoomUIControl.DefaultItemColor = descriptor.LightTextColor;
			ZoomUIControl.DefaultSelectedColor = ZoomUIControl.DefaultSelectedTextColor = descriptor.AccentColor;
		}

		public void InitLevelManager()
		{
			LevelManager = new LevelManager(this);
			InitZoomUIDefaults(LevelManager.GameReleaseDescriptor);
		}

		public void InitIconManager()
		{
			IconManager = new IconManager(this);
		}

		public bool ForceRecipeUnlock = false;

		/// <summary>
		/// Order matters. Culture is switched before base initialization, services are registered
		/// before descriptors initialize, and the UI builder is created after both, as its own
		/// comment requires.
		/// </summary>
		public override void Initialize()
		{
			if (!_fInitialized)
			{
				_fInitialized = true;

				// Built with the player key as it is now. OnAuthenticationChanged updates PlayerId
				// later.
				ServiceBus = new ClientConnection(new Uri("http://zoomservicebus.example/ServiceBus.ashx"),
				                                  LevelManager.GameReleaseDescriptor.Version,
				                                  GetPlayerKey(),
				                                  SynchronizationContext);

				PlatformServices platformServices = ServiceCache<PlatformServices>.Get(this);
				if (platformServices != null)
				{
					// The device's UI culture is kept in NativeCulture, which the ping and message
					// requests send to the server. Both platform thread cultures are then forced
					// to en-US, so parsing such as DateTime.Parse in the JSON readers does not
					// depend on device locale.
					NativeCulture = platformServices.ThreadUICulture;
					var englishCulture = new CultureInfo("en-US");
					platformServices.ThreadCulture = englishCulture;
					platformServices.ThreadUICulture = englishCulture;
				}

				//Make sure all our multi-run operations are uniform
				MathUtil.ResetRand(false);

				//Start the game
				IsDebugTraceOn = false; //set before initializeing
				base.Initialize();
				IsTrialMode = false;

				var launchParameters = LaunchParameters;
				// A LevelId launch parameter selects the level to open. An id that matches no
				// level leaves LaunchLevel null.
				if (launchParameters.ContainsKey("LevelId"))
					LevelManager.LaunchLevel = LevelManager.AllLevels.Where(l => l.ID == launchParameters["LevelId"]).FirstOrDefault();

				// Init systems
				InitCloudStorageManager();
				// Each Init method constructs one service and registers it in Services under its
				// concrete type, which is how the ServiceCache lookups in this class find it.
				InitMainStorage();
				InitProgressTracker();
				InitCrafting();
				InitDojomonManager();
				InitInventory();
				InitTutorial();
				InitStats();
				InitStore();

				//Init descriptors
				LevelManager.Initialize();
				IconManager.Initialize();

				//Init UIBuilder:  Must be called after descriptor init and service init
				ZoomUiBuilder = new TaptitudeZoomUIBuilder(this);

				// Needs the storage manager, so it runs after the services are set up.
				LoadTelemetry();

				//set default sprite batch from spatial manager to something
				//special which renders the TaptitudeBackgound instead of a black
				SpacialManager.FullScreenBackground = new FullScreenBackgroundRenderer(SpacialManager);

				// After a 2-second delay the ad manager is initialized as a CommonAdManager and
				// the first ping is sent.
				new Timer(ClockManager, 2.0f, true,
					 (s, e) =>
					 {
						(ServiceCache<AdManager>.Get(this) as CommonAdManager).Init();
						DoPing();
					 });
			}
		}

		/// <summary>
		/// Maps the runtime platform to the name string sent to the server. Platforms not listed
		/// give "".
		/// </summary>
		private string GetPlatformName()
		{
			PlatformServices platformServices = ServiceCache<PlatformServices>.Get(this);
			string platform = "";
			switch (platformServices.Platform)
			{
				case RuntimePlatform.WINDOWS_PHONE:
					platform = "WindowsPhone";
					break;
				case RuntimePlatform.WINDOWS:
					platform = "Windows";
					break;
				case RuntimePlatform.ANDROID:
					platform = "GooglePlay";
					break;
				case RuntimePlatform.IOS:
					platform = "iTunes";
					break;
			}
			return platform;
		}

		/// <summary>
		/// A successful parse replaces GameMessages, stamps LastMessagesCall in UTC and raises
		/// GameMessagesReceived. A failed or empty reply still overwrites GameMessages with null,
		/// but no event is raised.
		/// </summary>
		public void DoGetGameMessages()
		{
			ServiceBus.Get<PingService>().GetGameMessages(
				GetPlatformName(),
				NativeCulture.ToString(),
				GetDeviceUniqueId(),
				(r) =>
				{
					GameMessages = ReadGameMessagesFromJSON(r);
					if (GameMessages != null)
					{
						LastMessagesCall = DateTime.UtcNow;
						OnGameMessagesReceived();
					}
				}
			);
		}

		/// <summary>
		/// Same pattern as DoGetGameMessages: a null parse clears DailyRewards without raising
		/// DailyRewardsReceived.
		/// </summary>
		public void DoGetDailyRewards()
		{
			ServiceBus.Get<PingService>().GetDailyRewards(
				GetPlatformName(),
				NativeCulture.ToString(),
				GetDeviceUniqueId(),
				(r) =>
				{
					DailyRewards = ReadDailyRewardsFromJSON(r);
					if (DailyRewards != null)
					{
						LastDailyRewardsCall = DateTime.UtcNow;
						OnDailyRewardsReceived();
					}
				}
			);
		}

		private void DoPing()
		{
			var platformServices = ServiceCache<PlatformServices>.Get(this);
			try
			{
				// Send a ping with device stats
				var pp = SpacialManager.DrawingContext.GraphicsDevice.PresentationParameters;
				// Dimensions are reported as larger and smaller side, so orientation does not
				// matter. A 480x800 back buffer sends "800" and "480".
				int maxBbDimension = pp.BackBufferWidth >= pp.BackBufferHeight ? pp.BackBufferWidth : pp.BackBufferHeight;
				int minBbDimension = pp.BackBufferWidth < pp.BackBufferHeight ? pp.BackBufferWidth : pp.BackBufferHeight;
				var platformName = GetPlatformName();

				ServiceBus.Get<PingService>()
						  .Ping(platformName,
								NativeCulture.ToString(),
								GetDeviceUniqueId(),
						 		GetDeviceProperty("DeviceManufacturer"),
						 		GetDeviceProperty("DeviceName"),
								GetDeviceProperty("DeviceHardwareVersion"),
								GetDeviceProperty("DeviceFirmwareVersion"),
								GetDeviceProperty("DeviceTotalMemory"),
								GetDeviceProperty("OSVersion"),
								maxBbDimension.ToString(),
								minBbDimension.ToString(),
								platformServices.IsFeatureEnabled(PlatformFeatures.ClipTop80Pixels).ToString().ToLower(),
								(r) =>
								{
									if (r != null)
									{
										try
										{
											// Each server entry ensures its GameId key exists.
											// "Disabled" is appended whenever that field is
											// present, whatever its value. Entries accumulate
											// across pings and are never removed. A parse error
											// here is swallowed after any partial additions, and
											// message and reward parsing still runs.
											var serverGameProperties = r["ServerGameProperties"];
											if ( serverGameProperties != null )
											{
												foreach( var serverGame in serverGameProperties )
												{
													var lvlId = (string)serverGame["GameId"];

													// ServerGameProperties could contain levels we haven't seen before
													if( !ServerGameProperties.ContainsKey(lvlId) )
														ServerGameProperties.Add( lvlId, new List<string>() );

													var isDisabled = serverGame["Disabled"];
													if( isDisabled != null )
														ServerGameProperties[lvlId].Add( "Disabled" );
												}
											}
										}
										catch { }

										// The same ping reply also carries messages and daily
										// rewards, handled as in DoGetGameMessages and
										// DoGetDailyRewards.
										GameMessages = ReadGameMessagesFromJSON(r);
										if (GameMessages != null)
										{
											LastMessagesCall = DateTime.UtcNow;
											OnGameMessagesReceived();
										}

										DailyRewards = ReadDailyRewardsFromJSON(r);
										if (DailyRewards != null)
										{
											LastDailyRewardsCall = DateTime.UtcNow;
											OnDailyRewardsReceived();
										}
									}
								});
			}
			catch (Exception e)
			{
				// Exceptions while building or sending the ping are queued as telemetry instead of
				// propagating.
				if (TalreRia != null)
					TalreRia.QueueTelemetry("ping_exception", e.GetType() + "\n" + e.Message + "\n" + e.StackTrace);
			}
		}

		/// <summary>
		/// Returns null for a null object or a missing "Messages" key. The result is created before
		/// the loop, so if an entry fails to parse, the messages read so far are returned.
		/// Timestamps are parsed under the current thread culture.
		/// </summary>
		public GameMessages ReadGameMessagesFromJSON(JObject j)
		{
			GameMessages result = null;

			try
			{
				if (j != null)
				{
					var messagesToken = j["Messages"];
					if (messagesToken != null)
					{
						result = new GameMessages();
						foreach (var m in messagesToken)
						{
							var message = new GameMessage()
							{
								Title = (string)m["Title"],
								Message = (string)m["Message"],
								Timestamp = DateTime.Parse((string)m["Timestamp"])
							};
							result.Messages.Add(message);
						}
					}
				}
			}
			catch { }

			return result;
		}

		/// <summary>
		/// Returns null when there is no "DailyRewards" token. If ServerTime or a tier fails to
		/// parse, the partly filled object is still returned because the exception is caught after
		/// creation. A missing tier is skipped by AddDailyRewardFromJSON.
		/// </summary>
		public DailyRewards ReadDailyRewardsFromJSON(JObject j)
		{
			DailyRewards result = null;

			try
			{
				if (j != null)
				{
					var dailyRewardsToken = j["DailyRewards"];
					if (dailyRewardsToken != null)
					{
						result = new DailyRewards();
						result.ServerTime = DateTime.Parse((string)dailyRewardsToken["ServerTime"]);
						AddDailyRewardFromJSON((JContainer)dailyRewardsToken["Bronze"], result.BronzePrize);
						AddDailyRewardFromJSON((JContainer)dailyRewardsToken["Silver"], result.SilverPrize);
						AddDailyRewardFromJSON((JContainer)dailyRewardsToken["Gold"], result.GoldPrize);
					}
				}
			}
			catch { }

			return result;
		}

		/// <summary>
		/// Each entry adds one asset. A missing or non-numeric Quantity throws on the int cast,
		/// which the caller catches.
		/// </summary>
		private void AddDailyRewardFromJSON(JContainer jObj, List<RedeemAsset> container)
		{
			if (jObj != null)
			{
				foreach (var r in jObj)
				{
					container.Add(new RedeemAsset()
					{
						Name = (string)r["Name"],
						Quantity = (int)r["Quantity"]
					});
				}
			}
		}

		#region Events

		public event EventHandler BackgroundModeChanged;

		public void OnBackgroundModeChanged()
		{
			if (BackgroundModeChanged != null)
				BackgroundModeChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Keeps the service-bus player id in step with the current player key and records the
		/// signed-in account name in game storage.
		/// </summary>
		public void OnAuthenticationChanged()
		{
			if (ServiceBus != null)
				ServiceBus.PlayerId = GetPlayerKey();

			var authMgr = ServiceCache<PlatformServices>.Get(this).AuthManager;

			var storageMgr = ServiceCache<TaptitudeGameStorage>.Get(this);
			if (storageMgr != null)
				storageMgr.LastAccountName = authMgr.AccountName;
		}

		public event EventHandler GameMessagesReceived;

		public event EventHandler DailyRewardsReceived;

		public void OnGameMessagesReceived()
		{
			if (GameMessagesReceived != null)
				GameMessagesReceived(this, EventArgs.Empty);
		}

		public void OnDailyRewardsReceived()
		{
			if (DailyRewardsReceived != null)
				DailyRewardsReceived(this, EventArgs.Empty);
		}

		#endregion

		#region Settings

		/// <summary>
		/// Reads telemetry.txt. If a document exists, its entries are appended to the client's
		/// queue and the file is deleted so the same entries are not loaded again on the next
		/// start.
		/// </summary>
		public void LoadTelemetry()
		{
			var storage = ServiceCache<IStorageManager>.Get(this);
			storage.ReadDocument("telemetry.txt", false, (r) =>
			{
				var readResult = (StorageReadDocumentResult)r;
				if( readResult.Document != null )
				{
					var telemetry = GetObjectFromXDocument<List<TelemetryEntry>>(readResult.Document);

					TalreRia.GetTelemetry().AddRange(telemetry);

					storage.DeleteFile("telemetry.txt", (rd) => {});
				}
			});
		}

		/// <summary>
		/// The ad manager is sent the same deactivation notice as on phone deactivation before the
		/// base exit runs.
		/// </summary>
		protected override void Exit()
		{
			var adManager = ServiceCache<AdManager>.Get(this);
			if (adManager != null)
				adManager.OnPhoneDeactivated();

			base.Exit();
		}

		/// <summary>
		/// Serializes the client's whole current telemetry list into telemetry.txt, which
		/// LoadTelemetry reads back.
		/// </summary>
		public void SaveTelemetry()
		{
			var storage = ServiceCache<IStorageManager>.Get(this);
			storage.WriteDocument("telemetry.txt", false,
								   GetXDocumentFromObject(TalreRia.GetTelemetry()), (r)=>{});
		}

		public void SetHighScore(string gameid, float score)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.SetHighScore(gameid, score);
		}

		/// <summary>
		/// storageComplete is called as soon as FlushStorage returns, without waiting on
		/// IStorageManager.WaitForFlush.
		/// </summary>
		public void SetIgnoreRatePrompt(bool fIgnore, Action storageComplete)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.IgnoreRatePrompt = fIgnore;
			gameStorage.FlushStorage();

			if (storageComplete != null)
				storageComplete();
		}

		public void SetIgnoreRatePrompt2(bool fIgnore, Action storageComplete)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.IgnoreRatePrompt2 = fIgnore;
			gameStorage.FlushStorage();

			if (storageComplete != null)
				storageComplete();
		}

		public void SetIgnoreCoinGiveaway(int iIgnore, Action storageComplete)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.IgnoreCoinGiveaway = iIgnore;
			gameStorage.FlushStorage();

			if (storageComplete != null)
				storageComplete();
		}

		/// <summary>
		/// No flush here. The value is written on the next FlushStorage.
		/// </summary>
		public void SetGameStartCount(int value)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.GameStartCount = value;
		}

		public void SetLastMessageDate(DateTime newTime)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.LastMessageDate = newTime;
		}

		/// <summary>
		/// Stores the claim, then calls the continuation with true after a 0.05-second timer rather
		/// than synchronously. No path passes false.
		/// </summary>
		public void ClaimDailyRewards(int rewardLevel, DateTime claimTime, Action<bool> continuation)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.LastClaimedDailyRewardTime = claimTime;
			gameStorage.RewardLevel = rewardLevel;

			new Timer(ClockManager, 0.05f, true,
				 (s, e) => { continuation(true); });
		}

		public void SetLastLeaderboardName(string name)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.LastLeaderboardName = name;
		}

		public void SetLastPlayedGame(string gameId)
		{
			var gameStorage = ServiceCache<TaptitudeGameStorage>.Get(this);
			gameStorage.LastPlayed = gameId;
		}

		public int CurrentStars
		{
			get
			{
				// Sums, over every level in every volume, the stars its stored high score converts
				// to.
				return LevelManager.GameReleaseDescriptor.Volumes.SelectMany(v => v.Levels).Sum(lvl =>
						lvl.ScoreToStars(GetHighScore(lvl.ID)));
			}
		}

		public int TotalUpgradeCount
		{
			// Counts upgrade slots that could be owned. Credit-only upgrades are skipped. Null
			// VisibleLevels means every level in the release. Each listed id that is a release
			// level or "taptitude" counts once, but a sharable upgrade stops after its first
			// match. Example: VisibleLevels ["a","b","taptitude"] with a and b in the release
			// gives 3, or 1 if sharable.
			get
			{
                UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(this);
                List<string> allLevelIds = LevelManager.GameReleaseDescriptor.Volumes.
                SelectMany(v => v.Levels).
                Select(l => l.ID).
                ToList();

                int nCount = 0;
                foreach (var upgrade in inventory.Upgrades)
                {
                    if (upgrade.IsCreditOnly)
                        continue;
                    
                    // The list is copied, so upgrade.VisibleLevels is never modified.
                    List<string> levelsToUse = upgrade.VisibleLevels != null ? new List<string>(upgrade.VisibleLevels) : null;
                    List<string> levels = levelsToUse != null ? levelsToUse : allLevelIds;
                    for (int i = 0, nLevels = levels.Count; i < nLevels; ++i)
                    {
                        if (allLevelIds.Contains(levels[i]) 
                            || levels[i] == "taptitude")
                        {
                            ++nCount;
                            if (upgrade.IsSharable)
                                break;
                        }
                    }
                }
                return nCount;
			}
		}

		/// <summary>
		/// Counts purchased upgrade slots. Sharable upgrades count at most once, when bought for
		/// any level. The others count once per level whose state is purchased.
		/// </summary>
		public int CurrentUpgradeCount
		{
			get
			{
                UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(this);
                IEnumerable<string> allLevelIds = LevelManager.GameReleaseDescriptor.Volumes.
                SelectMany(v => v.Levels).
                Select(l => l.ID);

                int nCount = 0;
                foreach (var upgrade in inventory.Upgrades)
                {
                    if (upgrade.IsCreditOnly)
                        continue;

                    // In preview releases the visible levels are cut down to levels present in the
                    // release, and "taptitude" is added back if that dropped it.
                    List<string> levelsToUse = upgrade.VisibleLevels != null ? new List<string>(LevelManager.GameReleaseDescriptor.IsPreview ? upgrade.VisibleLevels.Intersect(allLevelIds) : upgrade.VisibleLevels) : null;

                    if (levelsToUse != null 
                        && upgrade.VisibleLevels.Contains("taptitude")
                        && !levelsToUse.Contains("taptitude"))
                        levelsToUse.Add("taptitude");

                    if (upgrade.IsSharable)
                    {
                        // A sharable upgrade whose filtered list is empty falls through to the
                        // per-level loop, which adds nothing for an empty list.
                        if (levelsToUse == null || levelsToUse.Count() > 0)
                        {
                            if (!upgrade.IsUpgradePurchasedForAnyLevel)
                                continue;

                            ++nCount;
                            continue;
                        }
                    }

                    IEnumerable<string> levels = levelsToUse == null ? allLevelIds : levelsToUse;
                    foreach (string level in levels)
                    {
                        UpgradeState state = upgrade.GetUpgradeState(level);
                        if (state.IsPurchased)
                            ++nCount;
                    }
                }
                return nCount;
			}
		}

		#endregion

		#region Properties

		protected override string GameName
		{
			get { return "Taptitude"; }
		}

		public bool IsFullyLoaded
		{
			get
			{
				// True only when the level manager and these five services all report loaded.
				return LevelManager != null &&
				       LevelManager.IsLoaded &&
				       ServiceCache<TaptitudeGameStorage>.Get(this).IsLoaded &&
				       ServiceCache<UpgradeInventoryService>.Get(this).IsLoaded &&
				       ServiceCache<StatsService>.Get(this).IsLoaded &&
					   ServiceCache<DojomonManagerService>.Get(this).IsLoaded &&
				       ServiceCache<StoreService>.Get(this).IsLoaded;
			}
		}

		public int TotalStars
		{
			// Assumes five stars per level. Volumes of 12 and 8 levels give 100.
			get	{ return LevelManager.GameReleaseDescriptor.Volumes.Sum(v => v.Levels.Count * 5); }
		}

		public int RecipesUnlocked
		{
			get
			{
				RecipeBook book = ServiceCache<CraftingService>.Get(this).RecipeBook;
				return book.Recipes.Where(r => r.Unlocked).Count();
			}
		}

		public int TotalRecipes
		{
			get
			{
				RecipeBook book = ServiceCache<CraftingService>.Get(this).RecipeBook;
				return book.Recipes.Count();
			}
		}

		public IEnumerable<Taptitude.Upgrades.Upgrade> MostRecentUpgrades { get; set; }

		public LevelManager LevelManager { get; private set; }
		public IconManager IconManager { get; private set; }

		public TalreRiaClient TalreRia { get; private set; }
		public ClientConnection ServiceBus { get; private set; }

		public TaptitudeZoomUIBuilder ZoomUiBuilder { get; private set; }

		public CultureInfo NativeCulture { get; private set; }

		/// <summary>
		/// Maps a level id to server flags. The ping handler only ever adds "Disabled".
		/// </summary>
		public Dictionary<string, List<string>> ServerGameProperties{ get; private set; }
		public GameMessages GameMessages { get; private set; }
		public DailyRewards DailyRewards { get; private set; }
		public DateTime LastMessagesCall { get; set; }
		public DateTime LastDailyRewardsCall { get; set; }

		#endregion
	}
}
