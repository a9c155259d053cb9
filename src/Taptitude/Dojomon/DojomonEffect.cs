/*
 * Describes one effect of an ability, read from a JSON object. Three names are parsed into enums
 * without regard to case: the stat affected, the kind of change, and a stat ValueType modifier. A
 * numeric Value and an integer Duration are read alongside them. The values are set only in the
 * constructor, and a name that matches no enum member makes Enum.Parse throw ArgumentException.
 */
using System;
using MiveNix.Util;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Xna.Framework.Content;
using MiveNix.Core;
using Taptitude.Upgrades;

namespace Taptitude.Dojomon {
    public class DojomonEffect {
        public DojomonEffect(JObject jsonObject) {
            Effect = (EffectType)Enum.Parse(typeof(EffectType), (string)jsonObject["Effect"], true);
            Qualifier = (EffectQualifier)Enum.Parse(typeof(EffectQualifier), (string)jsonObject["Qualifier"], true);
            // Modifier uses the stat ValueType enum, whose members include None as well as the
            // eight stats.
            Modifier = (DojomonStats.ValueType)Enum.Parse(typeof(DojomonStats.ValueType), (string)jsonObject["Modifier"], true);
            Value = (float)jsonObject["Value"];
            Duration = (int)jsonObject["Duration"];
        }

        public enum EffectType {
            AP,
            Health,
            Speed,
            Defense,
            Evasion,
            Accuracy,
            Strength,
            Magic,
            Target
        }

        public enum EffectQualifier {
            Increase,
            Decrease,
            Drain,
            Intercept,
            Counter,
        }

        public EffectType Effect { get; private set; }
        public EffectQualifier Qualifier { get; private set; }
        public DojomonStats.ValueType Modifier { get; private set; }
        public float Value { get; private set; }
        public int Duration { get; private set; }
    }
}
