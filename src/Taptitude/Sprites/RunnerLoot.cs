/*
 * Each subclass picks its circle's fill, stroke and symbol and implements Apply. The shared
 * Collect runs Apply on the screen's runner, takes the circle off its parent, and only then
 * reports the collection to the screen.
 */
using Microsoft.Xna.Framework;
using Taptitude.Screens;

namespace Taptitude.Sprites
{
    /// <summary>
    /// Pickup on a runner track that acts on the runner when collected: health, magic or
    /// experience, 10 or 25 points like the potions.
    /// </summary>
    public abstract class RunnerLoot : Loot
    {
        protected RunnerLoot(RunnerSpriteScreen screen, Color fill, Color stroke, string text)
            : base(screen)
        {
            Sprite = new TaptitudeCircleSprite(screen.Content)
            {
                Radius = 14, Color = fill, StrokeColor = stroke, StrokeThickness = 3, TextColor = stroke, Text = text
            };
        }

        protected abstract void Apply(RunnerSpriteScreen screen, RunnerSprite runner);

        public override void Remove()
        {
            // The parent check means a second call, or a call before the circle was ever placed,
            // does nothing instead of touching a null parent.
            if (Sprite.Parent != null)
                Sprite.Parent.Children.Remove(Sprite);
        }

        public override void Collect()
        {
            // The constructor accepts only a RunnerSpriteScreen and hands it to the base, so this
            // cast expects that same screen back from Screen.
            var screen = (RunnerSpriteScreen)Screen;
            Apply(screen, screen.RunnerSprite);
            Remove();
            // Removal comes first, so the circle is already off the scene when the screen hears of
            // the collection.
            Screen.OnLootCollected(this);
        }
    }

    public class HealthLoot : RunnerLoot
    {
        public HealthLoot(RunnerSpriteScreen screen) : base(screen, Color.LightPink, Color.Red, "+") { }

        protected override void Apply(RunnerSpriteScreen screen, RunnerSprite runner)
        {
            // Passing -10 to the damage call turns it into a 10-point gain, the same 10 reported
            // to the screen on the next line.
            runner.TakeDamage(-10);
            screen.NotifyHealthGained(10);
        }
    }

    public class MagicLoot : RunnerLoot
    {
        public MagicLoot(RunnerSpriteScreen screen) : base(screen, Color.LightBlue, Color.Blue, "+") { }

        protected override void Apply(RunnerSpriteScreen screen, RunnerSprite runner)
        {
            // As with health, a negative amount spent adds magic: -10 here gives back 10.
            runner.ConsumeMagic(-10);
            screen.NotifyMagicGained(10);
        }
    }

    public class StarLoot : RunnerLoot
    {
        public StarLoot(RunnerSpriteScreen screen) : base(screen, Color.Gold, Color.White, "*") { }

        protected override void Apply(RunnerSpriteScreen screen, RunnerSprite runner)
        {
            runner.AddExperience(25);
            screen.NotifyExperienceAwarded(25);
        }
    }
}
