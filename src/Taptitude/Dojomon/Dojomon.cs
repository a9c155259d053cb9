/*
 * Models one collectible fighter: its class, element, status, experience, abilities, stats and any
 * running training or mission task. Every change made through the protected setters or the action
 * methods calls the shared manager's MakeDirty, and property changes raise PropertyChanged. A task
 * goes through BeginTraining or BeginMission, then FinishTraining, which hands the task its Award.
 * Save and Load round-trip the whole state through an XElement, including the abilities, stats and
 * pending task. Static helpers build asset paths, sprites and descriptions, and the evolution
 * methods turn the current class into priced upgrade options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MiveNix.Screens;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Taptitude.Upgrades;

namespace Taptitude.Dojomon
{
    public class Dojomon : INotifyPropertyChanged
    {
		/// <summary>
		/// Static, so it applies to every instance at once. When true, BeginTraining and
		/// BeginMission consume no resources and no experience, and they force the task's
		/// CPRequirement to 1.
		/// </summary>
		public static bool UnlockOverride = false;
		
		public Dojomon(DojomonType type, DojomonElemental elemental, string name, DojomonManagerService dojomonMan)
		{
			// The manager must be assigned before the DojomonType setter and AddStarterAbilities
			// run, because both dereference it. Moving this line down would throw a
			// NullReferenceException.
			DojomonManager = dojomonMan;
			this.DojomonType = type;
			this.Elemental = elemental;
			this.Name = name;
			this.Stats = new DojomonStats();
			// Abilities is already an empty list here, because field initializers run before the
			// constructor body.
			AddStarterAbilities(type);
		}
		
		private DojomonType _dojomonTypeValue;
        public DojomonType DojomonType
        {
            get { return _dojomonTypeValue; }
            // Each assignment marks the manager dirty and notifies listeners, even when the new
            // value equals the old one.
            protected set
            {
                _dojomonTypeValue = value;
                DojomonManager.MakeDirty();
                NotifyPropertyChanged("DojomonType");
            }
        }
        private DojomonStatus _dojomonStatusValue;
		public DojomonStatus DojomonStatus
        {
            get { return _dojomonStatusValue; }
            protected set
            {
                _dojomonStatusValue = value;
                DojomonManager.MakeDirty();
                NotifyPropertyChanged("DojomonStatus");
            }
        }
        public bool UsedInLastBattle { get; set; }
        public DojomonElemental Elemental { get; private set; }
		/// <summary>
		/// A fighter is worth its lifetime experience, so spending Experience on training never
		/// lowers its price.
		/// </summary>
		public long SellValue
		{
			get
			{
				return TotalExperience;
			}
		}
		public string Name { get; private set; }
		/// <summary>
		/// Experience is the spendable pool that BeginTraining deducts from. TotalExperience is
		/// kept separately and is never reduced in this class.
		/// </summary>
		public int Experience { get; set; }
		public int TotalExperience { get; set; }
		public int TrainingCP { get; set; }
		public DojomonTrainingRequirement TrainingTask { get; private set; }
        public DojomonStats Stats { get; private set; }

        public DojomonManagerService DojomonManager { get; private set; }

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the enums by name and the numbers as text. Abilities are stored by ID only and
        /// are looked up again through the manager on load.
        /// </summary>
        public void Save(XElement element)
		{
			element.SetAttributeValue("Type", DojomonType);
			element.SetAttributeValue("Elemental", Elemental);
			element.SetAttributeValue("Name", Name);
			element.SetAttributeValue("Status", DojomonStatus);
            element.SetAttributeValue("TrainingCP", TrainingCP);
			element.SetAttributeValue("Experience", Experience);
            element.SetAttributeValue("TotalExperience", TotalExperience);
            element.SetAttributeValue("UsedInLastBattle", UsedInLastBattle);
			
			XElement abilities = new XElement("Abilities");
			foreach(DojomonAbility ability in Abilities)
			{
				XElement abilityElement = new XElement("Ability");
				abilityElement.SetAttributeValue("ID", ability.ID);
				abilities.Add(abilityElement);
			}
			
			element.Add(abilities);
			
            XElement stats = new XElement("Stats");
            this.Stats.Save(stats);
            element.Add(stats);

			// The TrainingTask element is written only while a task is pending. Load treats its
			// absence as "no task".
			if(TrainingTask != null)
			{
				XElement taskElement = new XElement("TrainingTask");
				TrainingTask.Save(taskElement);
				element.Add(taskElement);
			}
		}
		
		/// <summary>
		/// Type, Elemental, Name, Status, TrainingCP and Experience must be present, or .Value
		/// throws on a null attribute. The Abilities and Stats elements are required as well.
		/// </summary>
		public static Dojomon Load(XElement element, DojomonManagerService dojomonMan)
		{
			// Enum names are parsed case-insensitively, so "soldier" and "Soldier" both load.
			DojomonType type = (DojomonType)Enum.Parse(typeof(DojomonType), element.Attribute("Type").Value, true);
            DojomonElemental elemental = (DojomonElemental)Enum.Parse(typeof(DojomonElemental), element.Attribute("Elemental").Value, true);
			string name = element.Attribute("Name").Value;
			// The constructor has already added the class's starter abilities. The saved IDs below
			// are merged in, and AddAbility drops duplicates.
			Dojomon loadedDojomon = new Dojomon(type, elemental, name, dojomonMan);
			loadedDojomon.DojomonStatus = (DojomonStatus)Enum.Parse(typeof(DojomonStatus), element.Attribute("Status").Value, true);
			loadedDojomon.TrainingCP = int.Parse(element.Attribute("TrainingCP").Value);
            loadedDojomon.Experience = int.Parse(element.Attribute("Experience").Value);
            
            // UsedInLastBattle and TotalExperience are optional. When absent they keep their
            // defaults of false and 0, which also makes SellValue 0.
            XAttribute usedLB = element.Attribute("UsedInLastBattle");
			if(usedLB != null)
				loadedDojomon.UsedInLastBattle = bool.Parse(usedLB.Value);
			XAttribute totalAttr = element.Attribute("TotalExperience");
			if(totalAttr != null)
				loadedDojomon.TotalExperience = int.Parse(totalAttr.Value);
			
			XElement abilities = element.Element("Abilities");
			foreach(XElement abilityElement in abilities.Elements("Ability"))
			{
				// An ID that the manager no longer knows is skipped silently rather than failing
				// the load.
				loadedDojomon.AddAbility(abilityElement.Attribute("ID").Value);
			}
			
            XElement stats = element.Element("Stats");
            loadedDojomon.Stats.Load(stats);

			XElement taskElement = element.Element("TrainingTask");
			if(taskElement != null)
				loadedDojomon.TrainingTask = DojomonTrainingRequirement.Load(taskElement, dojomonMan);
			
			return loadedDojomon;
		}
		public void SetName(string name)
		{
			// Name has a private setter, so this method is the public way to rename, and it also
			// marks the manager dirty and notifies.
			this.Name = name; DojomonManager.MakeDirty(); NotifyPropertyChanged("Name");
		}
		public void SetStatus(DojomonStatus status)
		{
			this.DojomonStatus = status;
		}
		public static Sprite CreateSprite(DojomonType type, DojomonElemental element, Screen screen)
		{
			Sprite dojomonSprite = null;
			// Builds the same path as GetIconPath, for example type Mage plus its element name
			// gives "Images\Dojomon\Classes\Mage" followed by that element name.
			string imageFile = "Images\\" + "Dojomon\\Classes\\" + type.ToString() + element.ToString();
            dojomonSprite = new FrameSprite(new Frame(screen.Content.Load<Texture2D>(imageFile)));
			
			return dojomonSprite;
		}
		public static MiveNix.Graphics.Frame CreateIcon(DojomonType type, DojomonElemental element, Screen screen)
        {
            Frame icon = new Frame(screen.Content.Load<Texture2D>(GetIconPath(type, element)));
            // The icon is a 64x64 crop starting 32 pixels from the texture's left edge.
            icon.SourceRect = new Rectangle(32,0,64,64);
            return icon;
        }

        public static string GetIconPath(DojomonType type, DojomonElemental element)
        {
            return "Images\\" + "Dojomon\\Classes\\" + type.ToString() + element.ToString();
        }

        /// <summary>
        /// Returns a one-line array for each of the nine listed classes, and null for any other
        /// value.
        /// </summary>
        public static string[] GetDescription(DojomonType type)
        {
            string[] result = null;
            switch (type)
            {
                case DojomonType.Apprentice:
                    result = new string[] { "An Apprentice is a Dojomon in training.  They require much training but show great potential." };
                    break;
                case DojomonType.Soldier:
                    result = new string[] { "Soldiers are sworn to defend and fight for their dojo." };
                    break;
                case DojomonType.Acolyte:
                    result = new string[] { "Acolytes are part of a divine order with mystical powers." };
                    break;
                case DojomonType.Rogue:
                    result = new string[] { "Rogues are quick and sneaky, loyal only to their own dojo." };
                    break;
                case DojomonType.Mage:
                    result = new string[] { "Mages specialize in the art of destructive magic." };
                    break;
                case DojomonType.Paladin:
                    result = new string[] { "Paladins uphold the divine order and are sworn to protect their dojo." };
                    break;
                case DojomonType.Ninja:
                    result = new string[] { "Ninjas are mysterious warriors that specialize in the art of Ninjitsu." };
                    break;
                case DojomonType.Warlock:
                    result = new string[] { "Warlocks control the flow of energy and life itself." };
                    break;
                case DojomonType.Shadowmancer:
                    result = new string[] { "Shadowmancers are masters of illusion and have destructive powers." };
                    break;
            }
            return result;
        }

        public DojomonEvolutionOption GetEvolutionOption(DojomonType type, DojomonElemental element)
        {
            // The base cost is 60 CP per hour over 15 hours, so 900 CP, plus 2000 experience and
            // 20000 coins.
            int hours = 15;
            int cpRequirement = 60 * hours;
            int expRequirement = 2000;
            int coinRequirement = 20000;
            // The prerequisite ability is looked up in the manager's catalogue. If the ID is
            // absent, First throws InvalidOperationException.
            switch (type)
            {
                case DojomonType.Soldier:
                    return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Soldier,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Soldier, element)
                        {
                            Prerequisites = new List<DojomonAbility> { DojomonManager.Abilities.Where(a => a.ID == "guard").First() },
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
                case DojomonType.Acolyte:
                    return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Acolyte,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Acolyte, element)
                        {
                            Prerequisites = new List<DojomonAbility> { DojomonManager.Abilities.Where(a => a.ID == "regenerate").First() },
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
                case DojomonType.Mage:
                    return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Mage,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Mage, element)
                        {
                            Prerequisites = new List<DojomonAbility> { DojomonManager.Abilities.First(a => a.ID == "blast") },
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
                case DojomonType.Rogue:
                    return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Rogue,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Rogue, element)
                        {
                            Prerequisites = new List<DojomonAbility> { DojomonManager.Abilities.First(a => a.ID == "mark") },
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
				// Second-tier classes cost half as much again, using integer maths: 2000*3/2=3000
				// experience, 900*3/2=1350 CP and 20000*3/2=30000 coins.
				case DojomonType.Paladin:
					expRequirement = expRequirement * 3 / 2;
					cpRequirement = cpRequirement * 3 / 2;
					coinRequirement = coinRequirement * 3 / 2;
					return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Paladin,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Paladin, element)
                        {
                            Prerequisites = new List<DojomonAbility> 
								{ this.DojomonType == DojomonType.Soldier ? 
									DojomonManager.Abilities.First(a => a.ID == "defensiveformation") :
									DojomonManager.Abilities.First(a => a.ID == "healingrain") 
								},
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
				case DojomonType.Ninja:
					expRequirement = expRequirement * 3 / 2;
					cpRequirement = cpRequirement * 3 / 2;
					coinRequirement = coinRequirement * 3 / 2;
					return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Ninja,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Ninja, element)
                        {
                            Prerequisites = new List<DojomonAbility> { 
								this.DojomonType == DojomonType.Soldier ? 
									DojomonManager.Abilities.First(a => a.ID == "doublejab") :
									DojomonManager.Abilities.First(a => a.ID == "poisonjab")
							},
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
				case DojomonType.Warlock:
					expRequirement = expRequirement * 3 / 2;
					cpRequirement = cpRequirement * 3 / 2;
					coinRequirement = coinRequirement * 3 / 2;
					return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Warlock,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Warlock, element)
                        {
                            Prerequisites = new List<DojomonAbility> {
								this.DojomonType == DojomonType.Acolyte ? 
									DojomonManager.Abilities.First(a => a.ID == "energyrain") :	
									DojomonManager.Abilities.First(a => a.ID == "burningshower")
							},
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
				case DojomonType.Shadowmancer:
					expRequirement = expRequirement * 3 / 2;
					cpRequirement = cpRequirement * 3 / 2;
					coinRequirement = coinRequirement * 3 / 2;
					return new DojomonEvolutionOption
                    {
                        Type = DojomonType.Shadowmancer,
                        TrainingRequirement = new EvolveTrainingRequirement(DojomonType.Shadowmancer, element)
                        {
							Prerequisites = new List<DojomonAbility> { 
								this.DojomonType == DojomonType.Rogue ? 
									DojomonManager.Abilities.First(a => a.ID == "caltrops") :
									DojomonManager.Abilities.First(a => a.ID == "meteorshower")
							},
							ResourceRequirement = new ResourceRequirement(DojomonManager.TaptitudeGame){ Coins = coinRequirement },
                            CPRequirement = cpRequirement,
                            ExperienceRequirement = expRequirement,
                        }
                    };
                // Apprentice, or any other type not listed above, is not a target, so no option
                // exists.
                default:
                    return null;
            }
        }
		
		/// <summary>
		/// This is a lazy iterator, so options and ability lookups are built only when it is
		/// enumerated, and afresh on each enumeration. An Apprentice yields four first-tier
		/// options, each first-tier class yields two second-tier ones, and a second-tier class
		/// yields nothing, which matches CanEvolve.
		/// </summary>
		public IEnumerable<DojomonEvolutionOption> GetEvolutionOptions()
		{
			if(this.DojomonType == DojomonType.Apprentice)
			{
				yield return GetEvolutionOption(DojomonType.Soldier, this.Elemental);
				yield return GetEvolutionOption(DojomonType.Acolyte, this.Elemental);
				yield return GetEvolutionOption(DojomonType.Rogue, this.Elemental);
				yield return GetEvolutionOption(DojomonType.Mage, this.Elemental);
			}
			else
			switch(this.DojomonType)
			{
				case DojomonType.Soldier:
					yield return GetEvolutionOption(DojomonType.Paladin, this.Elemental);
					yield return GetEvolutionOption(DojomonType.Ninja, this.Elemental);
					break;
				case DojomonType.Acolyte:
					yield return GetEvolutionOption(DojomonType.Warlock, this.Elemental);
					yield return GetEvolutionOption(DojomonType.Paladin, this.Elemental);
					break;
				case DojomonType.Mage:
					yield return GetEvolutionOption(DojomonType.Shadowmancer, this.Elemental);
					yield return GetEvolutionOption(DojomonType.Warlock, this.Elemental);
					break;
				case DojomonType.Rogue:
					yield return GetEvolutionOption(DojomonType.Ninja, this.Elemental);
					yield return GetEvolutionOption(DojomonType.Shadowmancer, this.Elemental);
					break;
			}

		}

        private void AddAbility(string abilityID)
        {
            // Resolves the ID against the manager's shared ability objects, so every fighter holds
            // the same instances. An unknown ID is ignored.
            DojomonAbility ability = DojomonManager.Abilities.Where(a => a.ID == abilityID).FirstOrDefault();
			if(ability != null)
			{
            // The Contains check keeps the list free of duplicates when starter abilities are
            // re-added on evolve or merged on load.
            if (!Abilities.Contains(ability))
                Abilities.Add(ability);
			}
        }
		
		/// <summary>
		/// Every non-Apprentice class first adds the Apprentice starters and then its own. For
		/// example, a Ninja gets punch, recharge and shurikenbarrage. Abilities from earlier
		/// classes are never removed.
		/// </summary>
		private void AddStarterAbilities(DojomonType type)
		{
			switch(type)
			{
				case DojomonType.Apprentice:
					AddAbility("punch");
                    AddAbility("recharge");
					break;
				case DojomonType.Soldier:
                case DojomonType.Acolyte:
                case DojomonType.Mage:
                case DojomonType.Rogue:
                case DojomonType.Paladin:
                case DojomonType.Ninja:
                case DojomonType.Warlock:
                case DojomonType.Shadowmancer:
					// This recursion goes only one level deep, because the Apprentice case makes
					// no further call.
					AddStarterAbilities(DojomonType.Apprentice);
					AddAbility(GetStarterAbility(type));
					break;
			}
		}

        public string GetStarterAbility(DojomonType type)
        {
            switch (type)
            {
                case DojomonType.Soldier:
                    return "warcry";
                case DojomonType.Acolyte:
                    return "heal";
                case DojomonType.Mage:
                    return "chant";
                case DojomonType.Rogue:
                    return "sneakattack";
				case DojomonType.Paladin:
                    return "smite";
                case DojomonType.Ninja:
                    return "shurikenbarrage";
                case DojomonType.Warlock:
                    return "hex";
                case DojomonType.Shadowmancer:
                    return "confuse";
                default:
                    // AddStarterAbilities never reaches this fallback for Apprentice, which adds
                    // recharge directly.
                    return "recharge";
            }
        }
		
		/// <summary>
		/// Does nothing unless the fighter is Available, so a second call while it is busy neither
		/// charges twice nor replaces the task. The caller gets no signal that it was ignored.
		/// </summary>
		public void BeginTraining(DojomonTrainingRequirement trainingReq)
		{
			if(DojomonStatus == DojomonStatus.Available)
			{
				if (!UnlockOverride)
				{
					// Coins are consumed and the experience cost is subtracted at the start, not
					// at completion. Only Experience drops, and TotalExperience stays the same.
					trainingReq.ResourceRequirement.ConsumeResources();
					this.Experience -= trainingReq.ExperienceRequirement;
				}
				else
					trainingReq.CPRequirement = 1;
				this.TrainingTask = trainingReq;
				// Progress restarts from zero for the new task.
				this.TrainingCP = 0;
				// SetStatus goes through the DojomonStatus setter, which already marks the manager
				// dirty and notifies. The MakeDirty that follows also covers the TrainingTask and
				// TrainingCP changes, which do not mark anything themselves.
				SetStatus(DojomonStatus.Training);
				DojomonManager.MakeDirty();
			}
		}
		
		/// <summary>
		/// Same flow as BeginTraining, except that no experience is spent. A mission may have no
		/// ResourceRequirement, in which case nothing is consumed.
		/// </summary>
		public void BeginMission(DojomonTrainingRequirement missionRequirement)
		{
			if(DojomonStatus == DojomonStatus.Available)
			{
				if(!UnlockOverride)
				{
					if (missionRequirement.ResourceRequirement != null)
					{
						missionRequirement.ResourceRequirement.ConsumeResources();
					}
				}
				else
					missionRequirement.CPRequirement = 1;
				this.TrainingTask = missionRequirement;
				this.TrainingCP = 0;
				SetStatus(DojomonStatus.Mission);
				DojomonManager.MakeDirty();
			}
		}
		
		public void FinishTraining()
		{
			// Status returns to Available even when there is no pending task, so this can also
			// release a fighter stuck in Training or Mission.
			SetStatus(DojomonStatus.Available);
			if(TrainingTask != null)
			{
				// Award receives this fighter so it can apply the result, for example an evolution
				// through DoEvolve. The task is cleared afterwards so it cannot be awarded twice.
				TrainingTask.Award(this);
				TrainingTask = null;
				TrainingCP = 0;
				DojomonManager.MakeDirty();
			}
		}

		/// <summary>
		/// The class changes first, so the DojomonType setter notifies and marks dirty before the
		/// new starter ability is merged into the existing list.
		/// </summary>
		public void DoEvolve(DojomonType type)
		{
			this.DojomonType = type;
			AddStarterAbilities(this.DojomonType);
			DojomonManager.MakeDirty();
		}
		
        /// <summary>
        /// True exactly for the classes that GetEvolutionOptions yields options for.
        /// </summary>
        public bool CanEvolve
        {
            get
            {
				return 
					this.DojomonType == DojomonType.Apprentice ||
					this.DojomonType == DojomonType.Soldier ||
                    this.DojomonType == DojomonType.Acolyte ||
                    this.DojomonType == DojomonType.Mage ||
                    this.DojomonType == DojomonType.Rogue;
            }
        }
		/// <summary>
		/// This is a public, mutable list that Save writes and Load and AddAbility fill. Entries
		/// are expected to be the manager's own ability instances.
		/// </summary>
		public List<DojomonAbility> Abilities = new List<DojomonAbility>();
    }
}
