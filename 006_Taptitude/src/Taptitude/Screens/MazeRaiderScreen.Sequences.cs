using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    /// <summary>
    /// Hands out the iterators of MazeRaiderScreen.7.cs and .8.cs (aaq, aar, aas, aau, aax, aaz)
    /// under the names the screen's sequences call, and holds the two cached static delegates they
    /// fill in.
    /// </summary>
    public partial class MazeRaiderScreen
    {
        private static Action<Sprite, int, bool, Point> cef;
        private static Action<Sprite, bool> ceg;

        /// <summary>Flashes the loading text until the current maze is loaded.</summary>
        private IEnumerable<IOperation> LoadingScreen()
        {
            return new aaq(-2) { hkm = this };
        }

        private IEnumerable<IOperation> MoveBulletsSequence()
        {
            return new aar(-2) { hku = this };
        }

        private IEnumerable<IOperation> MoveSkeletonsSequence()
        {
            return new aas(-2) { hlb = this };
        }

        private IEnumerable<IOperation> MovePlayerSequence()
        {
            return new aau(-2) { hlj = this };
        }

        /// <summary>Moves each sprite one cell toward getMoveTo's answer, walls permitting.</summary>
        private IEnumerable<IOperation> MoveSprites(Sprite[] sprites, Func<Sprite, Vector2> getMoveTo,
            Action<Sprite, int, bool, Point> onChangeDirection, Action<Sprite, bool> onComplete, float duration)
        {
            return new aax(-2) { hlv = this, hlw = sprites, hlx = getMoveTo, hly = onChangeDirection, hlz = onComplete, hma = duration };
        }

        /// <summary>Slides one queued caption in, lets it drift, and slides it out.</summary>
        private IEnumerable<IOperation> SlideText(TextSlideData data)
        {
            return new aaz(-2) { hmp = this, hmq = data };
        }
    }

    /// <summary>Shades a colour toward black or white by the given amount (0 keeps it).</summary>
    public static class MazeColorExtensions
    {
        public static Color LerpToBlack(this Color color, float amount)
        {
            return Color.Lerp(color, Color.Black, amount);
        }

        public static Color LerpToWhite(this Color color, float amount)
        {
            return Color.Lerp(color, Color.White, amount);
        }
    }
}
