/*
 * Pairs a DojomonType with its DojomonTrainingRequirement for one evolution option.
 */
using System;
using MiveNix;

namespace Taptitude.Dojomon
{
    public class DojomonEvolutionOption
    {
        public DojomonType Type;
        public DojomonTrainingRequirement TrainingRequirement;
    }
}
