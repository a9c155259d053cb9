/*
 * Owns a screen layer's layout tree and dispatches input to its controls. Update measures and then
 * arranges the root element at RootSize. Each route method builds a list from a target control up
 * through its control ancestors, runs the Preview handlers from the outermost ancestor inward,
 * then the plain handlers from the target outward, stopping both phases at the first handler that
 * returns true. A touch stays tied to the control hit at its begin until its end; actions and
 * gestures start from the focus control.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Input;
using MiveNix.Graphics;
using MiveNix.Util;

namespace MiveNix.Layout
{
    public class LayoutManager
    {
        public Element RootElement { get; private set; }
        public ScreenLayer ScreenLayer { get; private set; }

        /// <summary>
        /// The field is updated before the callbacks run, so the old control sees HasFocus false in
        /// OnLostFocus and the new one sees true in OnGotFocus; assigning the current value fires
        /// nothing.
        /// </summary>
        private Control _focusControl;
        public Control FocusControl 
        {
            get { return _focusControl; }
            internal set
            {
                if (value != _focusControl)
                {
                    Control old = _focusControl;
                    _focusControl = value;
                    if (old != null)
                    {
                        old.OnLostFocus();
                    }
                    if (_focusControl != null)
                    {
                        _focusControl.OnGotFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Reused on every route call and rebuilt by BuildInputRoute; index 0 is the target and the
        /// last entry is its outermost control ancestor.
        /// </summary>
        private List<Control> _inputRoute = new List<Control>();
        /// <summary>
        /// Maps touch id to captured control; filled by RouteTouchBegin and emptied by
        /// RouteTouchEnd, ClearCaptureControl or ClearCaptureControls.
        /// </summary>
        private Dictionary<int, Control> _captureControls = new Dictionary<int, Control>();

        public LayoutManager(ScreenLayer screenLayer)
        {
            ScreenLayer = screenLayer;

            RootElement = new Element();
            // Adding the root's sprite under the sprite manager's root puts the layout tree into
            // the sprite tree, so hit tests from either root can reach layout sprites.
            screenLayer.SpriteManager.Root.Children.Add(RootElement.Sprite);

            Vector2 virt = ScreenLayer.Screen.ScreenManager.Game.SpacialManager.GameplayVirtualSize;
            // Defaults to the game's virtual gameplay size; setting RootSize changes the bounds
            // used on the next Update.
            RootSize = new Vector2(virt.X, virt.Y);
        }

        public Vector2 RootSize { get; set; }

        public void Update(GameEngineTime time)
        {
            Vector2 size = RootSize;
            BoundingRect bounds = new BoundingRect(Vector2.Zero, size);

            // Measure must come first, because arrange steps such as ScrollViewer's place children
            // by the DesiredSize that measure produces.
            RootElement.Measure(size);
            RootElement.Arrange(bounds);
        }

        public Control GetCaptureControl(int id)
        {
            Control control;
            // Returns null when no control is captured for the id.
            _captureControls.TryGetValue(id, out control);
            return control;
        }

        public void ClearCaptureControl(int id)
        {
            if (_captureControls.ContainsKey(id))
            {
                _captureControls.Remove(id);
            }
        }

        public void ClearCaptureControls()
        {
            _captureControls.Clear();
            // The focus field is cleared directly, so unlike setting FocusControl, no OnLostFocus
            // is called on the control that had focus.
            _focusControl = null;
        }

        public void RouteBeginAction(Object sender, ActionEventArgs e)
        {
            // Id -1 is looked up in the capture table; touch begin stores captures under touch
            // ids, so without an entry for -1 the route starts at FocusControl.
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            // Example: a route of button, panel and page runs the previews on page, panel, button
            // and then OnBeginAction on button, panel, page. If the panel's preview returns true,
            // the button gets no preview and no begin handler runs at all.
            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                // The sender is cast for every call, so it must be an InputMapper whenever the
                // route is not empty.
                handled = _inputRoute[i].OnPreviewBeginAction((InputMapper)sender, e);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnBeginAction((InputMapper)sender, e);
            }
        }

        public void RouteRepeatAction(Object sender, ActionEventArgs e)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewRepeatAction((InputMapper)sender, e);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnRepeatAction((InputMapper)sender, e);
            }
        }

        public void RouteEndAction(Object sender, ActionEventArgs e)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewEndAction((InputMapper)sender, e);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnEndAction((InputMapper)sender, e);
            }
        }

        public void RouteTouchBegin(int id, Vector2 position)
        {
            // Capture is set before the route is built, so this touch starts at the control under
            // the point; when the hit test finds no control, the table is left as it was for this
            // id.
            UpdateCaptureControl(id, position);

            BuildInputRoute(id);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewTouchBegin(id, position);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnTouchBegin(id, position);
            }
        }

        public void RouteTouchMove(int id, Vector2 position)
        {
            // No new hit test is made: the route uses the control captured at begin, so that
            // control keeps getting moves after the point leaves it.
            BuildInputRoute(id);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewTouchMove(id, position);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnTouchMove(id, position);
            }
        }

        public void RouteTouchEnd(int id, Vector2 position)
        {
            // Built before the capture is removed, so the captured control still receives the end.
            BuildInputRoute(id);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewTouchEnd(id, position);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnTouchEnd(id, position);
            }

            // After removal, a later route for this id falls back to the focus control until the
            // next touch begin.
            if (_captureControls.ContainsKey(id))
            {
                _captureControls.Remove(id);
            }
        }

        public void RouteVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            // Gestures carry no id, so they are routed like actions: from the capture under -1 if
            // there is one, otherwise from the focus control.
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewVerticalDrag(position, delta, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnVerticalDrag(position, delta, timeStamp);
            }
        }

        public void RouteTap(Vector2 position, TimeSpan timeStamp)
        {
            // The tap position is passed on to the handlers but does not pick the target; the
            // route is the same focus chain used for other gestures.
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewTap(position, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnTap(position, timeStamp);
            }
        }

        public void RoutePinchComplete(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewPinchComplete(position, delta, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnPinchComplete(position, delta, timeStamp);
            }
        }

        public void RoutePinch(Vector2 position, Vector2 position2, Vector2 delta, Vector2 delta2, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewPinch(position, position2, delta, delta2, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnPinch(position, position2, delta, delta2, timeStamp);
            }
        }

        public void RouteHorizontalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewHorizontalDrag(position, delta, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnHorizontalDrag(position, delta, timeStamp);
            }
        }

        public void RouteHold(Vector2 position, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewHold(position, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnHold(position, timeStamp);
            }
        }

        public void RouteFreeDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewFreeDrag(position, delta, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnFreeDrag(position, delta, timeStamp);
            }
        }

        public void RouteFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewFlick(position, delta, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnFlick(position, delta, timeStamp);
            }
        }

        public void RouteDragComplete(Vector2 position, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewDragComplete(position, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnDragComplete(position, timeStamp);
            }
        }

        public void RouteDoubleTap(Vector2 position, TimeSpan timeStamp)
        {
            BuildInputRoute(-1);

            int count = _inputRoute.Count;
            bool handled = false;

            for (int i = count - 1; i >= 0 && !handled; i--)
            {
                handled = _inputRoute[i].OnPreviewDoubleTap(position, timeStamp);
            }

            for (int i = 0; i < count && !handled; i++)
            {
                handled = _inputRoute[i].OnDoubleTap(position, timeStamp);
            }
        }

        private void UpdateCaptureControl(int id, Vector2 pos)
        {
            // The hit test starts at the layout root's sprite rather than at the sprite manager's
            // root.
            Sprite sprite = RootElement.Sprite.HitTestPoint(pos);
            Control found = null;

            // Walks up from the hit sprite to the first one tagged with an Element and stops
            // there, even if that element yields no control.
            while (sprite != null)
            {
                if (sprite.Tag is Element)
                {
                    found = (sprite.Tag as Element).GetNearestControl(pos);
                    break;
                }

                sprite = sprite.Parent;
            }

            if (found != null)
            {
                _captureControls[id] = found;
            }
        }

        private void BuildInputRoute(int id)
        {
            // A null starting control leaves the route empty, and the route methods then call no
            // handler.
            _inputRoute.Clear();

            Control control;
            if (!_captureControls.TryGetValue(id, out control))
            {
                control = FocusControl;
            }

            Element current = control;
            while (current != null)
            {
                // Elements that are not controls, such as a Border or Image in between, are left
                // out, but the walk still continues through their parents.
                if (current is Control)
                {
                    _inputRoute.Add(current as Control);
                }
                current = current.Parent;
            }
        }
    }
}
