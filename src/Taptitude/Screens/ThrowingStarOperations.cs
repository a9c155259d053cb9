using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Animation;

namespace Taptitude.Screens
{
    /// <summary>
    /// The sequence operations Throwing Star's stage scripts are written with, built on BasicOps.
    /// </summary>
    public static class OperationHelper
    {
        public static IOperation WaitSeconds(double seconds)
        {
            return BasicOps.Wait((float)seconds);
        }

        /// <summary>As WaitSeconds, except that zero or less never ends: a stage whose FinishTime
        /// is zero (the Finale) has no time limit.</summary>
        public static IOperation WaitForSeconds(double seconds)
        {
            return BasicOps.WaitUntil(t => seconds > 0 && t > seconds);
        }

        /// <summary>Ends after the given seconds, or sooner once the predicate holds.</summary>
        public static IOperation WaitSecondsOrPredicate(double seconds, Func<bool> predicate)
        {
            return BasicOps.WaitUntil(t => t > seconds || predicate());
        }

        /// <summary>Ends when the (already started) clock completes, then calls the action.</summary>
        public static IOperation CallWhenComplete(Clock clock, Action onComplete)
        {
            bool done = false;
            clock.Complete += (s, e) => done = true;
            return new WaitForPredicate(() => done).Then(BasicOps.Action(onComplete));
        }

        /// <summary>Calls the function with the sequence context and ends at once.</summary>
        public static IOperation CallFunction(Action<object> function)
        {
            return BasicOps.Action<object>(function);
        }

        public static IOperation Parallel(params IOperation[] ops)
        {
            return BasicOps.Parallel(ops);
        }

        /// <summary>
        /// Runs the sequence against the other operation and the predicate (null never ends); the
        /// first to finish ends the whole. Each gets the frame's full time.
        /// </summary>
        public static CancelableOperation WaitForPredicateOrAny(IEnumerable<IOperation> sequence, IOperation other, Func<bool> predicate)
        {
            return new CancelableOperation(BasicOps.SubSequence(sequence), other, predicate);
        }

        /// <summary>Runs the first operation, then the second.</summary>
        public static IOperation Then(this IOperation first, IOperation second)
        {
            return BasicOps.SubSequence(new[] { first, second });
        }
    }

    /// <summary>Waits until the predicate holds; uses none of the frame's time.</summary>
    public class WaitForPredicate : IOperation
    {
        private readonly Func<bool> _predicate;

        public WaitForPredicate(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public bool Execute(SequenceProcessor processor, ref float elapsedTime)
        {
            return _predicate();
        }
    }

    /// <summary>
    /// The race of OperationHelper.WaitForPredicateOrAny. When it ends, the end actions of OnCancel
    /// run; the cancel actions run too when the main sequence had not finished.
    /// </summary>
    public class CancelableOperation : IOperation
    {
        private readonly IOperation _main;
        private readonly IOperation _other;
        private readonly Func<bool> _predicate;
        private Action<IOperation> _onEnd;
        private Action<IOperation> _onCancel;

        public CancelableOperation(IOperation main, IOperation other, Func<bool> predicate)
        {
            _main = main;
            _other = other;
            _predicate = predicate;
        }

        public CancelableOperation OnCancel(Action<IOperation> onEnd, Action<IOperation> onCancel)
        {
            _onEnd = onEnd;
            _onCancel = onCancel;
            return this;
        }

        public bool Execute(SequenceProcessor processor, ref float elapsedTime)
        {
            float mainTime = elapsedTime, otherTime = elapsedTime;
            bool mainDone = _main.Execute(processor, ref mainTime);
            bool done = mainDone || _other.Execute(processor, ref otherTime) || (_predicate != null && _predicate());
            if (done)
            {
                if (_onEnd != null) _onEnd(this);
                if (!mainDone && _onCancel != null) _onCancel(this);
            }
            return done;
        }
    }
}
