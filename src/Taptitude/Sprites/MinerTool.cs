/*
 * Base class for miner tools. Attack shows the tool at the miner and rotates it through a
 * quarter-circle swing, with angles set by the direction and the miner's facing. When the swing
 * completes, CompleteSwing plays SwingSound, calls DealDamage, and after SwingDelay hides the tool
 * and invokes the continuation. Subclasses supply the swing duration, the damage and the delay.
 */
using System;

using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Util;

using Microsoft.Xna.Framework;

using Taptitude.Screens;

namespace Taptitude.Sprites
{
	public abstract class MinerTool : FrameSprite
	{
		public MinerTool(CoinMinerScreen screen)
		{
			Screen = screen;

			// Transparent keeps the tool hidden until an attack makes it visible.
			Color = Color.Transparent;
		}

		public CoinMinerScreen Screen { get; set; }

		public virtual void Attack(Miner miner, MinerTile tile, MinerDirection direction, Action continuation)
		{
			Position = miner.Position;

			Color = Color.White;

			FloatFromToAnimation swing = new FloatFromToAnimation(Screen.ClockManager)
			{
				From = -(float)(Math.PI / 4),
				To = (float)(Math.PI / 4),
				Duration = SwingDuration,
				ProgressTransform = ProgressTransforms.Accelerate(4.0f),
				Apply = v => Rotation = v
			};

			swing.Complete += (s, e) => CompleteSwing(miner, tile, direction, continuation);

			// get swing start and end angle

			if (direction == MinerDirection.Right)
			{
				FlipHorizontal = false;
				miner.FacingRight = true;
			}
			else if (direction == MinerDirection.Left)
			{
				miner.FacingRight = false;

				FlipHorizontal = true;
				swing.From = -swing.From;
				swing.To = -swing.To;
			}
			else if (direction == MinerDirection.Below)
			{
				FlipHorizontal = !miner.FacingRight;
				// Below adds π/2 and mirrors the angles when facing left; facing right, -π/4..π/4
				// becomes π/4..3π/4.
				swing.From = (FlipHorizontal ? -1 : 1) * (swing.From + (float)(Math.PI / 2));
				swing.To = (FlipHorizontal ? -1 : 1) * (swing.To + (float)(Math.PI / 2));
			}
			else
			{
				FlipHorizontal = !miner.FacingRight;
				// Both ends are built from swing.To, so facing right the swing runs from 3π/4 back
				// to π/4.
				swing.From = (FlipHorizontal ? -1 : 1) * (swing.To + (float)(Math.PI / 2));
				swing.To = (FlipHorizontal ? -1 : 1) * (swing.To);
			}

			swing.Start();
		}

		protected virtual void CompleteSwing(Miner miner, MinerTile tile, MinerDirection direction, Action continuation)
		{
			ServiceCache<SoundManager>.Get(miner.Screen.TaptitudeGame).PlayEffect(SwingSound, SoundEffectPlayFlags.None);

			DealDamage(tile, direction, miner);

			// The continuation runs only after this delay, so the next action waits until the tool
			// has been hidden.
			new Timer(Screen.ClockManager, SwingDelay, true,
				(s2, e2) =>
				{
					Color = Color.Transparent;
					continuation();
				});
		}

		protected virtual string SwingSound { get { return "Sounds\\Mine"; } }

		protected abstract double SwingDuration { get; }

		protected abstract int AttackDamage { get; }

		protected virtual void DealDamage(MinerTile tile, MinerDirection direction, Miner miner)
		{
			tile.TakeDamage(AttackDamage);
		}

		protected abstract float SwingDelay { get; }
	}
}
