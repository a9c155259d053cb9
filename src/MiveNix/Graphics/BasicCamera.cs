/*
 * Implements a camera that moves its position and zoom toward desired targets and rebuilds its
 * Transform on every Update. Setting Position or Zoom snaps the current value and the target
 * together. Setting DesiredPosition or DesiredZoom starts an eased approach, in which each Update
 * covers a fixed fraction of the remaining gap, regardless of elapsed time. The Transform maps the
 * camera position to the centre of the Clip rectangle, scaled by BaseZoom times Zoom.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    public class BasicCamera : Camera
    {
        protected Vector2 _position;
        /// <summary>
        /// _zoom is multiplied with _baseZoom when the transform is built. Every setter rejects
        /// components that are zero or negative.
        /// </summary>
        protected Vector2 _zoom = Vector2.One;
        protected Vector2 _baseZoom = Vector2.One;
        protected Vector2 _desiredZoom = Vector2.One;

        public BasicCamera(Rectangle rect)
            : base(rect)
        {
            // These are fractions of the remaining gap covered per Update. Speed 0.2 moves a
            // position from 0 toward 100 by 20, then by 16, reaching 36.
            Speed = 0.2f;
            ZoomSpeed = 0.05f;
        }
        public Vector2 Position
        {
            get { return _position; }
            // Setting the target as well keeps Update from pulling the camera back toward an older
            // DesiredPosition.
            set { _position = value;  DesiredPosition = value; }
        }
        public Vector2 DesiredPosition { get; set; }
        public float Speed { get; set; }

        public Vector2 BaseZoom { 
            get { return _baseZoom; }
            set { if(value.X > 0 && value.Y > 0) _baseZoom = value; else throw new Exception("Cannot set Zoom <= 0"); }
        }
        public Vector2 Zoom
        {
            get { return _zoom; }
            // Moves the target with the value, so the new zoom sticks instead of easing back.
            set { if (value.X > 0 && value.Y > 0) { _zoom = value; _desiredZoom = value; } else throw new Exception("Cannot set Zoom <= 0"); }
        }
        public Vector2 DesiredZoom
        {
            get { return _desiredZoom; }
            set { if (value.X > 0 && value.Y > 0) { _desiredZoom = value; } else throw new Exception("Cannot set zoom to 0."); }
        }
        public float ZoomSpeed { get; set; }

        public override void Update(GameEngineTime gameTime)
        {
            Vector2 delta = DesiredPosition - _position;
            _position += delta * Speed;
            Vector2 zoomDelta = _desiredZoom - _zoom;
            // With ZoomSpeed 0.05, a zoom of 1 heading for 2 becomes 1.05 after one Update.
            _zoom += zoomDelta * ZoomSpeed;
            Rectangle clip = Clip;
            Matrix matrix1 = Matrix.CreateTranslation(new Vector3(-_position.X, -_position.Y, 0));
            Matrix matrix2 = Matrix.CreateScale(_baseZoom.X * _zoom.X, _baseZoom.Y * _zoom.Y, 1);
            Matrix matrix3 = Matrix.CreateTranslation(new Vector3(clip.Width / 2.0f, clip.Height / 2.0f, 0));
            // XNA uses row vectors, so translation runs first, then scale, then the offset to the
            // clip centre. With a 480x800 clip, the point at _position lands at (240, 400).
            Transform = matrix1 * matrix2 * matrix3;
        }
    }
}
