/*
 * Converts between the library's PlayerIndexEx and XNA's PlayerIndex, in both directions, for
 * players One through Four.
 */
using System;

namespace MiveNix.Input
{
    public static class PlayerIndexHelper
    {
        /// <summary>
        /// Each of the four named cases maps to the member of the same name in the other enum.
        /// </summary>
        public static Microsoft.Xna.Framework.PlayerIndex Convert(PlayerIndexEx player)
        {
            switch (player)
            {
                case PlayerIndexEx.One:
                    return Microsoft.Xna.Framework.PlayerIndex.One;
                case PlayerIndexEx.Two:
                    return Microsoft.Xna.Framework.PlayerIndex.Two;
                case PlayerIndexEx.Three:
                    return Microsoft.Xna.Framework.PlayerIndex.Three;
                case PlayerIndexEx.Four:
                    return Microsoft.Xna.Framework.PlayerIndex.Four;
            }

            // Reached by any value outside the four cases, such as an out-of-range integer cast to
            // the enum.
            throw new ArgumentOutOfRangeException("player");
        }

        public static PlayerIndexEx Convert(Microsoft.Xna.Framework.PlayerIndex player)
        {
            switch (player)
            {
                case Microsoft.Xna.Framework.PlayerIndex.One:
                    return PlayerIndexEx.One;
                case Microsoft.Xna.Framework.PlayerIndex.Two:
                    return PlayerIndexEx.Two;
                case Microsoft.Xna.Framework.PlayerIndex.Three:
                    return PlayerIndexEx.Three;
                case Microsoft.Xna.Framework.PlayerIndex.Four:
                    return PlayerIndexEx.Four;
            }

            // Same rule as the other overload, applied to an XNA index outside One to Four.
            throw new ArgumentOutOfRangeException("player");
        }
    }
}
