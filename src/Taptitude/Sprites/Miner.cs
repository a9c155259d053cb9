/*
 * A sprite on a coin-miner screen that steps 48 units left, right or down. The step is animated on
 * the screen's clock and lengthened by its speed modifier, and the continuation is called when the
 * step ends. Facing left mirrors the frame horizontally.
 */
namespace Taptitude.Sprites {
	using System;

	using Microsoft.Xna.Framework;

	using Screens;

	using MiveNix.Graphics;

	public class Miner : FrameSprite {
		public Miner(CoinMinerScreen screen) {
			Screen = screen;
			// Goes through the property so that FlipHorizontal starts out false.
			FacingRight = true;
		}

		public CoinMinerScreen Screen { get; set; }

		private bool _facingRight;
		public bool FacingRight {
			get { return _facingRight; }
			set {
				_facingRight = value;
				this.FlipHorizontal = !value;
			}
		}

		public void Move(MinerDirection direction, System.Action continuation) {
			Vector2 to = Vector2.Zero;
			switch (direction) {
			case MinerDirection.Left:
				to = Position + new Vector2(-48, 0);
				this.FacingRight = false;
				break;
			case MinerDirection.Right:
				to = Position + new Vector2(48, 0);
				this.FacingRight = true;
				break;
			case MinerDirection.Below:
				to = Position + new Vector2(0, 48);
				break;
			default:
				throw new ArgumentOutOfRangeException("direction");
			}

			// The target is computed from Position at call time. The duration scales with
			// SpeedModifier, so a modifier of 2 gives 0.3 seconds.
			MiveNix.Animation.Vector2FromToAnimation moveAnimation = new MiveNix.Animation.Vector2FromToAnimation(Screen.ClockManager) {
				From = Position,
				To = to,
				Duration = 0.15 * (double)Screen.SpeedModifier,
				Apply = (Vector2 v) => {
					Position = v;
				},
			};
			// Only sideways steps use Snake easing; downward steps keep the animation's default
			// progress.
			if (direction != MinerDirection.Below) {
				moveAnimation.ProgressTransform = MiveNix.Animation.ProgressTransforms.Snake;
			}
			// continuation is called without a null check, so callers must always pass one.
			moveAnimation.Complete += (object s, EventArgs e) => {
				continuation();
			};
			moveAnimation.Start();
		}
	}
}
