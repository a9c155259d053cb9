/*
 * Pairs a factory with the data a menu entry shows (name, sprite, skill point cost, optional
 * count) and forwards gesture handling, action creation and drawing to that factory. Subclasses
 * decide ActiveEffect and IsEnabled, and may wrap GetAction with extra bookkeeping before or after
 * the factory produces an action.
 */
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik.Objects;
using SelsaVik.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SelsaVik.Actions
{
    public abstract class ActionHandler
    {
        protected ActionFactory factory;

        public string Name;
        public Sprite Sprite;
        public int SkillPointCost;
        public int? Count = null;
        
        protected UserInterface ui;

        public ActionHandler(ActionFactory factory)
        {
            this.factory = factory;
        }

        public ActionFactory Factory { get { return factory; } }

        public abstract bool ActiveEffect { get; }
        public abstract bool IsEnabled { get; }

        public virtual void SetUserInterface(UserInterface ui)
        {
            this.ui = ui;
            // The factory gets the same UI, because factory code reads ui.Mob and cannot work with
            // it unset.
            factory.SetUserInterface(ui);
        }

        public virtual bool HandleGesture(GestureSample gesture, Vector2 fixedPosition)
        {
            return factory.HandleGesture(gesture, fixedPosition);
        }

        public virtual IGameAction GetAction()
        {
            return factory.GetAction();
        }

        public virtual void Draw(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            factory.Draw(elapsed, spriteBatch, area);
        }
    }
}
