/*
 * Registers the shooter's purchasable upgrades by appending Upgrade objects, each keyed by one of
 * the string constants, to a list the caller supplies and binding them to the inventory service.
 * The entries fall into three categories. Head and Body entries are marked IsRadioToggle, and each
 * of those groups opens with a zero-cost default. The three PowerUp entries do not set that flag.
 * Every entry is limited to the "shooter" level.
 */
using System.Collections.Generic;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Upgrades;

namespace Taptitude.Screens.Shooter
{
	/// <summary>
	/// Class for Shooter Screen-specific upgrades
	/// </summary>
	public class ShooterUpgrades
	{
		/// <summary>
		/// Keys under which each upgrade is registered; the string value is what ties an Upgrade
		/// entry to any code that queries it, so changing one breaks those lookups.
		/// </summary>
		public const string SpeedUpgrade = "ShooterSpeed";
		public const string LifeUpgrade = "ShooterLife";
		public const string BodyUpgrade = "ShooterBody";
		public const string HeadUpgrade = "ShooterHead";
		public const string AccuracyUpgrade = "ShooterAccuracy";
		public const string HeadHealthUpgrade = "ShooterHeadHealth";
		public const string DamageUpgrade = "ShooterDamage";
		public const string HealthUpgrade = "ShooterHealth";
		public const string ShieldUpgrade = "ShooterShield";
		public const string MagnetUpgrade = "ShooterMagnet";

		/// <summary>
		/// Adds ten entries and never clears the list, so calling it twice on the same list adds
		/// every upgrade twice.
		/// </summary>
		public static void InitUpgrades(List<Upgrade> _upgrades, UpgradeInventoryService service)
		{
			// Head group: the default costs nothing, and the three head upgrades after it cost
			// 100000, 500000 and 1000000 in turn.
			_upgrades.Add(new Upgrade(service, "Default Brain", HeadUpgrade)
						{
							Category = "Head",
							SubpageCategory="Head",
							IsRadioToggle = true,
							Description = new string[] {"This is the default cyborg brain."},
							Cost = 0,
							IconPath = @"Icons\Upgrades\Shooter\brain",
							VisibleLevels = new string[] { "shooter" }
						});
			
			_upgrades.Add(new Upgrade(service, "Radio Antenna", AccuracyUpgrade)
						{
							Category = "Head",
							SubpageCategory="Head",
							IsRadioToggle = true,
							Description = new string[] {"Upgrade your Cyborg's head to improve its sensing capability."},
							Cost = 100000,
							IconPath = @"Icons\Upgrades\Shooter\antenna",
							VisibleLevels = new string[] { "shooter" }
						});
			
			_upgrades.Add(new Upgrade(service, "Armored Helmet", HeadHealthUpgrade)
						{
							Category = "Head",
							SubpageCategory="Head",
							IsRadioToggle = true,
							Description = new string[] {"Upgrade your Cyborg's head to improve its durability. Includes improved sensors from Radio Antenna."},
							Cost = 500000,
							IconPath = @"Icons\Upgrades\Shooter\helmet",
							VisibleLevels = new string[] { "shooter" }
						});
			
			_upgrades.Add(new Upgrade(service, "Laser Weapons", DamageUpgrade)
						{
							Category = "Head",
							SubpageCategory="Head",
							IsRadioToggle = true,
							Description = new string[] {"Upgrade your Cyborg's head to improve weapon damage. Includes benifits of Armored Helmet and Radio Antenna."},
							Cost = 1000000,
							IconPath = @"Icons\Upgrades\Shooter\laser",
							VisibleLevels = new string[] { "shooter" }
						});
			
			// The body group follows the head pattern: free default tracks, then 100000 and
			// 500000.
			_upgrades.Add(new Upgrade(service, "Default Tracks", BodyUpgrade)
						{
							Category = "Body",
							SubpageCategory="Body",
							IsRadioToggle = true,
							Description = new string[] {"This is the default cyborg body."},
							Cost = 0,
							IconPath = @"Icons\Upgrades\Shooter\tracked",
							VisibleLevels = new string[] { "shooter" }
						});
			
			_upgrades.Add(new Upgrade(service, "Fast Wheels", SpeedUpgrade)
						{
							Category = "Body",
							SubpageCategory="Body",
							IsRadioToggle = true,
							Description = new string[] {"Upgrade your Cyborg's body to let it move faster."},
							Cost = 100000,
							IconPath = @"Icons\Upgrades\Shooter\wheeled",
							VisibleLevels = new string[] { "shooter" }
						});
			
			_upgrades.Add(new Upgrade(service, "Armored Casing", LifeUpgrade)
						{
							Category = "Body",
							SubpageCategory="Body",
							IsRadioToggle = true,
							Description = new string[] {"Upgrade your Cyborg's body to give it more health."},
							Cost = 500000,
							IconPath = @"Icons\Upgrades\Shooter\box",
							VisibleLevels = new string[] { "shooter" }
						});
			
			// Power-ups leave IsRadioToggle unset, so they keep whatever default Upgrade gives
			// that property; their SubpageCategory text ("Power-Ups") differs from Category
			// ("PowerUp").
			_upgrades.Add(new Upgrade(service, "Repair Kit", HealthUpgrade)
						{
							Category = "PowerUp",
							SubpageCategory="Power-Ups",
							Description = new string[] {"Upgrade your Cyborg's body to withstand more attacks."},
							Cost = 100000,
							IconPath = @"Icons\Upgrades\Shooter\health",
							VisibleLevels = new string[] { "shooter" }
						});
			
			_upgrades.Add(new Upgrade(service, "Over-Shield", ShieldUpgrade)
						{
							Category = "PowerUp",
							SubpageCategory="Power-Ups",
							Description = new string[] {"Upgrade your Cyborg's shield systems to increase shield capacity."},
							Cost = 100000,
							IconPath = @"Icons\Upgrades\Shooter\shield",
							VisibleLevels = new string[] { "shooter" }
						});
			
			// The icon path points at the CoinMiner image folder rather than
			// Icons\Upgrades\Shooter like the other entries.
			_upgrades.Add(new Upgrade(service, "Loot Magnet", MagnetUpgrade)
						{
							Category = "PowerUp",
							SubpageCategory="Power-Ups",
							Description = new string[] {"Upgrade your Cyborg's body to magneticly attract nearby loot."},
							Cost = 500000,
							IconPath = @"Images\CoinMiner\magnet",
							VisibleLevels = new string[] { "shooter" }
						});
		}
 }
}
