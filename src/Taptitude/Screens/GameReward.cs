/*
 * Holds plain data that describes a reward: a shared icon, count and text, plus subclasses that
 * attach an upgrade, a stat with its value, a recipe, or a craft slot with catalyst points. Fields
 * are public and are set directly. Only the three-argument constructors fill the icon, count and
 * text.
 */
using Taptitude.Upgrades;
using Taptitude.Stats;
using Taptitude.Crafting;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    public class GameReward
    {
        public GameReward() {}

        public GameReward(Frame icon, long count, string text)
        {
            Icon = icon;
            Count = count;
            Text = text;
        }

        public Frame Icon;
        public long Count;
        public string Text;
    }

    public class UpgradeGameReward : GameReward
    {
        public UpgradeGameReward(Frame icon, long count, string text) : base(icon, count, text) {}
        /// <summary>
        /// The constructor does not set this field, so it has to be assigned afterward.
        /// </summary>
        public Upgrade Upgrade;
    }

    public class StatGameReward : GameReward
    {
        /// <summary>
        /// Text is read from the stat's display name, so the stat must not be null. Icon and Count
        /// keep their defaults.
        /// </summary>
        public StatGameReward(Stat stat, double value)
        {
            Value = value;
            Stat = stat;
            Text = Stat.DisplayName;
        }
        public double Value;
        public Stat Stat;
    }

    public class RecipeGameReward : GameReward
    {
        public RecipeGameReward(Recipe recipe)
        {
            Recipe = recipe;
        }
        public Recipe Recipe;
        /// <summary>
        /// The recipe and craft slot rewards leave Icon, Count and Text at their defaults: null,
        /// zero and null.
        /// </summary>
        public bool HideCraftitude = false;
    }

    public class CraftitudeGameReward : GameReward
    {
        public CraftitudeGameReward(CraftSlot slot, int catalystPoints)
        {
            Slot = slot;
            CatalystPoints = catalystPoints;
        }
        public CraftSlot Slot;
        public int CatalystPoints;
    }
}
