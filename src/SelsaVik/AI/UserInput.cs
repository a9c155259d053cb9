/*
 * Hands each Update to the game's user interface and returns whatever action it supplies; the
 * constructor's player index and area are not kept.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SelsaVik.Objects;
using SelsaVik.Actions;

namespace SelsaVik.AI
{
    public class UserInput : Input
    {
        public UserInput(Mobile mob, PlayerIndex index, Rectangle area) : base(mob) {}

        public override IGameAction Update(float elapsed)
        {
            IGameAction a = Mob.Level.Game.UserInterface.GetAction();
            
            return a;
        }
    }
}
