using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Entities;
using MiveNix.Graphics;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    /// <summary>
    /// A disc the throwing stars are aimed at. A breakable target can be hit away; an unbreakable
    /// one is cleared once every target in TargetsToClear is gone. The sprite Tag points back here.
    /// </summary>
    public class ThrowingStarTarget : Entity
    {
        private bool _breakable;
        private TaptitudeCircleSprite _circle;
        private ContentManager _content;

        /// <summary>The sprite is built by EndInit, as for every entity.</summary>
        public ThrowingStarTarget(EntityManager entityManager, ContentManager content, float radius, bool breakable)
            : base(entityManager)
        {
            _content = content;
            TargetsToClear = new List<ThrowingStarTarget>();
            TargetsToHit = new List<ThrowingStarTarget>();
            Radius = radius;
            _breakable = breakable;
        }

        protected override Sprite CreateSprite()
        {
            _circle = new TaptitudeCircleSprite(_content)
            {
                Radius = Radius,
                StrokeThickness = Radius / 10,
                Tag = this,
            };
            ApplyColors();
            return _circle;
        }

        private void ApplyColors()
        {
            if (_circle == null)
                return;
            _circle.Color = _breakable ? Color.Red : Color.Gray;
            _circle.StrokeColor = _breakable ? Color.White : Color.DarkGray;
        }

        public float Radius { get; private set; }

        public bool Breakable
        {
            get { return _breakable; }
            set
            {
                _breakable = value;
                ApplyColors();
            }
        }

        /// <summary>When set, the target turns breakable once all of TargetsToClear are gone.</summary>
        public bool HighlightTransition { get; set; }

        /// <summary>Targets that must be gone before this one can be broken.</summary>
        public List<ThrowingStarTarget> TargetsToClear { get; private set; }

        /// <summary>Neighbours whose TargetsToClear list holds this target.</summary>
        public List<ThrowingStarTarget> TargetsToHit { get; private set; }
    }
}
