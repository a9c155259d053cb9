/*
 * Declares writable experience, a read-only threshold, and a hook that receives a level change
 * amount.
 */
namespace SelsaVik.Objects.Stats
{
    public interface ILevelable
    {
        int Experience { get; set; }
        int ExperienceToLevel { get; }
        void OnLevelChanged(int amount);
    }
}
