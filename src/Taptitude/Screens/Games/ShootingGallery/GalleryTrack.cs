/*
 * Holds a silver bar and the targets that ride on it, keeping the Targets list and the child
 * sprites in step when targets are added, removed or cleared. HasActiveTarget reports whether any
 * target still has IsActive set.
 */
using System.Collections.Generic;
using MiveNix.Graphics;
using Taptitude.Sprites;
using Microsoft.Xna.Framework;

namespace Taptitude.Screens.Games.ShootingGallery
{
	class GalleryTrack : Sprite
	{
		#region Properties
		public ShootingGalleryScreen Screen { get; private set; }
		public bool IsActive { get; set; }
		#endregion

		#region Members
		public List<GalleryTarget> Targets = new List<GalleryTarget>();
		#endregion
		
		#region Constructors
		public GalleryTrack(ShootingGalleryScreen screen)
		{
			Screen = screen;

            var track = new TaptitudeRectangleSprite(Screen.TaptitudeGame.Content)
            {
                Width = 500,
                Height = 20,
                Color = Microsoft.Xna.Framework.Color.Silver
            };
            Children.Add(track);
		}
		#endregion

		#region Public Methods
		public void AddTarget(GalleryTarget target)
		{
			Targets.Add(target);
			Children.Add(target);
		}

		public void RemoveTarget(GalleryTarget target)
		{
			Targets.Remove(target);
			Children.Remove(target);
		}

		public void Clear()
		{
			// Each listed target is removed from the children before the list is cleared, because
			// clearing first would leave nothing to iterate.
			foreach (var target in Targets)
				Children.Remove(target);
			Targets.Clear();
		}

		public bool HasActiveTarget
		{
			get
			{
				// Returns false for an empty track.
				for (int i = 0; i < Targets.Count; i++)
						if (Targets[i].IsActive)
							return true;
				return false;
			}
		}
		#endregion
	}
}
