using System;
using System.Collections.Generic;

namespace Taptitude.Descriptors
{
    public class VolumeDescriptor
    {
        public VolumeDescriptor(string id, string name)
        {
            // Levels starts empty rather than null, so callers can add or iterate without a null
            // check; only the list reference is fixed, its contents stay mutable.
            ID = id;
            Name = name;
            Levels = new List<LevelDescriptor>();
        }

        /// <summary>
        /// List of the levels in this volume
        /// </summary>
        public List<LevelDescriptor> Levels { get; private set; }

        /// <summary>
        /// Name of the level volume
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// ID of level volume
        /// </summary>
        public String ID { get; private set; }

        /// <summary>
        /// The minimum amount of stars required in total to unlock the next volume
        /// </summary>
        public int StarRequirement { get; set; }
    }
}
