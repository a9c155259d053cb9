/*
 * Destroys its entity once the bounding box no longer overlaps the room camera's view grown by 64
 * pixels on every side. The entity is first removed from the room's ItemTree. The check runs on
 * each "update" message the entity receives.
 */
using System;

using Microsoft.Xna.Framework;

using XnaEngine.Components;

namespace MoonMiner.Components
{
    class ScreenBounded : DependantComponent, IUpdateable
    {
        protected override Type[] Dependencies
        {
            get
            {
                return new[] { typeof(BoundingBox), typeof(Physical), typeof(InRoom) };
            }
        }

        public void Update(float elapsedTime)
        {
            var box = Entity.GetComponent<BoundingBox>();
            var room = Entity.GetComponent<InRoom>();
            var cam = room.Room.GetComponent<Camera>().BoundingBox;

            // Example: a camera at (0, 0) sized 800x480 gives a keep-alive rectangle at (-64, -64)
            // sized 928x608. Any overlap with it keeps the entity alive.
            if (!box.Bounds.Intersects(
                new Rectangle(cam.Left - 64, cam.Top - 64, cam.Width + 128, cam.Height + 128)))
            {
                var room_items = room.Room.GetComponent<ItemTree>();

                room_items.RemoveItem(Entity);
                Entity.Manager.DestroyEntity(Entity);
            }
        }

        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("update", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("update", this);
            base.Unregister(entity);
        }

        public override void Receive(string message, object data)
        {
            if (message.Equals("update"))
            {
                // The payload must be a float. For any other type the cast from a null float?
                // throws.
                float? time = data as float?;
                Update((float)time);
            }
        }
    }
}
