/*
 * Fires a mining beam while DigVector is non-zero, the entity is on the ground and charge remains.
 * Each update casts a ray through the room up to 480 units along DigVector and clips the beam at
 * the first hit. It damages a Digable target by DigStrength per unit time, spawns sparks and beam
 * sounds at fixed intervals, and drains one unit of charge per unit time. Draw uses the start and
 * end saved by Update to render the beam and a gun sprite, lit by the entity's own light or its
 * tile's.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Components;
using Taptitude.Screens;
using MiveNix.Graphics;
using MiveNix.Util;

namespace MoonMiner.Components
{
	class Digging : DependantComponent, IRenderer, IContentLoader, IUpdateable
	{
		/// <summary>
		/// Zero means not digging. A unit vector gives a 480-unit ray before clipping.
		/// </summary>
		public Vector2 DigVector = Vector2.Zero;
		
		/// <summary>
		/// Damage per unit of update time while the beam hits a Digable. At 10, a tile with 30
		/// Health breaks after 3 units.
		/// </summary>
		public float DigStrength = 10f;
		
		private float current;
		private float max;
		public Color SparkColor = Color.LimeGreen;
		public Color BeamColor = Color.DarkGreen;
		/// <summary>
		/// Beam thickness in pixels. The beam rectangle is shifted by half of it using integer
		/// division, so 2 shifts by 1.
		/// </summary>
		public int Width = 2;
		
		/// <summary>
		/// Written by Update and read by Draw. They keep the last beam after digging stops.
		/// </summary>
		private Vector2 start, end;
		
		private bool isDigging;
		
		Texture2D whitePixel;
		
		private Frame frame;
		private Frame gunFrame;
		private Texture2D playerTexture;
		private Rectangle sourceRect = new Rectangle(0, 0, 1, 1);
		
		private Random random = new Random();
		private float timeSinceParticle;
		
		private MoonMinerGameScreen screen;
		
		private Matrix finalTransform, finalBeamTransform;
		private Matrix localTransform, localBeamTransform;
		
		/// <summary>
		/// Inputs of the last cached transform build. Null forces a rebuild on the first draw.
		/// </summary>
		private Vector2? lastPosition = null, lastEnd = null;
		
		protected override Type[] Dependencies
		{
			get {
				return new Type[] {
					typeof(Physical), typeof(BoundingBox), typeof(Mobile), typeof(InRoom), typeof(Facing)
				};
			}
		}
		
		public Digging()
		{
			// Maximum is set before Current because the Maximum setter rescales Current by a ratio
			// that is undefined while max is zero.
			Maximum = 100;
			Current = 100;
		}
		
		public bool IsDead
		{
			get { return Current <= 0f; }
		}
		
		public float Percent
		{
			get { return Current / Maximum; }
		}
		
		public float Current
		{
			get { return current; }
			set {
				current = value;
				if (current > Maximum) {
					current = Maximum;
				}
			}
		}
		
		public float Maximum
		{
			get { return max; }
			set {
				float percent = Percent;
				max = value;
				Current = percent * max;
			}
		}
		
		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			this.screen = screen;
			whitePixel = content.Load<Texture2D>("Images\\MoonMiner\\whitePixel");
			playerTexture = content.Load<Texture2D>(
				"Images\\MoonMiner\\spaceman"
			);
			frame = new Frame(whitePixel, new Vector2(0, 0.5f), SpriteEffects.None);
			gunFrame = new Frame(playerTexture, new Rectangle(216, 72, 36, 36), new Vector2(12, 18), SpriteEffects.None);
		}
		
		private Color GetParticleColor()
		{
			// Each channel is half the spark colour plus a random amount below that half.
			// LimeGreen (50, 205, 50) gives red and blue from 25 to 49 and green from 102 to 203.
			return new Color(
				SparkColor.R / 2 + random.Next(SparkColor.R / 2),
				SparkColor.G / 2 + random.Next(SparkColor.G / 2),
				SparkColor.B / 2 + random.Next(SparkColor.B / 2)
			);
		}
		
		private float soundDelay;
		
		private List<Entity> toDig = new List<Entity>();
		
		public void Update(float elapsedTime)
		{
			Mobile mobile = Entity.GetComponent<Mobile>();
			
			if (DigVector != Vector2.Zero && mobile.OnGround && !IsDead) {
				Facing facing = Entity.GetComponent<Facing>();
				// The dig direction sets Facing. Facing's own update writes the same flag from
				// velocity, and whichever listener was registered later wins.
				facing.Left = DigVector.X < 0;
				isDigging = true;
				
				Physical physical = Entity.GetComponent<Physical>();
				
				// The beam starts 6 units toward +X when facing left and toward −X otherwise.
				start = physical.Position + new Vector2(facing.Left ? 6 : -6, 0);
				end = physical.Position + DigVector * 480;
				
				Entity room = Entity.GetComponent<InRoom>().Room;
				
				toDig.Clear();
				// toDig is a scratch list, cleared before each cast. The result's End is where the
				// ray stopped, and its Entity is what it hit, or null.
				Ray2D.Intersection intersection = Ray2D.GetIntersection(start, end, room, toDig);
				
				end = intersection.End;
				
				if (intersection.Entity != null && intersection.Entity.HasComponent<Digable>()) {
					// Damage is spread over frames: 0.016 at the default strength of 10 deals
					// 0.16.
					intersection.Entity.GetComponent<Digable>().Dig(elapsedTime * DigStrength);
					// Time toward the next spark builds up only while a Digable is being hit, so
					// sparks appear roughly every tenth of a unit of time during contact.
					if (timeSinceParticle >= .1f) {
						timeSinceParticle = 0f;
						Vector2 velocity = new Vector2(0, -100);
						float angle = (float)(Math.Atan2(start.X - end.X, end.Y - start.Y));
						// Adds a random spread in [-π/4, π/4) around the angle taken from the beam
						// direction.
						angle += (float)random.NextDouble() * (float)Math.PI / 2 - (float)Math.PI / 4;
						// The extra (0, -50) biases every spark toward negative Y.
						velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(angle)) + new Vector2(0, -50f);
						
						Entity particle = room.GetComponent<ParticleManager>().CreateParticle(end, velocity, .2f);
						particle.GetComponent<HitBoxRenderer>().Color = GetParticleColor();
					} else {
						timeSinceParticle += elapsedTime;
					}
				}
				
				// soundDelay is zeroed whenever digging stops, so the sound plays on the first
				// frame of each new dig and then every 0.2.
				if (soundDelay <= 0) {
					soundDelay = .2f;
					screen.PlaySoundEffect("Sounds\\Retro\\beam", .5f);
				} else {
					soundDelay -= elapsedTime;
				}
				
				// Drains one unit per unit of time, so the default Maximum of 100 gives 100 units
				// of digging. After that, IsDead blocks the beam.
				Current -= elapsedTime;
				if (Current < 0) {
					Current = 0;
				}
			} else {
				isDigging = false;
				soundDelay = 0;
			}
		}
		
		public override void Register(Entity entity)
		{
			base.Register(entity);
			entity.RegisterListener("update", this);
		}
		
		public override void Unregister(Entity entity)
		{
			entity.UnregisterListener("update", this);
			base.Unregister(entity);
		}
		
		public override void Receive(string message, object data)
		{
			if (message.Equals("update")) {
				float? elapsed = data as float?;
				Update(elapsed.Value);
			}
		}
		
		private void ComputeFinalTransform(
			float renderScale,
			ref Rectangle sourceRect,
			ref BoundingRect destRect,
			ref Matrix rotation,
			ref Matrix global,
			ref Matrix local,
			out Matrix finalTransform)
		{
			Matrix translate;
			Matrix scale;
			Matrix.CreateTranslation(destRect.Min.X, destRect.Min.Y, 0, out translate);
			Matrix.CreateScale(destRect.Width / (sourceRect.Width * renderScale), destRect.Height / (sourceRect.Height * renderScale), 1, out scale);
			Matrix.Multiply(ref rotation, ref translate, out local);
			Matrix.Multiply(ref scale, ref local, out local);
			Matrix.Multiply(ref local, ref global, out finalTransform);
		}
		
		public void Draw(DrawingContext context, ref Matrix transform)
		{
			float light = 1f;
			if (Entity.HasComponent<Lightable>()) {
				light = Entity.GetComponent<Lightable>().Light;
			} else {
				Entity room = Entity.GetComponent<InRoom>().Room;
				
				// Falls back to the room's ItemGrid entry for this entity. No tile keeps light at
				// 1, a tile without Lightable gives 1, a lit tile gives its Light, and an unlit
				// tile gives 0.
				Entity tile = room.GetComponent<ItemGrid>()[
					Entity
				];
				
				if (tile != null) {
					if (!tile.HasComponent<Lightable>()) {
						light = 1f;
					} else if (tile.GetComponent<Lightable>().IsLit) {
						light = tile.GetComponent<Lightable>().Light;
					} else {
						light = 0f;
					}
				}
			}
			
			// In darkness neither the beam nor the gun is drawn.
			if (light <= 0f) {
				return;
			}
			
			if (isDigging) {
				// Both transforms are rebuilt only when the beam end or the entity position
				// changed since the cached build.
				if (!lastEnd.HasValue || end != lastEnd.Value || !lastPosition.HasValue || Entity.GetComponent<Physical>().Position != lastPosition.Value) {
					// The rectangle's length is the beam distance. The rotation below turns it
					// from lying along +X to pointing from start to end.
					BoundingRect beamRect = new BoundingRect(new Rectangle((int)start.X - Width / 2, (int)start.Y - Width / 2, (int)Vector2.Distance(start, end), Width));
					
					Matrix beamRotation = Matrix.CreateRotationZ((float)(Math.Atan2(end.Y - start.Y, end.X - start.X)));
					
					MatrixHelper.ComputeLocalTransform(context.RenderScale, ref sourceRect, ref beamRect, ref beamRotation, out localBeamTransform);
					
					gunFrame.FlipMode = Entity.GetComponent<Facing>().Left ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
					
					Rectangle rect = Entity.GetComponent<BoundingBox>().Bounds;
					
					BoundingRect destRect = new BoundingRect(
						new Rectangle(rect.Center.X, rect.Center.Y, gunFrame.SourceRect.Width, gunFrame.SourceRect.Height)
					);
					
					// The gun's angle matches the beam's, taken from atan2 of the beam's Y and X
					// components.
					Matrix rotation = Matrix.CreateRotationZ((float)(Math.Atan2(end.Y - start.Y, end.X - start.X)));
					
					MatrixHelper.ComputeLocalTransform(context.RenderScale, ref gunFrame.SourceRect, ref destRect, ref rotation, out localTransform);
					
					lastPosition = Entity.GetComponent<Physical>().Position;
					lastEnd = end;
				}
				
				Matrix.Multiply(ref localBeamTransform, ref transform, out finalBeamTransform);
				Matrix.Multiply(ref localTransform, ref transform, out finalTransform);
				
				Matrix translate = Matrix.CreateTranslation(
					new Vector3(
						Entity.GetComponent<Facing>().Left ? 6 : -6,
						0,
						0
					)
				);
				
				// Applied after the caller's transform: a ±6 X shift with the same sign rule as
				// start.
				Matrix.Multiply(ref finalTransform, ref translate, out finalTransform);
				
				// The beam is drawn in BeamColor regardless of light. Only the gun is darkened.
				context.Draw(ref frame, BeamColor, ref finalBeamTransform);
				context.Draw(ref gunFrame, new Color(light, light, light), ref finalTransform);
			} else {
				// When not digging, the gun is drawn only in the Digging control mode, pointing
				// level: angle π when facing left, 0 otherwise.
				if (Entity.GetComponent<TouchpadInput>().Controls == TouchpadInput.ControlMode.Digging) {
					if (!lastEnd.HasValue || end != lastEnd.Value || !lastPosition.HasValue || Entity.GetComponent<Physical>().Position != lastPosition.Value) {
					
					gunFrame.FlipMode = Entity.GetComponent<Facing>().Left ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
					
					Rectangle rect = Entity.GetComponent<BoundingBox>().Bounds;
					
					BoundingRect destRect = new BoundingRect(
						new Rectangle(rect.Center.X, rect.Center.Y, gunFrame.SourceRect.Width, gunFrame.SourceRect.Height)
					);
					
					Matrix rotation = Matrix.CreateRotationZ(Entity.GetComponent<Facing>().Left ? (float)Math.PI : 0);
					
					MatrixHelper.ComputeLocalTransform(context.RenderScale, ref gunFrame.SourceRect, ref destRect, ref rotation, out localTransform);
						
						lastPosition = Entity.GetComponent<Physical>().Position;
						lastEnd = end;
					}
					
					Matrix.Multiply(ref localTransform, ref transform, out finalTransform);
					
					Matrix translate = Matrix.CreateTranslation(
						new Vector3(
							Entity.GetComponent<Facing>().Left ? 6 : -6,
							0,
							0
						)
					);
					
					Matrix.Multiply(ref finalTransform, ref translate, out finalTransform);
					
					context.Draw(ref gunFrame, new Color(light, light, light), ref finalTransform);
				}
			}
		}
	}
}
