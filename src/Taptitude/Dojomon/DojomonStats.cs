/*
 * Holds a dojomon's stat levels in a dictionary keyed by ValueType, and saves and loads them as
 * XML. It also provides static tables: per-type level sets, values computed from a level, training
 * costs per level, and description text. Both constructors seed exactly the eight types that
 * EnumValueTypes yields and skip None. GetComputedValues turns the stored levels into the final
 * numbers through GetComputedValue.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MiveNix.Util;
using Taptitude.Upgrades;

namespace Taptitude.Dojomon
{
    public class DojomonStats
    {
		public enum ValueType {
			None,
			Health,
			AP,
			Strength,
			Magic,
			Speed,
			Defense,
			Evasion,
			Accuracy,
		}
		
        /// <summary>
        /// This is the fixed order of the eight real stats, and None is left out. Seeding, copying
        /// and GetComputedValues all iterate this sequence.
        /// </summary>
        public static IEnumerable<ValueType> EnumValueTypes() {
            yield return ValueType.Health;
            yield return ValueType.AP;
            yield return ValueType.Strength;
            yield return ValueType.Magic;
            yield return ValueType.Speed;
            yield return ValueType.Defense;
            yield return ValueType.Evasion;
            yield return ValueType.Accuracy;
        }

        /// <summary>
        /// Save writes every key this dictionary holds, including any extra type that Load added.
        /// </summary>
        private Dictionary<ValueType, int> ValueLevels = new Dictionary<ValueType, int>();
 
        public DojomonManagerService DojomonManager { get; private set; }       
		
        /// <summary>
        /// Every stat starts at level 1.
        /// </summary>
        public DojomonStats() {
            foreach (ValueType type in EnumValueTypes()) {
                ValueLevels[type] = 1;
            }
        }
        /// <summary>
        /// This copies the eight enumerated levels and the manager reference. A type missing from
        /// baseStats makes the indexer throw KeyNotFoundException.
        /// </summary>
        public DojomonStats(DojomonStats baseStats) {
            DojomonManager = baseStats.DojomonManager;
            foreach (ValueType type in EnumValueTypes()) {
                ValueLevels[type] = baseStats.ValueLevels[type];
            }
        }
		
        /// <summary>
        /// Each entry becomes a Stat element whose Type attribute holds the enum name, which Load
        /// parses back without regard to case.
        /// </summary>
        public void Save(XElement element) {
			foreach (KeyValuePair<ValueType, int> pair in ValueLevels) {			   
			    XElement stat = new XElement("Stat");
			    stat.SetAttributeValue("Type", pair.Key);
			    stat.SetAttributeValue("Value", pair.Value);
			    element.Add(stat);			   
			}
		}
        /// <summary>
        /// Only the types present in the XML are overwritten, and all others keep their current
        /// level. An unknown Type name or a non-integer Value throws.
        /// </summary>
        public void Load(XElement element) {
			foreach(XElement stat in element.Elements("Stat")) {
                ValueType type = (ValueType)Enum.Parse(typeof(ValueType), stat.Attribute("Type").Value, true);
                int value = int.Parse(stat.Attribute("Value").Value);
                ValueLevels[type] = value;
            }
        }
	
        /// <summary>
        /// For AP and Health, any type other than Apprentice adds 1 to the level, and Paladin,
        /// Ninja, Warlock and Shadowmancer add 1 more. The level is then multiplied by 3 for AP or
        /// by 15 for Health. For example, Health level 2 gives 30 for an Apprentice, 45 for a
        /// Soldier and 60 for a Paladin. Every other stat, and None, returns the level unchanged.
        /// </summary>
        public static int GetComputedValue(DojomonStats.ValueType type, int curLevel, DojomonType dojomonType) {
            switch (type) {
			case ValueType.AP:
				if (dojomonType != DojomonType.Apprentice) curLevel++;
				if (dojomonType == DojomonType.Paladin || dojomonType == DojomonType.Ninja || dojomonType == DojomonType.Warlock || dojomonType == DojomonType.Shadowmancer) curLevel++;
				return curLevel * 3;
			case ValueType.Health:
				if (dojomonType != DojomonType.Apprentice) curLevel++;
				if (dojomonType == DojomonType.Paladin || dojomonType == DojomonType.Ninja || dojomonType == DojomonType.Warlock || dojomonType == DojomonType.Shadowmancer) curLevel++;
				return curLevel * 15;
			case ValueType.Strength:
				return curLevel;
			case ValueType.Magic:
				return curLevel;
			case ValueType.Defense:
				return curLevel;
			case ValueType.Evasion:
				return curLevel;
			case ValueType.Speed:
				return curLevel;
			case ValueType.Accuracy:
				return curLevel;
			}
			return curLevel;
        }
		
        /// <summary>
        /// This returns null for None or any type not listed.
        /// </summary>
        public static string[] GetDescription(ValueType type) {
            switch (type) {
			case ValueType.AP:
				return new string[] { "AP, or Action Points, are used to perform certain abilities." };
			case ValueType.Health:
				return new string[] { 
                    "Health is reduced when taking damage, and increased when being healed.", 
                    "When a Dojomon's health reaches 0 it will die and cannot be used until the end of the battle."
                };
			case ValueType.Defense:
				return new string[] { "Defense reduces damage taken from attacks and abilities." };
			case ValueType.Evasion:
				return new string[] { "Evasion reduces the chances of being hit." };
			case ValueType.Strength:
				return new string[] { "Strength increases the power of certain abilities." };
			case ValueType.Magic:
				return new string[] { "Magic increases the power of certain abilities." };
			case ValueType.Speed:
				return new string[] { "Speed determines the order of taking turns when battling." };
			case ValueType.Accuracy:
				return new string[] { "Accuracy increases the chances of hitting a target with abilities." };
			}
			return null;
        }

        /// <summary>
        /// This starts from all eight types at level 1 and overwrites them per type, so a type not
        /// covered by the switch gets all ones.
        /// </summary>
        public static DojomonStats GetMaxStats(DojomonType type) {
            var stats = new DojomonStats();
            switch (type) {
            // Apprentice is the only type with the same level, 2, in every stat.
            case DojomonType.Apprentice:
                stats.SetStatLevel(ValueType.AP, 2);
                stats.SetStatLevel(ValueType.Health, 2);
                stats.SetStatLevel(ValueType.Defense, 2);
                stats.SetStatLevel(ValueType.Evasion, 2);
                stats.SetStatLevel(ValueType.Strength, 2);
                stats.SetStatLevel(ValueType.Magic, 2);
                stats.SetStatLevel(ValueType.Speed, 2);
                stats.SetStatLevel(ValueType.Accuracy, 2);
                break;
            case DojomonType.Soldier:
                stats.SetStatLevel(ValueType.AP, 4);
                stats.SetStatLevel(ValueType.Health, 5);
                stats.SetStatLevel(ValueType.Strength, 5);
                stats.SetStatLevel(ValueType.Magic, 2);
                stats.SetStatLevel(ValueType.Defense, 5);
                stats.SetStatLevel(ValueType.Evasion, 2);
                stats.SetStatLevel(ValueType.Speed, 3);
                stats.SetStatLevel(ValueType.Accuracy, 3);
                break;
            case DojomonType.Acolyte:
                stats.SetStatLevel(ValueType.AP, 4);
                stats.SetStatLevel(ValueType.Health, 4);
                stats.SetStatLevel(ValueType.Strength, 2);
                stats.SetStatLevel(ValueType.Magic, 5);
                stats.SetStatLevel(ValueType.Defense, 3);
                stats.SetStatLevel(ValueType.Evasion, 4);
                stats.SetStatLevel(ValueType.Speed, 4);
                stats.SetStatLevel(ValueType.Accuracy, 3);
                break;
            case DojomonType.Rogue:
                stats.SetStatLevel(ValueType.AP, 4);
                stats.SetStatLevel(ValueType.Health, 3);
                stats.SetStatLevel(ValueType.Strength, 5);
                stats.SetStatLevel(ValueType.Magic, 2);
                stats.SetStatLevel(ValueType.Defense, 2);
                stats.SetStatLevel(ValueType.Evasion, 5);
                stats.SetStatLevel(ValueType.Speed, 5);
                stats.SetStatLevel(ValueType.Accuracy, 4);
                break;
            case DojomonType.Mage:
                stats.SetStatLevel(ValueType.AP, 5);
                stats.SetStatLevel(ValueType.Health, 3);
                stats.SetStatLevel(ValueType.Strength, 2);
                stats.SetStatLevel(ValueType.Magic, 5);
                stats.SetStatLevel(ValueType.Defense, 2);
                stats.SetStatLevel(ValueType.Evasion, 4);
                stats.SetStatLevel(ValueType.Speed, 4);
                stats.SetStatLevel(ValueType.Accuracy, 4);
                break;
            // Paladin, Ninja, Warlock and Shadowmancer also get the extra AP and Health bonus in
            // GetComputedValue.
            case DojomonType.Paladin:
                stats.SetStatLevel(ValueType.AP, 6);
                stats.SetStatLevel(ValueType.Health, 7);
                stats.SetStatLevel(ValueType.Strength, 7);
                stats.SetStatLevel(ValueType.Magic, 6);
                stats.SetStatLevel(ValueType.Defense, 5);
                stats.SetStatLevel(ValueType.Evasion, 4);
                stats.SetStatLevel(ValueType.Speed, 4);
                stats.SetStatLevel(ValueType.Accuracy, 4);
                break;
            case DojomonType.Ninja:
                stats.SetStatLevel(ValueType.AP, 6);
                stats.SetStatLevel(ValueType.Health, 6);
                stats.SetStatLevel(ValueType.Strength, 7);
                stats.SetStatLevel(ValueType.Magic, 3);
                stats.SetStatLevel(ValueType.Defense, 5);
                stats.SetStatLevel(ValueType.Evasion, 5);
                stats.SetStatLevel(ValueType.Speed, 6);
                stats.SetStatLevel(ValueType.Accuracy, 5);
                break;
            case DojomonType.Warlock:
                stats.SetStatLevel(ValueType.AP, 7);
                stats.SetStatLevel(ValueType.Health, 6);
                stats.SetStatLevel(ValueType.Strength, 4);
                stats.SetStatLevel(ValueType.Magic, 7);
                stats.SetStatLevel(ValueType.Defense, 4);
                stats.SetStatLevel(ValueType.Evasion, 5);
                stats.SetStatLevel(ValueType.Speed, 5);
                stats.SetStatLevel(ValueType.Accuracy, 5);
                break;
            case DojomonType.Shadowmancer:
                stats.SetStatLevel(ValueType.AP, 6);
                stats.SetStatLevel(ValueType.Health, 5);
                stats.SetStatLevel(ValueType.Strength, 6);
                stats.SetStatLevel(ValueType.Magic, 7);
                stats.SetStatLevel(ValueType.Defense, 4);
                stats.SetStatLevel(ValueType.Evasion, 5);
                stats.SetStatLevel(ValueType.Speed, 5);
                stats.SetStatLevel(ValueType.Accuracy, 5);
                break;
            }
            return stats;
        }

        /// <summary>
        /// The cost to reach a level scales with (level - 1), and the multipliers step up after
        /// level 5. Level 3 costs 5000 coins, 840 CP and 500 experience, while level 6 costs 25000
        /// coins, 3000 CP and 5000 experience. Level 1 costs nothing, and a level of 0 or below
        /// gives negative values.
        /// </summary>
        public static DojomonTrainingRequirement GetTrainingRequirement(ValueType type, int level, TaptitudeGame game) {
            var requirement = new StatTrainingRequirement(type, level);
            // Stat training has no ability prerequisites, and only coins are set on its resource
            // requirement.
            requirement.Prerequisites = new List<DojomonAbility>();
            requirement.ResourceRequirement = new ResourceRequirement(game);
            int coinMult = (level <= 5) ? 2500 : 5000;
            int timeMult = (level <= 5) ? 7 : 10;
            int expMult = (level <= 5) ? 250 : 1000;
            requirement.ResourceRequirement.Coins = (level - 1) * coinMult;
            // UpdateProgress adds one CP per whole second, so each level step takes 7 minutes up
            // to level 5 and 10 minutes after that.
            requirement.CPRequirement = (level - 1) * 60 * timeMult;            
            requirement.ExperienceRequirement = (level - 1) * expMult;            
            return requirement;
        }

        /// <summary>
        /// This throws KeyNotFoundException for None, or for any type not in the dictionary.
        /// </summary>
        public int GetStatLevel(ValueType type) {
            return ValueLevels[type];
        }
        public void SetStatLevel(ValueType type, int level) {
            ValueLevels[type] = level;
        }
        /// <summary>
        /// The result is a new dictionary for the eight enumerated types. It uses the dojomon type
        /// passed in and the levels stored in this instance.
        /// </summary>
        public Dictionary<ValueType, int> GetComputedValues(DojomonType type) {
            Dictionary<ValueType, int> toReturn = new Dictionary<ValueType, int>();
            foreach (var pair in EnumValueTypes()) {
                toReturn[pair] = GetComputedValue(pair, GetStatLevel(pair), type);
            }
            return toReturn;
        }
    }
}
