/*
 * Records the hero's equipped items as one enum value per slot: two rings, boots, armor and a
 * spell. Each enum's first member, None, is its zero value, so a new instance starts with every
 * slot empty until a caller assigns the fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Physics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Screens.Games.HurdleHero
{
	public class HurdleHeroEquipment {
		public enum RingType { None, Health, Stamina, Magic, Constitution, Endurance, Intelligence }
		public enum BootsType { None, Speed, Jump, Berserker }
		public enum ArmorType { None, Leather, Scalemail, Obsidian }
		public enum SpellType { None, Rejuvinate, Dash, Barrier, Shrinky }

		public RingType LeftRing;
		public RingType RightRing;
		public BootsType Boots;
		public ArmorType Armor;
		public SpellType Spell;
	}
}
