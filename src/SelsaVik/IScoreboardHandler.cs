/*
 * Declares score changes per score type: adding an amount or setting the total.
 */
namespace SelsaVik
{
    public interface IScoreboardHandler
    {
        void IncreaseScore(SelsaVik.Score.Type score, double amount);
        void SetTotalScore(SelsaVik.Score.Type score, double amount);
    }
}
