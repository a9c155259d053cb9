// Stand-in for the phone's touch screen. On Android the game's view hands each finger to MonoGame's
// TouchPanel (whose AddEvent is internal to MonoGame); here a press is handed on the same way, from
// the desktop's mouse (FollowMouse, once a frame) or from a caller that touches directly.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.Views
{
    public static class TouchScreen
    {
        private static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod(
            "AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        private static bool _mouseDown;

        /// <summary>Reports finger id at a window position: pressed, moved or released.</summary>
        public static void Touch(int id, TouchLocationState state, Vector2 position)
        {
            AddEvent.Invoke(null, new object[] { id, state, position });
        }

        /// <summary>The left mouse button is finger 0.</summary>
        public static void FollowMouse()
        {
            MouseState mouse = Mouse.GetState();
            var position = new Vector2(mouse.X, mouse.Y);
            bool down = mouse.LeftButton == ButtonState.Pressed;
            if (down)
                Touch(0, _mouseDown ? TouchLocationState.Moved : TouchLocationState.Pressed, position);
            else if (_mouseDown)
                Touch(0, TouchLocationState.Released, position);
            _mouseDown = down;
        }
    }
}
