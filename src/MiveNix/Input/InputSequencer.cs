/*
 * Connects an InputMapper to a set of InputSequences. Each ActionBegin from the mapper is passed
 * to every sequence, and SequenceMatched is raised for each sequence that completes. Only begin
 * events are forwarded, so ProcessEnd is not reached through this class.
 */
using System;
using System.Collections.Generic;

namespace MiveNix.Input
{
    public class InputSequencer
    {
        public InputSequencer(InputMapper mapper)
        {
            _mapper = mapper;
            _mapper.ActionBegin += HandleActionBegin;
        }

        InputMapper _mapper;
        public IList<InputSequence> Sequences { get; set; }

        public event EventHandler<SequenceEventArgs> SequenceMatched;        
        
        void HandleActionBegin(object sender, ActionEventArgs e)
        {
            if (Sequences != null)
            {
                int count = Sequences.Count;

                // Every sequence sees every press, so several can match on the same press, each
                // raising its own event.
                for (int i = 0; i < count; i++)
                {
                    if (Sequences[i].ProcessBegin(e))
                    {
                        OnSequenceMatched(Sequences[i]);
                    }
                }
            }
        }

        protected virtual void OnSequenceMatched(InputSequence seq)
        {
            if (SequenceMatched != null)
            {
                SequenceMatched(this, new SequenceEventArgs(seq));
            }
        }
    }

    public class SequenceEventArgs : EventArgs
    {
        public SequenceEventArgs(InputSequence sequence)
        {
            InputSequence = sequence;
        }

        public InputSequence InputSequence { get; private set; }
    }
}
