/*
 * Spins a coin sprite by animating its horizontal scale down to zero and back, and can swap
 * between heads and tails frames at each reversal. Every BeginSpinning overload calls
 * BeginSpinningCore. It records the starting scale in _originalScale and builds the shared
 * _widthAnimation. StopSpinning halts that animation and restores the recorded scale. It runs when
 * a finite spin completes or when the sprite loses its parent.
 */
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude.Sprites
{
	public class CoinSprite : FrameSprite
	{
		public CoinSprite(Frame heads, Frame tails)
			: this(heads)
		{
			_tails = tails;
		}

		public CoinSprite(Frame heads)
			: base(heads)
		{
			_heads = heads;
		}

		public override Sprite Parent
		{
			get
			{
				return base.Parent;
			}
			protected set
			{
				base.Parent = value;

				// Detaching stops the animation, so it no longer writes Scale, and the original
				// scale is restored.
				if (Parent == null && _widthAnimation != null)
				{
					StopSpinning();
				}
			}
		}

		public void BeginSpinning(ClockManager clockMan, float beginOffset, int numFlips, float duration)
		{
			BeginSpinningCore(clockMan, beginOffset, numFlips, duration);
		}

		public void BeginSpinning(ClockManager clockMan, float beginOffset)
		{
			BeginSpinningCore(clockMan, beginOffset, 1, -1);
		}

		public void BeginSpinning(ClockManager clockMan)
		{
			BeginSpinningCore(clockMan, 0, 1, -1);
		}

		protected void BeginSpinningCore(ClockManager clockMan, float beginOffset, int numFlips, float duration)
		{
			_originalScale = Scale;

			// A finite spin splits the total time across 2*numFlips legs: duration 1.2 with 2
			// flips gives Duration 1.2/(2*2) = 0.3 and RepeatCount 1. A duration of -1 means an
			// open-ended spin at 0.3 per leg.
			_widthAnimation = new Vector2FromToAnimation(clockMan)
			{
				From = _originalScale,
				To = new Vector2(0, _originalScale.Y),
				BeginOffset = beginOffset,
				Duration = duration == -1 ? .3f : (duration / (numFlips * 2)),
				ProgressTransform = ProgressTransforms.Snake,
				RepeatCount = duration == -1 ? int.MaxValue : (numFlips - 1),
				AutoReverse = true,
				Apply = v => Scale = v
			};

			_widthAnimation.Start();

			if (_tails.Texture != null)
			{
				_widthAnimation.Reversed += (s, e) =>
					{
						if (Frame.Texture == _heads.Texture)
						{
							Frame = _tails;
						}
						else
						{
							Frame = _heads;
						}
					};
			}

			// Only finite spins stop themselves; a -1 spin runs until StopSpinning is called or
			// the sprite is detached.
			if (duration != -1)
			{
				_widthAnimation.Complete += 
					(s, e) =>
					{
						StopSpinning();
					};
			}
		}

		public void StopSpinning()
		{
			if (_widthAnimation != null)
			{
				_widthAnimation.Stop();
				_widthAnimation = null;
			
				Scale = _originalScale;
			}
		}

		private Frame _heads;
		private Frame _tails;
		private Vector2 _originalScale;

		private Vector2FromToAnimation _widthAnimation;
	}
}
