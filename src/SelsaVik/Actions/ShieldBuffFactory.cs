/*
 * Spell factory that gives the player a Defense bonus of 2 for as many ticks as the player's
 * current Intellect, returned as a SpellEffectAction. The bonus is stored under the effect's name,
 * which ActiveEffect also uses to tell whether the shield is running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.UI;
using SelsaVik.Objects;
using SelsaVik.Actions.SpellEffects;
using SelsaVik.Objects.Mobs;

namespace SelsaVik.Actions
{
    public class ShieldBuffFactory : ActionFactory
    {
        private string name = "SheildSpell";

        public override bool ActiveEffect
        {
            get
            {
                return ui.Mob.SpellEffects.HasEffect(name);
            }
        }

        public override IGameAction GetAction()
        {
            // Ticks is read when the action is built, e.g. Intellect 5 gives 5 ticks.
            SpellEffect effect = new SpellEffect(ui.Mob, name)
            {
                OnEffectBegins = () =>
                {
                    ui.Mob.Statistics.Defense.SetBonus(name, 2);
                },
            
                OnEffectEnds = () =>
                {
                    // Ending sets the named bonus back to 0 rather than removing it.
                    ui.Mob.Statistics.Defense.SetBonus(name, 0);
                },

                Ticks = ui.Mob.Statistics.Intellect.Current,   
            };

            return new SpellEffectAction(ui.Mob, effect);
        }
    }
}
