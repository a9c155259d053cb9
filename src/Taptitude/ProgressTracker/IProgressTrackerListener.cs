/*
 * Contract for listeners given elapsed seconds and catalyst events, each with an ID and point
 * count.
 */
namespace Taptitude.ProgressTracker
{
    public interface IProgressTrackerListener
    {
        void UpdateProgress(float seconds);
        void Catalyze(string catalystID, int catalystPoints);
    }
}
