/*
 * Matches a named combo against the stream of action begin events. A combo is an ordered list of
 * action names with optional steps and per-step time limits. ProcessBegin advances an index into
 * Combo when an action fits, returns true on the press that completes the combo, and then starts
 * over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiveNix.Input
{
    public class InputSequence
    {
        /// <summary>
        /// Index in Combo of the next expected step, where 0 means nothing is matched yet;
        /// _stateTime holds the time of the last matched step.
        /// </summary>
        int _state;
        double _stateTime;

        public InputSequence(String name)
        {
            Name = name;                        
        }

        /// <summary>
        /// Combo must be set before the first call. Scanning starts at the expected step and skips
        /// optional steps that do not match. Take Down, optional Right, A with 0.33 s limits: Down
        /// at 1.0 s sets the index to 1, then A at 1.2 s skips Right, matches within 1.33 and
        /// returns true. If only optional steps remain and none match, the index is left unchanged.
        /// </summary>
        public virtual Boolean ProcessBegin(ActionEventArgs e)
        {
            int state = _state;
            if (Combo.Count > 0)
            {
                do
                {
                    InputSequenceElement seqElement = Combo[state];

                    if (e.Action.Name == seqElement.ActionName)
                    {
                        double time = e.GameTime.TotalGameTime.TotalSeconds;

                        // The limit is measured from the previous matched step; the first step has
                        // no limit.
                        if (_state == 0 || time < _stateTime + seqElement.TimeOutSeconds)
                        {
                            _state = ++state;
                            _stateTime = time;
                            
                            if (_state >= Combo.Count)
                            {
                                
                                _state = 0;
                                return true;
                            }
                        }
                        else
                        {
                            // A late press resets the combo to the start without counting itself,
                            // even if it is the combo's first action.
                            _state = 0;
                        }

                        return false;
                    }
                    else if (seqElement.IsOptional)
                    {
                        ++state;
                    }
                    else
                    {
                        // A wrong required action still restarts the combo when it matches the
                        // first step, so a one-step combo completes at once.
                        if (e.Action.Name == Combo[0].ActionName)
                        {
                            if (Combo.Count > 1)
                            {
                                _state = 1;
                                _stateTime = e.GameTime.TotalGameTime.TotalSeconds;
                            }
                            else
                            {
                                _state = 0;
                                return true;
                            }
                        }
                        else
                        {
                            _state = 0;
                        }

                        return false;
                    }
                }
                while (state < Combo.Count);                
            }

            return false;            
        }

        /// <summary>
        /// The base class never completes a combo on a release.
        /// </summary>
        public virtual Boolean ProcessEnd(ActionEventArgs e)
        {
            return false;
        }

        public String Name { get; private set; }

        public IList<InputSequenceElement> Combo { get; set; }
    }

    public class InputSequenceElement
    {
        public InputSequenceElement(String name, Boolean optional)
        {
            ActionName = name;
            TimeOutSeconds = 0.33;
            IsOptional = optional;
        }

        public InputSequenceElement(String name, Boolean optional, double timeOutSecoonds)
        {
            ActionName = name;
            TimeOutSeconds = timeOutSecoonds;
            IsOptional = optional;
        }

        public String ActionName { get; private set; }

        public double TimeOutSeconds { get; private set; }

        public Boolean IsOptional { get; private set; }
    }
}
