/*
 * Pairs the ability an AI picks with the battle states it targets.
 */
using System.Collections.Generic;
using Taptitude.Dojomon;

namespace Taptitude.Screens
{

    public struct AIResponse
    {
        public DojomonAbility Ability;
        public List<DojomonBattleState> Targets;
    }

}
