using System;
using MiveNix.Core;
using MiveNix.Storage;
using System.Xml.Linq;
using MiveNix.Util;
using Newtonsoft.Json.Serialization;
using Taptitude;
using Taptitude.Upgrades;
using ZoomShell;

namespace Taptitude.Storage
{
    public class StorageSystem
    {
        private float _secondsSinceFlush;
        private bool _writing;
        private bool _loaded;
        private bool _obfuscate;
        private string _storageName;

        /// <summary>
        /// Uses the storage name as the XML root element name.
        /// </summary>
        public StorageSystem(TaptitudeGame game, string storageName, bool obfuscate)
            : this(game, storageName, storageName, obfuscate)
        {
        }

        /// <summary>
        /// Loaded is false until the first read completes, so timed flushes cannot overwrite unread
        /// data.
        /// </summary>
        public StorageSystem(TaptitudeGame game, string storageName, string rootNode, bool obfuscate)
        {
            _obfuscate = obfuscate;
            _storageName = storageName;
            FlushTimeoutSeconds = 180.0f; //3 minutes
            this.TaptitudeGame = game;
            _loaded = false;
            RootNodeName = rootNode;
        }

        /// <summary>
        /// Used when writing out save state document.
        /// </summary>
        public string RootNodeName { get; set; }

        public bool IsDirty { get; set; }
        public float FlushTimeoutSeconds { get; set; }
        public bool IgnoreFlushTimer { get; set; }
        public TaptitudeGame TaptitudeGame { get; protected set; }
        public long SaveCount { get; private set; }

        public string StorageName
        {
            get { return _storageName; }
        }

        public void LoadAsync(IDataContext dataContext, Action continuation)
        {
            var storageManager = ServiceCache<IStorageManager>.Get(TaptitudeGame);

            storageManager.ReadDocument(_storageName, _obfuscate, (StorageResult r) =>
            {
                if (r.Error != null)
                {
                    TaptitudeGame.TalreRia.QueueTelemetry("storagesystemreadfailure", r.Error.GetType() + "\n" + r.Error.Message + "\n" + r.Error.StackTrace);
                }
                
                // Read callbacks are assumed to carry a StorageReadDocumentResult; the cast yields
                // null otherwise.
                var result = r as StorageReadDocumentResult;

                XDocument d = result.Document;
                if (d != null)
                {
                    XElement root = d.Root;
                    if (root != null)
                    {
                        XAttribute attr = root.Attribute("SaveCount");
                        if (attr != null)
                        {
                            // SaveCount resumes from the stored value so that increments continue
                            // from what was last written.
                            SaveCount = long.Parse(attr.Value);
                        }
                    }
                    LoadData(dataContext, d);
                }

                // This is set even when the read fails or no document exists, so a new player's
                // data can still be flushed.
                _loaded = true;
                continuation();
            });
        }

        public void FlushAsync(IDataContext dataContext)
        {
            FlushAsync(dataContext, null);
        }

        public void FlushAsync(IDataContext dataContext, Action continuation)
        {
            // A supplied continuation forces a write even when clean, loaded state or a pending
            // write would otherwise block it.
            if ((IsDirty && !_writing && _loaded) || continuation != null)
            {
                _secondsSinceFlush = 0;
                _writing = true;

                var storageManager = ServiceCache<IStorageManager>.Get(TaptitudeGame);
                storageManager.WriteDocument(this._storageName, _obfuscate, SaveData(dataContext), (StorageResult r) =>
                {
                    if (r.Error != null)
                    {
                        TaptitudeGame.TalreRia.QueueTelemetry("storagesystemwritefailure", r.Error.GetType() + "\n" + r.Error.Message + "\n" + r.Error.StackTrace);
                    }

                    _writing = false;
                    if (continuation != null)
                    {
                        continuation();
                    }
                });
                // Cleared right after the write starts; changes made during the write mark it
                // dirty again.
                IsDirty = false;
            }
        }

        public void DeleteAsync(Action continuation)
        {
            _writing = true;

            var storageManager = ServiceCache<MiveNix.Storage.IStorageManager>.Get(TaptitudeGame);
            storageManager.DeleteFile(_storageName, (StorageResult r) =>
            {
                // A deleted file restarts the save count from 1 on the next write.
                SaveCount = 0;

                _writing = false;
                continuation();
            });
        }

        public void Update(GameEngineTime time, IDataContext dataContext)
        {
            if (IsDirty)
            {
                _secondsSinceFlush += (float)time.ElapsedGameTime.TotalSeconds;
                // The timer only grows while dirty and is reset on flush; with the default of 180
                // seconds, a flush happens on the first frame past three minutes of pending
                // changes.
                if ((_secondsSinceFlush > FlushTimeoutSeconds) && !IgnoreFlushTimer)
                {
                    this.FlushAsync(dataContext);
                }
            }
        }

        private XDocument SaveData(IDataContext dataContext)
        {
            XElement root = new XElement(RootNodeName,
                new XAttribute("SaveTime", DateTime.UtcNow),
                new XAttribute("SaveCount", ++SaveCount));
            XDocument outputDoc = new XDocument(root);
            // The context may replace root via ReplaceWith, and outputDoc then holds the
            // replacement.
            dataContext.Save(root);
            return outputDoc;
        }

        private void LoadData(IDataContext dataContext, XDocument doc)
        {
            dataContext.Load(doc.Root);
        }
    }

#if REPEAT_OF_IDataContext_cs // IDataContext.cs holds the interface every implementer fits; only CloudStorageManager has StorageChanged
    /// <summary>
    /// When a stroage system is visible by the IDataContext when loading or saving,
    /// then save off root in a seperate document.
    /// </summary>
    public interface IDataContext
    {
        void Save(XElement root);
        void Load(XElement root);
        event EventHandler StorageChanged;
    }
#endif
}
