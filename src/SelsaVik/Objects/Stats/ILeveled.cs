/*
 * Exposes a read-only experience level for anything that carries one.
 */
namespace SelsaVik.Objects.Stats
{
    public interface ILeveled
    {
        int ExperienceLevel { get; }
    }
}
