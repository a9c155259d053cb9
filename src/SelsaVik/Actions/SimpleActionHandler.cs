/*
 * Action handler for plain actions: it reports no active effect and is enabled whatever its
 * factory says, and forwards gestures, drawing and action creation to the factory through the base
 * class.
 */
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik.Objects;
using SelsaVik.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SelsaVik.Actions
{
    public class SimpleActionHandler : ActionHandler
    {
        public override bool ActiveEffect
        {
            get { return false; }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }

        public SimpleActionHandler(string name, Sprite sprite, ActionFactory factory) : base(factory)
        {
            Name = name;
            Sprite = sprite;
        }
    }
}
