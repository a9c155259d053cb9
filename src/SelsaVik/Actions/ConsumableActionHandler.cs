/*
 * Action handler for limited-use items. After the factory yields an action, a callback given the
 * upgrade name decides whether it goes ahead. A refused action is dropped, and the next gesture
 * then returns false once without reaching the factory.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik.Objects;
using SelsaVik.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SelsaVik.Actions
{
    public class ConsumableActionHandler : ActionHandler
    {
        protected Func<string, bool> callback;
        protected string upgradeName;
        
        public ConsumableActionHandler(string name, Sprite sprite, string upgradeName, int count, Func<string, bool> callback, ActionFactory factory) : base(factory)
        {
            // Count is set here; SimpleActionHandler and SpellActionHandler leave it null.
            base.Count = count;
            this.callback = callback;
            this.upgradeName = upgradeName;
            Name = name;
            Sprite = sprite;
        }

        public override bool ActiveEffect
        {
            get { return factory.ActiveEffect; }
        }

        public override bool IsEnabled
        {
            get { return factory.IsEnabled; }
        }

        /// <summary>
        /// Set when the callback refuses an action and consumed by the next HandleGesture.
        /// </summary>
        bool problem;

        public override bool HandleGesture(GestureSample gesture, Vector2 fixedPosition)
        {
            if (problem)
            {
                problem = false;
                return false;
            }

            return base.HandleGesture(gesture, fixedPosition);
        }

        public override IGameAction GetAction()
        {
            var action = base.GetAction();

            if (action != null)
            {
                // The callback runs only for a non-null action, so it is not consulted while the
                // factory is still waiting for input.
                var result = callback(upgradeName);

                if (!result)
                {
                    problem = true;
                    action = null;
                }
            }

            return action;
        }

    }
}
