/*
 * Shows one Hexplosion node as a circle sprite on the gameplay layer, along with a bullet sprite
 * that travels between two nodes. Assigning Health drives a node's look: it resizes the circle,
 * animates the fill and stroke colors, adds a burst when the node can explode and pops up a fading
 * number. CanExplode changes only the stroke thickness, so its color effect shows on the next
 * Health assignment. The bullet recomputes its position from its two nodes whenever Progress is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Physics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	public class HexplosionNode {
		ScreenLayer GameplayLayer;
		float baseRadius;
		bool _canExplode = false;
		int _health = 0;

		public HexplosionNode(ScreenLayer gameplayLayer, ContentManager content, ClockManager clockManager, float radius) {
			// Six neighbour slots, left empty here for the caller to fill.
			Connections = new HexplosionNode[6];
			// ClockManager and the sprite must be set before Health is assigned below, because the
			// setter starts animations on this clock.
			ClockManager = clockManager;
			baseRadius = radius;
			Sprite = new TaptitudeCircleSprite(content) { Radius = radius, StrokeThickness = 2.5f, Tag = this, Color = Color.Transparent, StrokeColor = Color.Transparent };
			gameplayLayer.SpriteManager.Root.Children.Add(Sprite);
			Health = 0;
		}

		public TaptitudeCircleSprite Sprite { get; set; }

		public bool CanExplode { 
			get { 
				return _canExplode; 
			} 
			set {
				_canExplode = value;
				Sprite.StrokeThickness = value ? 2.5f : 4.5f;
			}
		}
		public int Health { 
			get {
				return _health;
			} 
			set {
				// Radius grows by 1.5 for each health point above one. With a radius of 20, health
				// 3 gives 23 and health 0 gives 18.5.
				Sprite.Radius = baseRadius + 1.5f * (value - 1);
				_health = value;
				Color color = Color.Transparent;
				Color scolor = Color.Transparent;
				// Health 1 to 8 each get their own hue, 0 keeps both colors transparent, and
				// anything higher is yellow. The stroke is 25% hue mixed with white when the node
				// can explode, and with black otherwise.
				switch (_health) {
					case 1:
						color = Color.Red;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Red, 0.25f) : Color.Lerp(Color.Black, Color.Red, 0.25f);
						break;
					case 2:
						color = Color.Green;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Green, 0.25f) : Color.Lerp(Color.Black, Color.Green, 0.25f);
						break;
					case 3:
						color = Color.Blue;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Blue, 0.25f) : Color.Lerp(Color.Black, Color.Blue, 0.25f);
						break;
					case 4:
						color = Color.Cyan;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Cyan, 0.25f) : Color.Lerp(Color.Black, Color.Cyan, 0.25f);
						break;
					case 5:
						color = Color.Magenta;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Magenta, 0.25f) : Color.Lerp(Color.Black, Color.Magenta, 0.25f);
						break;
					case 6:
						color = Color.Orange;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Orange, 0.25f) : Color.Lerp(Color.Black, Color.Orange, 0.25f);
						break;
					case 7:
						color = Color.Pink;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Pink, 0.25f) : Color.Lerp(Color.Black, Color.Pink, 0.25f);
						break;
					case 8:
						color = Color.RosyBrown;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.RosyBrown, 0.25f) : Color.Lerp(Color.Black, Color.RosyBrown, 0.25f);
						break;
					case 0:
						break;
	            	default:
						color = Color.Yellow;
						scolor = CanExplode ? Color.Lerp(Color.White, Color.Yellow, 0.25f) : Color.Lerp(Color.Black, Color.Yellow, 0.25f); 
						break;
				}
				// A node that cannot explode gets a fill darkened by mixing in 25% black.
				if (!CanExplode) {
					color = Color.Lerp(Color.Black, color, 0.75f);
				}
				new ColorFromToAnimation(ClockManager) {
					From = Sprite.Color,
					To = color,
					Duration = 0.5 * HexplosionScreen.DurationFactor,
					Apply = v => Sprite.Color = v
				}.Start();
				new ColorFromToAnimation(ClockManager) {
					From = Sprite.StrokeColor,
					To = scolor,
					Duration = 1 * HexplosionScreen.DurationFactor,
					Apply = v => Sprite.StrokeColor = v
				}.Start();
				// The burst is a copy of the circle at its current size and colors, and Explode
				// receives three times the radius. It is added only when the node's sprite has a
				// parent.
				if (CanExplode) {
					var explodeSprite = new TaptitudeCircleSprite(Sprite.Content) { Radius = Sprite.Radius, Color = Sprite.Color, StrokeThickness = Sprite.StrokeThickness, StrokeColor = Sprite.StrokeColor, Position = Sprite.Position };
					if (Sprite.Parent != null) {
						Sprite.Parent.Children.Add(explodeSprite);
						explodeSprite.Explode(ClockManager, 20, 0.75f, Sprite.Radius * 3);
					}
				}
				// Health already holds the new value here, so the number pops up only for positive
				// health.
				if (Health > 0) {
					var game = Sprite.GetSpriteManager().ScreenLayer.Screen.ScreenManager.Game as TaptitudeGame;
					Color tcolor = Color.Lerp(Sprite.Color, Color.Black, 0.5f);
					var text = new TextSprite(game.ZoomUIFont) { Color = tcolor, Scale = Vector2.Zero, Text = _health+"", Position = Sprite.Position, IsHitTestVisible = false };
					if (Sprite.Parent != null) {
						Sprite.Parent.Children.Add(text);
						// Over one scaled duration the text grows from zero to three times its
						// size while its opacity falls as 1 - v². The completion handler then
						// removes it.
						var scaleInOut = new FloatFromToAnimation(ClockManager) { From = 0, To = 1, Duration = 1 * HexplosionScreen.DurationFactor, Apply = v => { text.Scale = new Vector2(v * 3); text.Color = tcolor * (float)(1 - (v * v)); }};
						scaleInOut.Complete += (s, e) => text.Parent.Children.Remove(text);
						scaleInOut.Start();
					}
				}
			} 
		}
		public Vector2 Position { get { return Sprite.Position; } set { Sprite.Position = value; } }
		public HexplosionNode[] Connections { get; private set; }
		public ClockManager ClockManager { get; set; }
		public int X { get; set; }
		public int Y { get; set; }

		public bool WasHit { get; set; }
	}

	public class HexplosionBullet : TaptitudeCircleSprite {
		float _progress;

		public HexplosionBullet(ContentManager content, HexplosionNode source, HexplosionNode target)
			: base(content) {
			this.Color = Color.Yellow;
			this.Radius = 6;
			// Source and Target are set before Progress because the Progress setter reads both of
			// their positions.
			this.Source = source;
			this.Target = target;
			this.Progress = 0;
		}
		public HexplosionNode Source { get; set; }
		public HexplosionNode Target { get; set; }

		/// <summary>
		/// Progress 0 places the bullet on Source and 1 on Target. Values are not clamped, so
		/// anything outside that range lies past an end. The position is set only when Progress is
		/// assigned, so the bullet does not follow a moving node until the next assignment.
		/// </summary>
		public float Progress
		{
			get { return _progress; }
			set
			{
				_progress = value;
				this.Position = Vector2.Lerp(Source.Position, Target.Position, Progress);
			}
		}
		public HexplosionDirection Direction { get; set; }
	}
}
