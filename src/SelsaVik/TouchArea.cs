/*
 * Tracks one touch that starts inside a rectangle and reports how far it is from the rectangle's
 * centre. Update, called once per frame, reads the touch panel, follows the remembered touch id
 * while it stays strictly inside the area, and otherwise picks up a newly pressed touch there.
 * Thumbstick then gives the raw, unnormalised offset from the centre, or zero when no touch is
 * held.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik
{
	public class TouchArea
	{
        public Vector2? ThumbstickCenter { get; private set; }
        
        private Rectangle area;
        private Vector2 position;
        private int id = -1;

		public TouchArea(Rectangle area)
		{
			this.area = area;
		}
		
        public Vector2 Thumbstick
        {
            get
            {
                if(ThumbstickCenter.HasValue == false)
                    return Vector2.Zero;

                return position - ThumbstickCenter.Value;
            }
        }
        
        public void Update()
        {
            TouchLocation? touch = null;
            TouchCollection touchState = TouchPanel.GetState();
            foreach (TouchLocation tl in touchState)
            {
                if (tl.Id == id)
                {
                    // Leaving the area drops the tracked id; unless another new press is found in
                    // this same pass, the centre is cleared below.
                    if (tl.Position.X > this.area.Left && tl.Position.X < this.area.Right && tl.Position.Y > this.area.Top && tl.Position.Y < this.area.Bottom)
                    {
                        touch = tl;
                    }
                    else
                    {
                        id = -1;
                    }                    
                    continue;
                }
                
                TouchLocation prev;
                // Uses the previous location when there is one; it must be in the Pressed state
                // and lie strictly inside the area, so touches on the edges do not count.
                if(!tl.TryGetPreviousLocation(out prev))
                    prev = tl;
                if (id == -1 && prev.State == TouchLocationState.Pressed && prev.Position.X > this.area.Left && prev.Position.X < this.area.Right && prev.Position.Y > this.area.Top && prev.Position.Y < this.area.Bottom)
                {
                    touch = prev;                        
                }
            }

            if (touch.HasValue)
            {
                if (ThumbstickCenter.HasValue == false)
                {
                    // The centre is the area's centre, not the touch point, so a press near an
                    // edge yields a large offset at once.
                    ThumbstickCenter = new Vector2(area.Center.X, area.Center.Y);
                }

                position = touch.Value.Position;
                id = touch.Value.Id;
            }
            else
            {
                ThumbstickCenter = null;
                id = -1;
            }
        }
	}
}
