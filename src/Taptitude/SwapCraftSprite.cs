/*
 * Shows one upgrade's icon as a child frame sprite and can make it oscillate around its rest
 * point. The constructor loads the icon texture from the upgrade's icon path. StartBobble and
 * StopBobble move the sprite's own Position through a clock animation. IsCorner is a flag that
 * other code sets on fixed grid pieces.
 */
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Util;

using Taptitude.Upgrades;

namespace Taptitude
{
	public class SwapCraftSprite : Sprite
	{
		/// <summary>
		/// Null while no bobble runs; StartBobble uses this to ignore repeat calls, and StopBobble
		/// uses it to know there is something to stop.
		/// </summary>
		private Clock _animation;
		private ContentManager _content;
		
		public SwapCraftSprite(ContentManager content, Upgrade upgrade)
		{
			this._content = content;
			this.Upgrade = upgrade;
			
			this.Children.Clear();

			this.Frame = new FrameSprite(new Frame(_content.Load<Texture2D>(upgrade.IconPath)));
			this.Children.Add(this.Frame);
		}
		
		public void StartBobble(ClockManager clock, bool horizontal, bool reverse)
		{
			if (this._animation == null)
			{
				var from = horizontal ? new Vector2(-5, 0) : new Vector2(0, -5);
				var to = horizontal ? new Vector2(5, 0) : new Vector2(0, 5);
				
				// Swapping the endpoints makes the sprite start at the opposite end of its path,
				// so two sprites started with different flags move out of step.
				if (reverse)
				{
					var _t = from;
					from = to;
					to = _t;
				}
				
				this._animation = new Vector2FromToAnimation(clock) { From = from,
					To = to, Duration = 0.25, AutoReverse = true,
					RepeatCount = int.MaxValue, Apply = (p) => { this.Position = p; } };
				this._animation.Start();
			}
		}
		
		public void StopBobble()
		{
			if (this._animation != null)
			{
				this._animation.Stop();
				this._animation = null;
				// Puts the icon back at its rest offset, since the animation leaves it wherever it
				// was stopped.
				this.Position = new Vector2(0, 0);
			}
		}
		
		public bool IsCorner
		{
			get;
			set;
		}
		
		public FrameSprite Frame
		{
			get;
			set;
		}
		
		public Upgrade Upgrade
		{
			get;
			set;
		}
	}
}
