/*
 * Picks a battle action for a computer-controlled Dojomon. GetAction keeps the abilities the
 * caster can afford, then narrows them in priority order: healing a low-health teammate, then
 * restoring a low-AP teammate, otherwise an offensive pick. It then draws one of the remaining
 * abilities at random. ChooseTargets turns that ability into a target list, favouring the teammate
 * that triggered a heal or energy pick and otherwise the target with the highest elemental
 * modifier. LastAbility carries state between calls so the cropping step can avoid repeating the
 * previous pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Taptitude.Dojomon;

namespace Taptitude.Screens
{
    public class DojomonAIController
    {
        /// <summary>
        /// Only stores the type; GetAction reads the caster's own Dojomon type for the Acolyte
        /// rule, not this property.
        /// </summary>
        public DojomonAIController(DojomonType type)
        {
            DojomonType = type;
        }

        public AIResponse GetAction(DojomonBattleState caster)
        {
            var response = new AIResponse();

            // When currentAP is zero the whole priority block is skipped, and the pick is random
            // among abilities costing zero or less.
            int currentAP = caster.CurrentStatValues[DojomonStats.ValueType.AP];

            // The caster's team is whichever side's list contains it; a caster not found in
            // Enemies is treated as belonging to Allies.
            var curAllies = caster.BattleSystem.Enemies.Contains(caster) ? caster.BattleSystem.Enemies : caster.BattleSystem.Allies;

            List<DojomonAbility> evaluatedAbilities = caster.Dojomon.Abilities.Where(a => a.AP <= currentAP).ToList();
            // availableAbilities starts as the same list object as evaluatedAbilities and is only
            // rebound later, never mutated, so evaluatedAbilities stays intact.
            List<DojomonAbility> availableAbilities = evaluatedAbilities;
            DojomonBattleState preferredTarget = null;

            // If nothing is affordable, the response is returned with Ability and Targets unset
            // and LastAbility unchanged.
            if (availableAbilities.Count > 0)
            {
                if (currentAP > 0)
                {
                    bool preferSelfOverAly = false;
                    bool preferSelfOverEnemy = false;
                    bool preferAllyOverSelf = false;
                    bool preferEnemyOverSelf = false;

                    DojomonBattleState allyNeedingHealing = null;
                    DojomonBattleState allyNeedingEnergy = null;

                    // Only living teammates count. The two ally fields keep the lowest progress,
                    // but the four flags are reassigned for every qualifying ally, so they
                    // describe the last qualifying ally in list order. Example: caster at 0.3
                    // health, then another ally at 0.4, gives allyNeedingHealing = caster,
                    // preferEnemyOverSelf true, preferSelfOverEnemy false.
                    foreach (var ally in curAllies)
                    {
                        if (ally.IsAlive == true)
                        {
                            if (ally.HealthProgress < 0.5f)
                            {
                                allyNeedingHealing = (allyNeedingHealing == null || allyNeedingHealing.HealthProgress > ally.HealthProgress) ? ally : allyNeedingHealing;
                                preferSelfOverEnemy = ally == caster;
                                preferEnemyOverSelf = ally != caster;
                            }
                            if (ally.APProgress < 0.34f)
                            {
                                allyNeedingEnergy = (allyNeedingEnergy == null || allyNeedingEnergy.APProgress > ally.APProgress) ? ally : allyNeedingEnergy;
                                preferSelfOverAly = ally == caster;
                                preferAllyOverSelf = ally != caster;
                            }
                        }
                    }

                    bool actionDecided = false;

                    // True when the last low-health teammate is not the caster; it limits heals to
                    // ones aimed at Ally or AllAlly.
                    bool justHealOther = preferEnemyOverSelf && !preferSelfOverEnemy;

                    // Any ability with an Increase or Drain health effect counts, zero-AP ones
                    // included. SelectMany emits one entry per matching effect, so an ability with
                    // two such effects appears twice and is twice as likely in the final draw.
                    List<DojomonAbility> heals = evaluatedAbilities.SelectMany(a => a.Effects, (a, e) => new { a, e }).Where(a => (a.e.Qualifier == DojomonEffect.EffectQualifier.Increase || a.e.Qualifier == DojomonEffect.EffectQualifier.Drain) && a.e.Effect == DojomonEffect.EffectType.Health).Select(a => a.a).ToList();

                    if (heals.Count > 0)
                    {
                        if (preferEnemyOverSelf || preferSelfOverEnemy) //taptitude: if target is valid
                        {
                            // Acolyte casters always take this branch; others only when the roll
                            // exceeds 0.75, about one call in four if RandomFloat is uniform.
                            if (caster.Dojomon.DojomonType == DojomonType.Acolyte || MathUtil.RandomFloat(0, 1) > 0.75f)
                            {
                                // If no heal fits the restriction, actionDecided stays false and
                                // the energy and offensive steps run instead.
                                var validHeals = heals.Where(a => !justHealOther || a.Target == DojomonAbility.TargetType.Ally || a.Target == DojomonAbility.TargetType.AllAlly);
                                if (validHeals.Count() > 0)
                                {
                                    availableAbilities = validHeals.ToList();
                                    preferredTarget = allyNeedingHealing;
                                    actionDecided = true;
                                }
                            }
                        }
                    }

                    bool justAPOther = preferAllyOverSelf && !preferSelfOverAly;
                    // Built like heals, but keyed on AP effects and limited to abilities with a
                    // positive AP cost. It is built before the actionDecided check because the
                    // offensive filter below also excludes these.
                    List<DojomonAbility> energySpells = evaluatedAbilities.Where(a => a.AP > 0).SelectMany(a => a.Effects, (a, e) => new { a, e }).Where(a => (a.e.Qualifier == DojomonEffect.EffectQualifier.Increase || a.e.Qualifier == DojomonEffect.EffectQualifier.Drain) && a.e.Effect == DojomonEffect.EffectType.AP).Select(a => a.a).ToList();
                    if (actionDecided == false && energySpells.Count > 0)
                    {
                        // preferredTarget becomes the lowest-AP teammate even when the chosen
                        // spell targets Self or AllAlly, where ChooseTargets does not use it.
                        if (preferSelfOverAly || preferAllyOverSelf) //taptitude: if target is valid
                        {
                            if (caster.Dojomon.DojomonType == DojomonType.Acolyte || MathUtil.RandomFloat(0, 1) > 0.75f)
                            {
                                var validEnergySpells = energySpells.Where(a => !justAPOther || a.Target == DojomonAbility.TargetType.Ally || a.Target == DojomonAbility.TargetType.AllAlly);
                                if (validEnergySpells.Count() > 0)
                                {
                                    availableAbilities = validEnergySpells.ToList();
                                    preferredTarget = allyNeedingEnergy;
                                    actionDecided = true;
                                }
                            }
                        }
                    }

                    if (actionDecided == false)
                    {
                        // && binds tighter than ||, so an ability qualifies if it is neither a
                        // heal nor an energy spell, or if its Category is "Curse" whatever its
                        // effects. Zero-cost abilities are then dropped. If none qualify,
                        // availableAbilities remains the full affordable list.
                        var options = availableAbilities.Where(a => heals.Contains(a) == false && energySpells.Contains(a) == false || a.Category == "Curse").Where(a => a.AP > 0);
                        var curses = options.ToList();
                        if (curses.Count > 0)
                        {
                            availableAbilities = curses;

                            if (curses.Count > 1)
                            {
                                if (MathUtil.RandomFloat(0, 1) < 0.5f)
                                {
                                    //half the time, crop out half the spells
                                    var topSpells = curses.Where(a => a != LastAbility).OrderByDescending(a => a.AP).ToList();
                                    availableAbilities.Clear();
                                    for (int i = 0; i < (topSpells.Count + 1) / 2; i++)
                                    {
                                        availableAbilities.Add(topSpells[i]);
                                    }
                                }
                                if (MathUtil.RandomFloat(0, 1) < 0.5f)
                                {
                                    //half the time, prefer a specific spell type
                                    var statPref = caster.CurrentStatValues[DojomonStats.ValueType.Strength] > caster.CurrentStatValues[DojomonStats.ValueType.Magic] ? DojomonStats.ValueType.Strength : DojomonStats.ValueType.Magic;
                                    // Keeps abilities with an effect whose Modifier is the
                                    // preferred stat, listed once per matching effect; the
                                    // narrowing applies only if something matches.
                                    var prefSpells = availableAbilities.SelectMany(a => a.Effects, (a, e) => new { a, e }).Where(a => a.e.Modifier == statPref).Select(a => a.a).ToList();
                                    if (prefSpells.Count > 0)
                                    {
                                        availableAbilities = prefSpells;
                                    }
                                }
                            }
                        }
                    }
                }
                // The index is drawn by RandomInt from 0 and the count. LastAbility records the
                // pick for the next call's cropping step.
                var ability = availableAbilities[MathUtil.RandomInt(0, availableAbilities.Count)];
                response.Ability = ability;
                response.Targets = ChooseTargets(ability, caster, preferredTarget);
                LastAbility = ability;
            }
            return response;
        }

        private List<DojomonBattleState> ChooseTargets(DojomonAbility ability, DojomonBattleState caster, DojomonBattleState preferredTarget)
        {
            // If the battle system offers no options, an empty list is returned whatever the
            // target type.
            var options = caster.BattleSystem.GetTargetOptions(ability, caster);

            if (options.Count > 0)
            {
                switch (ability.Target)
                {
                    case DojomonAbility.TargetType.Enemy:
                    case DojomonAbility.TargetType.Ally:
                        {
                            // A preferred target from the heal or energy step wins only if the
                            // battle system lists it as a valid option.
                            if (preferredTarget != null && options.Contains(preferredTarget))
                            {
                                options = new List<DojomonBattleState>() { preferredTarget };
                            }
                            else
                            {
                                // The target with the caster's highest elemental modifier comes
                                // first; OrderByDescending is stable, so ties keep the
                                // GetTargetOptions order.
                                DojomonBattleState bestOption = options.OrderByDescending(t => caster.BattleSystem.GetElementalModifier(caster, t)).FirstOrDefault();

                                foreach (var e in ability.Effects)
                                {
                                    // Only the first Drain effect is examined, since the break
                                    // below ends the loop. An AP drain moves off a target with no
                                    // AP to the next best by modifier, if one exists, while a
                                    // Health drain changes nothing.
                                    if (e.Qualifier == DojomonEffect.EffectQualifier.Drain && bestOption != null)
                                    {
                                        switch (e.Effect)
                                        {
                                            case DojomonEffect.EffectType.AP:
                                                {
                                                    if (bestOption.CurrentStatValues[DojomonStats.ValueType.AP] <= 0)
                                                    {
                                                        var nextBest = options.Where(t => t != bestOption).OrderByDescending(t => caster.BattleSystem.GetElementalModifier(caster, t)).FirstOrDefault();
                                                        if (nextBest != null)
                                                        {
                                                            bestOption = nextBest;
                                                        }
                                                    }
                                                }
                                                break;
                                            case DojomonEffect.EffectType.Health:
                                                break;
                                        }
                                        break;
                                    }
                                }

                                // Single-target abilities always resolve to exactly one target
                                // here.
                                options = new List<DojomonBattleState>() { bestOption };
                            }
                        }
                        break;
                    // Self and all-target abilities return the full option list as given.
                    case DojomonAbility.TargetType.Self:
                    case DojomonAbility.TargetType.AllAlly:
                    case DojomonAbility.TargetType.AllEnemy:
                        break;
                    default:
                        break;
                }
            }

            return options;
        }

        /// <summary>
        /// Set only when GetAction picks an ability. It is null before the first pick, so the
        /// cropping step then excludes nothing.
        /// </summary>
        public DojomonAbility LastAbility { get; private set; }
        public DojomonType DojomonType { get; private set; }
    }
}
