/*
 * Holds a reference to the player entity, given at construction.
 */
using XnaEngine.Components;

namespace MoonMiner.Components
{
    class HasPlayer : Component
    {
        public Entity Player;

        public HasPlayer(Entity Player)
        {
            this.Player = Player;
        }
    }
}
