/*
 * A button pressed by the A or Start action, by a touch that begins and ends on it, or by
 * SimulatePressed, with a click sound each time unless disabled. A press raises Pressed, or
 * focuses the group's page when no handler is subscribed.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Layout
{
    public class ZoomUIButton : ButtonBase
    {
        public ZoomUIButton(ScreenLayer layer, string text, SpriteFont font)
            : base(layer, text, font)
        {
        }

        public override bool OnEndAction(InputMapper sender, ActionEventArgs e)
        {
            var b = base.OnEndAction(sender, e);
            // The base handler runs first; its result is returned only for other actions.
            if (e.Action.Name == "A" || e.Action.Name == "Start")
            {
                PlayPressedSound();
                OnPressed();
                return true;
            }
            return b;
        }
        /// <summary>
        /// A touch is taken, and focus set, only when the button belongs to a group whose page is
        /// the active ZoomUI page and it has an action; otherwise the touch is declined.
        /// </summary>
        public override bool OnTouchBegin(int id, Vector2 position)
        {
            //render takes care of culling; just check that we care about input
            if (Group != null && Group.Page.ZoomUI != null && Group.Page.ZoomUI.IsPageActive(Group.Page) && HasAction)
            {
                HasFocus = true;
                return true;
            }
            return false;
        }
        public override bool OnTouchEnd(int id, Vector2 position)
        {
            // Only a touch that gained focus in OnTouchBegin, or one arriving while focus is
            // already held, counts as a press.
            if (HasFocus)
            {
                SimulatePressed();
                return true;
            }
            return base.OnTouchEnd(id, position);
        }

        /// <summary>
        /// Takes focus first if needed, so a press from code behaves like one from touch.
        /// </summary>
        public void SimulatePressed()
        {
            if (!HasFocus)
            {
                HasFocus = true;
            }
            OnPressed();
            PlayPressedSound();
        }
        public bool PressSoundDisabled
        {
            get;
            set;
        }
        protected virtual void PlayPressedSound()
        {
            if (!PressSoundDisabled)
            {
                ServiceCache<SoundManager>.Get(ScreenLayer.Screen.ScreenManager.Game).PlayEffect("menuButton", SoundEffectPlayFlags.None, 0.5f);
            }
        }
        protected virtual void OnPressed()
        {
            if (Pressed != null)
            {
                Pressed(this, EventArgs.Empty);
            }
            else if (Group != null)
            {
                Group.Page.HasFocus = true;
            }
        }

        /// <summary>
        /// True only while a Pressed handler is subscribed; without one, OnTouchBegin declines
        /// touches.
        /// </summary>
        public override bool HasAction
        {
            get
            {
                return Pressed != null;
            }
        }

        public event EventHandler Pressed;
    }
}
