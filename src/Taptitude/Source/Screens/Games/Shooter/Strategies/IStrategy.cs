/*
 * A shooter strategy that yields operations on each Tick and exposes a Complete flag.
 */
using System.Collections.Generic;
using MiveNix;

namespace Taptitude.Source.Screens.Games.Shooter.Strategies
{
    public interface IStrategy
    {
        bool Complete { get; }

        IEnumerable<IOperation> Tick();
    }
}
