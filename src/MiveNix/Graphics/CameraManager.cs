/*
 * Holds a list of cameras and updates them in list order. Its static factories each build a
 * manager with one camera over a fixed 480x800 rectangle. The factories differ only in the camera
 * type and its starting settings.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    public class CameraManager
    {
        public CameraManager()
        {
            Cameras = new List<Camera>();
        }

        public virtual void Update(GameEngineTime time)
        {
            // The count is read once, so the loop bound is fixed when Update starts.
            for (int i = 0, length = Cameras.Count; i < length; ++i)
            {
                Cameras[i].Update(time);
            }
        }
        public IList<Camera> Cameras { get; private set; }

        public static CameraManager CreateOverlay(PresentationParameters presparams)
        {
            const int physicsWidth = 480;
            const int physicsHeight = 800;
            Rectangle rect = new Rectangle(0, 0, physicsWidth, physicsHeight);
            // Positioning the camera at the rectangle's centre, (240, 400), maps that point to the
            // clip centre. At zoom 1, the transform is then the identity, so virtual coordinates
            // pass through unchanged.
            CameraManager cameraManager = new CameraManager() { Cameras = new List<Camera>() { new BasicCamera(rect) { Position = new Vector2(physicsWidth / 2, physicsHeight / 2) } } };
            return cameraManager;
        }
        public static CameraManager CreateBasic(PresentationParameters presparams)
        {
            const int physicsWidth = 480;
            const int physicsHeight = 800;
            Rectangle rect = new Rectangle(0, 0, physicsWidth, physicsHeight);
            // Position stays at zero, so world origin (0, 0) is drawn at the clip centre, (240,
            // 400).
            CameraManager cameraManager = new CameraManager() { Cameras = new List<Camera>() { new BasicCamera(rect) } };
            return cameraManager;
        }
        public static CameraManager CreateEntityTracking(PresentationParameters presparams, float margin, float maxZoom)
        {
            const int physicsWidth = 480;
            const int physicsHeight = 800;
            Rectangle rect = new Rectangle(0, 0, physicsWidth, physicsHeight);

            // Margin and MaximumZoom are passed straight to the tracking camera, which uses them
            // in its own update.
            CameraManager cameraManager = new CameraManager() { Cameras = new List<Camera>() { new EntityTrackingCamera(rect) { Margin = margin, MaximumZoom = maxZoom } } };
            return cameraManager;
        }
    }
}
