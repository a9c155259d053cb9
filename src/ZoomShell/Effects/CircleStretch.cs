/*
 * Transition using the CircleStretch shader technique, whose centre is set through CenterPoint and
 * which starts centred at (0.5, 0.5).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class CircleStretch : ShaderTransition
    {
        public Vector2 CenterPoint
        {
            get 
            {
                return new Vector2(Value1, Value2);
            }
            set 
            {
                Value1 = value.X;
                Value2 = value.Y; 

                // Mirroring each coordinate below 0.5 to 1 minus it makes Value3 the distance from
                // the centre to the farthest corner of the unit square; (0.2, 0.9) becomes (0.8,
                // 0.9), length about 1.20, while (0.5, 0.5) gives about 0.707.
                Vector2 adjustedVec = new Vector2(value.X, value.Y);

                if(adjustedVec.X < 0.5f)
                    adjustedVec.X = 1.0f - adjustedVec.X;

                if(adjustedVec.Y < 0.5f)
                    adjustedVec.Y = 1.0f - adjustedVec.Y;

                Value3 = adjustedVec.Length(); 
            }
        }

        public CircleStretch(ScreenManager manager)
            : base(manager, @"Effects\Transitions\BasicTransitions", "CircleStretch")
        {
            CenterPoint = new Vector2(0.5f, 0.5f);
        }
    }
}
