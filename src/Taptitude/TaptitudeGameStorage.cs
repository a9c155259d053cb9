using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Input;
using MiveNix.Util;
using MiveNix.Graphics;
using TalreRia;
using MiveNix.Audio;
using Taptitude;
using System.Xml.Linq;
using Taptitude.Descriptors;
using Taptitude.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Linq;

#if MONOGAME
using MiveNix.Shim;
#endif

namespace Taptitude
{
	public class TaptitudeGameStorage : GameEngineComponent, IDataContext
	{
		public TaptitudeGameStorage(TaptitudeGame game) : base(game)
		{
			TaptitudeGame = game;
			_CloudStorageEnabled = true;

			_taptitudeStorage = ServiceCache<CloudStorageManager>.Get(TaptitudeGame).GetStorageSystem(CloudStorageManager.TaptitudeGameStorageName);
			_taptitudeStorage.LoadAsync(this, () => {
				TaptitudeGame.SetGameStartCount(this.GameStartCount + 1);
				IsLoaded = true;

				var authMgr = ServiceCache<PlatformServices>.Get(TaptitudeGame).AuthManager;
				if (!authMgr.IsSignedIn)
				{
					authMgr.TryAutoSignIn(LastAccountName);	
				}
				
			 });

			ServiceCache<CloudStorageManager>.Get(TaptitudeGame).StorageChanged += (s,e)=>{
				HighScores.Clear();
				_purchasedLevelUnlocks.Clear();

				_InitialCredits = 0;
				_BackgroundMode = 0;
				_RewardLevel = 0;
				_LastPlayed = null;
				_LastAccountName = null;
				_LastLeaderboardName = null;
				_GameStartCount = 0;
				_IgnoreRatePrompt = false;
				_IgnoreRatePrompt2 = false;
				_IgnoreStorePrompt = false;
				_IgnoreCoinGiveaway = 0;
				_CloudStorageEnabled = true;
				IsLoaded = false;
				_taptitudeStorage.LoadAsync(this, () =>
                {
					IsLoaded = true;
				});
			};
		}

		public void FlushStorage()
		{
			if (IsLoaded)
			{
				_taptitudeStorage.FlushAsync(this);
			}
		}

#region IDataContext
		public void Save(XElement root)
		{
			XElement gameNode = root;
			
			if (this.TaptitudeGame.IsTrialMode)
			{
				gameNode.SetElementValue("IsTrial", TaptitudeGame.IsTrialMode);
			}

			var highScores = new XElement("HighScores");
			gameNode.Add(highScores);
			foreach (var gameHighScore in HighScores)
			{
				var highScore = new XElement("HighScore");
				highScore.SetAttributeValue("gameid", gameHighScore.Key);
				highScore.SetAttributeValue("score", gameHighScore.Value.ToString());
				highScores.Add(highScore);

			}
			var purchasedUnlocks = new XElement("PurchasedLevelUnlocks");
			gameNode.Add(purchasedUnlocks);
			foreach (var purchased in _purchasedLevelUnlocks)
			{
				var levelUnlock = new XElement("PurchasedLevelUnlock", purchased);
				purchasedUnlocks.Add(levelUnlock);
			}

			var unlockedIcons = new XElement("UnlockedIcons");
			gameNode.Add(unlockedIcons);
			foreach (var unlocked in _unlockedIcons)
			{
				var unlockedIcon = new XElement("UnlockedIcon", unlocked);
				unlockedIcons.Add(unlockedIcon);
			}

			gameNode.SetElementValue("IgnoreRatePrompt", IgnoreRatePrompt);
			gameNode.SetElementValue("IgnoreRatePrompt2", IgnoreRatePrompt2);
			gameNode.SetElementValue("IgnoreStorePrompt", IgnoreStorePrompt);
			gameNode.SetElementValue("IgnoreCoinGiveaway", IgnoreCoinGiveaway);
			gameNode.SetElementValue("CloudStorageEnabled", CloudStorageEnabled);
			gameNode.SetElementValue("GameStartCount", GameStartCount);
			gameNode.SetElementValue("LastMessage", LastMessageDate.ToString());
			gameNode.SetElementValue("LastLeaderboardName", LastLeaderboardName != null ? LastLeaderboardName : string.Empty);
			gameNode.SetElementValue("LastLeaderboardIcon", LastLeaderboardIcon != null ? LastLeaderboardIcon : string.Empty);
			gameNode.SetElementValue("LastPlayedGame", LastPlayed != null ? LastPlayed : string.Empty);
			gameNode.SetElementValue("LastAccountName", LastAccountName != null ? LastAccountName : string.Empty);
			gameNode.SetElementValue("LastClaimedDailyRewardTime", LastClaimedDailyRewardTime);
			gameNode.SetElementValue("LastCloudBackupTime", LastCloudBackupTime);
			gameNode.SetElementValue("RewardLevel", RewardLevel.ToString());
			gameNode.SetElementValue("InitialCredits2", InitialCredits.ToString());
			gameNode.SetElementValue("BackgroundMode", BackgroundMode);
		}

