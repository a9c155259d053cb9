/*
 * Consumable handler that adds one to the scrolls-read score when the base checks pass and an
 * action results. A refused or missing action leaves the score unchanged.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik.Objects;
using SelsaVik.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SelsaVik.Actions
{
    public class ScrollActionHandler : ConsumableActionHandler
    {
        public ScrollActionHandler(string name, Sprite sprite, string upgradeName, int count, Func<string, bool> callback, ActionFactory factory) : base(name, sprite, upgradeName, count, callback, factory)
        {
        }

        public override IGameAction GetAction()
        {
            var action = base.GetAction();

            if (action != null)
            {
                // ui must have been set through SetUserInterface for this lookup.
                ui.Mob.Level.Game.Scoreboard.IncreaseScore(Score.Type.ScrollsRead, 1);
            }

            return action;
        }
    }
}
