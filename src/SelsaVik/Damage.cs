/*
 * Holds a fixed pair of damage amount and flag-combinable damage type.
 */
using System;

namespace SelsaVik
{
	public class Damage
	{
		/// <summary>
		/// Each single kind owns one bit so kinds combine with |; Sharp is 0x20|0x40 = 0x60, and
		/// Unknown is no bits.
		/// </summary>
		[Flags]
		public enum DamageType
		{
			Unknown = 0,
			Weapon = 0x1 << 0,
			Fire = 0x1 << 1,
			Ice = 0x1 << 2,
			Lightning = 0x1 << 3,
			Acid = 0x1 << 4,
			Slashing = 0x1 << 5,
			Piercing = 0x1 << 6,
			Bludgeoning = 0x1 << 7,
			Sharp = Slashing | Piercing,
			Blunt = Bludgeoning
		}

		DamageType type;
		int amount;

		public DamageType Type { get { return type; } }
		public int Amount { get { return amount; } }

		public Damage(int amount, DamageType type)
		{
			this.amount = amount;
			this.type = type;
		}
	}
}
