/*
 * Lists bonus sources, with implicit values counting up from Race at zero.
 */
namespace SelsaVik.Objects.Stats
{
    public enum BonusType
    {
        Race,
        Class,
        Haste,
        Slow,
        Permanent,
        Equipment
    }
}
