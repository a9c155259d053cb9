/*
 * Two ship behaviours built on SmallShip. A MiniShip escorts its parent ship while deployed,
 * steering toward it and firing when the parent fires. When not deployed it flies to a given point
 * and goes idle once it is close. A PlayerShip keeps its position inside a fixed rectangle and
 * shares each collected bit with the mini ships while the squadron is deployed.
 */
using System;
using XNAEngine;
using XNAEngine.PixelArt;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Taptitude.Screens;
using XnaEngine;

namespace Taptitude.Source.Screens.Games.ParticleShooter {
	public class MiniShip : SmallShip {
		public SmallShip ParentShip;

		protected Vector2 velocity;
		protected float rotation;
		protected float speed = 128;

		protected Vector2 offLocation;
		protected bool hiding;
		public bool InPlay { get { return !hiding; } }

		protected bool deployed = true;

		public MiniShip(ParticleShooterScreen screen, ParticleShooterContent content, PixelSpaceship ship, Vector2 initPosition, bool isPlayer) : base(screen, content, ship, initPosition, isPlayer)
		{
			velocity = new Vector2(0, -speed);
			rotation = 0;

			// Mini ships deal half damage and fire smaller bullets than their base ship.
			DamageMultiplier = 0.5f;
			bulletSizeModifier = -2;
		}

		/// <summary>
		/// Clearing hiding brings a mini ship back into play, even one that had already parked.
		/// </summary>
		public void SetDeployed(bool truth, Vector2 transPos)
		{
			deployed = truth;
			offLocation = transPos;

			hiding = false;
		}

		public override void Update(float time)
		{
			if (ParentShip != null && deployed)
			{
				bool desireToFire = ParentShip.Firing && Health > 0.5f;

				// Turning per update is capped at PI/32 while firing and PI/16 otherwise, so an
				// escort turns more slowly while it shoots. The cap does not scale with time.
				rotation = MathUtils.TurnToFace(Position, ParentShip.Position, rotation, ((float)Math.PI / 4.0f) / ((desireToFire) ? 8.0f : 4.0f));				
				Matrix rotMatrix = Matrix.CreateRotationZ(rotation);
				velocity = Vector2.Transform(new Vector2(0, -speed), rotMatrix);

				this.Position += velocity * time;

				shouldFire = desireToFire;
			}
			else if (!hiding)
			{
				rotation = MathUtils.TurnToFace(Position, offLocation, rotation, ((float)Math.PI / 16.0f));
				Matrix rotMatrix = Matrix.CreateRotationZ(rotation);
				velocity = Vector2.Transform(new Vector2(0, -speed), rotMatrix);

				this.Position += velocity * time;

				shouldFire = false;

				// Within 100 units of the target point the ship parks: it stops moving and skips
				// base.Update from then on.
				if ((Position-offLocation).Length() <= 100) 
				{
					hiding = true;
				}
			}
			else
			{
				shouldFire = false;
			}

			if (!hiding)
				base.Update(time);

		}

		public override void OnBitCollected(XnaEngine.Particles.ShipPiece p)
		{
			if (deployed)
			{
				// Bits are passed to the parent only while deployed, so ParentShip must be set
				// then.
				ParentShip.OnBitCollected(p);
			}
		}
	}

	public class PlayerShip : SmallShip {

		public PlayerShip(ParticleShooterScreen screen,
		         ParticleShooterContent content, PixelSpaceship ship, Vector2 initPosition) 
			:
		base(screen, content, ship, initPosition, true)
		{
		}

		public override Vector2 Position
		{
			get
			{
				return base.Position;
			}
			set
			{
				// Each coordinate is clamped, so setting (500, 50) stores (448, 112).
				base.Position = new Vector2(MathHelper.Clamp(value.X, 32, 448), MathHelper.Clamp(value.Y, 112, 736));
			}
		}

		public override void OnBitCollected(XnaEngine.Particles.ShipPiece p)
		{
			AbsorbBit(p, 1);

			if (screen.Storage.SquadronDeployed)
			{
				foreach (int key in screen.PlayerMiniShips.Keys)
				{
					// Every mini ship absorbs the same piece as the player, not a share of it.
					screen.PlayerMiniShips[key].AbsorbBit(p, 1);
				}
			}

		}
    }
}
