/*
 * Base class for layout elements that take input. Every handler here returns false, meaning not
 * handled, and subclasses override only the ones they need. LayoutManager builds a route from a
 * target control up through its control ancestors. It calls the Preview variant from the outermost
 * ancestor inward, then the plain variant from the target outward, and the first handler returning
 * true ends both phases. Focus is held by the owning screen layer's LayoutManager rather than by
 * the control itself.
 */
using System;
using MiveNix.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Screens;

namespace MiveNix.Layout
{
    public class Control : Element
    {
        /// <summary>
        /// Set once by the constructor; HasFocus reaches the layout manager through it, so it must
        /// not be null when focus is read or set.
        /// </summary>
        public ScreenLayer ScreenLayer { get; private set; }

        public bool HasFocus
        {
            get { return ScreenLayer.LayoutManager.FocusControl == this; }
            // Goes through LayoutManager.FocusControl, so OnLostFocus and OnGotFocus fire on a
            // change; assigning false sets the focus to null without checking whether this control
            // is the one focused.
            set { ScreenLayer.LayoutManager.FocusControl = value ? this : null; }
        }

        public bool HasCapture { get; set; }
        public bool SkipFocus { get; set; }

        public Control(ScreenLayer screenLayer)
        {
            ScreenLayer = screenLayer;
        }

        /// <summary>
        /// The action handlers receive the InputMapper that raised the action; LayoutManager routes
        /// actions with no touch id, so their route normally starts at the focus control rather
        /// than at a hit-tested control.
        /// </summary>
        public virtual bool OnPreviewBeginAction(InputMapper sender, ActionEventArgs e)
        {
            return false;
        }

        public virtual bool OnBeginAction(InputMapper sender, ActionEventArgs e)
        {
            return false;
        }

        public virtual bool OnPreviewRepeatAction(InputMapper sender, ActionEventArgs e)
        {
            return false;
        }

        public virtual bool OnRepeatAction(InputMapper sender, ActionEventArgs e)
        {
            return false;
        }

        public virtual bool OnPreviewEndAction(InputMapper sender, ActionEventArgs e)
        {
            return false;
        }

        public virtual bool OnEndAction(InputMapper sender, ActionEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Touch handlers receive the touch id; after a touch begins, LayoutManager sends that id's
        /// later moves and end to the control captured at the begin, even after the point has moved
        /// off it.
        /// </summary>
        public virtual bool OnPreviewTouchBegin(int id, Vector2 position)
        {
            return false;
        }

        public virtual bool OnTouchBegin(int id, Vector2 position)
        {
            return false;
        }

        public virtual bool OnPreviewTouchMove(int id, Vector2 position)
        {
            return false;
        }

        public virtual bool OnTouchMove(int id, Vector2 position)
        {
            return false;
        }

        public virtual bool OnPreviewTouchEnd(int id, Vector2 position)
        {
            return false;
        }

        public virtual bool OnTouchEnd(int id, Vector2 position)
        {
            return false;
        }

        /// <summary>
        /// Gesture handlers carry no touch id, so they are routed the same way as actions, with id
        /// -1.
        /// </summary>
        public virtual bool OnPreviewVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewTap(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnTap(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewPinchComplete(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPinchComplete(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewPinch(Vector2 position, Vector2 position2, Vector2 delta, Vector2 delta2, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPinch(Vector2 position, Vector2 position2, Vector2 delta, Vector2 delta2, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewHorizontalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnHorizontalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewHold(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnHold(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewFreeDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnFreeDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewDragComplete(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnDragComplete(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnPreviewDoubleTap(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        public virtual bool OnDoubleTap(Vector2 position, TimeSpan timeStamp)
        {
            return false;
        }

        /// <summary>
        /// Called by the FocusControl setter after the manager's field already points at the new
        /// control; the old control's OnLostFocus runs before the new one's OnGotFocus.
        /// </summary>
        public virtual void OnGotFocus()
        {
        }

        public virtual void OnLostFocus()
        {
        }
    }
}
