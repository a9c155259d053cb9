/*
 * Holds six named hero abilities, each with display text, an icon path and an integer value, and
 * saves only the values to XML. The constructor gives every ability the same starting value. Save
 * writes one child element per ability, named by its key. Load reads those children back and
 * matches them by element name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Taptitude.Screens.Games.HurdleHero
{
	public class HurdleHeroAbilities {
		/// <summary>
		/// Each key equals the ability's Name, so Save's element names and GetAbility's lookups use
		/// the same strings, such as "Luck".
		/// </summary>
		Dictionary<string, HurdleHeroAbility> _values = new Dictionary<string, HurdleHeroAbility>();
		public int MaxAbilityValue = 100;

		public HurdleHeroAbilities(int startingValue) {
			_values.Add("Speed", new HurdleHeroAbility() { Name = "Speed", Description = new string[] { "Determines how fast your hero runs." }, IconPath = "Icons\\HurdleHero\\Speed", Value = startingValue });
			_values.Add("Jump", new HurdleHeroAbility() { Name = "Jump", Description = new string[] { "Determines how high your hero can jump." }, IconPath = "Icons\\HurdleHero\\Jump", Value = startingValue });
			// Constitution and Intelligence are the two abilities given a second description for
			// the tap-and-field variant. The other four leave DescriptionTapAndField null.
			_values.Add("Constitution", new HurdleHeroAbility() { Name = "Constitution", Description = new string[] { "Determines how quickly your hero can regenerate health." }, DescriptionTapAndField = new string[] { "Determines how strong your hero is, allowing for farther throws.", "It also determines how quickly the jump power meter depletes for Triple Jump." }, IconPath = "Icons\\HurdleHero\\Constitution", Value = startingValue });
			_values.Add("Endurance", new HurdleHeroAbility() { Name = "Endurance", Description = new string[] { "Determines how quickly your hero can regenerate stamina." }, IconPath = "Icons\\HurdleHero\\Endurance", Value = startingValue });
			_values.Add("Intelligence", new HurdleHeroAbility() { Name = "Intelligence", Description = new string[] { "Determines how quickly your hero can regenerate magic." }, DescriptionTapAndField = new string[] { "Improves aiming and timing of throws." }, IconPath = "Icons\\HurdleHero\\Intelligence", Value = startingValue });
			_values.Add("Luck", new HurdleHeroAbility() { Name = "Luck", Description = new string[] { "Determines the rate of loot appearing on the track." }, IconPath = "Icons\\HurdleHero\\Luck", Value = startingValue });
		}

		public void Save(XElement root) {
			foreach (var kvp in _values) {
				var child = new XElement(kvp.Key);
				child.SetAttributeValue("Value", kvp.Value.Value);
				root.Add(child);
			}
		}

		public void Load(XElement root) {
			// Unknown element names are skipped, and abilities missing from the XML keep their
			// current values. A matching element with no Value attribute, or with text that is not
			// an integer, makes the call throw.
			foreach (var element in root.Elements()) {
				if (_values.ContainsKey(element.Name.ToString())) {
					_values[element.Name.ToString()].Value = Int32.Parse(element.Attribute("Value").Value);
				}
			}
		}

		public IEnumerable<HurdleHeroAbility> Values {
			get {
				return _values.Values;
			}
		}
		/// <summary>
		/// Throws KeyNotFoundException for a name that is not one of the six keys.
		/// </summary>
		public HurdleHeroAbility GetAbility(string ability) {
			return _values[ability];
		}
	}

	public class HurdleHeroAbility {
		public string Name { get; set; }
		public string[] Description { get; set; }
		public string[] DescriptionTapAndField { get; set; }
		public string IconPath { get; set; }
		public int Value { get; set; }
	}
}
