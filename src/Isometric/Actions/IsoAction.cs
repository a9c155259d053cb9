/*
 * Base for actions run by ActionManager, which asks GetPrerequisites before calling Apply; a
 * subclass starts its clocks in Apply, lists them in Animations, and calls Complete when done.
 */
using System.Collections.Generic;
using MiveNix.Animation;

namespace Isometric.Actions
{
    public abstract class IsoAction
    {
        protected bool complete = false;

        public abstract void Apply(ActionManager actionManager);

        public bool IsComplete { get { return complete; } }

        //Auto-run these actions (in the first-in-last-out) order before attempting this action
        public virtual LinkedList<IsoAction> GetPrerequisites() { return null; }

        public List<Clock> Animations = new List<Clock>();

        protected void Complete()
        {
            complete = true;
        }

        /// <summary>
        /// Stops the listed clocks without marking the action complete.
        /// </summary>
        public virtual void Cancel()
        {
            foreach (Clock c in Animations)
            {
                c.Stop();
            }
        }
    }
}
