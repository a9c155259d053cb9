/*
 * A no-op action that reports itself complete from the start, so PendingActions frees its slot
 * after the first Update. Both Update and Draw do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;

namespace SelsaVik.Actions
{
    public class IdleAction : IGameAction
    {
        public IdleAction()
        {
        }

        public bool IsComplete { get { return true; } }

        public void Update(float elapsedTime)
        {
        }
        /// <summary>
        /// Nothing to draw
        /// </summary>
        /// <param name="elapsed"></param>
        /// <param name="spriteBatch"></param>
        public void Draw(float elapsed, SpriteBatch spriteBatch) { }
    }
}
