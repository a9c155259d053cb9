using System;
using System.Collections.Generic;
using MiveNix;

namespace Taptitude.Screens
{
    /// <summary>
    /// One stage of Throwing Star: its name, its script, and when it ends.
    /// </summary>
    public class ThrowingStarStage
    {
        /// <summary>Shown when the stage starts; an empty name shows nothing.</summary>
        public string Name { get; set; }

        /// <summary>Runs once before the name is shown.</summary>
        public Action InitializeStage { get; set; }

        /// <summary>The stage script.</summary>
        public Func<IEnumerable<IOperation>> RunStage { get; set; }

        /// <summary>Longest time the script may run before it is cancelled.</summary>
        public TimeSpan FinishTime { get; set; }

        /// <summary>Ends the stage early once it returns true; null never ends it.</summary>
        public Func<bool> FinishPredicate { get; set; }

        /// <summary>Seconds waited after the stage is cleaned up.</summary>
        public double PostDelay { get; set; }
    }
}
