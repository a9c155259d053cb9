using System;
using System.Collections.Generic;
using MiveNix.Core;
using System.Xml.Linq;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using Taptitude.Store;
using MiveNix.Storage;
using MiveNix.Util;
using Taptitude.Upgrades;
using ServiceBus;

namespace Taptitude.Storage
{
    /// <summary>
    /// Bundles every registered storage system into one XML document for cloud backup and writes a
    /// downloaded document back into them on restore. While _doc is non-null a backup or restore is
    /// in progress, and Load and Save route through that document instead of local state.
    /// </summary>
    public class CloudStorageManager : GameEngineComponent, IDataContext
    {
        private Dictionary<string, StorageSystem> StorageSystems = new Dictionary<string, StorageSystem>();
        private TaptitudeGame TaptitudeGame;
        private XDocument _doc;
        private long _saveCounts;
        private bool _fNotifiedStorageChanged;
        private Action<bool> _restoreSuccessCallback;

        // some storage system path/root names..do not change these unless you're sure no one depends on them
        public static string TaptitudeGameStorageName = "StorageStatePath9";
        public static string UpgradeInventoryStorageName = "InventoryServiceStore";
        public static string StatsStorageName = "StatsStore";
        public static string StoreStorageName = "StoreStorage2";
        public static string RecipeStorageName = "RecipeStorage2";
        public static string WorkBenchStorageName = "WorkBenchStorage4";
        public static string FishFeederStorageName = "FishStore";
        public static string HurdleHeroStorageName = "HurdleHeroData9";
        public static string VelraRiaStorageName = "VelraRia";
        public static string DojomonStorageName = "DojomonStorage5";
        public static string SwapCraftStorageName = "SwapCraftStorage2";
        public static string ParticleShooterStorageName = "ParticleShooter1";
        public static string MoonMinerStorageName = "MoonMiner1";
        public static string VoltageStorageName = "Voltage2";
        public static string TutorialStorageName = "TutorialStorage";

        /// <summary>
        /// Root element names are how a cloud document is split back into per-system data, so they
        /// must match existing backups.
        /// </summary>
        public static string TaptitudeGameStorageRootNode = "StorageState";
        public static string UpgradeInventoryRootNode = "InventoryState";
        public static string StatsStorageRootNode = "Stats";
        public static string FishFeederRootNode = "FishFeeder";
        public static string HurdleHeroRootNode = "Runner";

