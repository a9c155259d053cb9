/*
 * Moves a snake made of circle nodes linked through Next and Previous; the node with no Next
 * leads. Setting Instruction on the lead starts one animation that slides the lead and every node
 * behind it from LastPosition to DesiredPosition. When that animation ends, each following node
 * takes the instruction of the node ahead, which sets its next target, and InstructionComplete
 * fires. CancelCurrentInstruction can undo a step early in its animation.
 */
using System;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Core;
using MiveNix.Animation;
using Taptitude.Screens.Games.Snake;

namespace Taptitude.Sprites
{
    public class SnakeNodeSprite : TaptitudeCircleSprite
    {
		private SnakeyInstruction _instruction;
		private SnakeyInstruction _previousInstruction;
		public event EventHandler InstructionComplete;
		protected ClockManager _clockManager;

		protected FloatFromToAnimation _instructionAnimation;

		public SnakeNodeSprite(ContentManager content, SnakeScreen screen)
            : base(content)
        {
			_clockManager = screen.ClockManager;
			Screen = screen; 
        }

		public SnakeScreen Screen
		{
			get;
			private set;
		}
        
        public SnakeNodeSprite Next
        {
            get;
            set;
        }

        public SnakeNodeSprite Previous
        {
            get;
            set;
        }

		/// <summary>
		/// With propogate set, instructions shift back one node. If the lead moved Right and the
		/// nodes behind it hold Up and Down, those nodes become Right and Up, so each node repeats
		/// the move of the one ahead.
		/// </summary>
		protected void OnInstructionComplete(bool propogate)
		{
			if (propogate)
			{
				var option = Instruction;
				for (var current = Previous; current != null; current = current.Previous)
				{
					var c = current.Instruction;
					current.Instruction = option;
					option = c;
				}
			}

			if (InstructionComplete != null)
				InstructionComplete(this, EventArgs.Empty);
		}

		public bool SkipNextInstruction {
			get;
			set;
		}

		public SnakeyInstruction Instruction
        {
			get { return _instruction; }
			set 
			{
				// The condition reads as (not skipping and not dead) or value is Dead. A skip flag
				// drops one assignment, and once the node is Dead only Dead is stored.
				if (!SkipNextInstruction && _instruction != SnakeyInstruction.Dead || value == SnakeyInstruction.Dead)
				{
					_previousInstruction = _instruction;
					_instruction = value;
				}
				SkipNextInstruction = false;

				LastPosition = Position;
				DesiredPosition = GetNextPosition();
				
				if (Next == null)
				{
					// Only the lead runs the animation, and it is shorter when speed boots are on.
					var duration = Screen.SpeedBootsEnabled ? 0.10f : 0.15f;
					_instructionAnimation = new FloatFromToAnimation(_clockManager)
					{
						From = 0,
						To = 1,
						Duration = duration,
						Apply = v =>
						{
							for (var current = this; current != null; current = current.Previous)
							{
								if (!current.SkipNextInstruction && current.Instruction != SnakeyInstruction.Dead)
								{
									current.Position = (1-v)*current.LastPosition + v * current.DesiredPosition;
								}
							}
						}
					};

					_instructionAnimation.Start();
					_instructionAnimation.Complete += new EventHandler((s,e) =>
					{
						_instructionAnimation = null;
						OnInstructionComplete(true);
					});
				}
			}
		}

		public void CancelCurrentInstruction()
		{
			// Undoes a step only during the first third of its animation. The old instruction is
			// restored directly, bypassing the setter, every node snaps back to LastPosition, and
			// no instructions are shifted.
			if (Next == null && _instructionAnimation != null && _instructionAnimation.Progress < 0.33f && !Previous.SkipNextInstruction)
			{
				_instructionAnimation.Stop();
				_instructionAnimation = null;
				_instruction = _previousInstruction;
				for (var current = this; current != null; current = current.Previous)
				{
					current.Position = current.LastPosition;
				}
				OnInstructionComplete(false);
			}
		}

		public Vector2 LastPosition { get; protected set; }

		public Vector2 DesiredPosition { get; protected set; }

		protected Vector2 GetNextPosition()
		{
			var p = Position;

			switch (_instruction)
			{
				case SnakeyInstruction.Left:
					// One step is the circle's diameter. With Radius 10, a Right move from (100,
					// 50) targets (120, 50).
					p -= new Vector2(2*Radius, 0);
					break;

				case SnakeyInstruction.Right:
					p += new Vector2(2*Radius, 0);
					break;

				case SnakeyInstruction.Up:
					p -= new Vector2(0, 2*Radius);
					break;

				case SnakeyInstruction.Down:
					p += new Vector2(0, 2*Radius);
					break;

				case SnakeyInstruction.Dead:
					break;
			}
			return p;

		}
    }
}
