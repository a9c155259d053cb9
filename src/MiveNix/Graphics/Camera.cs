/*
 * Base class for cameras: holds the viewport Clip rectangle and the Transform that subclasses
 * recompute in Update, starting from identity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    public abstract class Camera
    {
        public Rectangle Clip { get; set; }
        public Matrix Transform { get; set; }

        public Camera(Rectangle rect)
        {
            Transform = Matrix.Identity;
            Clip = rect;
        }

        public abstract void Update(GameEngineTime time);
    }
}
