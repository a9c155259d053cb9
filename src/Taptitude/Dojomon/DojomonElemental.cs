/*
 * Elements a Dojomon can have: fire, nature or water.
 */
namespace Taptitude.Dojomon
{
    public enum DojomonElemental
    {
        Fire,
        Nature,
        Water,
    }
}
