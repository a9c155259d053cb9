using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Util;

namespace Taptitude.Tutorials
{
    /// <summary>
    /// Factory for the ops that a tutorial's Begin yields. Each op drives the shared
    /// TutorialService dialog and reports completion through Execute.
    /// </summary>
    public static class TutorialOps
    {
        /// <summary>
        /// Performs a GoToState in your tutorial's scope. When this ends the tutorial you should pass abortTutorialIfExit=true so the user can drop out of the tutorial by leaving the state.
        /// </summary>
        public static IOperation LoadGameState(string game, string state, bool abortTutorialIfExit=true)
        {
            // The op's work does not start here; it starts when the op is first executed and hooks
            // its event.
            return new LoadGameStateOp(game, state, abortTutorialIfExit);
        }

        /// <summary>
        /// Show the user a message and wait for them to press Next.
        /// </summary>
        public static IOperation Message(Frame icon, string message, string header="Tutorial", string button = "Next")
        {
            return new MessageOp(icon, message, header, button);
        }

        /// <summary>
        /// Show the user a goal and wait for them to complete it.  We fire off OnEvent events to complete the op.
        /// </summary>
        public static IOperation Goal(Frame icon, string eventName, string instruction)
        {
            // A single event name is wrapped in a one-element array, so both Goal overloads share
            // GoalOp.
            return new GoalOp(icon, new[] { eventName }, instruction);
        }

        /// <summary>
        /// Show the user a goal and wait for them to complete it.  We fire off OnEvent events to complete the op.
        /// </summary>
        public static IOperation Goal(Frame icon, string[] events, string instruction)
        {
            return new GoalOp(icon, events, instruction);
        }

        /// <summary>
        /// Show a goal until one of the success events is completed, and any of the mistakeEventNames is completed show a relevant instruction.
        /// </summary>
        public static IEnumerable<IOperation> GoalWithMistakes(TutorialService tutorialService, Frame icon, string successEventName, string instruction, string[] mistakeEventNames, string[] mistakeInstructions)
        {
            // Success and mistake events are all listened for together. The success name comes
            // last, but matching in GoalOp does not depend on position.
            var goalEventNames = mistakeEventNames.Concat(new[] { successEventName }).ToArray();
            yield return TutorialOps.Goal(icon, goalEventNames, instruction);

            // GoalResult is set by GoalOp's handler before the op completes. It is read here only
            // after the yielded goal has finished.
            while(tutorialService.GoalResult != successEventName)
            {
                // mistakeInstructions is indexed in parallel with mistakeEventNames, so both
                // arrays need the same length and order.
                var mistakeIndex = Array.IndexOf(mistakeEventNames, tutorialService.GoalResult);
                if (mistakeIndex >= 0)
                {
                    yield return TutorialOps.Goal(icon, goalEventNames, mistakeInstructions[mistakeIndex]);
                }
            } 
        }

        /// <summary>
        /// Show a message until the user clicks done.
        /// </summary>
        public static IOperation Finish(Frame icon, string message)
        {
            return new MessageOp(icon, message, "Tutorial Finished", "Complete");
        }

        /// <summary>
        /// Base op that handles operating until an event has happened.
        /// </summary>
        private abstract class EventBasedOp : IOperation
        {
            /// <summary>
            /// HookEvent runs only on the first Execute, so service state is set up once, at the
            /// moment the op becomes current.
            /// </summary>
            bool _eventHooked;
            bool _eventFired;

            /// <summary>
            /// The op stays active for at least one unit of elapsed time, even if its event fires
            /// at once. This stops a press from completing several consecutive ops.
            /// </summary>
            float _minimalElapsedTime = 1;

            public abstract void HookEvent(TutorialBase tutorial);

            public bool Execute(SequenceProcessor processor, ref float elapsedTime)
            {
                var tutorial = processor.Context as TutorialBase;
                var tutorialService = ServiceCache<TutorialService>.Get(tutorial.Game);

                if (!_eventHooked)
                {
                    HookEvent(tutorial);
                    _eventHooked = true;
                }

                _minimalElapsedTime -= elapsedTime;
                // Consumes all of the frame's elapsed time, so the processor starts no further op
                // in the same frame.
                elapsedTime = 0;

                var done = _minimalElapsedTime <= 0 && _eventFired;
                if (done)
                {
                    // Unpauses the game when any op finishes. A following MessageOp will pause it
                    // again when it is hooked.
                    tutorialService.WantsGamePaused = false;
                }
                return done;
            }

