/*
 * Owns the player's dojomon roster, the dojo reputation and the ability catalogue. The constructor
 * builds the abilities from content and registers for progress ticks. It then starts an
 * asynchronous load from cloud storage, which runs again whenever storage changes. The storage
 * system calls Save and Load with XML, while mutators call MakeDirty so storage can flush on
 * Update. Dirty marking and flushing stay off during Load and after a failed load, so a partly
 * read roster is not written back.
 */
using System;
using System.Collections.Generic;
using MiveNix.Core;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content;
using Taptitude.Storage;
using MiveNix.Util;
using Taptitude.ProgressTracker;
using Taptitude.Upgrades;

namespace Taptitude.Dojomon
{
    public class DojomonManagerService : GameEngineComponent, IDataContext, IProgressTrackerListener {
        public DojomonManagerService(TaptitudeGame game) : base(game) {
            TaptitudeGame = game;
            ProgressTrackerService progressTracker = ServiceCache<ProgressTrackerService>.Get(game);
            progressTracker.AddProgressListener(this);

			IsLoaded = false;
            // The ability catalogue is built before storage is touched.
            InitAbilities();
            _dojomonStorage = ServiceCache<CloudStorageManager>.Get(TaptitudeGame).GetStorageSystem(CloudStorageManager.DojomonStorageName);
			TryLoad();
		
			// Every StorageChanged event reruns TryLoad, which discards the roster and reputation
			// held in memory and rebuilds them from storage.
			ServiceCache<CloudStorageManager>.Get(TaptitudeGame).StorageChanged += delegate(object s, EventArgs e) {
				TryLoad();
			};
        }

        /// <summary>
        /// This resets the flags, reputation and roster before the asynchronous load, and Load
        /// appends to the fresh list. IsLoaded stays false until the callback runs.
        /// </summary>
        public void TryLoad() {
			IsLoaded = false;
			_loadFailed = false;
			Reputation = 0;
			Dojomons = new List<Dojomon>();
			_dojomonStorage.LoadAsync(this, () => {
				// An empty roster after loading, whether from a new save or a failure that added
				// nothing, gets three starter apprentices. These are added directly without
				// MakeDirty.
				if (Dojomons.Count == 0) {
					//Starting Dojomon
					Dojomons.Add(new Dojomon(DojomonType.Apprentice, DojomonElemental.Fire, "Martin", this));
					Dojomons.Add(new Dojomon(DojomonType.Apprentice, DojomonElemental.Nature, "Jeffery", this));
					Dojomons.Add(new Dojomon(DojomonType.Apprentice, DojomonElemental.Water, "Lucas", this));
				}
				IsLoaded = true;
			});
		}

        public void FlushStorage() {
            // Flushing happens only after a completed, successful load.
            if (IsLoaded && !_loadFailed) {
                _dojomonStorage.FlushAsync(this);
            }
        }
	
        /// <summary>
        /// The Dojo element and each Dojomon element are added as siblings directly under root, and
        /// Load reads them back from the same level.
        /// </summary>
        public void Save(XElement root) {
			XElement dojoElement = new XElement("Dojo");
			dojoElement.SetAttributeValue("Reputation", Reputation);
			root.Add(dojoElement);
			//Dojomon
            for (int i=0; i<Dojomons.Count; i++) {
			    XElement element = new XElement("Dojomon");
			    Dojomons[i].Save(element);
			    root.Add(element);
            }
        }
		
