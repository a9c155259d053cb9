/*
 * Contract for components advanced by an elapsed time given as a float.
 */
namespace MoonMiner.Components
{
    interface IUpdateable
    {
        void Update(float elapsedTime);
    }
}
