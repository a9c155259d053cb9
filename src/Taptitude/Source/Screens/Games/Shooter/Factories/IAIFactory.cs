/*
 * Creates an AI for a given Mobile in the shooter game.
 */
using Taptitude.Source.Screens.Games.Shooter.AI;

namespace Taptitude.Source.Screens.Games.Shooter.Factories
{
    public interface IAIFactory
    {
        IMobAI CreateAI(Mobile mob);
    }


}
