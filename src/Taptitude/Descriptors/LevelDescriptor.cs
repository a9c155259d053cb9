/*
 * Describes one game level (its id, name, theme, score formatting, sort order, star conversions
 * and a factory for its game screen) and loads and saves that level's leaderboards. Local
 * leaderboards are stored as DataContract-serialized XML under "Leaderboards\" plus ID. The two
 * static helpers convert between objects and XDocument using the same known types. Online
 * leaderboards come from a stat service as JSON. Both loaders pass their results to a callback
 * instead of returning them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Runtime.Serialization;
using System.IO;
using ServiceBus;
using Taptitude.Screens;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Storage;
using MiveNix.Util;
using TalreRia;
using SelsaVik;
using Taptitude.Stats;
using Newtonsoft.Json.Linq;

namespace Taptitude.Descriptors
{
    public class LevelDescriptor 
    {
        public TaptitudeTheme Theme;

    	/// <summary>
    	/// The star conversion delegates are copied out of starConverter here, so starConverter
    	/// must not be null.
    	/// </summary>
    	public LevelDescriptor(string id, string name, TaptitudeTheme theme, Func<float, string> convertScore, SortDirection sortDirection, int craftPointsPerStar, LevelManager.StarConverter starConverter, Func<ScreenManager, LevelDescriptor, TaptitudeGameScreen> ctor)
        {
            ID = id;
            Name = name;
            Theme = theme;
            Create = ctor;
            ConvertScore = convertScore;
            SortDirection = sortDirection;
            ScoreToStars = starConverter.ToStars;
            StarsToScore = starConverter.FromStars;
            CraftPointsPerStar = craftPointsPerStar;
        }

		public bool RequiresTouch { get; set; }
        public bool RequiresAccelerometer { get; set; }
		public int CraftPointsPerStar { get; private set; }

        /// <summary>
        /// Both serializer helpers pass this same set, so saved entry lists can be read back with
        /// matching types.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            yield return typeof(LeaderboardEntries);
            yield return typeof(LeaderboardEntry);
        }

		public virtual void GetLocalLeaderboardAsync(GameEngine game, Action<List<ServiceBusLeaderboardResult>> action)
		{
			var storage = ServiceCache<IStorageManager>.Get(game);
			storage.ReadDocument("Leaderboards\\" + ID, false, r =>
				{
					var read = r as StorageReadDocumentResult;
					// If no document is stored yet, the callback still runs once, with an empty
					// list.
					if (read.Document == null)
					{
						var lists = new List<ServiceBusLeaderboardResult>();
						action(lists);
						return;
					}

					var l = GetObjectFromXDocument<LeaderboardEntries>(read.Document);

					var list = new List<ServiceBusLeaderboardResult>();
					foreach (var item in l.Entries)
					{
						// Entries with no effect get a null Effect. Entries with no icon data get
						// 0 for both Icon and TextEffect.
						list.Add(new ServiceBusLeaderboardResult()
						{
							Username = item.Username,
							Date = item.Date,
							Effect = item.Effect != null ? item.Effect.Effect.ToString() : null,
							Icon = item.IconAndTextEffect != null ? item.IconAndTextEffect.Icon : 0,
							TextEffect = item.IconAndTextEffect != null ? item.IconAndTextEffect.TextEffect : 0,
							Score = item.Score
						});
					}

					action(list);
				});
		}

        public static T GetObjectFromXDocument<T>(XDocument doc)
        {
            var dcs = new DataContractSerializer(typeof(T), GetKnownTypes());
            return (T)dcs.ReadObject(doc.CreateReader());
        }

		public virtual void GetOnlineLeaderboardAsync(GameEngine game, DateTime startDate, LeaderboardStat.LeaderboardStatType type, Action<List<ServiceBusLeaderboardResult>> action)
		{
            var stats = (game as TaptitudeGame).ServiceBus.Get<StatLeaderboardService>();
            // The request asks for 10 results when startDate is DateTime.MaxValue and 25
            // otherwise. The ascending flag follows this level's SortDirection.
            stats.GetLeaderboardStats(LeaderboardStat.GetStatSerializeName(ID, type), startDate == DateTime.MaxValue ? 10 : 25, startDate, SortDirection == SortDirection.Ascending, j =>
            {
                var list = new List<ServiceBusLeaderboardResult>();
                // A null reply, a reply with an "Error" key or a reply that is not an object all
                // leave the list empty. The callback runs in every case.
                if (j != null && j["Error"] == null && j is JObject)
                {
                    list = (game as TaptitudeGame).ZoomUiBuilder.GetServiceBusLeaderboardResults((JArray)(j as JObject)["Results"]);
                }

                action(list);
            });
		}

        public static XDocument GetXDocumentFromObject(object o)
        {
            using (var ms = new MemoryStream())
            {
                var dcs = new DataContractSerializer(o.GetType(), GetKnownTypes());
                dcs.WriteObject(ms, o);
                // The stream must be rewound after writing, or XDocument.Load would start at the
                // end and find no content.
                ms.Seek(0, SeekOrigin.Begin);
                return XDocument.Load(ms);
            }
        }

		public virtual void SaveLocalLeaderboardAsync(GameEngine game, LeaderboardEntries leaderboard)
		{
            var storage = ServiceCache<IStorageManager>.Get(game);
			// This is the same key that GetLocalLeaderboardAsync reads. The null callback means
			// the caller gets no notice when the write finishes.
			storage.WriteDocument("Leaderboards\\" + ID, false, GetXDocumentFromObject(leaderboard), null);
		}

    	public Func<float, string> ConvertScore { get; private set; }
    	public Func<ScreenManager, LevelDescriptor, TaptitudeGameScreen> Create { get; private set; }
	public XElement DataElement { get; set; }

    	public string ID { get; private set; }
    	public bool TrialModeLocked { get; set; }
    	public string Name { get; private set; }
    	public Func<float, int> ScoreToStars { get; private set; }
    	public SortDirection SortDirection { get; private set; }
		public Func<int, float> StarsToScore { get; private set; }
    }
}
