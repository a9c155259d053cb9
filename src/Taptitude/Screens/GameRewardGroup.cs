/*
 * A text caption paired with a sequence of game rewards.
 */
using System;
using System.Collections.Generic;

namespace Taptitude.Screens
{
    public struct GameRewardGroup
    {
        public String Text;
        public IEnumerable<GameReward> Rewards;
    }
}
