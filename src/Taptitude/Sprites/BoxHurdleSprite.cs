using Microsoft.Xna.Framework;
using Taptitude.Screens;

namespace Taptitude.Sprites
{
    /// <summary>
    /// A crate on the track: hitting it costs health and breaks it, jumping it gives experience.
    /// </summary>
    public class BoxHurdleSprite : HurdleSprite
    {
        /// <summary>Side of a crate; the level helpers also use it as the height of one slot.</summary>
        public const float Size = 40;

        public BoxHurdleSprite(RunnerSpriteScreen screen)
            : this(screen, 10, 5, Color.BurlyWood, Color.SaddleBrown)
        {
        }

        protected BoxHurdleSprite(RunnerSpriteScreen screen, int damage, int experience, Color fill, Color stroke)
            : base(screen)
        {
            Width = Size;
            Height = Size;
            Damage = damage;
            Experience = experience;
            Shape = new TaptitudeRectangleSprite(screen.Content)
            {
                Width = Size, Height = Size, Color = fill, StrokeColor = stroke, StrokeThickness = 3
            };
            Children.Add(Shape);
        }

        public override void OnHit(RunnerSprite runner)
        {
            base.OnHit(runner);
            Burst();
        }
    }

    /// <summary>Iron crate: twice the harm and twice the experience of a crate.</summary>
    public class SuperBoxHurdleSprite : BoxHurdleSprite
    {
        public SuperBoxHurdleSprite(RunnerSpriteScreen screen)
            : base(screen, 20, 10, Color.SlateGray, Color.DarkSlateGray)
        {
        }
    }

    /// <summary>
    /// Tap and Field's crate: it does no harm, but the runner that hits it keeps only part of its
    /// speed.
    /// </summary>
    public class BoxSpeedHurdleSprite : BoxHurdleSprite
    {
        private float _speedKept;

        public BoxSpeedHurdleSprite(RunnerSpriteScreen screen)
            : this(screen, 0.5f, 5, Color.BurlyWood, Color.SaddleBrown)
        {
        }

        protected BoxSpeedHurdleSprite(RunnerSpriteScreen screen, float speedKept, int experience, Color fill, Color stroke)
            : base(screen, 0, experience, fill, stroke)
        {
            _speedKept = speedKept;
        }

        public override void OnHit(RunnerSprite runner)
        {
            Destroyed = true;
            runner.Velocity = new Vector2(runner.Velocity.X * _speedKept, runner.Velocity.Y);
            Burst();
        }
    }

    /// <summary>Iron crate of Tap and Field: hitting it stops the runner.</summary>
    public class SuperBoxSpeedHurdleSprite : BoxSpeedHurdleSprite
    {
        public SuperBoxSpeedHurdleSprite(RunnerSpriteScreen screen)
            : base(screen, 0f, 10, Color.SlateGray, Color.DarkSlateGray)
        {
        }
    }
}
