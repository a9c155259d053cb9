using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Animation;
using MiveNix.Util;

namespace MiveNix
{
	/// <summary>
	/// Defines extension methods for various datatypes that provide functionality to ease the writing of narrative sequences.
	/// </summary>
	public static class BasicOps
	{
		/// <summary>
		/// Holds a value and finishes on its first call without consuming any elapsed time, so the
		/// next operation runs in the same frame.
		/// </summary>
		private class DebugOp : IOperation
		{
			private readonly object _thingToPrint;

			public DebugOp (object thingToPrint)
			{
				_thingToPrint = thingToPrint;
			}

			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				return true;
			}
		}

		/// <summary>	Creates a debug operation holding the given value; it completes immediately. </summary>
		/// <param name="thingToPrint"> The value held by the debug operation. </param>
		/// <returns> The debug operation. </returns>
		public static IOperation Debug (object thingToPrint)
		{
			return new DebugOp (thingToPrint);
		}

		#region Wait
		/// <summary> Wait impl. </summary>
		private class WaitOp : IOperation
		{
			private readonly float _seconds;
			private float _time;

			public WaitOp (float seconds)
			{
				_seconds = seconds;
			}

			/// <summary>
			/// Consumes every second it is given, so whatever follows the wait starts no earlier
			/// than the next frame even if the wait has just been satisfied.
			/// </summary>
			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				_time += elapsedTime;
				elapsedTime = 0f; //consume all available time

