using Microsoft.Xna.Framework;
using Taptitude.Screens;

namespace Taptitude.Sprites
{
    /// <summary>
    /// A bomb on the track: it bursts on the runner that hits it and hurts more than a crate.
    /// </summary>
    public class BombHurdleSprite : HurdleSprite
    {
        public BombHurdleSprite(RunnerSpriteScreen screen)
            : this(screen, 20, 10, 20, Color.DimGray, Color.OrangeRed)
        {
        }

        protected BombHurdleSprite(RunnerSpriteScreen screen, int damage, int experience, float radius, Color fill, Color stroke)
            : base(screen)
        {
            Width = radius * 2;
            Height = radius * 2;
            Damage = damage;
            Experience = experience;
            Shape = new TaptitudeCircleSprite(screen.Content)
            {
                Radius = radius, Color = fill, StrokeColor = stroke, StrokeThickness = 3
            };
            Children.Add(Shape);
        }

        public override void OnHit(RunnerSprite runner)
        {
            base.OnHit(runner);
            Burst();
        }
    }

    public class SuperBombHurdleSprite : BombHurdleSprite
    {
        public SuperBombHurdleSprite(RunnerSpriteScreen screen)
            : base(screen, 35, 20, 22, Color.Black, Color.Red)
        {
        }
    }

    /// <summary>
    /// A star among the hurdles: touching it does no harm and gives its experience at once;
    /// jumping it gives the same.
    /// </summary>
    public class StarHurdleSprite : BombHurdleSprite
    {
        public StarHurdleSprite(RunnerSpriteScreen screen)
            : this(screen, 10, 15, Color.Gold)
        {
        }

        protected StarHurdleSprite(RunnerSpriteScreen screen, int experience, float radius, Color fill)
            : base(screen, 0, experience, radius, fill, Color.White)
        {
        }

        public override void OnHit(RunnerSprite runner)
        {
            Destroyed = true;
            runner.AddExperience(Experience);
            Screen.NotifyExperienceAwarded(Experience);
            Burst();
        }
    }

    public class SuperStarHurdleSprite : StarHurdleSprite
    {
        public SuperStarHurdleSprite(RunnerSpriteScreen screen)
            : base(screen, 25, 18, Color.Orange)
        {
        }
    }
}
