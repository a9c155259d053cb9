/*
 * Defines the kinds of training a Dojomon can take: learning an ability, raising a stat, evolving,
 * or completing a mission. Each subclass sets TrainingType in its constructor, supplies the
 * display Name, Detail and IconPath, applies its effect in Award, and adds its own attributes in
 * Save after the base writes Type and CPRequirement. The static Load reverses this. It reads Type,
 * builds the matching subclass from that type's attributes, and only then restores CPRequirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Input;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using TalreRia;

namespace Taptitude.Dojomon
{
    public abstract class DojomonTrainingRequirement
    {
        public DojomonTrainingType TrainingType { get; protected set; }

        public int CPRequirement { get; set; }
        public int ExperienceRequirement { get; set; }

        public Upgrades.ResourceRequirement ResourceRequirement { get; set; }

        /// <summary>
        /// Abilities the Dojomon must already have. A null list counts as no prerequisites.
        /// </summary>
        public List<DojomonAbility> Prerequisites { get; set; }
               
        public abstract string Name { get; }
        public abstract string Detail { get; }
        public abstract string IconPath { get; }

        /// <summary>
        /// Returns true when Prerequisites is null or empty, or when every listed ability is in
        /// dojomon.Abilities. It stops at the first missing ability, and Contains decides what
        /// counts as a match.
        /// </summary>
        public bool HasMetPreqs(Dojomon dojomon)
        {
            bool hasMetPreqs = true;

            if (Prerequisites != null)
            {
                foreach (DojomonAbility ability in Prerequisites)
                {
                    if (!dojomon.Abilities.Contains(ability))
                    {
                        hasMetPreqs = false;
                        break;
                    }
                }
            }

            return hasMetPreqs;
        }

        public abstract void Award(Dojomon dojomon);

        /// <summary>
        /// Writes only Type and CPRequirement. Overrides must call this first so Load can find
        /// Type.
        /// </summary>
        public virtual void Save(XElement element)
        {
            element.SetAttributeValue("Type", TrainingType);
            element.SetAttributeValue("CPRequirement", CPRequirement);
        }

        /// <summary>
        /// Rebuilds a requirement from an element written by Save. It returns null for an Ability
        /// entry whose AbilityID matches no ability in dojomonMan.Abilities, or for a Type that no
        /// case handles. A missing attribute makes .Value throw, and Enum.Parse or int.Parse throw
        /// on text they cannot read.
        /// </summary>
        public static DojomonTrainingRequirement Load(XElement element, DojomonManagerService dojomonMan)
        {
            DojomonTrainingRequirement req = null;

            // The enum was saved by its name, and ignoreCase lets a name match in any letter case.
            DojomonTrainingType type = (DojomonTrainingType)Enum.Parse(typeof(DojomonTrainingType), element.Attribute("Type").Value, true);

            switch (type)
            {
                case DojomonTrainingType.Ability:
                    // Looks up the ability by its string ID. FirstOrDefault gives null when
                    // nothing matches.
                    DojomonAbility ability = dojomonMan.Abilities.Where(a => a.ID == element.Attribute("AbilityID").Value).FirstOrDefault();
                    if (ability != null)
                    {
                        req = new AbilityTrainingRequirement(ability);
                    }
                    break;
                case DojomonTrainingType.Stat:
                    DojomonStats.ValueType stat = (DojomonStats.ValueType)Enum.Parse(typeof(DojomonStats.ValueType), element.Attribute("Stat").Value, true);
                    int level = int.Parse(element.Attribute("Level").Value);
                    req = new StatTrainingRequirement(stat, level);
                    break;
                case DojomonTrainingType.Evolve:
                    DojomonType evolveType = (DojomonType)Enum.Parse(typeof(DojomonType), element.Attribute("DojomonType").Value, true);
                    DojomonElemental element_ = (DojomonElemental)Enum.Parse(typeof(DojomonElemental), element.Attribute("Element").Value, true);
                    req = new EvolveTrainingRequirement(evolveType, element_);
                    break;
                // Each child Asset element becomes one RedeemAsset. Load always assigns a list,
                // which may be empty, so a loaded mission can be saved again.
                case DojomonTrainingType.Mission:
                    string missionName = element.Attribute("Title").Value;

                    List<RedeemAsset> assets = new List<RedeemAsset>();
                    foreach (XElement assetElement in element.Elements("Asset"))
                    {
                        RedeemAsset asset = new RedeemAsset
                        {
                            Name = assetElement.Attribute("Name").Value,
                            Quantity = int.Parse(assetElement.Attribute("Quantity").Value)
                        };
                        assets.Add(asset);
                    }
                    req = new MissionTrainingRequirement(missionName)
                    {
                        Assets = assets,
                        ExperienceReward = int.Parse(element.Attribute("ExperienceReward").Value)
                    };
                    break;
            }

            // CPRequirement belongs to the base class, so it can only be set once a subclass
            // instance exists. A null result skips it.
            if (req != null)
            {
                req.CPRequirement = int.Parse(element.Attribute("CPRequirement").Value);
            }

            return req;
        }
    }

    public class AbilityTrainingRequirement : DojomonTrainingRequirement
    {
        public DojomonAbility Ability { get; set; }

        public AbilityTrainingRequirement(DojomonAbility ability)
        {
            // Each constructor sets TrainingType, which Save writes and Load switches on.
            TrainingType = DojomonTrainingType.Ability;
            this.Ability = ability;
        }

        public override string Name { get { return Ability.Name; } }
        public override string Detail { get { return "Learn " + Ability.Name; } }
        public override string IconPath { get { return @"Icons\Levels\dojomon"; } }

        /// <summary>
        /// Adds the ability only when it is absent, so awarding it twice does not duplicate it.
        /// </summary>
        public override void Award(Dojomon dojomon)
        {
            if (!dojomon.Abilities.Contains(Ability))
            {
                dojomon.Abilities.Add(Ability);
            }
        }

        public override void Save(XElement element)
        {
            base.Save(element);
            element.SetAttributeValue("AbilityID", Ability.ID);
        }
    }

    public class StatTrainingRequirement : DojomonTrainingRequirement
    {
        public DojomonStats.ValueType Stat { get; set; }
        public int Level { get; set; }

        public StatTrainingRequirement(DojomonStats.ValueType stat, int level)
        {
            TrainingType = DojomonTrainingType.Stat;
            this.Stat = stat;
            this.Level = level;
        }

        public override string Name { get { return Stat.ToString(); } }
        public override string Detail { get { return "+ 1 " + Stat.ToString() + " Level"; } }
        /// <summary>
        /// The icon path is the fixed folder followed by the lower-cased stat name.
        /// </summary>
        public override string IconPath { get { return @"Icons\Dojomon\" + Stat.ToString().ToLower(); } }

        /// <summary>
        /// Passes Level to SetStatLevel as the level to set, not as an amount to add.
        /// </summary>
        public override void Award(Dojomon dojomon)
        {
            dojomon.Stats.SetStatLevel(Stat, Level);
        }

        public override void Save(XElement element)
        {
            base.Save(element);
            element.SetAttributeValue("Stat", Stat);
            element.SetAttributeValue("Level", Level);
        }
    }

    public class EvolveTrainingRequirement : DojomonTrainingRequirement
    {
        public DojomonType DojomonType { get; set; }
        public DojomonElemental Element{ get; set; }

        public EvolveTrainingRequirement(DojomonType type, DojomonElemental element)
        {
            TrainingType = DojomonTrainingType.Evolve;
            this.DojomonType = type;
            this.Element = element;
        }

        public override string Name { get { return DojomonType.ToString(); } }
        public override string Detail { get { return "Evolve into " + DojomonType.ToString(); } }
        /// <summary>
        /// The icon depends on both the target type and the element.
        /// </summary>
        public override string IconPath { get { return Dojomon.GetIconPath(DojomonType, Element); } }

        /// <summary>
        /// Only the type is handed to DoEvolve. Element is used for the icon and kept in the save.
        /// </summary>
        public override void Award(Dojomon dojomon)
        {
            dojomon.DoEvolve(DojomonType);
        }

        public override void Save(XElement element)
        {
            base.Save(element);
            element.SetAttributeValue("DojomonType", DojomonType);
            element.SetAttributeValue("Element", Element);
        }
    }

    public class MissionTrainingRequirement : DojomonTrainingRequirement
    {
        public string Title { get; set; }
        public int ExperienceReward { get; set; }
        public List<RedeemAsset> Assets { get; set; }

        public MissionTrainingRequirement(string title)
        {
            TrainingType = DojomonTrainingType.Mission;
            Title = title;
        }

        public override string Name { get { return Title; } }
        public override string Detail { get { return ""; } }
        public override string IconPath { get { return @"Icons\Levels\dojomon"; } }

        /// <summary>
        /// Casts the manager's Game to TaptitudeGame, gives Assets to ZoomUiBuilder.AwardAssets,
        /// adds ExperienceReward to the Dojomon's experience, then raises the
        /// "DojomonMissionsCompleted" stat by one.
        /// </summary>
        public override void Award(Dojomon dojomon)
        {
            TaptitudeGame game = dojomon.DojomonManager.Game as TaptitudeGame;

            game.ZoomUiBuilder.AwardAssets(game, Assets);
            dojomon.Experience += ExperienceReward;

            var stats = MiveNix.Util.ServiceCache<Taptitude.Stats.StatsService>.Get(game);
            stats.AddStatValue("DojomonMissionsCompleted", 1);
        }

        /// <summary>
        /// Assets must be non-null here, since the constructor leaves it unset. Each asset becomes
        /// an Asset child element, which Load reads back by attribute name.
        /// </summary>
        public override void Save(XElement element)
        {
            base.Save(element);
            element.SetAttributeValue("Title", Title);
            element.SetAttributeValue("ExperienceReward", ExperienceReward);
            foreach (RedeemAsset asset in Assets)
            {
                XElement assetElement = new XElement("Asset");
                assetElement.SetAttributeValue("Quantity", asset.Quantity);
                assetElement.SetAttributeValue("Name", asset.Name);
                element.Add(assetElement);
            }
        }
    }
}
