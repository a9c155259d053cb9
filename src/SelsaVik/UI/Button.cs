/*
 * Holds a label and a rectangle for a button and offers Update and Draw with the same signatures
 * as IMenu's members, without implementing that interface; both bodies are empty.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SelsaVik.UI
{
    /// <summary>
    /// A clickable, clear, TouchArea.
    /// </summary>
    public class Button
    {
        // __ Members ________________________________________________
        private String text;
        private Rectangle area;

        // __ Methods ________________________________________________
        public void Update(float elapsed)
        {
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch, float percentage)
        {
        }
    }
}
