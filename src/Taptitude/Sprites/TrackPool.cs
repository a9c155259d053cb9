/*
 * Recycles track tiles of one subtype. Aquire returns the most recently released tile, or builds
 * one for the stored screen when the stack is empty. Release stacks a tile only if it is a T and
 * returns false otherwise. Tiles come back in whatever state they were released in.
 */
namespace Taptitude.Sprites
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Content;
    using Taptitude.Screens;

    public class TrackPool<T> where T : TrackSprite
    {
        public TrackPool(RunnerSpriteScreen screen, Func<RunnerSpriteScreen, TrackSprite> constructor)
        {
            _screen = screen;
            _constructor = constructor;
        }

        public T Aquire()
        {
            if (_pool.Count > 0)
            {
                return _pool.Pop();
            }

            // If the constructor builds a tile that is not a T, the as cast yields null.
            return _constructor(_screen) as T;
        }

        public bool Release(TrackSprite t)
        {
            if (t is T)
            {
                var cast = t as T;
                _pool.Push(cast);
                return true;
            }
            return false;
        }

        private RunnerSpriteScreen _screen;
        private Func<RunnerSpriteScreen, TrackSprite> _constructor;
        private Stack<T> _pool = new Stack<T>();
    }
}
