/*
 * Action handler for spells that mirrors the factory's ActiveEffect and IsEnabled and charges the
 * spell's skill point cost whenever the factory yields an action.
 */
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik.Objects;
using SelsaVik.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SelsaVik.Actions
{
    public class SpellActionHandler : ActionHandler
    {
        public override bool ActiveEffect
        {
            get { return factory.ActiveEffect; }
        }

        public override bool IsEnabled
        {
            get { return factory.IsEnabled; }
        }

        public SpellActionHandler(string name, Sprite sprite, int spCost, ActionFactory factory) : base(factory)
        {
            SkillPointCost = spCost;
            Name = name;
            Sprite = sprite;
        }

        public override IGameAction GetAction()
        {
            var action = base.GetAction();

            if (action != null)
            {
                // Deducted only when an action is produced: a cost of 3 on 10 skill points leaves
                // 7.
                this.ui.Mob.Statistics.SkillPoints.Current -= SkillPointCost;
            }

            return action;
        }
    }
}
