/*
 * A fish trait: display and serialized names, a cost, description lines, a per-fish IsEnabled
 * predicate and a separate stored Enabled flag.
 */
using System;
using System.Collections.Generic;

namespace Taptitude.Screens
{
    public struct FishTrait
    {
        public string DisplayName;
        public string SerializeName;
        public Int32 Cost;
        public IEnumerable<string> Description;
        public Func<Fish, Boolean> IsEnabled;
        public Boolean Enabled;
    }
}
