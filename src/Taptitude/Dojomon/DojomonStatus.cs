/*
 * States a Dojomon can be in: available, training or on a mission.
 */
namespace Taptitude.Dojomon
{
    public enum DojomonStatus
    {
        Available,
        Training,

        Mission,
    }
}
