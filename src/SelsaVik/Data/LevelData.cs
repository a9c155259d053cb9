/*
 * Stores one dungeon floor's seed, key, map, cleared flag and down-exit tile, plus door, enemy and
 * chest states, as XML attributes and child elements. Read parses every attribute Write produces
 * without null checks and appends to the existing lists, so it expects a freshly constructed
 * object.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace SelsaVik.Data
{
	public class LevelData
	{
		public int Seed;

		public bool HasKey, HasMap;
		public bool Cleared;
		public int DownX, DownY;
		
		public bool ShouldSave = true;
		/// <summary>
		/// Each list is written as one child element per entry, in list order, so a reader can only
		/// pair entries with objects by position.
		/// </summary>
		public List<bool> Doors = new List<bool>();
		public List<bool> Enemies = new List<bool>();
		public List<bool> Chests = new List<bool>();

		public LevelData()
		{
		}

		public void Write(XElement root)
		{
			root.SetAttributeValue("Seed", Seed);

			root.SetAttributeValue("HasKey", HasKey);
			root.SetAttributeValue("HasMap", HasMap);
			root.SetAttributeValue("Cleared", Cleared);
			root.SetAttributeValue("DownX", DownX);
			root.SetAttributeValue("DownY", DownY);

			foreach (bool door in Doors)
			{
				XElement node = new XElement("Door");
				node.SetAttributeValue("Open", door);
				root.Add(node);
			}

			foreach (bool enemy in Enemies)
			{
				XElement node = new XElement("Enemy");
				node.SetAttributeValue("Alive", enemy);
				root.Add(node);
			}

			foreach (bool chest in Chests)
			{
				XElement node = new XElement("Chest");
				node.SetAttributeValue("Open", chest);
				root.Add(node);
			}
		}

		public void Read(XElement root)
		{
			// A missing attribute makes this throw, since no value is checked before parsing.
			Seed = int.Parse(root.Attribute("Seed").Value);

			HasKey = bool.Parse(root.Attribute("HasKey").Value);
			HasMap = bool.Parse(root.Attribute("HasMap").Value);
			Cleared = bool.Parse(root.Attribute("Cleared").Value);
			DownX = int.Parse(root.Attribute("DownX").Value);
			DownY = int.Parse(root.Attribute("DownY").Value);

			foreach (XElement node in root.Elements("Door"))
			{
				Doors.Add(bool.Parse(node.Attribute("Open").Value));
			}

			foreach (XElement node in root.Elements("Enemy"))
			{
				Enemies.Add(bool.Parse(node.Attribute("Alive").Value));
			}

			foreach (XElement node in root.Elements("Chest"))
			{
				Chests.Add(bool.Parse(node.Attribute("Open").Value));
			}
		}
	}
}
