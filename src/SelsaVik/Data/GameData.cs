/*
 * Holds the saved player statistics and one LevelData per visited floor, and converts them to and
 * from XML. Write puts a Version attribute, a Player element and a Dungeon element with Level
 * children on the given root. Read accepts only a root whose Version matches, keeps current values
 * for missing player attributes, and rebuilds the level list from the Level children in document
 * order.
 */
using SelsaVik;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace SelsaVik.Data
{
	public class GameData
	{
		/// <summary>
		/// Read compares this exact string with the saved Version attribute, so a save carrying any
		/// other value is ignored whole.
		/// </summary>
		private const string version = "b10";

		public int Level = 1;
		public int Experience = 0;
		/// <summary>
		/// Stored as fractions of the maximum rather than points; 1 means full.
		/// </summary>
		public float HP = 1, SP = 1;
		public int Depth = 0;
		public int Rank = 0;
		public int UpgradesGranted = 0;

		public bool ShouldUpdateLevels = true;

		public List<LevelData> levels = new List<LevelData>();

		public GameData()
		{

		}

		public void Write(XElement root)
		{
			// format
			root.SetAttributeValue("Version", version);

			// player
			XElement player = new XElement("Player");
			player.SetAttributeValue("Level", Level);
			player.SetAttributeValue("Experience", Experience);
			player.SetAttributeValue("HP", HP);
			player.SetAttributeValue("SP", SP);
			player.SetAttributeValue("Depth", Depth);
			player.SetAttributeValue("Rank", Rank);
			player.SetAttributeValue("UpgradesGranted", UpgradesGranted);
			root.Add(player);

			// dungeon
			XElement dungeon = new XElement("Dungeon");
			dungeon.SetAttributeValue("Depth", levels.Count);
			for (int i = 0; i < levels.Count; i++)
			{
				XElement level = new XElement("Level");
				levels[i].Write(level);
				dungeon.Add(level);
			}

			root.Add(dungeon);
		}

		public void Read(XElement root)
		{
			if (root.Attribute("Version") == null || !version.Equals(root.Attribute("Version").Value))
			{
				// Returning here leaves every field, including levels, as it was before the call.
				return;
			}

			// player statistics
			XElement player = root.Element("Player");
			if (player.Attribute("Level") != null)
			{
				Level = int.Parse(player.Attribute("Level").Value);
			}

			if (player.Attribute("Experience") != null)
			{
				Experience = int.Parse(player.Attribute("Experience").Value);
			}

			if (player.Attribute("HP") != null)
			{
				// Invariant culture matches the decimal format XAttribute uses when writing
				// floats, so reading does not depend on the device locale.
				HP = float.Parse(player.Attribute("HP").Value, CultureInfo.InvariantCulture);
			}

			if (player.Attribute("SP") != null)
			{
				SP = float.Parse(player.Attribute("SP").Value, CultureInfo.InvariantCulture);
			}

			if (player.Attribute("Depth") != null)
			{
				Depth = int.Parse(player.Attribute("Depth").Value);
			}

			if (player.Attribute("Rank") != null)
			{
				Rank = int.Parse(player.Attribute("Rank").Value);
			}

			if (player.Attribute("UpgradesGranted") != null)
			{
				UpgradesGranted = int.Parse(player.Attribute("UpgradesGranted").Value);
			}

			// dungeon status
			XElement dungeon = root.Element("Dungeon");
			int depth = int.Parse(dungeon.Attribute("Depth").Value);
			// The saved Depth only sets the list's capacity; its real length comes from how many
			// Level children follow.
			levels = new List<LevelData>(depth);

			if (dungeon != null)
			{
				foreach (XElement level in dungeon.Elements("Level"))
				{
					LevelData data = new LevelData();
					data.Read(level);
					levels.Add(data);
				}
			}
		}
	}
}
