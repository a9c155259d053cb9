/*
 * Runs every in-flight game action until it finishes. Slots are PendingAction objects kept in a
 * list and reused. QueueAction fills the first free slot or appends a new one, and Update advances
 * each pending action, freeing its slot once IsComplete is true. Draw renders only the
 * still-pending actions, and Count tracks how many slots are busy.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;

namespace SelsaVik.Actions
{
    /// <summary>
    /// Keeps a reusable pool of pending actions and updates them until they complete
    /// </summary>
    public class PendingActions
    {
        public class PendingAction
        {
            public bool pending; // is this action pending
            public IGameAction action;
        }
        /// <summary>
        /// Created with capacity 100. LoadContent adds one empty slot per unit of capacity, and
        /// QueueAction grows the list beyond that when every slot is busy.
        /// </summary>
        List<PendingAction> pending = new List<PendingAction>(100);
        int count;

        public int Count { get { return count; } }

        public void LoadContent(ContentManager Content)
        {
            for (int i = 0; i < pending.Capacity; i++)
            {
                pending.Add(new PendingAction());
            }
        }

        /// <summary>
        /// Marks every slot free without removing the slots or their action references.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                pending[i].pending = false;
                count = 0;
            }
        }

        public void Update(float gameTime)
        {
            PendingAction pa = null;
            for (int i = 0; i < pending.Count; i++)
            {
                pa = pending[i];
                if (pa.pending)
                {
                    pa.action.Update(gameTime);
                    // An action that is already complete, such as IdleAction, is freed after a
                    // single Update.
                    if (pa.action.IsComplete)
                    {
                        pa.pending = false;
                        count--;
                    }
                }
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
            PendingAction pa = null;
            for (int i = 0; i < pending.Count; i++)
            {
                pa = pending[i];
                if (pa.pending)
                {
                    pa.action.Draw(elapsed, spriteBatch);
                }
            }
        }

        public void QueueAction(IGameAction action)
        {
            PendingAction pa = null;
            for (int i = 0; i < pending.Count; i++)
            {
                if (!pending[i].pending)
                {
                    pa = pending[i];
                    break;
                }
            }
            if (pa == null)
            {
                pa = new PendingAction();
                pending.Add(pa);
            }
            pa.pending = true;
            pa.action = action;
            count++;
        }
    }
}