        public void Load(XElement root) {
			// This blocks MakeDirty while Dojomon.Load rebuilds objects that may report changes.
			_ignoreDirtyDuringLoad = true;
			try {
				XElement dojoElement = root.Element("Dojo");
				// A missing Dojo element or Reputation attribute throws here and is caught below.
				// Dojomon entries already added before a failure stay in the list.
				Reputation = long.Parse(dojoElement.Attribute("Reputation").Value);
				foreach (var element in root.Elements("Dojomon")) {				
					Dojomons.Add(Dojomon.Load(element, this));
				}
			}
			catch (Exception e) {
				// After a failure, MakeDirty and FlushStorage do nothing until the next TryLoad
				// clears this flag.
				_loadFailed = true;
				TaptitudeGame.TalreRia.QueueTelemetry("dojomonloadfailure", e.GetType() + "\n" + e.Message + "\n" + e.StackTrace);
			}
			// This line runs after the catch, so the flag clears whether or not loading threw.
			_ignoreDirtyDuringLoad = false;
		}

        public void AddNewDojomon(Dojomon dojomon) {
            Dojomons.Add(dojomon);
            MakeDirty();
        }

        public void RemoveDojomon(Dojomon dojomon) {
            Dojomons.Remove(dojomon);
            MakeDirty();
        }

        private void InitAbilities() {
            // A separate ContentManager reads the raw ability stream and is unloaded right after
            // parsing.
            ContentManager contentManager = new ContentManager(TaptitudeGame.Services, TaptitudeGame.Content.RootDirectory);
            Stream abStream = contentManager.Load<Stream>(@"Dojomon\abilities");
            abStream.Seek(0, SeekOrigin.Begin);
            JArray root = null;
            using (StreamReader sr = new StreamReader(abStream))
            using (JsonTextReader reader = new JsonTextReader(sr)) {
                // The cast leaves root null if the content's top-level JSON is not an array, and
                // root.Children then throws.
                root = ((JToken)JToken.ReadFrom(reader)) as JArray;
            }

            contentManager.Unload();

            Abilities = new List<DojomonAbility>();
            // The order matters because each constructor resolves its prerequisites against the
            // abilities already added here.
            foreach (JObject elementObject in root.Children<JObject>()) {
                var ability = new DojomonAbility(this, elementObject);
                Abilities.Add(ability);
            }
        }

        public void DumpAbilitiesDebug() {
            foreach (var ability in Abilities) {
                var req = ability.TrainingRequirement;
            }
        }

        public virtual void Catalyze(string catalystID, int craftPoints) {
        }

        public override void Update(GameEngineTime time) {
            _dojomonStorage.Update(time, this);
        }

        /// <summary>
        /// Each dojomon that has a task and is Training or on a Mission gains one CP per whole
        /// second, capped at the task's requirement. Because (int) truncates, a tick of 0.9 s adds
        /// nothing. The roster is marked dirty only while progress is still below the requirement.
        /// </summary>
        public virtual void UpdateProgress(float seconds) {
            for (int i = 0; i < Dojomons.Count; i++) {
                var element = Dojomons[i];
                if (element.TrainingTask != null) {
                    if (element.DojomonStatus == DojomonStatus.Training || element.DojomonStatus == DojomonStatus.Mission) {
                        if (element.TrainingTask.CPRequirement > element.TrainingCP) {
                            element.TrainingCP += (int)seconds;
                            element.TrainingCP = Math.Min(element.TrainingCP, element.TrainingTask.CPRequirement);
                            MakeDirty();
                        }
                    }
                }
            }
        }

        public void AddReputation(long reputation) {
            Reputation += reputation;
            // The stat keeps the highest total seen.
            ServiceCache<Stats.StatsService>.Get(TaptitudeGame).SetValueIfBetter("DojomonTotalReputation", Reputation);
            MakeDirty();
        }

		public void MakeDirty() {
			if (!_ignoreDirtyDuringLoad && !_loadFailed) {
				_dojomonStorage.IsDirty = true;
			}
		}

        public bool IsLoaded { get; private set; }
        public List<Dojomon> Dojomons { get; private set; }
        public List<DojomonAbility> Abilities { get; private set; }
        public long Reputation { get; private set; }
        public TaptitudeGame TaptitudeGame { get; private set; }
	
		bool _ignoreDirtyDuringLoad;
		bool _loadFailed;
		StorageSystem _dojomonStorage;
    }
}