            protected void OnEventFired()
            {
                _eventFired = true;
            }
        }

        /// <summary>
        /// Operation that waits for a game state to be loaded.
        /// </summary>
        private class LoadGameStateOp : EventBasedOp
        {
            string _game;
            string _state;
            bool _abortTutorialIfExit;

            public LoadGameStateOp(string game, string state, bool abortTutorialIfExit)
            {
                _game = game;
                _state = state;
                _abortTutorialIfExit = abortTutorialIfExit;
            }

            public override void HookEvent(TutorialBase tutorial)
            {
                var tutorialService = ServiceCache<TutorialService>.Get(tutorial.Game);
                // OnEventFired is passed as the completion callback, so the op finishes once the
                // service reports the state as loaded.
                tutorialService.LoadGameState(_game, _state, _abortTutorialIfExit, OnEventFired);
            }
        }

        /// <summary>
        /// Operation that waits for the user to press the next button (which we use for simple instructions).
        /// </summary>
        private class MessageOp : EventBasedOp
        {
            Frame _icon;
            string _message;
            string _header;
            string _button;

            public MessageOp(Frame icon, string message, string header, string button)
            {
                _icon = icon;
                _message = message;
                _header = header;
                _button = button;
            }

            public override void HookEvent(TutorialBase tutorial)
            {
                var tutorialService = ServiceCache<TutorialService>.Get(tutorial.Game);

                // Dialog property changes are made while IgnoreDialogChanges is set, and
                // ShowDialog is called once after it is cleared.
                tutorialService.IgnoreDialogChanges = true;
                tutorialService.WantsGamePaused = true;
                tutorialService.DialogIcon = _icon;
                tutorialService.DialogMessage = _message;
                tutorialService.DialogHeader = _header;
                // Only the second button is used for a message, so there is one "Next" button. Any
                // press completes the op.
                tutorialService.DialogButton1 = null;
                tutorialService.DialogButton2 = _button;
                tutorialService.OnDialogButtonPressed = (b) =>
                {
                    OnEventFired();
                };
                tutorialService.IgnoreDialogChanges = false;

                tutorialService.ShowDialog();
            }
        }

        /// <summary>
        /// Does an instruction which fires specific events to determine when 
        /// </summary>
        class GoalOp : EventBasedOp
        {
            Frame _icon;
            string[] _eventNames;
            string _instruction;

            public GoalOp(Frame icon, string[] eventNames, string instruction)
            {
                _icon = icon;
                _eventNames = eventNames;
                _instruction = instruction;
            }

            public override void HookEvent(TutorialBase tutorial)
            {
                var tutorialService = ServiceCache<TutorialService>.Get(tutorial.Game);

                tutorialService.IgnoreDialogChanges = true;
                // A goal lets the player play, so unlike a message it does not pause the game.
                tutorialService.WantsGamePaused = false;

                tutorialService.DialogIcon = _icon;
                tutorialService.DialogMessage = _instruction;
                tutorialService.DialogHeader = "Tutorial Goal";
                tutorialService.DialogButton1 = "Hide";
                tutorialService.DialogButton2 = null;
                // "Hide" only closes the dialog; the goal stays active until one of its events
                // fires.
                tutorialService.OnDialogButtonPressed = (b) =>
                {
                    tutorialService.HideDialog();
                };

                // Replaces any earlier OnEvent handler, so only the current goal reacts to game
                // events.
                tutorialService.OnEvent = (e, arg) =>
                {
                    // Events whose name is not in the list are ignored; they neither set
                    // GoalResult nor finish the goal.
                    if (_eventNames.Contains(e))
                    {
                        // Gross...we need a way to pass the results of an event to the applicable op, but need an OnEvent to be consistent with other tutorial api.
                        tutorialService.GoalResult = e;
                        tutorialService.GoalArg = arg;
                        OnEventFired();
                    }
                };

                tutorialService.IgnoreDialogChanges = false;
                tutorialService.ShowDialog();
            }
        }
    }
}
