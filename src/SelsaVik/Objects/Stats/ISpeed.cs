/*
 * Exposes a read-only integer speed value for an object.
 */
namespace SelsaVik.Objects.Stats
{
    public interface ISpeed
    {
        int Speed { get; }
    }
}
