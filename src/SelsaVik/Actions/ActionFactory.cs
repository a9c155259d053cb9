/*
 * Base for objects that build an IGameAction for the player. By default a factory reports no
 * active effect, is enabled, accepts every gesture and draws nothing. The ui field is set through
 * SetUserInterface, which must run before any subclass member that reads ui.Mob.
 */
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.UI;

namespace SelsaVik.Actions
{
    public abstract class ActionFactory
    {
        protected UserInterface ui;
        public abstract IGameAction GetAction();

        public virtual bool ActiveEffect
        {
            get { return false; }
        }

        public virtual bool IsEnabled
        {
            get { return true; }
        }

        public virtual void SetUserInterface(UserInterface ui)
        {
            this.ui = ui;
        }

        public virtual bool HandleGesture(Microsoft.Xna.Framework.Input.Touch.GestureSample gesture, Vector2 fixedPosition)
        {
            return true;
        }
        public virtual void Draw(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
        }
    }
}
