/*
 * Factories that each build a fresh steering controller bound to the given Mobile, so spawning
 * code picks flocking or random movement by the factory it holds.
 */
using Taptitude.Source.Screens.Games.Shooter.AI;

namespace Taptitude.Source.Screens.Games.Shooter.Factories
{
    public abstract class AIFactory : IAIFactory
    {
        public abstract IMobAI CreateAI(Mobile mob);
	}

    public class FlockingAIFactory : AIFactory
    {
        public FlockingAIFactory() : base() 
        { 
        }

        public override IMobAI CreateAI(Mobile mob)
        {
            return new FlockingAI(mob);
        }
    }

    public class RandomAIFactory : AIFactory
    {
        public RandomAIFactory() : base() 
        { 
        }

        public override IMobAI CreateAI(Mobile mob)
        {
            return new RandomAI(mob);
        }
    }
}
