/*
 * Kinds of Dojomon training: ability, stat, evolve or mission.
 */
namespace Taptitude.Dojomon
{
    public enum DojomonTrainingType
    {
        Ability,
        Stat,
        Evolve,

        Mission,
    };
}
