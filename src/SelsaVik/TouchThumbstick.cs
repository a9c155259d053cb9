/*
 * Turns a touch that begins inside a rectangle into a direction. Unlike TouchArea, once a touch id
 * is tracked it is followed anywhere on screen, and a new touch is accepted in any state as long
 * as its previous location is inside the area. Thumbstick returns a unit vector from the area's
 * centre toward the finger, or zero when nothing is tracked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik
{
	public class TouchThumbstick
	{
		const float maxThumbstickDistance = 32f;
		
        public Vector2? ThumbstickCenter { get; private set; }
        
        private Rectangle area;
        private Vector2 position;
        private int id = -1;

		public TouchThumbstick(Rectangle area)
		{
			this.area = area;
		}
       
        public Vector2 Thumbstick
        {
            get
            {
                if(ThumbstickCenter.HasValue == false)
                    return Vector2.Zero;

                Vector2 thumbDir = position - ThumbstickCenter.Value;
                
                // Offsets shorter than 64 act as a dead zone: a finger 40 right of centre gives
                // zero, while 80 right gives (1, 0).
                if(thumbDir.Length() < 64f)
                    return Vector2.Zero;
                
				thumbDir.Normalize();
                return thumbDir;
            }
        }
        
        public void Update()
        {
            TouchLocation? touch = null;
            TouchCollection touchState = TouchPanel.GetState();
            foreach (TouchLocation tl in touchState)
            {
                // The tracked touch is kept wherever it moves; it is lost only when the panel
                // stops reporting its id.
                if (tl.Id == id)
                {
                    touch = tl;
                    
                    continue;
                }
                TouchLocation prev;
                if(!tl.TryGetPreviousLocation(out prev))
                    prev = tl;
                if (id == -1 && prev.Position.X > this.area.Left && prev.Position.X < this.area.Right && prev.Position.Y > this.area.Top && prev.Position.Y < this.area.Bottom)
                {
                    touch = prev;
                }
            }

            if (touch.HasValue)
            {
                if (ThumbstickCenter.HasValue == false)
                {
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
