using System.Collections.Generic;
using MiveNix.Core;

namespace MiveNix
{
    /// <summary>
    /// A SequenceProcessor steps through a sequence of operations, executing them as time is given to it.
    /// </summary>
    public class SequenceProcessor
    {
        readonly IEnumerator<IOperation> _sequence;
        IOperation _currentOp;

        public SequenceProcessor( IEnumerable<IOperation> sequence )
        {
            _sequence = sequence.GetEnumerator();
        }

        public void ProcessNext( float elapsedTime )
        {
            if (IsComplete)
                return;

            // Due to the two positions the business logic could exist in (sequencer or method) two conditions exist that mean we need to 
            // get another method.  The first, is if the method is null; this means there is no method, so it has never been called, so it
            // needs to get one.  The second is if the method returns true - we're expecting that if the business logic is in the Execute method
            // (the third position) that returning true means it is done executing.  So in both cases, we need a new method, so we fall through
            // and do a MoveNext.
            if ( _currentOp != null && !_currentOp.Execute( this, ref elapsedTime ) )
                return;

            while ( _sequence.MoveNext() )
            {
                // The time left over is passed by ref, so one call can finish several operations
                // that each use part of the elapsed time.
                _currentOp = _sequence.Current;

                // THE LOOP: Some methods will be trivially complete - for instance, some business logic could be calculated within the enumerator
                // itself.  Rather than require a method to say not complete one call, complete the next, _currentOp has to be checked for null, 
                // and if it's "complete" from its very first call, then it should be passed.  Thus the loop structure which means: given another
                // op, do it; if it isn't complete then stop, else get another op.

                if (_currentOp != null && !_currentOp.Execute( this, ref elapsedTime ))
                    return;
            }

            // Complete.
            Complete();
        }

        /// <summary>
        /// Calling this from inside an operation ends the sequence, and later ProcessNext calls
        /// return at once.
        /// </summary>
        public void Complete()
        {
            IsComplete = true;
        }

        public bool IsComplete { get; private set; }
        public object Context { get; set; }
    }
}
