/*
 * Runs queued IsoActions one at a time. AddAction pushes each action onto the front of a pending
 * list. On each Update, once the current action is null or complete, the manager expands the front
 * action's prerequisites in place, pops the front action and calls Apply with this manager;
 * actions use its ClockManager to build their animations.
 */
using System.Collections.Generic;
using MiveNix.Animation;

namespace Isometric.Actions
{
    public class ActionManager
    {
        public IsoAction currentAction = null;

        public ClockManager ClockManager;

        public ActionManager(ClockManager clockManager)
        {
            ClockManager = clockManager;
        }

        public void Clear()
        {
            if (currentAction != null)
            {
                currentAction.Cancel();
            }
            currentAction = null;
            pendingActions.Clear();
        }

        private LinkedList<IsoAction> pendingActions = new LinkedList<IsoAction>();

        public void AddAction(IsoAction action)
        {
            // Newest first: the last action added is the next one to start.
            pendingActions.AddFirst(action);
        }

        public void Update()
        {
            if ((currentAction == null || currentAction.IsComplete))
            {
                if (pendingActions.Count > 0)
                {
                    currentAction = pendingActions.First.Value;

                    //Save time by finding the prerequisites and queueing them up now in the reverse order
                    LinkedList<IsoAction> prereqs = currentAction.GetPrerequisites();
                    // Example: pending is [A] and A needs [T]. T is pushed ahead to give [T, A]; T
                    // has no prerequisites, so T is popped and applied. A is asked for its
                    // prerequisites again when it next reaches the front.
                    while (prereqs != null)
                    {
                        for (LinkedListNode<IsoAction> node = prereqs.Last; node != null; node = node.Previous )
                        {
                            pendingActions.AddFirst(node.Value);
                        }
                        currentAction = pendingActions.First.Value;
                        prereqs = currentAction.GetPrerequisites();
                    }

                    pendingActions.RemoveFirst();
                    currentAction.Apply(this);
                }
            }
        }

        public bool HasActions
        {
            get { return pendingActions.Count > 0 || (currentAction != null && !currentAction.IsComplete); }
        }
    }
}