        public CloudStorageManager(GameEngine game)
            : base(game)
        {
            TaptitudeGame = game as TaptitudeGame;

            bool enableObfuscation = ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.ObfuscateStorage);
            // Registration order does not matter, but each StorageName must be unique or
            // RegisterStorageSystem throws.
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, TaptitudeGameStorageName, TaptitudeGameStorageRootNode, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, UpgradeInventoryStorageName, UpgradeInventoryRootNode, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, StatsStorageName, StatsStorageRootNode, enableObfuscation));
            // Systems built without a root node use their storage name as the root element name.
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, StoreStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, RecipeStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, WorkBenchStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, FishFeederStorageName, FishFeederRootNode, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, HurdleHeroStorageName, HurdleHeroRootNode, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, VelraRiaStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, DojomonStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, SwapCraftStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, ParticleShooterStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, VoltageStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, MoonMinerStorageName, enableObfuscation));
            RegisterStorageSystem(new StorageSystem(TaptitudeGame, TutorialStorageName, enableObfuscation));
        }

        #region IDataContext Members
        public event EventHandler StorageChanged;
        #endregion

        #region GameEngineComponent member overrides
        /// <summary>
        /// After a successful restore this runs across two frames. The first frame clears _doc and
        /// raises StorageChanged so components reload. Later frames wait until the game reports
        /// fully loaded before the caller hears success.
        /// </summary>
        public override void Update(GameEngineTime elapsedTime)
        {
            if (_restoreSuccessCallback != null)
            {
                // on the next frame notify any listeners as something big has changed ;)
                if (!_fNotifiedStorageChanged)
                {
                    _fNotifiedStorageChanged = true;

                    // Clearing _doc before the event means the reload reads real local storage
                    // instead of routing through the cloud document.
                    _doc = null;
                    
                    OnStorageChanged();
                }
                else
                {
                    if(TaptitudeGame.IsFullyLoaded)
                    {
                        _restoreSuccessCallback(true);
                        _restoreSuccessCallback = null;
                    }
                }
            }
        }
        #endregion

        public void RegisterStorageSystem(StorageSystem storage)
        {
            StorageSystems.Add(storage.StorageName, storage);
        }

        public StorageSystem GetStorageSystem(string id)
        {
            return StorageSystems[id];
        }

        /// <summary>
        /// The count reaches zero only after every DeleteAsync callback fires, so StorageChanged is
        /// raised once, after the last file is gone. With no systems registered, it is never
        /// raised.
        /// </summary>
        public void Reset()
        {
            int count = StorageSystems.Count;
            foreach (var kvp in StorageSystems)
            {
                StorageSystem storage = kvp.Value;
                storage.DeleteAsync(() =>
                {
                    count--;

                    // all systems are deleted so notify everyone that things have changed one last time
                    if (count == 0)
                    {
                        OnStorageChanged();
                    }
                });
            }
        }

        /// <summary>
        /// A call made while another backup or restore holds _doc is ignored, and resultCallback is
        /// never invoked.
        /// </summary>
        public void Restore(string blobName, XDocument doc, Action<bool> resultCallback)
        {
            if (_doc == null)
            {
                _doc = doc;
                // The resultCallback is stored only once every system has finished writing; Update
                // treats a non-null value as completion.
                _restoreSuccessCallback = null; // this is how we check if the restore completes successfully
                _fNotifiedStorageChanged = false;

                // the XDocument parameter represent the state of the game at the moment we request a restore, this saves state for all other saving/flushing
                // until we are done with the restore operation

                try
                {
                    // we need to call the restore service
                    // to make sure we tell it to hit the backup table and record the time of the restore rather foolishly let us just pass the blob name again
                    // and have it get the xml above after which we flush to server if eligible based on checking cloud config ONLY if we were able to restore properly
                    TaptitudeGame.ServiceBus.Get<CloudRestoreService>().ReportRecovery(blobName, (JContainer r) =>
                        {
                            // did we get a successful callback
                            JToken success = r["Success"];
                            if (success != null && (bool)success)
                            {
                                // Write all our new document information 
                                int count = StorageSystems.Count;
                                foreach (var kvp in StorageSystems)
                                {
                                    XElement e = _doc.Root.Element(kvp.Value.RootNodeName);
                                    if (e != null)
                                    {
                                        // FlushAsync with a continuation writes even when not
                                        // dirty; SaveData then pulls this system's element from
                                        // _doc through Save.
                                        kvp.Value.IsDirty = true;// tell the storage system we want to force a reload of the info in the XML document
                                        kvp.Value.FlushAsync(this, () =>
                                        {
                                            count--;

                                            // we know for sure now that we 'wrote' all the information to each storage system and we're good to go now so notify!
                                            if (count == 0)
                                            {
                                                // we're done!
                                                _restoreSuccessCallback = resultCallback;
                                            }
                                        });
                                    }
                                    else
                                    {
                                        // A system absent from the backup is deleted, so a restore
                                        // never keeps local data that the backup lacked.
                                        kvp.Value.DeleteAsync(() =>
                                        {
                                            count--;

                                            // we know for sure now that we 'wrote' all the information to each storage system and we're good to go now so notify!
                                            if (count == 0)
                                            {
                                                // we're done!
                                                _restoreSuccessCallback = resultCallback;
                                            }
                                        });
                                    }
                                }

                            }
                            else
                            {// the 'success' property wasn't found or was 'false' in json meaning local storage wasn't corrupt and restore failed
                                // Clearing _doc on failure lets later backups and restores
                                // proceed.
                                _doc = null;
                                _restoreSuccessCallback = null;

                                // get out the word that restore failed
                                resultCallback(false);
                            }
                        });
                }
                catch
                {
                    _doc = null;
                    _restoreSuccessCallback = null;

                    // get out the word that restore failed
                    resultCallback(false);
                }
            }
        }

        /// <summary>
        /// Callers receive null when not signed in, so they must handle a null array.
        /// </summary>
        public void GetRestorePoints(Action<JArray> callback)
        {
            if (ServiceCache<PlatformServices>.Get(TaptitudeGame).AuthManager.IsSignedIn)
            {
                TaptitudeGame.ServiceBus.Get<CloudRestoreService>().GetRestorePoints(callback);
            }
            else
            {
                callback(null);
            }
        }

        //this function will download the current document with the corresponding blob name and creates a backup of current state
        //then restores the document over current state and flushes everything with current state to prevent a load of the restored data
        //to flush to cloud we will report any object that has stored to the cloud at some point
        //when we restore we need to keep track of restors successes and failures and not report to server if we failed
        //as the storage service should report it later
        public void DownloadBackup(string blobName, Action<XDocument> callback)
        {
            TaptitudeGame.ServiceBus.Get<CloudRestoreService>().DownloadBackup(blobName, callback);
        }

        //this function will backup ALL data to the cloud
        public void UploadBackup()
        {
            if (ServiceCache<PlatformServices>.Get(TaptitudeGame).AuthManager.IsSignedIn)
            {
                TaptitudeGame.ServiceBus.Get<CloudRestoreService>().CheckIfCloudUploadEnabled((bool enabled) =>
                {
                    // If enabled, parse the current local XDocument and pass it up
                    // If another operation is in flight, such as a restore, we don't override the current document!
                    if (enabled && _doc == null)
                    {
                        // stat "Time of last cloud backup"
                        ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame).LastCloudBackupTime = DateTime.UtcNow;

                        // set up the local document
                        XElement root = new XElement("CloudStorage",
                            new XAttribute("SaveTime", DateTime.UtcNow),
                            new XAttribute("StartCount", ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame).GameStartCount));
                        _doc = new XDocument(root);
                        // _saveCounts sums every system's SaveCount during the load pass below.
                        // For example, with a start count of 10 and systems at 3 and 4, the count
                        // sent up is 17.
                        _saveCounts = 0;

                        // flush all the storage systems to 'document' on all kinds of storage systems
                        TaptitudeGame.FlushStorage(false);

                        // now walk all storage systems and load the contents into the local doc before we pass it up
                        int count = StorageSystems.Count;
                        foreach (var kvp in StorageSystems)
                        {
                            // Each load calls back into Load, which appends the system's root to
                            // _doc. The upload starts only after the last one finishes.
                            kvp.Value.LoadAsync(this, () =>
                            {
                                count--;

                                // once all data is loaded then go ahead and upload
                                if (count == 0)
                                {
                                    // grab coins and credits
                                    long credits = 0;
                                    long? maybeCredits = ServiceCache<StoreService>.Get(TaptitudeGame).Credits;
                                    if (maybeCredits.HasValue)
                                    {
                                        credits = maybeCredits.Value;
                                    }

                                    // sync pass up point/coin count to our database, include credits too and a SaveCount to the cloud service 
                                    TaptitudeGame.ServiceBus.Get<CloudRestoreService>().UploadBackup(new XDocument(_doc), 
                                        TaptitudeGame.CurrentStars, credits, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetCoinCount(), ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame).GameStartCount + _saveCounts, delegate()
                                    {
                                        // nothing on successful return ;)
                                    });
                                    // destroy cloud document we no longer need it
                                    _doc = null;
                                }
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Loads outside a cloud operation are ignored by this context.
        /// </summary>
        public void Load(XElement root)
        {
            if (_doc != null)
            {
                // need to keep track of save counts for merge
                XAttribute attr = root.Attribute("SaveCount");
                if (attr != null)
                {
                    _saveCounts += long.Parse(attr.Value);
                }

                // add our root node as data for cloud storage
                _doc.Root.Add(root);
            }
        }

        public void Save(XElement root)
        {
            // replace old node with new node if we're in the middle of a cloud backup to cloud
            if (_doc != null)
            {
                // grab the current state and replace as local storage system is not reflective of cloud state
                XElement old = _doc.Root.Element(root.Name);
                if (old != null)
                {
                    XElement element = new XElement(old);
                    ProcessCloudRestoreRoot(element);
                    // Swapping in the cloud copy makes the document being written hold the
                    // restored data instead of the freshly built empty root.
                    root.ReplaceWith(element);
                }
            }
        }

        private void ProcessCloudRestoreRoot(XElement root)
        {
            // All exclusion code goes here -- special considerations to make a cloud storage system for cloud restore is a special case ;)

            //fishies special case in that at any point collecting coins will get them on another device too soon
            if (root.Name == FishFeederRootNode)
            {
                foreach (var fish in root.Descendants("Fish"))
                {
                    var eatTime = fish.Attribute("EatTime");
                    if (eatTime != null)
                    {
                        // Restored fish cannot be fed for two days, so coins already collected on
                        // another device are not collected again here.
                        eatTime.SetValue(DateTime.UtcNow + TimeSpan.FromDays(2));
                    }
                }
            }
        }

        private void OnStorageChanged()
        {
            EventHandler handler = StorageChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
