/*
 * Leaves a trail of overlapping circular blots behind a moving point. The owner updates Position
 * and calls CreateBlots, and while IsActive each call fills the gap from the last blot toward
 * Position. Every new blot is added to both the shared list and the layer's sprite tree. Reset
 * breaks the trail, so the next blot starts at Position.
 */
using System;
using System.Collections.Generic;
using SelsaVik;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Taptitude.Screens
{
	public class Blot : CircleSprite
	{
		public Blot ()
		{
			PullSpeed = 0;
			Expires = TimeSpan.MaxValue;
		}
		
		public float PullSpeed { get; set; }
		public TimeSpan Expires { get; set; }
	}

	public class PathBlotter
	{
		public PathBlotter (ScreenLayer layer, List<Blot> collection, BlotsGameScreen screen)
		{
			_blots = collection;
			_layer = layer;
			_screen = screen;
			
			BlotSizeRange = new Vector2 (50, 75);
			IsActive = false;
			PullSpeed = 600;
			BlotDistanceRatio = 0.65f;
			
			SetNextBlotSize ();
		}
		
		private void SetNextBlotSize ()
		{
			// The next blot's size is drawn ahead of time, so a change to BlotSizeRange applies
			// only from the blot after the one already pending.
			_nextBlotSize = MathUtil.RandomFloat (BlotSizeRange.X, BlotSizeRange.Y);
		}
		
		public void CreateBlots ()
		{
			if (IsActive)
			{
				if (LastBlot == null)
					CreateBlot (Position);
				else
				{
					Vector2 diff = Position - LastBlot.Position;
					// The gap is measured from the last blot's edge, and each new blot's centre is
					// placed its own size plus 65% of the last radius away, so neighbours overlap.
					// With a last blot of radius 60 at the origin, Position (200, 0) and a next
					// size of 50, the gap of 140 exceeds 50. A blot therefore goes at (89, 0), and
					// the loop repeats from it.
					float dist = diff.Length () - LastBlot.Radius;
					diff.Normalize ();

					while (dist > _nextBlotSize)
					{
						CreateBlot (LastBlot.Position + diff * (_nextBlotSize + LastBlot.Radius * BlotDistanceRatio));
						diff = Position - LastBlot.Position;
						dist = diff.Length () - LastBlot.Radius;
						diff.Normalize ();
						LastBlot.Position = LastBlot.Position;
					}
				}
			}
		}
		
		private void CreateBlot (Vector2 pos)
		{
			LastBlot = new Blot
			{
				PullSpeed = PullSpeed,
				Radius = _nextBlotSize,
				Color = _screen.GetBlotColor (),
				StrokeColor = Color.Transparent,
				Position = pos
			};
			SetNextBlotSize ();
			
			_blots.Add (LastBlot);
			_layer.SpriteManager.Root.Children.Add (LastBlot);
		}
		
		public void Reset ()
		{
			LastBlot = null;
		}
		
		private Vector2 _position;
		private float _nextBlotSize;
		private List<Blot> _blots;
		private ScreenLayer _layer;
		private BlotsGameScreen _screen;
		
		public Vector2 Position
		{
			get { return _position; }
			set { _position = value; }
		}
		
		public bool IsActive { get; set; }
		
		public Blot LastBlot { get; set; }
		
		public float PullSpeed { get; set; }
		
		public Vector2 BlotSizeRange { get; set; }
		
		public float BlotDistanceRatio { get; set; }
	}
}