				// The comparison is strict, so a zero-second wait never completes on the frame it
				// first runs (it adds 0 > 0) and needs a later frame with positive elapsed time.
				return (_time > _seconds);
			}
		}

		/// <summary>	Waits one frame before continuing on in a sequence. </summary>
		/// <returns> The wait operation. </returns>
		public static IOperation Wait ()
		{
			return new WaitOp (0f);
		}

		/// <summary>	Waits for a given amount of time before continuing on in a sequence. </summary>
		/// <param name="seconds"> The number of seconds to wait for. </param>
		/// <returns> The wait operation. </returns>
		public static IOperation Wait (float seconds)
		{
			return new WaitOp (seconds);
		}
		#endregion

		#region WaitUntil
		private class WaitUntilOp : IOperation
		{
			private readonly Func<float, bool> _condition;
			private float _time;

			public WaitUntilOp (Func<float, bool> condition)
			{
				_condition = condition;
			}

			/// <summary>
			/// Leaves elapsedTime untouched, so once the condition holds the rest of the sequence
			/// can run in the same frame with the time that remains.
			/// </summary>
			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				_time += elapsedTime;

				return _condition (_time);
			}
		}

		/// <summary> Waits until, a func evaluates to true </summary>
		/// <param name="condition"> Func that evaluates to true when the wait should be over.	The given value is
		/// 	the time that has been spent waiting thus far. </param>
		/// <returns> The wait until operation. </returns>
		public static IOperation WaitUntil (Func<float, bool> condition)
		{
			return new WaitUntilOp (condition);
		}
		#endregion

		#region SubSequence
		private class SubSequenceOp : IOperation
		{
			private readonly SequenceProcessor _processor;

			public SubSequenceOp (IEnumerable<IOperation> subSequence)
			{
				_processor = new SequenceProcessor (subSequence);
			}

			/// <summary>
			/// The inner processor takes the outer context on every call, so a context changed on
			/// the outer processor is seen by the subsequence from then on.
			/// </summary>
			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				_processor.Context = processor.Context;
				_processor.ProcessNext (elapsedTime);
				return _processor.IsComplete;
			}
		}

		/// <summary>	Creates a subsequence - aka a sequence within a sequence. </summary>
		/// <param name="subSequence"> The subsequence of operations. </param>
		/// <returns> The subsequence operation. </returns>
		public static IOperation SubSequence (IEnumerable<IOperation> subSequence)
		{
			return new SubSequenceOp (subSequence);
		}
		#endregion

		#region Parallel
		private class ParallelOp : IOperation
		{
			private readonly IOperation[] _ops;

			public ParallelOp (IEnumerable<IOperation> ops)
			{
				_ops = ops.ToArray ();
			}

			/// <summary>
			/// Each child gets the same ref elapsedTime, so a child that consumes time, such as a
			/// wait, leaves zero for the children after it in the array. Array order therefore
			/// matters.
			/// </summary>
			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				bool isDone = true;
				for (int i = 0; i < _ops.Length; i++)
				{
					IOperation op = _ops[i];
					if (op != null)
					{
						bool opDone = op.Execute (processor, ref elapsedTime);

						if (opDone)
						{
							// Finished children are set to null so they are never executed again.
							// A retried parallel op resumes only the children that are still
							// running.
							_ops[i] = null;
						}
						else
						{
							isDone = false;
						}
					}
				}

				// Completes once every child has finished. An empty list completes on its first
				// call.
				return isDone;
			}
		}

		/// <summary>	Executes all of the given operations as though they are parallel - ie. wait until all are completed. If a wait
		/// 	operation is given in this list of operations then only the passing of more than one one-frame waits
		/// 	would result the exit of this parallel op as though it was a race. </summary>
		/// <param name="ops"> The list of operations. </param>
		/// <returns> The parallel operation. </returns>
		public static IOperation Parallel (IEnumerable<IOperation> ops)
		{
			return new ParallelOp (ops);
		}
		#endregion

		#region Race
		private class RaceOp : IOperation
		{
			private readonly IOperation[] _ops;

			public RaceOp (IEnumerable<IOperation> ops)
			{
				_ops = ops.ToArray ();
			}

			/// <summary>
			/// Every child still runs each frame, even after one has finished earlier in the loop,
			/// so all children keep advancing until the frame ends. Children are never nulled, so a
			/// finished child runs again on later calls.
			/// </summary>
			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				bool isDone = false;
				for (int i = 0; i < _ops.Length; i++)
				{
					IOperation op = _ops[i];
					if (op != null)
					{
						bool opDone = op.Execute (processor, ref elapsedTime);

						if (opDone)
						{
							isDone = true;
						}
					}
				}

				// Completes on the first frame any child finishes. An empty list never completes.
				return isDone;
			}
		}

		/// <summary>	Executes all of the given operations as though they are parallel but one of them is	the path taken
		/// 	could be any single one of the operations, deepening on which finishes first. </summary>
		/// <param name="ops"> The list of operations. </param>
		/// <returns> The race operation. </returns>
		public static IOperation Race (IEnumerable<IOperation> ops)
		{
			return new RaceOp (ops);
		}
		#endregion

		#region RunClock
		private class RunClockOp : IOperation
		{
			private bool _started;
			private bool _clockComplete;
			private readonly Clock _clock;

			public RunClockOp (Clock clock)
			{
				_clock = clock;
			}

			/// <summary>
			/// The clock is started and the handler attached only once, on the first execute. The
			/// op then polls the flag, which only the clock's Complete event can set.
			/// </summary>
			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				if (!_started)
				{
					_clock.Complete += (s, e) => this._clockComplete = true;
					_clock.Start ();
					_started = true;
				}
				return _clockComplete;
			}
		}

		/// <summary>	Runs the given clock, execution completes when the clock completes. </summary>
		/// <param name="clock"> The clock. </param>
		/// <returns> The run clock operation. </returns>
		public static IOperation RunClock (Clock clock)
		{
			return new RunClockOp (clock);
		}
		#endregion

		#region Random
		private class RandomOp : IOperation
		{
			private readonly IOperation _randomOp;

			public RandomOp (IOperation[] posibilities)
			{
				// The choice is made at construction, not on execution, so reusing this instance
				// repeats the same pick. An empty array gives an argument of zero to RandomInt.
				_randomOp = posibilities[MathUtil.RandomInt (posibilities.Length)];
			}

			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				return _randomOp.Execute (processor, ref elapsedTime);
			}
		}

		/// <summary>	Selects one of the given operations at random and executes it. </summary>
		/// <param name="posibilities"> The set of operations to pick randomly from. </param>
		/// <returns> The random operation. </returns>
		public static IOperation Random (IOperation[] posibilities)
		{
			return new RandomOp (posibilities);
		}
		#endregion

		#region Action
		private class ActionOp : IOperation
		{
			private readonly Action _action;

			public ActionOp (Action action)
			{
				_action = action;
			}

			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				_action ();
				return true;
			}
		}

		/// <summary>	Represents an arbitrary <see cref="IOperation"/> that wraps an arbitrary action, that is, it executes
		/// 	the action in one execution call and doesn't wait for anything. See also <see cref="Action{T}"/> and
		/// 	<see cref="SequenceProcessor"/> for contexts. If you need to for a context, write your own
		/// 	<see cref="IOperation"/>. Try starting with the <see cref="ActionOp{T}"/> implementation below. </summary>
		/// <param name="action"> The action to execute. </param>
		/// <returns> The action operation. </returns>
		public static IOperation Action(Action action)
		{
			return new ActionOp(action);
		}
		#endregion

		#region Action<T>
		private class ActionOp<T>
			: IOperation
			where T : class
		{
			private readonly Action<T> _action;

			public ActionOp (Action<T> action)
			{
				_action = action;
			}

			/// <summary>
			/// An 'as' cast is used, so a context that is not a T is passed to the action as null
			/// rather than throwing.
			/// </summary>
			public bool Execute (SequenceProcessor processor, ref float elapsedTime)
			{
				_action (processor.Context as T);
				return true;
			}
		}

		/// <summary>	Represents an arbitrary <see cref="IOperation"/> that wraps an arbitrary action, that is, it executes
		/// 	the action in one execution call and doesn't wait for anything. This will also pass the context
		/// 	from the <see cref="SequenceProcessor"/> to the called action. </summary>
		/// <typeparam name="T"> Arbitrary type for the context that the given action will be called in. </typeparam>
		/// <param name="action"> The action that takes a context. </param>
		/// <returns> The action operation taking a context. </returns>
		public static IOperation Action<T>(Action<T> action) where T : class
		{
			return new ActionOp<T>(action);
		}
		#endregion
	}
}
