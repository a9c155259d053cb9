/*
 * Tracks the game's stats and leaderboard stats, persists them through a cloud storage system, and
 * sends changed values to a leaderboard service. The constructor builds the stats and then calls
 * TryLoad, and TryLoad runs again whenever cloud storage reports a change. TryLoad clears every
 * stat and passes the service to the storage's LoadAsync as the data context; Load and Save read
 * and write one XML element per stat. Value-changing calls do nothing until the load callback sets
 * IsLoaded, and each stat state change marks storage dirty. BeginRecordStatDeltas and
 * EndRecordStatDeltas are meant to be called as a pair: Begin pauses the flush timer and snapshots
 * values, and End restores the timer, returns the positive deltas and uploads them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Storage;
using TalreRia;
using Newtonsoft.Json.Linq;
using Taptitude.Descriptors;
using ServiceBus;

namespace Taptitude.Stats
{
    public partial class StatsService : GameEngineComponent, IDataContext
    {
        /// <summary>
        /// Storage system for stats, obtained from the cloud storage manager under its stats
        /// storage name; loading, flushing, dirty marking and per-frame updates all go through it.
        /// </summary>
        private StorageSystem _statsStorage;

        /// <summary>
        /// Null outside a recording; Begin fills it with each stat's starting value, and End turns
        /// those values into positive deltas.
        /// </summary>
        private Dictionary<Stat,double> StatDeltas { get; set; }

        public StatsService(GameEngine game)
            :
            base(game)
        {
            // Resolves to null if the engine is not a TaptitudeGame, and the service lookups below
            // depend on this value.
            TaptitudeGame = game as TaptitudeGame;

            // The stats must exist before TryLoad clears them and loads saved values into them.
            InitStats();

            _statsStorage = MiveNix.Util.ServiceCache<CloudStorageManager>.Get(TaptitudeGame)
                .GetStorageSystem(CloudStorageManager.StatsStorageName);
            TryLoad();

            MiveNix.Util.ServiceCache<CloudStorageManager>.Get(TaptitudeGame)
                .StorageChanged += (s, e) => {
                // Every storage change triggers a full reload, including the clear-then-load
                // sequence below.
                TryLoad();
            };
        }

        private void TryLoad()
        {
            // Calls that set or add values check IsLoaded, so they are ignored from here until the
            // load callback completes.
            IsLoaded = false;

            foreach (var stat in Stats.Values)
            {
                // A reload starts from cleared state rather than keeping values from an earlier
                // load.
                stat.ClearState();
            }
            
            _statsStorage.LoadAsync(this, () =>
            {
                foreach (var stat in Stats.Values)
                {
                    int cost = stat.Cost;
                    // A free stat (Cost 0) that is still unpurchased after loading is awarded, and
                    // this check runs after every reload.
                    if (cost == 0 && !stat.IsPurchased)
                    {
                        stat.Award();
                    }
                }

                // IsLoaded is only set inside the callback, after the awards above.
                IsLoaded = true;
            });
        }

        public void Load(XElement root)
        {
            foreach (XElement e in
                root.Descendants("Stat"))
            {
                // An element without a SerializeName attribute makes .Value throw here.
                string serializeName = e.Attribute("SerializeName").Value;
                Stat s = null;
                // Names with no matching stat are skipped silently.
                Stats.TryGetValue(serializeName, out s);
                if (s != null)
                {
                    s.Load(e);
                }
            }

            foreach (XElement e in
                root.Descendants("LeaderboardStat"))
            {
                string serializeName = e.Attribute("SerializeName").Value;
                LeaderboardStat s = null;
                LeaderboardStats.TryGetValue(serializeName, out s);
                if (s != null)
                {
                    s.Load(e);
                }
            }
        }

        public void Save(XElement root)
        {
            foreach (var stat in Stats.Values)
            {
                // Each stat is written under its SerializeName, the same attribute Load uses to
                // match elements back to stats.
                var statRoot = new XElement("Stat", new XAttribute("SerializeName", stat.SerializeName));
                stat.Save(statRoot);
                root.Add(statRoot);
            }

            foreach (var stat in LeaderboardStats.Values)
            {
                var statRoot = new XElement("LeaderboardStat", new XAttribute("SerializeName", stat.SerializeName));
                stat.Save(statRoot);
                root.Add(statRoot);
            }
        }

        public void FlushStorage()
        {
            // Skipping the flush before loading finishes keeps cleared, not-yet-loaded values from
            // being written to storage.
            if (IsLoaded)
            {
                _statsStorage.FlushAsync(this);
            }
        }
        
        public void UploadLeaderboardStats()
        {
            var storage = MiveNix.Util.ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);

            // Nothing is uploaded unless a last leaderboard name has been recorded.
            bool doUpload = !string.IsNullOrEmpty(storage.LastLeaderboardName);
            string lastLeaderboardName = storage.LastLeaderboardName;

            List<LeaderboardStat> statsToUpload = new List<LeaderboardStat>();
            var leaderboardsToUpload = new Dictionary<string, double>();
            foreach (var stat in LeaderboardStats.Values)
            {
                if (doUpload)
                {
                    // A change in either direction counts. For example, RawValue 120 with
                    // UploadedValue 100 gives a delta of 20, so the stat is sent with the value
                    // 120.
                    double delta = stat.RawValue - stat.UploadedValue;
                    if (delta != 0)
                    {
                        leaderboardsToUpload[stat.SerializeName] = stat.RawValue;
                        statsToUpload.Add(stat);
                    }
                }
            }

            if (leaderboardsToUpload.Count > 0)
            {
                // The user must also be signed in; otherwise the collected changes are dropped and
                // picked up again on the next call.
                if (doUpload && MiveNix.Util.ServiceCache<PlatformServices>.Get(TaptitudeGame).AuthManager.IsSignedIn)
                {
                    var lbIcon = TaptitudeGame.IconManager.GetCurrentLeaderboardIcon();
                    TaptitudeGame.ServiceBus.Get<StatLeaderboardService>()
                        .UpdateLeaderboardStats(
                        lastLeaderboardName,
                        lbIcon == null ? 0 : lbIcon.Value,
                        (int)TaptitudeGame.GetLeaderboardEffect(),
                        statsToUpload,
                        (j) =>
                            {
                                // An upload counts as successful only if the response is non-null,
                                // has no Error, and reports at least one updated stat.
                                if (j != null &&
                                    j["Error"] == null &&
                                    (int)j["UpdatedStats"] > 0)
                                {
                                    var error = string.Empty;

                                    // Falls back to the current UTC time when UpdatedDate is
                                    // missing or cannot be parsed.
                                    var dateTime = DateTime.UtcNow;

                                    if ((string)j["UpdatedDate"] != null)
                                    {
                                        DateTime dateTimeResult = DateTime.UtcNow;
                                        if (DateTime.TryParse((string)j["UpdatedDate"], out dateTimeResult))
                                        {
                                            dateTime = dateTimeResult;
                                        }
                                    }

                                    // Stores the raw values captured when the request was sent, so
                                    // any change made after that still counts as pending.
                                    foreach (var key in leaderboardsToUpload.Keys)
                                    {
                                        LeaderboardStat stat = LeaderboardStats[key];
                                        stat.UploadedValue = leaderboardsToUpload[key];
                                        stat.UploadedDate = dateTime;
                                    }
                                }
                            });
                }
            }
        }

        public void BeginRecordStatDeltas()
        {
            // Flush timing is suspended for the duration of the recording and restored in
            // EndRecordStatDeltas.
            _statsStorage.IgnoreFlushTimer = true;
            
            // record all stats starting values
            this.StatDeltas = new Dictionary<Stat, double>();
            foreach (var stat in Stats.Values)
            {
                // Snapshots Value (not RawValue) for every stat, so deltas are computed on the
                // same scale.
                this.StatDeltas[stat] = stat.Value;
            }
        }

        public Dictionary<Stat, double> EndRecordStatDeltas()
        {
            var storage = MiveNix.Util.ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);

            _statsStorage.IgnoreFlushTimer = false;

            List<Stat> statsToUpload = new List<Stat>();
            var statsToUploadKeys = new Dictionary<string, double>();
            var statDeltas = this.StatDeltas;
            bool doUpload = !string.IsNullOrEmpty(storage.LastLeaderboardName);
            string lastLeaderboardName = storage.LastLeaderboardName;


            // If End is called without a matching Begin, no deltas are computed, nothing is
            // uploaded, and null is returned.
            if (statDeltas != null)
            {
                // snap final values
                // calculate deltas
                foreach (var stat in Stats.Values)
                {
                    if (this.StatDeltas.ContainsKey(stat))
                    {
                        double delta = stat.Value - this.StatDeltas[stat];
                        // For example, a purchased stat that goes from 10 to 15 keeps a delta of
                        // 5. Stats that are unchanged, lower, or unpurchased are removed from the
                        // result.
                        if (delta > 0 && stat.IsPurchased)
                        {
                            this.StatDeltas[stat] = delta;
                        }
                        else
                        {
                            this.StatDeltas.Remove(stat);
                        }
                    }

                    // Unlike leaderboard stats, only purchased stats whose raw value went up are
                    // uploaded, and every stat is checked, not only the ones in the snapshot.
                    if (stat.IsPurchased)
                    {
                        if (doUpload)
                        {
                            double delta = stat.RawValue - stat.UploadedValue;
                            if (delta > 0)
                            {
                                statsToUploadKeys[stat.SerializeName] = stat.RawValue;
                                statsToUpload.Add(stat);
                            }
                        }
                    }
                }

                if (statsToUploadKeys.Count > 0)
                {
                    if (doUpload && MiveNix.Util.ServiceCache<PlatformServices>.Get(TaptitudeGame).AuthManager.IsSignedIn)
                    {
                        var lbIcon = TaptitudeGame.IconManager.GetCurrentLeaderboardIcon();
                        TaptitudeGame.ServiceBus.Get<StatLeaderboardService>()
                            .UpdateStats(
                            lastLeaderboardName,
                            lbIcon == null ? 0 : lbIcon.Value,
                            (int)TaptitudeGame.GetLeaderboardEffect(),
                            statsToUpload,
                            (j) =>
                                {
                                    if (j != null &&
                                        j["Error"] == null &&
                                        (int)j["UpdatedStats"] > 0)
                                    {
                                        foreach (var key in statsToUploadKeys.Keys)
                                        {
                                            Stat stat = null;
                                            Stats.TryGetValue(key, out stat);
                                            if (stat != null)
                                            {
                                                stat.UploadedValue = statsToUploadKeys[key];
                                            }
                                        }
                                        // Marks storage dirty so the new uploaded values get
                                        // persisted along with the stats.
                                        _statsStorage.IsDirty = true;
                                    }
                                });
                    }
                }
            }

            // The field is cleared, but the caller still receives the finished dictionary through
            // the local reference.
            this.StatDeltas = null;
            return statDeltas;
        }

        public void SetLeaderboardScore(string levelId, double value)
        {
            if (IsLoaded)
            {
                // Every leaderboard stat with this level id is offered the value, and each keeps
                // it only if it is better.
                var stats = LeaderboardStats.Values.Where(s => s.LevelId == levelId);
                foreach (var s in stats)
                {
                    if (s != null)
                    {
                        var p = s.Value;
                        s.SetValueIfBetter(value);
                    }
                }
            }
        }

        public override void Update(GameEngineTime gameTime)
        {
            base.Update(gameTime);
            // Lets the storage system run its per-frame work, such as the flush timer, with this
            // service as the data context.
            _statsStorage.Update(gameTime, this);
        }

        public void AddStatValue(string serializeName, double value)
        {
            if (IsLoaded)
            {
                Stat remoteStat = null;
                Stats.TryGetValue(serializeName, out remoteStat);
                // Unknown names and unpurchased stats are ignored, so purchase gates accumulation.
                if (remoteStat != null && remoteStat.IsPurchased)
                {
                    var newValue = remoteStat.Value;
                    remoteStat.AddValue(value);
                }
            }
        }
        public void SetValueIfBetter(string serializeName, double value)
        {
            if (IsLoaded)
            {
                Stat remoteStat = null;
                Stats.TryGetValue(serializeName, out remoteStat);
                // The same gating as AddStatValue applies: the service must be loaded and the stat
                // must exist and be purchased.
                if (remoteStat != null && remoteStat.IsPurchased)
                {
                    var newValue = remoteStat.Value;
                    remoteStat.SetValueIfBetter(value);
                }
            }
        }
        
        public void OnStatStateChanged(LeaderboardStat stat)
        {
            // Any leaderboard stat change marks storage dirty so it can be flushed later.
            _statsStorage.IsDirty = true;
        }
        public void OnStatStateChanged(Stat stat)
        {
            // Any regular stat change marks storage dirty in the same way.
            _statsStorage.IsDirty = true;
        }

        public int GetBadgeCompletionCount(Color color)
        {
            // Only Color.Gold is accepted; any other color throws.
            if (color != Color.Gold)
            {
                throw new Exception("Method only supports Gold right now.");
            }

            int count = 0;
            foreach (var stat in Stats.Values)
            {
                // The StatsCompletion stat is excluded from its own count.
                if (stat.SerializeName == "StatsCompletion")
                {
                    continue;
                }

                // A stat counts once its value reaches or passes its gold threshold.
                if (stat.Value >= stat.GoldValue)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
