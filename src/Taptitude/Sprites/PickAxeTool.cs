/*
 * Concrete miner tools that differ by frame, swing timing and damage. Several widen DealDamage to
 * hit neighbouring tiles found through the screen's InDirection and GetTile. The pick axes rise
 * from tier to tier, with AttackDamage = base + StrengthModifier and SwingDuration = base *
 * SpeedModifier. The shovel replaces the rotating swing with a straight thrust.
 */
using System;

using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Audio;
using MiveNix.Animation;
using MiveNix.Util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Taptitude.Screens;

namespace Taptitude.Sprites
{
	public class PickAxeTool : MinerTool
	{
		public PickAxeTool(CoinMinerScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\CoinMiner\\axe1"), new Vector2(24, 48));
		}

		/// <summary>
		/// The base time is multiplied, so a SpeedModifier of 0.5 turns 0.15 into 0.075.
		/// </summary>
		protected override double SwingDuration { get { return .15 * Screen.SpeedModifier; } }

		/// <summary>
		/// With StrengthModifier 2, a hit deals 1 + 2 = 3.
		/// </summary>
		protected override int AttackDamage { get { return 1 + Screen.StrengthModifier; } }

		/// <summary>
		/// This is the pause between the damage and hiding the tool; the pick axe tiers shorten it
		/// from 0.1 to 0.075 to 0.05.
		/// </summary>
		protected override float SwingDelay { get { return .1f; } }
	}

	public class StrongPickAxeTool : MinerTool
	{
		public StrongPickAxeTool(CoinMinerScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\CoinMiner\\axe2"), new Vector2(24, 48));
		}

		protected override double SwingDuration { get { return .125 * Screen.SpeedModifier; } }

		protected override int AttackDamage { get { return 2 + Screen.StrengthModifier; } }

		protected override float SwingDelay { get { return .075f; } }
	}

	public class DiamondPickAxeTool : MinerTool
	{
		public DiamondPickAxeTool(CoinMinerScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\CoinMiner\\axe3"), new Vector2(24, 48));
		}

		protected override void DealDamage(MinerTile tile, MinerDirection direction, Miner miner)
		{
			base.DealDamage(tile, direction, miner);

			// The extra hit lands only when both the struck tile and the next tile in the same
			// direction are gem tiles, and it uses the same AttackDamage.
			if (tile is GemMinerTile || tile is PurpleGemMinerTile)
			{
				int x = tile.TileX;
				int y = tile.TileY;

				miner.Screen.InDirection(direction, ref x, ref y);

				MinerTile next = miner.Screen.GetTile(x, y);
				if (next is GemMinerTile || next is PurpleGemMinerTile)
				{
					base.DealDamage(next, direction, miner);
				}
			}
		}

		protected override double SwingDuration { get { return .1 * Screen.SpeedModifier; } }

		protected override int AttackDamage { get { return 5 + Screen.StrengthModifier; } }

		protected override float SwingDelay { get { return .05f; } }
	}

	public class DevilsPickAxeTool : MinerTool
	{
		public DevilsPickAxeTool(CoinMinerScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\CoinMiner\\axe4"), new Vector2(24, 48));
		}

		protected override void DealDamage(MinerTile tile, MinerDirection direction, Miner miner)
		{
			base.DealDamage(tile, direction, miner);

			// Adding 5 or 3 modulo 4 gives the enum values one above and one below the attack
			// direction. Direction 0 yields right 1 and left 3; direction 3 yields right 0 and
			// left 2.
			MinerDirection right = (MinerDirection)(((int)direction + 5) % 4);
			MinerDirection left = (MinerDirection)(((int)direction + 3) % 4);

			int x = tile.TileX;
			int y = tile.TileY;

			miner.Screen.InDirection(right, ref x, ref y);
			MinerTile rightTile = miner.Screen.GetTile(x, y);
			base.DealDamage(rightTile, right, miner);

			// Resetting to the struck tile makes the left step start from it rather than from the
			// right-hand tile.
			x = tile.TileX;
			y = tile.TileY;

			miner.Screen.InDirection(left, ref x, ref y);
			MinerTile leftTile = miner.Screen.GetTile(x, y);
			base.DealDamage(leftTile, left, miner);
		}

		protected override double SwingDuration { get { return .1 * Screen.SpeedModifier; } }

		protected override int AttackDamage { get { return 5 + Screen.StrengthModifier; } }

		protected override float SwingDelay { get { return .05f; } }
	}

	public class AngelsPickAxeTool : MinerTool
	{
		public AngelsPickAxeTool(CoinMinerScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\CoinMiner\\axe5"), new Vector2(24, 48));
		}

