/*
 * Keeps the particle shooter's saved progress: bits, ships created, furthest sector, squadron and
 * reserve ship designs, and recent enemy seeds. It converts that progress to and from one XML
 * element for a cloud storage system that the constructor fetches. LoadAsync hands this object to
 * that storage. If the load callback fires and Load never ran, initialize adds a default ship
 * instead. Save writes the same attributes and child elements that Load reads. FlushStorage does
 * nothing until loading has finished, and Update forwards each frame to the storage system.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Taptitude.Storage;
using System.Xml.Linq;
using XNAEngine.PixelArt;
using Microsoft.Xna.Framework.Input;
using MiveNix.Core;
using MiveNix.Util;

namespace Taptitude.Screens.Games.ParticleShooter
{
    /// <summary>
    /// A storage class that persists the player's ship and score data
    /// </summary>
    public class ParticleShooterStorage : IDataContext
    {
        /// <summary>
        /// Save writes this into the Version attribute, and Load treats any root that has a Version
        /// attribute as the newer format.
        /// </summary>
        private const int version = 2;   
        
        public long Bits;
		public long ShipsCreated;

		public int ReserveSlots;
		/// <summary>
		/// Keyed by slot index; Save writes every entry with its key as the Slot attribute,
		/// whatever ReserveSlots holds.
		/// </summary>
		public Dictionary<int, DesignData> Ships = new Dictionary<int, DesignData>();

		/// <summary>
		/// Twenty is only the starting capacity; nothing here limits how many seeds the list holds.
		/// </summary>
		public List<SpaceshipSeed> RecentEnemies = new List<SpaceshipSeed>(20);

		public int SquadronSlots;
		public bool SquadronDeployed = true;
        /// <summary>
        /// Keyed by slot, but Save writes only keys 0 to SquadronSlots-1, so with SquadronSlots 2
        /// and keys 0 and 3, only slot 0 survives a save.
        /// </summary>
        public Dictionary<int, DesignData> Squad = new Dictionary<int, DesignData>();

        /// <summary>
        /// When loaded XML lacks the Alive or Assimilation-Rate attribute, the defaults here
        /// (alive, 0.5) are kept.
        /// </summary>
        public class DesignData
        {
            public SpaceshipSeed Seed;
            public string Name;
            public bool Alive = true;
            public float AssimilationRate = 0.50f;
            public int WeaponStrength;
            public int ShieldStrength;
            public int EnergyRegen;
            public int ShieldRegen;
            
            public int AbsorbStrength;
            public int AbsorbRadius;
        }

        public int MaxSector;               

        /// <summary>
        /// Load sets this before it reads anything, and the LoadAsync callback checks it so
        /// defaults are not added on top of loaded data.
        /// </summary>
        private bool dataLoaded = false;

        public ParticleShooterStorage(ParticleShooterScreen screen)
        {
            this.screen = screen;
            
            // The storage system is looked up per game from the service cache, by the particle
            // shooter's storage name.
            _storage = ServiceCache<CloudStorageManager>.Get(screen.TaptitudeGame).GetStorageSystem(CloudStorageManager.ParticleShooterStorageName);
        }        

        public void LoadAsync(Action continuation)
        {
            _storage.LoadAsync(this, () => {
                // IsLoaded is set before the continuation runs, so FlushStorage already works
                // inside the continuation.
                this.IsLoaded = true;
                if (dataLoaded == false) // Protect against cloud loading after data here.
                {
                    // With nothing loaded, initialize supplies a starting ship and marks the data
                    // dirty so it gets written out.
                    initialize();
                }
                continuation();
            });
        }         

        public void FlushStorage()
        {
            // Until the LoadAsync callback has run, flushing is ignored, so nothing is written
            // before the stored data has been read.
            if (this.IsLoaded)
            {
                _storage.FlushAsync(this);
            }
        }

        public bool IsDirty
        {
            // The dirty flag lives on the storage system, not on this object.
            get { return _storage.IsDirty; }
            set { _storage.IsDirty = value; }
        }

        public bool IsLoaded
        {
            get;
            private set;
        }

        public void Update(GameEngineTime time)
        {
            _storage.Update(time, this);
        }

        private void SaveDesign(XElement elem, DesignData data)
        {
            // Only Color, Shape and Style of the seed are written; Load assigns the seed's Class
            // from where the ship is stored.
            elem.SetAttributeValue("Color", data.Seed.Color);
            elem.SetAttributeValue("Shape", data.Seed.Shape);
            elem.SetAttributeValue("Style", data.Seed.Style);

            elem.SetAttributeValue("Alive", data.Alive);
            elem.SetAttributeValue("Assimilation-Rate", data.AssimilationRate);

            elem.SetAttributeValue("Weapon-Strength", data.WeaponStrength);
            elem.SetAttributeValue("Shield-Strength", data.ShieldStrength);
            elem.SetAttributeValue("Energy-Regen", data.EnergyRegen);
            elem.SetAttributeValue("Shield-Regen", data.ShieldRegen);

            elem.SetAttributeValue("Absorb-Strength", data.AbsorbStrength);
            elem.SetAttributeValue("Absorb-Radius", data.AbsorbRadius);

            // Name is left out when it is null, and LoadDesign leaves Name null when the attribute
            // is absent, so null comes back as null.
            if (data.Name != null)
                elem.SetAttributeValue("Name", data.Name);
        }

        /// <summary>
        /// Color, Shape and Style must be present, because reading Value from a missing attribute
        /// throws. Every other attribute is optional and keeps its DesignData default.
        /// </summary>
        private DesignData LoadDesign(XElement elem)
        {
            DesignData data = new DesignData();
            
            data.Seed = new SpaceshipSeed();

            // Required attributes
            data.Seed.Color = uint.Parse(elem.Attribute("Color").Value);
            data.Seed.Shape = uint.Parse(elem.Attribute("Shape").Value);
            data.Seed.Style = elem.Attribute("Style").Value;

            // Optional attributes with old ships appearing alive by default.
			XAttribute aliveAttr = elem.Attribute("Alive");
			if (aliveAttr != null) data.Alive = bool.Parse(aliveAttr.Value);

			XAttribute assimilationRateAttr = elem.Attribute("Assimilation-Rate");
			// Parsed with the invariant culture to match XAttribute's own formatting, so 0.5 reads
			// back as 0.5 even where the decimal separator is a comma.
			if (assimilationRateAttr != null) data.AssimilationRate = float.Parse(assimilationRateAttr.Value, CultureInfo.InvariantCulture);

			XAttribute wepAttr = elem.Attribute("Weapon-Strength");
			if (wepAttr != null) data.WeaponStrength = int.Parse(wepAttr.Value);

			XAttribute shieldAttr = elem.Attribute("Shield-Strength");
			if (shieldAttr != null) data.ShieldStrength = int.Parse(shieldAttr.Value);

			XAttribute energyAttr = elem.Attribute("Energy-Regen");
			if (energyAttr != null) data.EnergyRegen = int.Parse(energyAttr.Value);

			XAttribute shieldRegAttr = elem.Attribute("Shield-Regen");
			if (shieldRegAttr != null) data.ShieldRegen = int.Parse(shieldRegAttr.Value);

			XAttribute agrAttr = elem.Attribute("Absorb-Strength");
			if (agrAttr != null) data.AbsorbStrength = int.Parse(agrAttr.Value);

			XAttribute aradAttr = elem.Attribute("Absorb-Radius");
			if (aradAttr != null) data.AbsorbRadius = int.Parse(aradAttr.Value);

            XAttribute nameAttr = elem.Attribute("Name");
            if (nameAttr != null) data.Name = nameAttr.Value;

            return data;
        }

        /// <summary>
        /// Root attributes go first, then the Squadron, Ships and Enemies child elements, the
        /// layout Load reads back.
        /// </summary>
        public void Save(XElement root)
        {
            root.SetAttributeValue("BitsCollected", Bits);
            root.SetAttributeValue("Ships-Created", ShipsCreated);
            root.SetAttributeValue("Version", version);

            root.SetAttributeValue("Max-Sector", MaxSector);

			XElement squadElem = new XElement("Squadron");
			root.Add(squadElem);
			squadElem.SetAttributeValue("Slots", SquadronSlots);
			squadElem.SetAttributeValue("Deployed", SquadronDeployed);
			// The loop walks slot numbers rather than dictionary keys, which leaves out empty
			// slots and any key outside the slot count.
			for (int i = 0; i < SquadronSlots; i++)
			{
				if (Squad.ContainsKey(i))
				{
					DesignData data = Squad[i];
					XElement shipElem = new XElement("Ship");
					squadElem.Add(shipElem);
					shipElem.SetAttributeValue("Slot", i);
					SaveDesign(shipElem, data);
				}
			}

			XElement shipsElem = new XElement("Ships");
			root.Add(shipsElem);
			shipsElem.SetAttributeValue("Slots", ReserveSlots);
			foreach (int key in Ships.Keys)
			{
				DesignData data = Ships[key];
				XElement shipElem = new XElement("Ship");
				shipElem.SetAttributeValue("Slot", key);
                SaveDesign(shipElem, data);
				shipsElem.Add(shipElem);
			}

			{
				XElement enemiesElem = new XElement("Enemies");
				root.Add(enemiesElem);

				// Enemy seeds are written without their Class; Load marks each restored enemy as
				// Normal.
				for (int i = 0; i < RecentEnemies.Count; i++)
				{
					SpaceshipSeed seed = RecentEnemies[i];
					XElement eElem = new XElement("Enemy");
					enemiesElem.Add(eElem);
					eElem.SetAttributeValue("Color", seed.Color);
					eElem.SetAttributeValue("Shape", seed.Shape);
					eElem.SetAttributeValue("Style", seed.Style);
				}
			}
        }

        /// <summary>
        /// A root without a Version attribute gets the same defaults as a first run. With a
        /// version, the scalar attributes are optional. A Squadron or Ships element that is present
        /// must carry Slots, and each Ship in it must carry Slot.
        /// </summary>
        public void Load(XElement root)
        {
			this.dataLoaded = true;
			
			if (root.Attribute("Version") != null)
            {
                int _version = int.Parse(root.Attribute("Version").Value);

                XAttribute attr = root.Attribute("BitsCollected");
				if (attr != null) Bits = long.Parse(attr.Value);

				attr = root.Attribute("Ships-Created");
				if (attr != null) ShipsCreated = long.Parse(attr.Value);
	
				attr = root.Attribute("Max-Sector");
				if (attr != null) MaxSector = int.Parse(attr.Value);

				XElement squadElem = root.Element("Squadron");
				if (squadElem != null)
				{
					SquadronSlots = int.Parse(squadElem.Attribute("Slots").Value);
					
					attr = squadElem.Attribute("Deployed");
					if (attr != null) SquadronDeployed = bool.Parse(attr.Value);

					foreach (XElement elem in squadElem.Elements("Ship"))
					{
						int slot = int.Parse(elem.Attribute("Slot").Value);
						DesignData data = LoadDesign(elem);
                        // Squad ships are always restored as Mini class, whatever they were when
                        // saved.
                        data.Seed.Class = SpaceshipSeed.SeedClass.Mini; 
						// Dictionary.Add throws if two Ship elements share a slot, and so does the
						// Add into Ships below.
						Squad.Add(slot, data);
					}
				}

				XElement shipsElem = root.Element("Ships");
				if (shipsElem != null)
				{
					ReserveSlots = int.Parse(shipsElem.Attribute("Slots").Value);
					foreach (XElement elem in shipsElem.Elements("Ship"))
					{
						int slot = int.Parse(elem.Attribute("Slot").Value);
						DesignData data = LoadDesign(elem);
                        Ships.Add(slot, data);
					}
				}
				else // We have to assume v0, where there were no reserve ships and a basic ship.
				{
					// This builds the same default ship as initialize, but leaves Bits unchanged
					// and does not mark the data dirty.
					DesignData data = new DesignData();
                    data.Seed = new SpaceshipSeed();
					data.Name = "Ship #1";
                    SpaceshipSeedHelper.RandomizeSeed(data.Seed);
					Ships.Add(0, data);
				}
                {
                    XElement enemiesElem = root.Element("Enemies");
                    if (enemiesElem != null)
                    {
                        foreach (XElement elem in enemiesElem.Elements("Enemy"))
                        {
                            SpaceshipSeed seed = new SpaceshipSeed();
                            seed.Color = uint.Parse(elem.Attribute("Color").Value);
                            seed.Shape = uint.Parse(elem.Attribute("Shape").Value);
                            seed.Style = elem.Attribute("Style").Value;
                            seed.Class = SpaceshipSeed.SeedClass.Normal;
                            RecentEnemies.Add(seed);
                        }
                    }
                }
            }
            else
            {
				// We have to assume v0...
                initialize();
            }
        }

        /// <summary>
        /// Adds the starting ship at slot 0, resets Bits and sets IsDirty. Ships.Add throws if slot
        /// 0 is already filled.
        /// </summary>
        private void initialize()
        {
            DesignData data = new DesignData();
            data.Seed = new SpaceshipSeed();
            data.Name = "Ship #1";
            SpaceshipSeedHelper.RandomizeSeed(data.Seed);
            Ships.Add(0, data);

            Bits = 0;           
            IsDirty = true;
        }

        private ParticleShooterScreen screen;
        private StorageSystem _storage;
        private float _secondsSinceFlush = 0;
        private const float c_secondsWhileDirtyBeforeFlush = 5.0f;
        private bool _writing = false;     
    }
}
