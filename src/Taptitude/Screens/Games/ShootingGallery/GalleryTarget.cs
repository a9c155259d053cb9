/*
 * Builds a shooting-gallery target (a stick, a base and a stack of concentric rings in alternating
 * colors) and handles the target being shot. OnHit marks the target inactive and records a stat.
 * It then moves each ring to the parent and makes it explode, and awards points that shrink as the
 * ring count grows. Finally it releases any attached loot into the grandparent and plays sounds.
 * SetLoot attaches loot and places its sprite. OnHit reads Parent without a check, so the target
 * must already be a child of something.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Sprites;
using MiveNix.Util;
using MiveNix.Audio;
using Taptitude.Stats;

namespace Taptitude.Screens.Games.ShootingGallery
{
    class GalleryTarget : Sprite
    {
		#region Constants
		public static float TrackVerticalOffset = -25;
		#endregion

		#region Properties
		public ShootingGalleryScreen Screen { get; private set; }
		public Loot Loot { get; protected set; }
		public bool IsActive { get; set; }
		public int NumParts { get; private set; }
		public Vector2 TargetPosition { get; private set; }
		public float RadiusPerPart { get; private set; }
		/// <summary>
		/// Subclasses can override both ring colors. The outermost ring uses the primary color, and
		/// the colors alternate inward from there.
		/// </summary>
		protected virtual Color TargetColorPrimary { get { return Color.Red; } }
		protected virtual Color TargetColorSecondary { get { return Color.White; } }
        #endregion

		#region Members
        protected List<TaptitudeCircleSprite> _circleParts = new List<TaptitudeCircleSprite>();
		#endregion

		#region Constructors
        public GalleryTarget(ShootingGalleryScreen screen, int numParts)
		{
			Screen = screen;

			NumParts = numParts;

            float stickHeight = 50;
            var stick = new TaptitudeRectangleSprite(Screen.TaptitudeGame.Content)
            {
                Width = 10,
                Height = stickHeight,
                Color = Color.Transparent,
                StrokeColor = Color.SandyBrown
            };
            Children.Add(stick);

            var base_ = new TaptitudeRectangleSprite(Screen.TaptitudeGame.Content)
            {
                Width = 30,
                Height = 30,
                Color = Color.DarkGray,
                StrokeColor = Color.White,
                StrokeThickness = 2,
                Position = new Vector2(0.0f, 30.0f)
            };
            Children.Add(base_);
            
            TargetPosition = new Vector2(0, -stickHeight/2.0f);

			RadiusPerPart = 10;

            var primary = true;
			// Creates rings from largest to smallest. With 3 parts the radii are 30, 20 and 10,
			// colored primary, secondary and primary. Each ring's Tag refers back to this target.
			for (int i = NumParts; i > 0; --i)
			{
                var circlePart = new TaptitudeCircleSprite(Screen.TaptitudeGame.Content)
                {
                    Radius = RadiusPerPart * i,
                    Color = Color.Transparent,
                    StrokeColor = primary ? TargetColorPrimary : TargetColorSecondary,
                    StrokeThickness = 0.0f,
                    Position = TargetPosition,
                    Tag = this
                };
				_circleParts.Add(circlePart);
				Children.Add(circlePart);
				primary = !primary;
			}
		}
		#endregion

		#region Public Methods
		public void OnHit()
		{
			IsActive = false;

            ServiceCache<StatsService>.Get(Screen.TaptitudeGame).AddStatValue("TargetsHit", 1);

			// Walks the rings from the innermost (last in the list) outward. Each ring moves from
			// this target to the parent, and its position is shifted by the target's own position
			// to keep it in the parent's space. The explode value is 100 + min(100, 25·i): i=0
			// gives 100, i=3 gives 175, and i≥4 gives 200.
			for (int i = _circleParts.Count - 1; i >= 0; --i)
			{
				var circlePart = _circleParts[i];
				Children.Remove(circlePart);
				Parent.Children.Add(circlePart);
				circlePart.Position += Position;
                circlePart.Explode(Screen.ClockManager, 5, 0.5f, 100 + System.Math.Min(100, 25 * i));
			}
            // The list is emptied after the rings are handed off, so a later call has no rings
            // left to move.
            _circleParts.Clear();

            // Fewer rings score more: 1 part gives 4 points, and 4 or more parts give 1.
            Screen.AddPoints(System.Math.Max(1, 5 - NumParts), Position + Parent.Position);

            if (Loot != null && Parent != null && Parent.Parent != null)
            {
                Loot.Sprite.Parent.Children.Remove(Loot.Sprite);
                // Adding the target's and track's positions converts the loot sprite into the
                // grandparent's coordinates before it is reparented there.
                Loot.Sprite.Position += Position + Parent.Position;
                Parent.Parent.Children.Add(Loot.Sprite);
                if(Loot is ExplosionLoot)
					ServiceCache<SoundManager>.Get(Screen.TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
                Loot.Collect();
            }

			ServiceCache<SoundManager>.Get(Screen.TaptitudeGame).PlayEffect("Sounds\\Mine", SoundEffectPlayFlags.None);
		}

		public void SetLoot(Loot loot)
		{
            Loot = loot;
            // Places the loot at (0, 30), the same offset as the base. OnHit later adds the target
            // and parent positions to this.
            loot.Sprite.Position = new Vector2(0.0f, 30.0f);
		}
        #endregion
    }
}
