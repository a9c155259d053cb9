using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    /// <summary>
    /// Hands out the iterators of MazeRaiderScreen.Iterators.cs and .8.cs (LoadingScreenIterator, MoveBulletsIterator, MoveSkeletonsIterator, MovePlayerIterator, MoveSpritesIterator, SlideTextIterator)
    /// under the names the screen's sequences call, and holds the two cached static delegates they
    /// fill in.
    /// </summary>
    public partial class MazeRaiderScreen
    {
        private static Action<Sprite, int, bool, Point> cachedNotifyBulletMove;
        private static Action<Sprite, bool> cachedNotifySkeletonMoved;

        /// <summary>Flashes the loading text until the current maze is loaded.</summary>
        private IEnumerable<IOperation> LoadingScreen()
        {
            return new LoadingScreenIterator(-2) { screen = this };
        }

        private IEnumerable<IOperation> MoveBulletsSequence()
        {
            return new MoveBulletsIterator(-2) { screen = this };
        }

        private IEnumerable<IOperation> MoveSkeletonsSequence()
        {
            return new MoveSkeletonsIterator(-2) { screen = this };
        }

        private IEnumerable<IOperation> MovePlayerSequence()
        {
            return new MovePlayerIterator(-2) { screen = this };
        }

        /// <summary>Moves each sprite one cell toward getMoveTo's answer, walls permitting.</summary>
        private IEnumerable<IOperation> MoveSprites(Sprite[] sprites, Func<Sprite, Vector2> getMoveTo,
            Action<Sprite, int, bool, Point> onChangeDirection, Action<Sprite, bool> onComplete, float duration)
        {
            return new MoveSpritesIterator(-2) { screen = this, spritesArgument = sprites, getMoveToArgument = getMoveTo, onChangeDirectionArgument = onChangeDirection, onCompleteArgument = onComplete, durationArgument = duration };
        }

        /// <summary>Slides one queued caption in, lets it drift, and slides it out.</summary>
        private IEnumerable<IOperation> SlideText(TextSlideData data)
        {
            return new SlideTextIterator(-2) { screen = this, dataArgument = data };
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
