using System;
using System.Xml.Linq;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Storage;

namespace Taptitude.Sprites
{
    /// <summary>
    /// Keeps the runner's experience, abilities and checkpoints in the Hurdle Hero storage system.
    /// </summary>
    public class HurdleHeroStorage : IDataContext
    {
        RunnerSprite _runner;
        StorageSystem _storageSystem;

        public HurdleHeroStorage(RunnerSprite runner)
        {
            _runner = runner;
            _storageSystem = ServiceCache<CloudStorageManager>.Get((GameEngine)runner.Screen.TaptitudeGame).GetStorageSystem(CloudStorageManager.HurdleHeroStorageName);
        }

        public void Load(XElement root)
        {
            _runner.Load(root);
        }

        public void Save(XElement root)
        {
            _runner.Save(root);
        }

        public bool IsDirty
        {
            get { return _storageSystem.IsDirty; }
            set { _storageSystem.IsDirty = value; }
        }

        public bool IsLoaded { get; set; }

        public event EventHandler StorageChanged;

        /// <summary>
        /// Writes the runner when loaded (never over data not yet read); with force the write
        /// starts even while an earlier one is pending.
        /// </summary>
        public void FlushAsync(bool force)
        {
            if (IsLoaded)
            {
                if (force)
                    _storageSystem.FlushAsync(this, () => { });
                else
                    _storageSystem.FlushAsync(this);
            }
        }

        public void LoadAsync(Action continuation)
        {
            _storageSystem.LoadAsync(this,
                () =>
                {
                    IsLoaded = true;
                    if (continuation != null)
                        continuation.Invoke();
                });
        }

        public void Update(GameEngineTime elapsed)
        {
            _storageSystem.Update(elapsed, this);
        }
    }
}