		public void Load(XElement root)
		{
			XElement gameNode = root;
			if (gameNode != null)
			{
				var lastMessageDateElem = gameNode.Element("LastMessage");
				if (lastMessageDateElem != null)
				{
					try
					{
						this.LastMessageDate = DateTime.Parse(lastMessageDateElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var lastClaimedDailyRewardTimeElem = gameNode.Element("LastClaimedDailyRewardTime");
				if (lastClaimedDailyRewardTimeElem != null)
				{
					try
					{
						this.LastClaimedDailyRewardTime = DateTime.Parse(lastClaimedDailyRewardTimeElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var lastCloudBackupTimeElem = gameNode.Element("LastCloudBackupTime");
				if (lastCloudBackupTimeElem != null)
				{
					try
					{
						this.LastCloudBackupTime = DateTime.Parse(lastCloudBackupTimeElem.Value).ToUniversalTime();
					}
					catch (Exception)
					{
					}
				}

				var rewardLevelElem = gameNode.Element("RewardLevel");
				if (rewardLevelElem != null)
				{
					try
					{
						this.RewardLevel = int.Parse(rewardLevelElem.Value);
					}
					catch (Exception)
					{
					}
				}
				var initialCreditsElem = gameNode.Element("InitialCredits2");
				if (initialCreditsElem != null)
				{
					try
					{
						this.InitialCredits = int.Parse(initialCreditsElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var bgmodeElem = gameNode.Element("BackgroundMode");
				if (bgmodeElem != null)
				{

					try
					{
						this.BackgroundMode = int.Parse(bgmodeElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var gamestateCountElem = gameNode.Element("GameStartCount");
				if (gamestateCountElem != null)
				{
					try
					{
						this.GameStartCount = int.Parse(gamestateCountElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var ignoreRatePromptElem = gameNode.Element("IgnoreRatePrompt");
				if (ignoreRatePromptElem != null)
				{
					try
					{
						this.IgnoreRatePrompt = bool.Parse(ignoreRatePromptElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var ignoreRatePromptElem2 = gameNode.Element("IgnoreRatePrompt2");
				if (ignoreRatePromptElem2 != null)
				{
					try
					{
						this.IgnoreRatePrompt2 = bool.Parse(ignoreRatePromptElem2.Value);
					}
					catch (Exception)
					{
					}
				}

				var ignoreStorePromptElem = gameNode.Element("IgnoreStorePrompt");
				if (ignoreStorePromptElem != null)
				{
					try
					{
						this.IgnoreStorePrompt = bool.Parse(ignoreStorePromptElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var cloudStorageEnabledElem = gameNode.Element("CloudStorageEnabled");
				if (cloudStorageEnabledElem != null)
				{
					try
					{
						this.CloudStorageEnabled = bool.Parse(cloudStorageEnabledElem.Value);
					}
					catch (Exception)
					{
					}
				}

				var ignoreCoinGiveaway = gameNode.Element("IgnoreCoinGiveaway");
				if (ignoreCoinGiveaway != null)
				{
					try
					{
						this.IgnoreCoinGiveaway = int.Parse(ignoreCoinGiveaway.Value);
					}
					catch (Exception)
					{
					}
				}

				var lastLB = gameNode.Element("LastLeaderboardName");
				if (lastLB != null)
				{
					LastLeaderboardName = lastLB.Value;
				}

				var lastLbIcon = gameNode.Element("LastLeaderboardIcon");
				if (lastLbIcon != null)
				{
					LastLeaderboardIcon = lastLbIcon.Value;
				}

				var lastGame = gameNode.Element("LastPlayedGame");
				if (lastGame != null)
				{
					this.TaptitudeGame.LevelManager.LastPlayed = this.TaptitudeGame.LevelManager.AllLevels.Where(lvl => lvl.ID == lastGame.Value).FirstOrDefault();
				}
			}
			var lastAccountElement = gameNode.Element("LastAccountName");
			if (lastAccountElement != null)
			{
				this.LastAccountName = lastAccountElement.Value;
			}
			var highScoresElement = gameNode.Element("HighScores");
			if (highScoresElement != null)
			{
				foreach (var element in highScoresElement.Elements("HighScore"))
				{
					HighScores.Add(element.Attribute("gameid").Value, float.Parse(element.Attribute("score").Value));
				}
			}
			{
				var purchasedElement = gameNode.Element("PurchasedLevelUnlocks");
				if (purchasedElement != null)
				{
					foreach (var element in purchasedElement.Elements("PurchasedLevelUnlock"))
					{
						this._purchasedLevelUnlocks.Add(element.Value);
					}
				}
				var unlockedElement = gameNode.Element("UnlockedIcons");
				if (unlockedElement != null)
				{
					foreach (var element in unlockedElement.Elements("UnlockedIcon"))
					{
						int value = 0;
						if (int.TryParse(element.Value, out value))
						{
							this._unlockedIcons.Add(value);
						}
					}
				}
			}
			_taptitudeStorage.IsDirty = false;
		}
		#endregion

		public override void Update(GameEngineTime time)
		{
			_taptitudeStorage.Update(time, this);
		}

		public bool IsPurchasedLevelUnlock(string lvlID)
		{
			return _purchasedLevelUnlocks.Contains(lvlID);
		}

		public void SetPurchasedLevelUnlock(string lvlID)
		{
			if (!_purchasedLevelUnlocks.Contains(lvlID))
			{
				_purchasedLevelUnlocks.Add(lvlID);
				_taptitudeStorage.IsDirty = true;
			}
		}

		public bool IsIconUnlocked(int value)
		{
			return _unlockedIcons.Contains(value);
		}

		public void SetIconUnlocked(int value)
		{
			if (!_unlockedIcons.Contains(value))
			{
				_unlockedIcons.Add(value);
				_taptitudeStorage.IsDirty = true;

			}
		}

		public float GetHighScore(string gameid)
		{
			float score = -1f;
			if (HighScores.ContainsKey(gameid))
			{
				score = HighScores[gameid];
			}
			return score;
		}

		public void SetHighScore(string gameid, float score)
		{
			HighScores[gameid] = score;
			_taptitudeStorage.IsDirty = true;
		}

		private int _GameStartCount;
		public int GameStartCount
		{
			get { return _GameStartCount; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_GameStartCount = value;
			}
		}

		private bool _IgnoreRatePrompt;

		public bool IgnoreRatePrompt
		{
			get { return _IgnoreRatePrompt; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_IgnoreRatePrompt = value;
			}
		}

		private bool _IgnoreRatePrompt2;
		public bool IgnoreRatePrompt2
		{
			get { return _IgnoreRatePrompt2; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_IgnoreRatePrompt2 = value;
			}
		}

		private bool _IgnoreStorePrompt;

		public bool IgnoreStorePrompt
		{
			get { return _IgnoreStorePrompt; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_IgnoreStorePrompt = value;
			}
		}

		private bool _CloudStorageEnabled;

		public bool CloudStorageEnabled
		{
			get { return _CloudStorageEnabled; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_CloudStorageEnabled = value;
			}
		}

		private int _IgnoreCoinGiveaway;
		public int IgnoreCoinGiveaway
		{
			get { return _IgnoreCoinGiveaway; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_IgnoreCoinGiveaway = value;
			}
		}

		private string _LastLeaderboardName;
		public string LastLeaderboardName
		{
			get { return _LastLeaderboardName; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_LastLeaderboardName = value;
			}
		}

		private string _LastLeaderboardIcon;
		public string LastLeaderboardIcon
		{
			get { return _LastLeaderboardIcon; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_LastLeaderboardIcon = value;
			}
		}

		private DateTime _LastMessageDate = DateTime.MinValue;
		public DateTime LastMessageDate
		{
			get { return _LastMessageDate; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_LastMessageDate = value;
			}
		}

		private string _LastPlayed;
		public string LastPlayed
		{
			get { return _LastPlayed; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_LastPlayed = value;
			}
		}

		private string _LastAccountName;
		public string LastAccountName
		{
			get
			{
				return _LastAccountName;
			}
			set
			{
				if (_LastAccountName != value)
				{
					_taptitudeStorage.IsDirty = true;
				}
				_LastAccountName = value;
			}
		}

		private DateTime _LastClaimedDailyRewardTime;
		public DateTime LastClaimedDailyRewardTime
		{
			get { return _LastClaimedDailyRewardTime; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_LastClaimedDailyRewardTime = value;
			}
		}

		private DateTime _LastCloudBackupTime;
		public DateTime LastCloudBackupTime
		{
			get { return _LastCloudBackupTime; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_LastCloudBackupTime = value;
			}
		}

		private int _RewardLevel;
		public int RewardLevel
		{
			get { return _RewardLevel; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_RewardLevel = value;
			}
		}

		private int _InitialCredits;
		public int InitialCredits
		{
			get { return _InitialCredits; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_InitialCredits = value;
			}
		}

		private int _BackgroundMode;
		public int BackgroundMode
		{
			get { return _BackgroundMode; }
			set
			{
				_taptitudeStorage.IsDirty = true;
				_BackgroundMode = value;
			}
		}
#region IDataContext2
		public bool IsLoaded { get; private set; }

		public TaptitudeGame TaptitudeGame { get; private set; }
#endregion		

		private Dictionary<string, float> HighScores = new Dictionary<string, float>();
		private List<string> _purchasedLevelUnlocks = new List<string>();

		private List<int> _unlockedIcons = new List<int>();
		
		private StorageSystem _taptitudeStorage;
	}
}
