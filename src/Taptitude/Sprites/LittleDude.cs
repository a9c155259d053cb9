/*
 * Builds a small jointed figure from child sprites, dresses it from a costume and animates it
 * between poses. Hip, shoulder and neck sprites sit at fixed offsets and carry the foot, hand and
 * head frame sprites, so a pose only rotates joints and moves the head. AnimateToPose stops any
 * running animation and starts one from the last recorded pose to the target, whose Apply callback
 * stores each value in _currentPose and applies it. The running and jumping loops are chains in
 * which each step's Complete handler starts the next step.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MiveNix.Animation;
using MiveNix.Graphics;

namespace Taptitude.Sprites
{
	public class LittleDude : Sprite
	{
		private const float c_hipOffset = 5f;
		private const float c_sholderOffset = -8f;
		private const float c_neckOffset = -10f;
		/// <summary>
		/// Hand and foot offsets are measured from their parent joint sprite rather than from the
		/// figure.
		/// </summary>
		private const float c_handOffset = 12f;
		private const float c_footOffset = 10f;

		/// <summary>
		/// Set by AttachWeapon and cleared by DetachWeapon; while set, ApplyPose rotates the right
		/// hand's first child.
		/// </summary>
		private bool _hasWeapon = false;
		private LittleDudePoseFromToAnimation _currentAnimation;
		/// <summary>
		/// Last pose written by an animation step; the next animation starts from it, so an
		/// interrupted move carries on from where it stopped.
		/// </summary>
		private LittleDudePose _currentPose;
		
		private Sprite _leftHip;
		private FrameSprite _leftFoot;
		
		private Sprite _leftSholder;
		private FrameSprite _leftHand;
		
		private FrameSprite _body;
		
		private Sprite _rightHip;
		private FrameSprite _rightFoot;
		
		private Sprite _neck;
		private FrameSprite _head;
		
		private Sprite _rightSholder;
		private FrameSprite _rightHand;
		
		private ClockManager _clockManager;
		
		public LittleDude(LittleDudeCostume costume, ClockManager clockManager)
		{
			_clockManager = clockManager;
			
			// The run cycle and Stand derive their durations from this default of one step per
			// second.
			StepsPerSecond = 1f;

			#region Left Side

			// Hip
			_leftHip = new Sprite()
			{
				Position = new Vector2(0f, c_hipOffset)
			};
			Children.Add(_leftHip);

			_leftFoot = new FrameSprite()
			{
				Position = new Vector2(0f, c_footOffset)
			};
			_leftHip.Children.Add(_leftFoot);

			// Sholder
			_leftSholder = new Sprite()
			{
				Position = new Vector2(0f, c_sholderOffset)
			};
			Children.Add(_leftSholder);

			_leftHand = new FrameSprite()
			{
				Position = new Vector2(0f, c_handOffset)
			};
			_leftSholder.Children.Add(_leftHand);

			#endregion

			// Body
			_body = new FrameSprite();
			Children.Add(_body);

			#region Right Side

			// Hip
			_rightHip = new Sprite()
			{
				Position = new Vector2(0f, c_hipOffset)
			};
			Children.Add(_rightHip);

			_rightFoot = new FrameSprite()
			{
				Position = new Vector2(0f, c_footOffset)
			};
			_rightHip.Children.Add(_rightFoot);

			// Neck
			_neck = new Sprite()
			{
				Position = new Vector2(0f, c_neckOffset)
			};
			Children.Add(_neck);

			_head = new FrameSprite();
			_neck.Children.Add(_head);

			// Sholder
			_rightSholder = new Sprite()
			{
				Position = new Vector2(0f, c_sholderOffset)
			};
			Children.Add(_rightSholder);

			_rightHand = new FrameSprite()
			{
				Position = new Vector2(0f, c_handOffset)
			};
			_rightSholder.Children.Add(_rightHand);

			#endregion

			ApplyCostume(costume);
		}

		public void ApplyCostume(LittleDudeCostume costume)
		{
			// Both feet share one frame and both hands another, so the two sides always match.
			_leftFoot.Frame = _rightFoot.Frame = costume.Foot;
			_leftHand.Frame = _rightHand.Frame = costume.Hand;

			_body.Frame = costume.Body;
			_head.Frame = costume.Head;
		}

		private void ApplyPose(LittleDudePose pose)
		{
			// Limbs move only by rotating their joint, which swings the attached foot or hand
			// around it; only the head is repositioned.
			_head.Position = pose.HeadOffset;

			_leftHip.Rotation = pose.LeftFootAngle;
			_rightHip.Rotation = pose.RightFootAngle;
			_leftSholder.Rotation = pose.LeftHandAngle;
			_rightSholder.Rotation = pose.RightHandAngle;

			if(_hasWeapon)
			{
				// The weapon gets the negated shoulder angle, e.g. a shoulder at π/4 sets it to
				// -π/4.
				_rightHand.Children[0].Rotation = -pose.RightHandAngle;
			}
		}

		/// <summary>
		/// Only the hand's first child is counter-rotated, so the weapon should go into an empty
		/// hand.
		/// </summary>
		public void AttachWeapon(Sprite sprite)
		{
			_hasWeapon = true;
			_rightHand.Children.Add(sprite);
		}

		public void DetachWeapon(Sprite sprite)
		{
			// The flag is cleared even if the sprite was not attached.
			_hasWeapon = false;
			_rightHand.Children.Remove(sprite);
		}

		public Vector2 LeftHandPosition
		{
			get
			{
				return _leftHand.GetRootPosition();
			}
		}

		public Vector2 RightHandPosition
		{
			get
			{
				return _rightHand.GetRootPosition();
			}
		}

		#region Animations

		public MiveNix.Animation.Clock AnimateToPose(LittleDudePose pose, float duration, Func<float, float> progressTransform)
		{
			// Stopping the running animation first keeps two animations from writing the pose at
			// once.
			if(_currentAnimation != null)
			{
				_currentAnimation.Stop();
				_currentAnimation = null;
			}

			_currentAnimation = new LittleDudePoseFromToAnimation(_clockManager)
			{
				From = _currentPose,
				To = pose,
				Duration = duration,
				ProgressTransform = progressTransform,
				Apply = (v) =>
				{
					// Recording each value is what lets a later call start from the pose currently
					// shown.
					_currentPose = v;
					ApplyPose(v);
				}
			};

			_currentAnimation.Start();

			return _currentAnimation;
		}

		#region Jump

		/// <summary>
		/// s_jump3 and s_jump4 repeat these angles negated, with the head's x mirrored, so
		/// JumpLegsForward mirrors JumpLegsBack.
		/// </summary>
		static LittleDudePose s_jump1 = new LittleDudePose()
		{
			HeadOffset = new Vector2(2f, 3f),
			LeftFootAngle = 1.3744468092918395f,
			RightFootAngle = 1.1780972480773926f,
			LeftHandAngle = 1.1780972480773926f,
			RightHandAngle = 1.3744468092918395f,
		};

		static LittleDudePose s_jump2 = new LittleDudePose()
		{
			HeadOffset = new Vector2(3f, 2f),
			LeftFootAngle = 1.1780972480773926f,
			RightFootAngle = 1.3744468092918395f,
			LeftHandAngle = 1.3744468092918395f,
			RightHandAngle = 1.1780972480773926f,
		};

		static LittleDudePose s_jump3 = new LittleDudePose()
		{
			HeadOffset = new Vector2(-2f, 3f),
			LeftFootAngle = -1.3744468092918395f,
			RightFootAngle = -1.1780972480773926f,
			LeftHandAngle = -1.1780972480773926f,
			RightHandAngle = -1.3744468092918395f,
		};

		static LittleDudePose s_jump4 = new LittleDudePose()
		{
			HeadOffset = new Vector2(-3f, 2f),
			LeftFootAngle = -1.1780972480773926f,
			RightFootAngle = -1.3744468092918395f,
			LeftHandAngle = -1.3744468092918395f,
			RightHandAngle = -1.1780972480773926f,
		};

		static LittleDudePose s_jump5 = new LittleDudePose()
		{
			HeadOffset = new Vector2(0f, -1f),
			LeftFootAngle = -1.3744468092918395f,
			RightFootAngle = 0.98174774646759033f,
			LeftHandAngle = 1.1780972480773926f,
			RightHandAngle = -1.9634954929351807f,
		};

		static LittleDudePose s_jump6 = new LittleDudePose()
		{
			HeadOffset = new Vector2(0f, 0f),
			LeftFootAngle = -1.2959070205688477f,
			RightFootAngle = 1.1388274431228638f,
			LeftHandAngle = 1.2566370964050293f,
			RightHandAngle = -2.1205751895904541f,
		};

		/// <summary>
		/// Each step registers the other as its completion handler, so the pair repeats every 0.25
		/// s for as long as each clock completes.
		/// </summary>
		public void JumpLegsBack()
		{
			Jump1(null, EventArgs.Empty);
		}

		private void Jump1(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_jump1, .25f, null);
			a.Complete += Jump2;
		}
		
		private void Jump2(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_jump2, .25f, null);
			a.Complete += Jump1;
		}

		public void JumpLegsForward()
		{
			Jump3(null, EventArgs.Empty);
		}

		private void Jump3(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_jump3, .25f, null);
			a.Complete += Jump4;
		}

		private void Jump4(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_jump4, .25f, null);
			a.Complete += Jump3;
		}

		public void JumpAirJordan()
		{
			Jump5(null, EventArgs.Empty);
		}

		private void Jump5(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_jump5, .25f, null);
			a.Complete += Jump6;
		}

		private void Jump6(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_jump6, .25f, null);
			a.Complete += Jump5;
		}

		#endregion

		static LittleDudePose s_basePose = new LittleDudePose()
		{ };

		/// <summary>
		/// Read at each step, so a change applies from the next segment; every segment lasts .5 /
		/// StepsPerSecond, and 0 gives an infinite duration.
		/// </summary>
		public float StepsPerSecond { get; set; }

		#region Slow

		/// <summary>
		/// In each walking pose every hand angle is the negation of the foot angle on its side, so
		/// arms swing against the legs.
		/// </summary>
		static LittleDudePose s_leftFootForwardSlow = new LittleDudePose()
		{
			HeadOffset = new Vector2(0f, 2f),
			LeftFootAngle = (float)Math.PI / 4f,
			RightFootAngle = -(float)Math.PI / 4f,
			LeftHandAngle = -(float)Math.PI / 4f,
			RightHandAngle = (float)Math.PI / 4f,
		};
		
		static LittleDudePose s_rightFootForwardSlow = new LittleDudePose()
		{
			HeadOffset = new Vector2(0f, 2f),
			LeftFootAngle = -(float)Math.PI / 4f,
			RightFootAngle = (float)Math.PI / 4f,
			LeftHandAngle = (float)Math.PI / 4f,
			RightHandAngle = -(float)Math.PI / 4f,
		};

		#endregion

		#region Fast

		/// <summary>
		/// Used from 3 steps per second upward, with wider angles and a larger head offset than the
		/// slow poses.
		/// </summary>
		static LittleDudePose s_leftFootForwardFast = new LittleDudePose()
		{
			HeadOffset = new Vector2(0f, 3f),
			LeftFootAngle = 1.1780972480773926f,
			RightFootAngle = -1.1780972480773926f,
			LeftHandAngle = -1.1780972480773926f,
			RightHandAngle = 1.1780972480773926f,
		};

		static LittleDudePose s_rightFootForwardFast = new LittleDudePose()
		{
			HeadOffset = new Vector2(0f, 3f),
			LeftFootAngle = -1.1780972480773926f,
			RightFootAngle = 1.1780972480773926f,
			LeftHandAngle = 1.1780972480773926f,
			RightHandAngle = -1.1780972480773926f,
		};

		#endregion

		public void Stand()
		{
			// Returns to the base pose in half a step, e.g. 0.5 s at the default rate.
			AnimateToPose(s_basePose, .5f / StepsPerSecond, null);
		}

		/// <summary>
		/// Cycles left foot forward, base, right foot forward, base, chained through Complete; at 2
		/// steps per second each segment lasts 0.25 s, so a full cycle of two steps takes 1 s.
		/// </summary>
		public void Run()
		{
			RunLeftFootForward(null, EventArgs.Empty);
		}

		private void RunLeftFootForward(object sender, EventArgs e)
		{
			// Below 3 steps per second the slow pose is chosen, otherwise the fast one.
			var a = AnimateToPose(StepsPerSecond < 3f ? s_leftFootForwardSlow : s_leftFootForwardFast, .5f / StepsPerSecond, null);
			a.Complete += RunBaseGoingRight;
		}

		private void RunBaseGoingRight(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_basePose, .5f / StepsPerSecond, null);
			a.Complete += RunRightFootForward;
		}

		private void RunRightFootForward(object sender, EventArgs e)
		{
			var a = AnimateToPose(StepsPerSecond < 3f ? s_rightFootForwardSlow : s_rightFootForwardFast, .5f / StepsPerSecond, null);
			a.Complete += RunBaseGoingLeft;
		}

		private void RunBaseGoingLeft(object sender, EventArgs e)
		{
			var a = AnimateToPose(s_basePose, .5f / StepsPerSecond, null);
			a.Complete += RunLeftFootForward;
		}

		#endregion
	}
}
