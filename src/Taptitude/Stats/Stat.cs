/*
 * Models a named stat whose value either accumulates or keeps its best, is saved to XML
 * attributes, and can be bought with coins or awarded outright. Each change notifies the owning
 * StatsService. Static converters turn values into display text. CompletionStat instead derives
 * its value as the ratio of two callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Store;
using Taptitude.Upgrades;
using TalreRia;

namespace Taptitude.Stats
{
	public class Stat
	{
		private StatsService _statsService;

		/// <summary>
		/// Truncates toward zero before formatting with group separators, so 1234.9 shows as 1,234
		/// in a culture that uses commas.
		/// </summary>
		public static Func<double, String> CountConverter =
			(double s) =>
			{
				return String.Format("{0:n0}", (long) s);
			};

		/// <summary>
		/// Reads milliseconds and shows the largest units only. 90,061,000 ms is 1d 1h 1m 1s and
		/// prints "1d 1h 1m", while 65,000 ms prints "1m 5s".
		/// </summary>
		public static Func<double, String> TimeConverter =
			(double s) =>
			{
				var time = TimeSpan.FromMilliseconds(s);
				if (time.TotalDays >= 1)
					return String.Format("{0:0}d {1:0}h {2:0}m",
						Math.Floor(time.TotalDays), time.Hours, time.Minutes);
				if (time.TotalHours >= 1)
					return String.Format("{0:0}h {1:0}m {2:0}s",
						Math.Floor(time.TotalHours), time.Minutes, time.Seconds);

				return String.Format("{0:0}m {1:0}s",
					Math.Floor(time.TotalMinutes), time.Seconds);
			};

		public static Func<double, String> HideDeltaConverter =
			(double delta) =>
			{
				return String.Empty;
			};

		/// <summary>
		/// Reads a rate per second and shows its period, so 0.01 prints "1m 40s". Zero or negative
		/// rates print "N/A" instead of being divided.
		/// </summary>
		public static Func<double, String> InverseSecondsConverter =
			(double invs) =>
			{
				if (invs <= 0)
				{
					return "N/A";
				}
				var time = TimeSpan.FromSeconds(1.0/invs);
				if (time.TotalDays >= 1)
					return String.Format("{0:0}d {1:0}h {2:0}m",
						Math.Floor(time.TotalDays), time.Hours, time.Minutes);
				if (time.TotalHours >= 1)
					return String.Format("{0:0}h {1:0}m {2:0}s",
						Math.Floor(time.TotalHours), time.Minutes, time.Seconds);

				return String.Format("{0:0}m {1:0}s",
					Math.Floor(time.TotalMinutes), time.Seconds);
			};

		public Stat(StatsService statsService, string displayName, string serializeName)
		{
			_statsService = statsService;
			DisplayName = displayName;
			SerializeName = serializeName;
			// Values show as counts unless a caller sets another converter.
			ValueToTextConverter = CountConverter;
		}

		public void ClearState()
		{
			// Only the purchase flag and the values are reset; names, costs and converters stay.
			IsPurchased = false;
			UploadedValue = 0;
			Value = 0;
		}

		public void Save(XElement elem)
		{
			elem.SetAttributeValue("DisplayName", DisplayName);
			elem.SetAttributeValue("Value", Value);
			elem.SetAttributeValue("IsPurchased", IsPurchased);
			elem.SetAttributeValue("UploadValue", UploadedValue);
		}

		public void Load(XElement elem)
		{
			DisplayName = elem.Attribute("DisplayName").Value;
			// DisplayName, IsPurchased and Value are required attributes. UploadValue is optional
			// and keeps the current value when missing.
			IsPurchased = Boolean.Parse(elem.Attribute("IsPurchased").Value);

			Value = Double.Parse(elem.Attribute("Value").Value, CultureInfo.InvariantCulture);
			
			var elemUploadedValue = elem.Attribute("UploadValue");
			if (elemUploadedValue != null)
				UploadedValue = Double.Parse(elemUploadedValue.Value, CultureInfo.InvariantCulture);
		}

		public void AddValue(Double value)
		{
			// Notifies on every call, even for a zero amount.
			Value += value;
			_statsService.OnStatStateChanged(this);
		}

		public void SetValueIfBetter(Double value)
		{
			// Only a strictly larger value is kept.
			if (value > Value)
			{
				Value = value;
				_statsService.OnStatStateChanged(this);
			}
		}

		public bool TryPurchase()
		{
			var purchased = false;
			if (!IsPurchased)
			{
				var upgradeInventoryService =
					ServiceCache<UpgradeInventoryService>.Get(_statsService.TaptitudeGame);
				// A Cost of zero or less can never be bought here, although Award marks any stat
				// purchased.
				if (upgradeInventoryService.GetCoinCount() >= Cost && Cost > 0)
				{
					purchased = true;

					upgradeInventoryService.RemoveCoins(Cost);
					Award();
				}
			}

			return purchased;
		}

		/// <summary>
		/// Marks the stat purchased without any coin check.
		/// </summary>
		public void Award()
		{
			IsPurchased = true;
			_statsService.OnStatStateChanged(this);
		}

		/// <summary>The cost of the cheapest stats; dearer ones are priced in multiples of it.</summary>
		public const int EASY_COST = 5000;

		public int Cost { get; set; }

		public long CreditCost
		{
			get
			{
				var storeService = ServiceCache<StoreService>.Get(_statsService.Game);
				// The stat costs no credits while the store is disabled; otherwise the store
				// converts the coin Cost.
				if (storeService.Enabled)
				{
					return storeService.ExchangeCoinsForCredits(Cost);
				}
				return 0;
			}
		}

		public string[] Description { get; set; }

		/// <summary>
		/// Defaults to the value converter. CompletionStat swaps in one that reads a raw count.
		/// </summary>
		public virtual Func<double, String> UploadedValueToTextConverter
		{ get { return ValueToTextConverter; } }

		public Func<double, String> ValueToTextConverter { get; set; }

		public Func<double, String> DeltaValueToTextConverter { get; set; }

		public double BronzeValue { get; set; }

		public double SilverValue { get; set; }

		public double GoldValue { get; set; }

		public string DisplayName { get; protected set; }

		public string SerializeName { get; protected set; }

		public bool IsPurchased { get; protected set; }

		public double UploadedValue { get; set; }

		public virtual double RawValue { get { return Value; } }

		public virtual double Value { get; protected set; }

		public List<String> VisibleLevels { get; set; }

		internal List<RedeemAsset> GetAsset(int quantity)
		{
			var assets = new List<RedeemAsset>();
			// Builds one asset named by SerializeName with the requested quantity.
			assets.Add(new RedeemAsset { Name = SerializeName, Quantity = quantity });
			return assets;
		}
	}

	public class CompletionStat : Stat
	{
		private Func<double> CurrentValue;

		private Func<double> TotalValue;

		public CompletionStat(
			StatsService statsService,
			string displayName, string serializeName, 
			Func<double> currentValue, Func<double> totalValue)
			: base(statsService, displayName, serializeName)
		{
			CurrentValue = currentValue;
			TotalValue = totalValue;

			ValueToTextConverter =
				(double s) =>
				{
					// Shows the ratio together with a count. Current 3 of total 8 gives 0.375,
					// printed as "37.5%  (3/8)".
					var totalDouble = TotalValue();
					return string.Format("{0:0.0%}", s) + "  (" +
					(Math.Round(s * totalDouble)) + "/" + CountConverter(totalDouble) + ")";
				};
		}

		public override double RawValue { get { return CurrentValue(); } }

		public override double Value
		{
			get
			{
				// Computed from the two callbacks on each read rather than stored.
				return CurrentValue() / TotalValue();
			}
		}

		public override Func<double, String> UploadedValueToTextConverter
		{
			get
			{
				return (double s) =>
				{
					double totalDouble = TotalValue();
					// Treats its input as a raw count, like RawValue. An input of 3 with total 8
					// prints "37.5%  (3/8)".
					return string.Format("{0:0.0%}", s / totalDouble) + "  (" +
					((long)s) + "/" + CountConverter(totalDouble) + ")";
				};
			}
		}
	}
}
