/*
 * Turns an input into a game action for one mobile: each input holds the mobile it acts for and
 * builds an IsoAction for it on request.
 */
using Isometric.Actions;

namespace Isometric.Input 
{
    public abstract class ActionInput
    {
        protected Objects.Mobile mobile;

        public ActionInput(Objects.Mobile mobile)
        {
            this.mobile = mobile;
        }

        public abstract IsoAction GetAction();
    }


    public class MoveDownInput : ActionInput
    {
        public MoveDownInput(Objects.Mobile mobile) 
            : base(mobile){}

        public override IsoAction GetAction()
        {
            // Builds a new action object on every call.
            return new MoveDownAction(mobile);            
        }
    }
}
