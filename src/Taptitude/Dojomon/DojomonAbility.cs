/*
 * Builds one ability definition from a JSON object. It copies the scalar fields, parses the target
 * and animation names into enums without regard to case, and builds an effect object for each
 * entry. Prerequisite IDs are looked up in the manager's Abilities list, which holds only
 * abilities built before this one, so prerequisites must come earlier in the source array. The
 * resulting Rank then drives the CP, experience and coin costs of training the ability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Util;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Xna.Framework.Content;
using MiveNix.Core;
using Taptitude.Upgrades;

namespace Taptitude.Dojomon {
    public class DojomonAbility {
        public enum TargetType {
            Self,
            Enemy,
            Ally,
            AllEnemy,
            AllAlly,
        }

        public enum AnimationType {
            SimpleAttack,
            TargetSimpleDamage,
            ChargeUp,
            TargetChargeUp,
            TargetChargeDown,
            Heal,
            TargetHeal,
            CasterProjectileSmall,
            TargetProjectileSmall,
            CasterProjectileLarge,
        }

        public enum TargetRequirement {
            None,
            Marked,
        }

        public DojomonAbility(DojomonManagerService dojomonManager, JObject jsonObject) {
            TaptitudeGame = dojomonManager.TaptitudeGame;

            Category = (string)jsonObject["Category"];
            Name = (string)jsonObject["Name"];
            // The ID is the name with spaces removed and lowercased, so "Fire Ball" becomes
            // "fireball". Prerequisites entries in other abilities are matched against this form.
            ID = Name.Replace(" ", "").ToLower();

            Description = (
                from d in (JArray)jsonObject["Description"]
                select (string)d
            ).ToArray();

            AP = (int)jsonObject["AP"];
            HitMod = (float)jsonObject["HitMod"];
            CritMod = (float)jsonObject["CritMod"];
            // Enum.Parse ignores case here and throws ArgumentException for a name that is not in
            // TargetType; the animation and effect parsing below behave the same way.
            Target = (TargetType)Enum.Parse(typeof(TargetType), (string)jsonObject["TargetType"], true);

            Animations = new List<AnimationType>();
            foreach (JToken token in (JArray)jsonObject["AnimationTypes"]) {
                Animations.Add((AnimationType)Enum.Parse(typeof(AnimationType), (string)token, true));
            }

            Effects = new List<DojomonEffect>();
            foreach (JToken token in (JArray)jsonObject["Effects"]) {
                Effects.Add(new DojomonEffect((JObject)token));
            }

            TrainingRequirement = new AbilityTrainingRequirement(this);
            TrainingRequirement.Prerequisites = new List<DojomonAbility>();
            // Rank starts at 1 and adds each prerequisite's full Rank, so an ancestor counts once
            // per path that reaches it. For example, A is 1, B needing A is 2, and C needing A and
            // B is 1+1+2 = 4.
            Rank = 1.0f;

            foreach (JToken abilityID in (JArray)jsonObject["Prerequisites"]) {
                // First throws InvalidOperationException when no earlier-built ability has this
                // ID.
                DojomonAbility ability = dojomonManager.Abilities.Where(a => a.ID == (string)abilityID).First();
                TrainingRequirement.Prerequisites.Add(ability);
                Rank += ability.Rank;
            }

            // The value is truncated toward zero: Rank 1 gives 60, and Rank 2 gives 60 * 2^1.9 ≈
            // 223.9, which becomes 223.
            TrainingRequirement.CPRequirement = (int)(60 * Math.Pow(Rank, 1.9));
            // Experience is (CP/6)^1.5 truncated: CP 60 gives 10^1.5 ≈ 31.6, so 31, and CP 223
            // gives about 37.17^1.5 ≈ 226.6, so 226.
            TrainingRequirement.ExperienceRequirement = (int)Math.Pow(10 * ((float)TrainingRequirement.CPRequirement) / 60.0f, 1.5); 

            TrainingRequirement.ResourceRequirement = new ResourceRequirement(TaptitudeGame);
            foreach (JToken resourceFrag in (JArray)jsonObject["ResourceRequirements"]) {
                string resource = (string)resourceFrag;
                // The string "coins" sets the coin cost instead of adding an item. Every other
                // string becomes its own consumable with Count 1, so a repeated ID adds two
                // separate entries.
                if (resource == "coins") {
                    // The coin cost is (100*CP/60)^1.35 truncated, so CP 60 gives 100^1.35 ≈ 501.
                    TrainingRequirement.ResourceRequirement.Coins = (int)Math.Pow(100 * ((float)TrainingRequirement.CPRequirement) / 60.0f, 1.35f); 
                    continue;
                }

                // The list is created only when a non-coin resource appears, so it stays null for
                // abilities that cost only coins or nothing.
                if (TrainingRequirement.ResourceRequirement.ConsumableResources == null) {
                    TrainingRequirement.ResourceRequirement.ConsumableResources = new List<ConsumableResource>();
                }
                TrainingRequirement.ResourceRequirement.ConsumableResources.Add(new ConsumableResource() { Count = 1, UpgradeID = resource });
            }
        }

        public string Name { get; set; }
        public string ID { get; private set; }
        public string Category { get; private set; }
        public string[] Description { get; set; }
        public float Rank { get; private set; }
        public int AP { get; private set; }
        public float HitMod { get; private set; }
        public float CritMod { get; private set; }
        public TargetType Target { get; private set; }
        public List<DojomonEffect> Effects { get; private set; }
        public List<AnimationType> Animations { get; private set; }
        public DojomonTrainingRequirement TrainingRequirement { get; private set; }
        public TaptitudeGame TaptitudeGame { get; private set; }
    }
}
