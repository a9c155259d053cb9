using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Screens;

namespace Taptitude.Sprites
{
    /// <summary>
    /// An obstacle standing on a track tile. Hitting it hurts the runner; jumping it awards
    /// experience. Each hurdle is hit or cleared at most once.
    /// </summary>
    public class HurdleSprite : Sprite
    {
        public HurdleSprite(RunnerSpriteScreen screen)
        {
            Screen = screen;
        }

        public RunnerSpriteScreen Screen { get; private set; }

        /// <summary>Tile that carries the hurdle; set by TrackSprite.AddHurdle.</summary>
        public TrackSprite Track { get; set; }

        public virtual float Width { get; set; }
        public virtual float Height { get; set; }

        /// <summary>Health taken from the runner on a hit.</summary>
        public int Damage { get; set; }

        /// <summary>Experience given to the runner when it jumps the hurdle.</summary>
        public int Experience { get; set; }

        /// <summary>Shape drawn for the hurdle, a child of it; Burst takes it away.</summary>
        protected Sprite Shape { get; set; }

        /// <summary>Takes the shape away: a circle bursts into particles, other shapes go.</summary>
        protected void Burst()
        {
            var circle = Shape as TaptitudeCircleSprite;
            if (circle != null)
                circle.Explode(Screen.ClockManager, 6, 0.4f, 30f);
            else if (Shape != null && Shape.Parent != null)
                Shape.Parent.Children.Remove(Shape);
        }

        public bool Destroyed { get; protected set; }
        public bool Cleared { get; protected set; }

        /// <summary>Hit box around the hurdle's centre, in the hurdle's own position space.</summary>
        public virtual BoundingRect Bounds
        {
            get { return new BoundingRect(new Vector2(-Width / 2, -Height / 2), new Vector2(Width / 2, Height / 2)); }
        }

        public virtual void Update(GameEngineTime time)
        {
        }

        public virtual void OnHit(RunnerSprite runner)
        {
            Destroyed = true;
            runner.TakeDamage(Damage);
            if (Screen != null)
                Screen.NotifyDamageDealt(Damage);
        }

        public virtual void OnCleared(RunnerSprite runner)
        {
            Cleared = true;
            runner.AddExperience(Experience);
            if (Screen != null)
            {
                Screen.NotifyExperienceAwarded(Experience);
                Screen.NotifyHurdleCleared(this);
            }
        }

        public virtual void OnMissed(RunnerSprite runner)
        {
        }
    }

    /// <summary>
    /// Hurdle with no sprite or screen, used only to take up the given height between two
    /// groups of hurdles.
    /// </summary>
    public class GapHurdleSprite : HurdleSprite
    {
        public GapHurdleSprite(float height)
            : base(null)
        {
            Height = height;
        }
    }
}
