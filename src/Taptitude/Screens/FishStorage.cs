/*
 * Saves the fish feeder screen's state to XML and rebuilds it from XML, using a storage system
 * taken from the cloud storage manager. Save writes the save time, the fish counter and tank
 * settings, then one Fish element for each live fish across all tanks and one DeadFish element for
 * each dead fish. Load reads these back, recreates each fish by its type and hands it to the
 * screen. LoadAsync sets IsLoaded only after the storage system finishes, and FlushAsync does
 * nothing before that. IsDirty is read from and written to the storage system.
 */
using System;
using MiveNix.Core;
using MiveNix.Util;
using System.Xml.Linq;
using Taptitude.Storage;

namespace Taptitude.Screens
{
    public class FishStorage : IDataContext
    {
        FishFeederScreen _screen;
        StorageSystem _storageSystem;

        public FishStorage(FishFeederScreen screen)
        {
            _screen = screen;
            _storageSystem = ServiceCache<CloudStorageManager>.Get((GameEngine)screen.TaptitudeGame).GetStorageSystem(CloudStorageManager.FishFeederStorageName);
            // IsFirstLoad starts true and is cleared only in Load, so it stays true if Load never
            // runs.
            IsFirstLoad = true;
        }

        public void Load(XElement root)
        {
            IsFirstLoad = false;
            // SaveTime and NextFishIndex are required, because these explicit casts throw when the
            // attribute is missing. CurrentTank and MaxTanksUnlocked below are optional.
            _screen.SaveTime = (DateTime)root.Attribute("SaveTime");
            NextFishIndex = (int)root.Attribute("NextFishIndex");

            XAttribute currentTank = root.Attribute("CurrentTank");
            if (currentTank != null)
            {
                _screen.CurrentTankIndex = (int)currentTank;
            }

            XAttribute maxTanks = root.Attribute("MaxTanksUnlocked");
            if (maxTanks != null)
            {
                // Clamps the stored count to the range 1 to 2, so 0 becomes 1 and 5 becomes 2.
                _screen.MaxTanksUnlocked = Math.Max(1, Math.Min(2, (int)maxTanks));
            }


            foreach (XElement element in root.Descendants("Fish"))
            {
                // When Fish.Create returns null, the element is skipped without any error.
                Fish fish = Fish.Create(_screen, (string)element.Attribute("Type"));
                if (fish != null)
                {
                    fish.Load(element);
                    _screen.AddFish(fish);
                }
            }

            foreach (XElement element in root.Descendants("DeadFish"))
            {
                Fish fish = Fish.Create(_screen, (string)element.Attribute("Type"));
                if (fish != null)
                {
                    fish.Load(element);
                    _screen.AddDeadFish(fish);
                }
            }
        }

        public void Save(XElement root)
        {
            // Stamps the current UTC time onto the screen as well as the XML, so the screen's
            // SaveTime matches what was written.
            _screen.SaveTime = DateTime.UtcNow;
            root.SetAttributeValue("SaveTime", _screen.SaveTime);
            root.SetAttributeValue("NextFishIndex", NextFishIndex);
            root.SetAttributeValue("CurrentTank", _screen.CurrentTankIndex);
            root.SetAttributeValue("MaxTanksUnlocked", _screen.MaxTanksUnlocked);

            // Live fish from every tank are written as one flat list, and no tank attribute is
            // added here.
            foreach (var tank in _screen.Tanks)
            {
                foreach (var fish in tank.Fish)
                {
                    XElement fishElement = new XElement("Fish", new XAttribute("Type", Fish.GetFishType(fish)));
                    fish.Save(fishElement);
                    root.Add(fishElement);
                }
            }

            foreach (var deadFish in _screen.DeadFish)
            {
                XElement fishElement = new XElement("DeadFish", new XAttribute("Type", Fish.GetFishType(deadFish)));
                deadFish.Save(fishElement);
                root.Add(fishElement);
            }
        }

        /// <summary>
        /// Round-tripped through Load and Save but not changed in this class.
        /// </summary>
        public int NextFishIndex { get; set; }

        #region IDataContext implementation

        public bool IsDirty
        {
            get { return _storageSystem.IsDirty; }
            set { _storageSystem.IsDirty = value; }
        }

        public bool IsFirstLoad { get; set; }

        public void FlushAsync()
        {
            if (IsLoaded)   // don't overwrite if not loaded already
            {
                _storageSystem.FlushAsync(this);
            }
        }

        public void LoadAsync(Action continuation)
        {
            _storageSystem.LoadAsync(this,
                () =>
                {
                    // IsLoaded is set before the continuation runs, so the continuation can
                    // already flush.
                    IsLoaded = true;
                    continuation.Invoke();
                });
        }

        public void Update(GameEngineTime elapsed)
        {
            _storageSystem.Update(elapsed, this);
        }

        public bool IsLoaded { get; set; }
        #endregion
    }
}
