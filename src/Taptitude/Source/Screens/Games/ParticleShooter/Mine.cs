/*
 * Models a drifting mine in the particle shooter that advances through stages before exploding.
 * Each Update moves it, drops it once it leaves the play area, explodes it on contact with the
 * player ship, and advances a stage every half second while the player is within 96 pixels. Player
 * bullets within 16 pixels lower its health; at zero health Tick advances the stage and refills
 * health, and the stage picks the sprite cell. The fourth Tick explodes the mine through the
 * screen, scaled by difficulty.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Screens;
using MiveNix.Util;
using XnaEngine.Particles;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
	public class Mine : ShipComponent
	{
		public Vector2 Velocity;
		public float SpeedFalloff = 1f;
		public Boolean Alive = true;
		/// <summary>
		/// True for 0.2 time units after a hit, while the sprite is tinted red.
		/// </summary>
		public Boolean IsHurt {
			get {
				return hurtTimer < hurtTime;
			}
		}
		/// <summary>
		/// Timers start at their limits, so a new mine is neither hurt nor waiting on the near
		/// cooldown.
		/// </summary>
		protected float nearTimer = 0.5f, nearTime = 0.5f;
		protected float hurtTimer = 0.2f, hurtTime = 0.2f;
		protected float maxHealth = 0.25f, health = 0.25f;
		private int damageCount = 0;
		private float roationRate;
		private float difficulty = 1f;
		public float Health {
			get {
				return health / maxHealth;
			}
		}
		/// <summary>
		/// Lowers health without calling Tick; the next Update does that if health is then at or
		/// below zero.
		/// </summary>
		public void TakeDamage(float damage)
		{
			health -= damage;
		}
		public Mine(ParticleShooterScreen screen, ParticleShooterContent content, Vector2 initPosition, Vector2 velocity, float difficulty)
			: base(screen, content, null, null)
		{
			baseSprite.Position = initPosition;
			updateSprite();
			Velocity = velocity;
			baseSprite.Rotation = (float)(screen.Random.NextDouble() * Math.PI);
			// Spin rate between -0.5 and 0.5 radians per time unit.
			roationRate = (float)screen.Random.NextDouble() - 0.5f;
			this.difficulty = difficulty;
		}
		private void updateSprite()
		{
			int xOff = 0, yOff = 0;
			// damageCount picks a cell of a 2×2 sheet of 28×20 frames: 0 top-left, 1 top-right, 2
			// bottom-left, 3 bottom-right.
			switch (damageCount)
			{
				case 1:
					xOff = 1;
					break;
				case 2:
					yOff = 1;
					break;
				case 3:
					xOff = yOff = 1;
					break;
			}
			baseSprite.Frame = new Frame(content.MineTexture, new Rectangle(xOff * 28, yOff * 20, 28, 20), new Vector2(14, 10), SpriteEffects.None);
		}
		public override void Update(float time)
		{
			// A constant 50 downward is added to the drift; Velocity is scaled by SpeedFalloff
			// once per call, so the default 1 leaves it unchanged.
			baseSprite.Position += (Velocity + new Vector2(0, 50)) * time;
			Velocity *= SpeedFalloff;
			baseSprite.Rotation += roationRate * time;

			if (baseSprite.Position.Y > 840 ||
				baseSprite.Position.Y < -100 ||
				baseSprite.Position.X < -300 ||
				baseSprite.Position.X > 800)
			{
				Alive = false;
				return;
			}
			if (hurtTimer < hurtTime)
			{
				hurtTimer += time;
				if (!IsHurt)
				{
					Sprite.Color = Color.White;
				}
			}
			if (nearTimer < nearTime)
			{
				nearTimer += time;
			}
			Vector2 dist;
			float distLength;
			if (screen.PlayerShip != null)
			{
				// Contact within 32 pixels explodes at once; within 96 pixels IsNear advances a
				// stage at most once per nearTime.
				dist = screen.PlayerShip.Position - Position;
				distLength = dist.Length();
				if (distLength < 32)
				{
					Explode();
				}
				else if (distLength < 96)
				{
					IsNear();
				}
			}
			ParticleManager<Bullet> manager = screen.PlayerBullets;
			foreach (Bullet p in manager.CellManager.GetNearby(
				(int)Position.X,
				(int)Position.Y))
			{
				if (p.Life <= 0) continue;
				if (p.ImmuneShip == this) continue;
				if (!Alive || health <= 0) break;
				dist = Position - p.Position;
				distLength = dist.Length();
				// A piercing bullet is marked so it hits this mine once and keeps going; other
				// bullets are spent. Each hit removes 0.2 × Damage, so a damage-1 bullet takes
				// 0.25 health to 0.05 and a second hit triggers Tick.
				if (distLength <= 16)
				{
					if (p.Type == Bullet.BulletType.Piercing)
					{
						p.ImmuneShip = this;
					}
					else if (p.Type == Bullet.BulletType.Explosive)
					{
						screen.CreateFireballExplosion(this, p.Position, (int)p.Damage);
						p.Life = 0;
					}
					else
					{
						p.Life = 0;
					}
					health -= 0.2f * p.Damage;
					hurtTimer = 0;
					Sprite.Color = Color.Red;
					screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\hit");
				}
			}
			if (Alive && health <= 0)
			{
				Tick();
			}
		}
		private void IsNear()
		{
			if (nearTimer >= nearTime)
			{
				Tick();
				nearTimer = 0;
			}
		}
		private void Tick()
		{
			// Stage 3 explodes; lower stages advance one and refill health.
			if (damageCount == 3)
			{
				Explode();
			}
			else
			{
				damageCount++;
				health = maxHealth;
				updateSprite();
			}
		}
		private void Explode()
		{
			Alive = false;
			health = 0;
			screen.CreateMineExplosion(Position, 0.75f * difficulty);
		}
	}
}
