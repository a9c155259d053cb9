/*
 * Models an air supply that drains one unit per unit of update time. Once the supply is empty,
 * further drain is turned into Health loss, with a hurt sound at most about every half second. It
 * runs on the entity's "update" message. LoadContent must have supplied the screen before the air
 * runs out.
 */
using System;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	class Breathing : DependantComponent, IContentLoader, IUpdateable
	{
		private float current;
		private float max;
		private MoonMinerGameScreen screen;
		
		public Breathing ()
		{
			// Maximum is set first because its setter rescales Current by the old ratio, which is
			// undefined while max is still zero. The next line then fills the supply.
			Maximum = 60;
			Current = 60;
		}
		
		protected override Type[] Dependencies
		{
			get { return new Type[] { typeof(Health) }; }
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
				// Keeps the fill ratio: 30 out of 60 becomes 50 when Maximum is set to 100.
				Current = percent * max;
			}
		}
		
		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			this.screen = screen;
		}
		
		private float timeTillPain;
		
		public void Update(float elapsed)
		{
			if (Current <= 0f) {
				// Current is negative here, so Health drops by the last frame's overshoot. From
				// then on each frame deducts the previous frame's elapsed time.
				Entity.GetComponent<Health>().Current += Current;
				Current = 0f;
				// timeTillPain counts down only while out of air, so the first empty frame plays
				// the sound immediately.
				if (timeTillPain <= 0) {
					timeTillPain = .5f;
					screen.PlaySoundEffect("Sounds\\Hurt");
				} else {
					timeTillPain -= elapsed;
				}
			}
			Current -= elapsed;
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
	}
}
