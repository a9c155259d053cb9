/*
 * Lists formula options numbered one to five, so a default zero value matches none of them.
 */
using Microsoft.Xna.Framework;

namespace Algorithms
{
    public enum HeuristicFormula
    {
        Manhattan = 1,
        MaxDXDY = 2,
        DiagonalShortCut = 3,
        Euclidean = 4,
        EuclideanNoSQR = 5
    }
}
