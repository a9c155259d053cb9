/*
 * Holds mobiles whose adds and removals are queued and applied inside Update, so the list is never
 * changed while being iterated and the spatial index stays in step with it. Update applies pending
 * adds, runs the callback and each mobile's own update, queues dead mobiles, then applies
 * removals.
 */
using Taptitude.Source.Screens.Games.Shooter;
using System;

using MiveNix.Core;

namespace Taptitude.Source.Screens.Games.Shooter.Mobs
{
    public class MobileList
    {
        protected System.Collections.Generic.List<Mobile> objects = new System.Collections.Generic.List<Mobile>();
        protected System.Collections.Generic.List<Mobile> toAdd = new System.Collections.Generic.List<Mobile>();
        protected System.Collections.Generic.List<Mobile> toRemove = new System.Collections.Generic.List<Mobile>();
        private bool spatial = true;
        private SpatialSpriteIndex spatialPartition;

        public int Count
        {
            get
            {
                // Counts queued adds as present and queued removals as gone before Update applies
                // them.
                return objects.Count + toAdd.Count - toRemove.Count;
            }
        }

        public MobileList(SpatialSpriteIndex spatialIndex, bool spatial = true)
        {
            this.spatialPartition= spatialIndex;
            this.spatial = spatial;
        }

        public bool Contains(Mobile obj)
        {
            return objects.Contains(obj) || toAdd.Contains(obj) || toRemove.Contains(obj);
        }

        public void Add(Mobile obj)
        {
            // Only mobiles already applied are checked, so adding the same mobile twice before the
            // next Update queues it twice.
            if (objects.Contains(obj))
                throw new Exception("already exists");
            toAdd.Add(obj);
        }

        public void Remove(Mobile obj)
        {
            toRemove.Add(obj);
        }

        public void Update(GameEngineTime time, Action<Mobile> action)
        {
            foreach (var ele in this.toAdd)
            {
                this.objects.Add(ele);
                this.spatialPartition.Update(ele, spatial);
            }
            this.toAdd.Clear();

            // The callback runs before each mobile's update. Dead mobiles are queued, not removed,
            // because List<T> forbids changes during foreach. Live mobiles are re-indexed only
            // when they moved.
            foreach (var ele in this.objects)
            {
                if (action != null)
                    action.Invoke(ele);

                ele.Update(time);
                if (!ele.Alive)
                {
                    if (!this.toRemove.Contains(ele))
                        this.Remove(ele);
                }
                else if (ele.Moved)
                {
                    this.spatialPartition.Update(ele, spatial);
                }
            }

            foreach (var ele in this.toRemove)
            {
                this.objects.Remove(ele);
                this.spatialPartition.Remove(ele, spatial);
                // Clearing Initialized marks a removed body as free for RobotManager to reuse.
                ele.Initialized = false;
            }
            this.toRemove.Clear();
        }


        public void Clear()
        {
            // Queues every current mobile for removal; they stay in objects until the next Update.
            this.toAdd.Clear();

            foreach (var ele in objects)
            {
                if (!this.toRemove.Contains(ele))
                    this.toRemove.Add(ele);
            }
        }
    }
}
