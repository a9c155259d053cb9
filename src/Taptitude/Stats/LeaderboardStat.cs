/*
 * Tracks one best score per level and leaderboard kind, saved as XML attributes under a name built
 * from both. SetValueIfBetter accepts a new value when it beats the stored one in the stat's
 * SortDirection, or when the last upload is old enough for its kind. It then reports the change to
 * the StatsService.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using MiveNix.Core;
using MiveNix.Util;

namespace Taptitude.Stats
{
	public class LeaderboardStat
	{
		public enum LeaderboardStatType
		{
			World, Weekly, Realtime
		}

		private StatsService _statsService;

		public static string GetStatSerializeName(string levelId, LeaderboardStatType type)
		{
			// World is the default name. For example, level "3" on the weekly board gives
			// "_lb_weekly_3".
			var serializeName = string.Format("_lb_{0}_{1}", "world", levelId);

			if (type == LeaderboardStatType.Weekly)
			{
				serializeName = string.Format("_lb_{0}_{1}", "weekly", levelId);
			}
			else if (type == LeaderboardStatType.Realtime)
			{
				serializeName = string.Format("_lb_{0}_{1}", "realtime", levelId);
			}
			
			return serializeName;
		}

		public LeaderboardStat(StatsService statsService, string levelId, LeaderboardStatType type)
		{
			_statsService = statsService;
			LevelId = levelId;
			Type = type;
			SerializeName = GetStatSerializeName(LevelId, Type);
		}

		public void ClearState()
		{
			// UploadedDate is kept.
			UploadedValue = 0;
			Value = 0;
		}

		public void Save(XElement elem)
		{
			elem.SetAttributeValue("Value", Value);
			elem.SetAttributeValue("UploadValue", UploadedValue);
			elem.SetAttributeValue("UploadDate", UploadedDate.ToString());
		}

		public void Load(XElement elem)
		{
			// Value is a required attribute. The upload attributes are optional and leave the
			// current values unchanged when absent.
			Value = Double.Parse(elem.Attribute("Value").Value, CultureInfo.InvariantCulture);

			var elemUploadedValue = elem.Attribute("UploadValue");
			if (elemUploadedValue != null)
				UploadedValue = Double.Parse(elemUploadedValue.Value, CultureInfo.InvariantCulture);

			var elemDate = elem.Attribute("UploadDate");
			if (elemDate != null)
				UploadedDate = DateTime.Parse(elemDate.Value);
		}

		public void SetValueIfBetter(double value)
		{
			var shouldUpdate = false;

			// Descending keeps the larger value. Ascending keeps the smaller value but treats 0 as
			// unset, so with Value 0 a new 12.3 is stored, while with Value 10 a new 12 is not.
			if (SortDirection == TalreRia.SortDirection.Descending && Value < value)
			{
				shouldUpdate = true;
			}
			else if (SortDirection == TalreRia.SortDirection.Ascending &&
				(Value > value || Value == 0 && value != 0))
			{
				shouldUpdate = true;
			}

			// A weekly value more than seven days past its upload, or a realtime one more than
			// five minutes past, is replaced by any new value, better or not.
			if (Type == LeaderboardStatType.Weekly && DateTime.UtcNow - UploadedDate > TimeSpan.FromDays(7))
			{
				shouldUpdate = true;
			}

			if (Type == LeaderboardStatType.Realtime && DateTime.UtcNow - UploadedDate > TimeSpan.FromMinutes(5))
			{
				shouldUpdate = true;
			}

			if (shouldUpdate)
			{
				Value = value;
				_statsService.OnStatStateChanged(this);
			}
		}

		public string SerializeName { get; private set; }

		public double UploadedValue { get; set; }

		public DateTime UploadedDate { get; set; }

		public double RawValue { get { return Value; } }

		public double Value { get; protected set; }

		public TalreRia.SortDirection SortDirection { get; set; }

		public LeaderboardStatType Type { get; private set; }

		public string LevelId {get;private set;}
	}
}
