/*
 * Tracks which way an entity faces as one flag. On each "update" the flag follows the sign of
 * Mobile's horizontal velocity, and other components may also set it directly between updates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	class Facing : DependantComponent, IUpdateable
	{
		
		private bool facingLeft;
	
		public bool Left
		{
			get { return facingLeft; }
			set { facingLeft = value; }
		}
		
		/// <summary>
		/// Right is the negation of the same flag, so setting either one also changes the other.
		/// </summary>
		public bool Right
		{
			get { return !facingLeft; }
			set { facingLeft = !value; }
		}
		
		public void Update(float elapsed)
		{
			Mobile mobile = Entity.GetComponent<Mobile>();
			// Zero velocity leaves the facing unchanged, so an entity that has stopped keeps its
			// last direction.
			if (mobile.Velocity.X < 0) {
				facingLeft = true;
			} else if (mobile.Velocity.X > 0) {
				facingLeft = false;
			}
		}
		
		protected override Type[] Dependencies
		{
			get { return new Type[] { typeof(Mobile) }; }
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
				// Entity.Update passes the elapsed time as a boxed float. Any other payload makes
				// .Value throw.
				Update((data as float?).Value);
			}
		}
	}
}
