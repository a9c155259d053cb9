/*
 * Declares a step that a SequenceProcessor runs, receiving elapsed time by reference and returning
 * a bool.
 */
namespace MiveNix
{
    public interface IOperation
    {
        bool Execute(SequenceProcessor processor, ref float elapsedTime);
    }
}
