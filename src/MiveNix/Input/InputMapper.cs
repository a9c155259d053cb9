/*
 * Turns game pad presses into named action events for a game loop. The game calls Update once per
 * frame, and for each InputAction in Actions it raises ActionBegin on press and ActionEnd on
 * release. While a button is held it raises ActionRepeat, first after a hesitation and then at a
 * faster steady rate, tracking timing in each action's LastTime and HasRepeated. Queued
 * OneTimeActions are replayed as a begin and end pair, one per Update. The constructor also
 * creates an InputSequencer, which listens to ActionBegin to detect combos.
 */
using System;
using System.Collections.Generic;
using MiveNix.Core;
using MiveNix.Util;

using Microsoft.Xna.Framework.Input;

namespace MiveNix.Input
{
    public class InputMapper
    {
        /// <summary>
        /// Built once by the static constructor with 25 actions, each named after the single button
        /// it binds.
        /// </summary>
        static IList<InputAction> s_DefaultActions;        

        public InputMapper(IGamePad gamePad)
        {
            GamePad = gamePad;
            // The sequencer subscribes to ActionBegin here, so every begin this mapper raises also
            // reaches it.
            Sequencer = new InputSequencer(this);
            OneTimeActions = new List<InputAction>();
        }

        static InputMapper()
        {
            List<InputAction> actions = new List<InputAction>();
            actions.Add(new InputAction("DPadUp", Buttons.DPadUp));
            actions.Add(new InputAction("DPadDown", Buttons.DPadDown));
            actions.Add(new InputAction("DPadLeft", Buttons.DPadLeft));
            actions.Add(new InputAction("DPadRight", Buttons.DPadRight));
            actions.Add(new InputAction("Start", Buttons.Start));
            actions.Add(new InputAction("Back", Buttons.Back));
            actions.Add(new InputAction("LeftStick", Buttons.LeftStick));
            actions.Add(new InputAction("RightStick", Buttons.RightStick));
            actions.Add(new InputAction("LeftShoulder", Buttons.LeftShoulder));
            actions.Add(new InputAction("RightShoulder", Buttons.RightShoulder));
            actions.Add(new InputAction("BigButton", Buttons.BigButton));
            actions.Add(new InputAction("A", Buttons.A));
            actions.Add(new InputAction("B", Buttons.B));
            actions.Add(new InputAction("X", Buttons.X));
            actions.Add(new InputAction("Y", Buttons.Y));
            actions.Add(new InputAction("RightTrigger", Buttons.RightTrigger));
            actions.Add(new InputAction("LeftTrigger", Buttons.LeftTrigger));
            actions.Add(new InputAction("RightThumbstickUp", Buttons.RightThumbstickUp));
            actions.Add(new InputAction("RightThumbstickDown", Buttons.RightThumbstickDown));
            actions.Add(new InputAction("RightThumbstickRight", Buttons.RightThumbstickRight));
            actions.Add(new InputAction("RightThumbstickLeft", Buttons.RightThumbstickLeft));
            actions.Add(new InputAction("LeftThumbstickUp", Buttons.LeftThumbstickUp));
            actions.Add(new InputAction("LeftThumbstickDown", Buttons.LeftThumbstickDown));
            actions.Add(new InputAction("LeftThumbstickRight", Buttons.LeftThumbstickRight));
            actions.Add(new InputAction("LeftThumbstickLeft", Buttons.LeftThumbstickLeft));
            s_DefaultActions = actions;            
            // These are public statics, so the timings are shared by every mapper: the first
            // repeat comes after more than 0.4 s of holding, then one every 0.1 s or more.
            RepeatHesitationSeconds = 0.4;
            RepeatDelaySeconds = 0.1;
        }

        public event EventHandler<ActionEventArgs> ActionBegin;
        public event EventHandler<ActionEventArgs> ActionRepeat;
        public event EventHandler<ActionEventArgs> ActionEnd;

        public IList<InputAction> OneTimeActions { get; set; }

        /// <summary>
        /// Null until assigned or until UseDefaultActions is called; while it is null, Update only
        /// processes OneTimeActions.
        /// </summary>
        public IList<InputAction> Actions { get; set; }

        public IGamePad GamePad { get; private set; }

        public InputSequencer Sequencer { get; private set; }

        public static double RepeatHesitationSeconds;
        public static double RepeatDelaySeconds;

        public void Update(InputManager inputManager, GameEngineTime gameTime)
        {
            // Only one queued action is handled per Update, so three queued actions take three
            // frames to drain.
            if (OneTimeActions != null && OneTimeActions.Count > 0)
            {
                InputAction action = OneTimeActions[0];

                OnActionBegin(action, gameTime);
                OnActionEnd(action, gameTime);

                OneTimeActions.Remove(action);
            }

            if (Actions != null)
            {
                int count = Actions.Count;

                for (int i = 0; i < count; i++)
                {
                    InputAction action = Actions[i];

                    // Checked in this order so that the press frame raises only ActionBegin and
                    // the release frame only ActionEnd. The repeat branch runs only on the frames
                    // in between, while the button stays down.
                    if (GamePad.GotPressed(action.Buttons))
                    {
                        OnActionBegin(action, gameTime);
                        action.LastTime = gameTime.TotalGameTime.TotalSeconds;
                    }
                    else if (GamePad.GotReleased(action.Buttons))
                    {
                        OnActionEnd(action, gameTime);
                        // Cleared so that the next press waits the full hesitation again before
                        // repeating.
                        action.HasRepeated = false;
                    }
                    else if (GamePad.State.IsButtonDown(action.Buttons))
                    {
                        double time = gameTime.TotalGameTime.TotalSeconds;

                        if (!action.HasRepeated)
                        {
                            
                            // With the defaults, a press at 10.0 s fires nothing on a frame at
                            // 10.3 s. A frame at 10.42 s fires the first repeat and sets LastTime
                            // to 10.42, after which a repeat fires on the first frame later than
                            // 10.52 s. The comparisons are strict, so a gap of exactly 0.4 or 0.1
                            // does not repeat.
                            if (time - action.LastTime > RepeatHesitationSeconds)
                            {
                                OnActionRepeat(action, gameTime);
                                action.HasRepeated = true;
                                action.LastTime = time;
                            }
                        }
                        else if (time - action.LastTime > RepeatDelaySeconds)
                        {
                            OnActionRepeat(action, gameTime);
                            action.LastTime = time;
                        }
                    }
                }
            }
        }

        public void UseDefaultActions()
        {
            // Assigns the static list itself, so adding to or removing from Actions changes the
            // defaults of every mapper that uses them.
            Actions = s_DefaultActions;
        }

        #region Events

        /// <summary>
        /// Each raise builds new ActionEventArgs carrying the action, this mapper's pad and the
        /// frame time. Nothing is raised when there are no subscribers.
        /// </summary>
        protected virtual void OnActionBegin(InputAction inputAction, GameEngineTime time)
        {
            if (ActionBegin != null)
            {
                ActionBegin(this, new ActionEventArgs(inputAction, GamePad, time));
            }
        }

        protected virtual void OnActionRepeat(InputAction inputAction, GameEngineTime time)
        {
            if (ActionRepeat != null)
            {
                ActionRepeat(this, new ActionEventArgs(inputAction, GamePad, time));
            }

        }

        protected virtual void OnActionEnd(InputAction inputAction, GameEngineTime time)
        {
            if (ActionEnd != null)
            {
                ActionEnd(this, new ActionEventArgs(inputAction, GamePad, time));
            }
        }

        #endregion
    }
}
