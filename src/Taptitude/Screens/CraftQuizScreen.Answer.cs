using System.Collections.Generic;
using MiveNix;

namespace Taptitude.Screens
{
    public partial class CraftQuizScreen
    {
        /// <summary>
        /// Waits until a touch ends on the check or the x button; the check sets _roundAnswer to
        /// true, the x to false.
        /// </summary>
        IEnumerable<IOperation> WaitForAnswer(RecipePart rootPart)
        {
            yield return WaitUntil(f =>
            {
                foreach (var position in _touchEnds.Values)
                {
                    if (_correctButton.HitTestPoint(position) != null)
                    {
                        _roundAnswer = true;
                        return true;
                    }
                    if (_incorrectButton.HitTestPoint(position) != null)
                    {
                        _roundAnswer = false;
                        return true;
                    }
                }
                return false;
            });
        }
    }
}