		protected override void DealDamage(MinerTile tile, MinerDirection direction, Miner miner)
		{
			base.DealDamage(tile, direction, miner);

			MinerDirection right = (MinerDirection)(((int)direction + 5) % 4);
			MinerDirection left = (MinerDirection)(((int)direction + 3) % 4);

			int x = tile.TileX;
			int y = tile.TileY;

			miner.Screen.InDirection(right, ref x, ref y);
			MinerTile rightTile = miner.Screen.GetTile(x, y);
			base.DealDamage(rightTile, right, miner);

			x = tile.TileX;
			y = tile.TileY;

			miner.Screen.InDirection(left, ref x, ref y);
			MinerTile leftTile = miner.Screen.GetTile(x, y);
			base.DealDamage(leftTile, left, miner);

			// When MathUtil.RandomBool(.1f) returns true, three more tiles straight ahead are each
			// hit once. x and y keep advancing through the loop, so the hits land 1, 2 and 3 tiles
			// beyond the struck tile.
			if (MathUtil.RandomBool(.1f))
			{
				x = tile.TileX;
				y = tile.TileY;

				for (int i = 0; i < 3; ++i)
				{
					miner.Screen.InDirection(direction, ref x, ref y);
					MinerTile aheadTile = miner.Screen.GetTile(x, y);
					base.DealDamage(aheadTile, direction, miner);
				}
			}
		}

		protected override double SwingDuration { get { return .1 * Screen.SpeedModifier; } }

		protected override int AttackDamage { get { return 7 + Screen.StrengthModifier; } }

		protected override float SwingDelay { get { return .05f; } }
	}

	public class FishTool : MinerTool
	{
		public FishTool(CoinMinerScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\CoinMiner\\fish"), new Vector2(24, 60));
		}

		protected override void DealDamage(MinerTile tile, MinerDirection direction, Miner miner)
		{
			// TnT tiles take no damage, but the smack is still added to the FishSmacks stat on
			// every swing.
			if (!(tile is TnTMinerTile))
				base.DealDamage(tile, direction, miner);

			ServiceCache<Taptitude.Stats.StatsService>.Get(Screen.TaptitudeGame).AddStatValue("FishSmacks", 1);
		}

		protected override string SwingSound { get { return "Sounds\\Fish"; } }

		protected override double SwingDuration { get { return .2 * Screen.SpeedModifier; } }

		/// <summary>
		/// Fixed at 1, ignoring StrengthModifier.
		/// </summary>
		protected override int AttackDamage { get { return 1; } }

		/// <summary>
		/// Zero adds no pause between the hit and hiding the tool.
		/// </summary>
		protected override float SwingDelay { get { return 0; } }
	}

	public class ShovelTool : MinerTool
	{
		public ShovelTool(CoinMinerScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\CoinMiner\\shovel"), new Vector2(24, 60));
		}

		public override void Attack(Miner miner, MinerTile tile, MinerDirection direction, Action continuation)
		{
			Position = miner.Position;
			Color = Color.White;

			// The shovel animates Position instead of Rotation. It travels 40 units across the
			// miner, from 20 behind to 20 past it along the attack direction, with Rotation fixed
			// to point that way.
			Vector2FromToAnimation swing = new Vector2FromToAnimation(Screen.ClockManager)
			{
				Duration = SwingDuration,
				ProgressTransform = ProgressTransforms.Accelerate(4.0f),
				Apply = v => Position = v
			};

			if (direction == MinerDirection.Right)
			{
				Rotation = (float)(Math.PI / 2);
				swing.From = miner.Position + new Vector2(-20, 0);
				swing.To = miner.Position + new Vector2(20, 0);
				miner.FacingRight = true;
			}
			else if (direction == MinerDirection.Left)
			{
				Rotation = (float)(-Math.PI / 2);
				swing.From = miner.Position + new Vector2(20, 0);
				swing.To = miner.Position + new Vector2(-20, 0);
				miner.FacingRight = false;
			}
			else if (direction == MinerDirection.Below)
			{
				// Vertical thrusts leave miner.FacingRight unchanged.
				Rotation = (float)(Math.PI);
				swing.From = miner.Position + new Vector2(0, -20);
				swing.To = miner.Position + new Vector2(0, 20);
			}
			else
			{
				Rotation = 0;
				swing.From = miner.Position + new Vector2(0, 20);
				swing.To = miner.Position + new Vector2(0, -20);
			}

			// Hooking the shared CompleteSwing keeps the sound, damage, delay and continuation the
			// same as for the other tools.
			swing.Complete += (s, e) => CompleteSwing(miner, tile, direction, continuation);

			swing.Start();
		}

		protected override void DealDamage(MinerTile tile, MinerDirection direction, Miner miner)
		{
			base.DealDamage(tile, direction, miner);

			// IsSolid is read after the hit, so a tile that is not solid after TakeDamage lets the
			// dig carry on to the next tile in the same direction.
			if (!tile.IsSolid)
			{
				int x = tile.TileX;
				int y = tile.TileY;

				miner.Screen.InDirection(direction, ref x, ref y);

				var nextTile = miner.Screen.GetTile(x, y);

				base.DealDamage(nextTile, direction, miner);
			}
		}

		protected override double SwingDuration { get { return .2 * Screen.SpeedModifier; } }

		protected override int AttackDamage { get { return 2 + Screen.StrengthModifier; } }

		protected override float SwingDelay { get { return .15f; } }
	}
}
