/*
 * Creates a list of shooter Mobiles for a requested count.
 */
using System.Collections.Generic;

namespace Taptitude.Source.Screens.Games.Shooter.Spawners
{
    public interface IMobileSpawner
    {
        List<Mobile> CreateMobiles(int number);
    }
}
