/*
 * Defines the track tile kinds a runner can stand on, each a 50 × 50 rectangle with a 4-pixel
 * border in its own colours. Every ApplyRunnerEffect first calls the base, which sets the runner's
 * boost speed to 0. The boost tile then raises it to 250. The health and stamina tiles add a fixed
 * amount of health or stamina at most once per half second per tile and report it to the screen.
 */
namespace Taptitude.Sprites
{
    using Microsoft.Xna.Framework;
    using System;
    using MiveNix.Util;
    using Taptitude.Screens;
    using Taptitude.Screens.Games.HurdleHero;
    using MiveNix.Core;

    public class DirtTrackSprite : TrackSprite
    {
        public DirtTrackSprite(RunnerSpriteScreen screen) : base(screen)
        {
            // The static BaseRadius is read when the tile is built, so each side is twice its
            // current value, 50 with 25.
            Width = TrackSprite.BaseRadius * 2;
            Height = TrackSprite.BaseRadius * 2;
            Color = Microsoft.Xna.Framework.Color.SandyBrown;
            StrokeColor = Color.SaddleBrown;
            StrokeThickness = 4;
        }
    }

    public class BoostTrackSprite : TrackSprite
    {
        public BoostTrackSprite(RunnerSpriteScreen screen)
            : base(screen)
        {
            Width = TrackSprite.BaseRadius * 2;
            Height = TrackSprite.BaseRadius * 2;
            Color = Microsoft.Xna.Framework.Color.LightYellow;
            StrokeColor = Color.Yellow;
            StrokeThickness = 4;
            TextColor = StrokeColor;
            Text = ">";
        }

        public override void ApplyRunnerEffect(GameEngineTime time, RunnerSprite runner)
        {
            base.ApplyRunnerEffect(time, runner);
            // The base has just reset the boost to 0, so this 250 is the value that stands.
            runner.SetBoostSpeed(250f);
        }
    }
    
    public class HealthTrackSprite : TrackSprite
    {
        /// <summary>
        /// Each tile keeps its own time stamp. Because it starts at zero, the first gain comes once
        /// the game clock passes 0.5 s.
        /// </summary>
        private TimeSpan _timeLastNotify = TimeSpan.Zero;

        public HealthTrackSprite(RunnerSpriteScreen screen) : base(screen)
        {
            Width = BaseRadius * 2;
            Height = BaseRadius * 2;
            Color = Microsoft.Xna.Framework.Color.LightPink;
            StrokeColor = Color.Red;
            StrokeThickness = 4;
            TextColor = StrokeColor;
            Text = "+";
        }

        public override void ApplyRunnerEffect(GameEngineTime time, RunnerSprite runner)
        {
            base.ApplyRunnerEffect(time, runner);

            const double InterNotifyDuration = 0.5;

            // Only calls more than 0.5 s after the last payout add anything, so the gain rate does
            // not depend on how often this is called.
            if ((time.TotalGameTime - _timeLastNotify).TotalSeconds > InterNotifyDuration)
            {
                int numPoints = 6;
                if (runner.Equipment.Armor == HurdleHeroEquipment.ArmorType.Scalemail)
                    numPoints += 2;
                else if (runner.Equipment.Armor == HurdleHeroEquipment.ArmorType.Obsidian)
                    numPoints += 4;

                // The gain is points × 0.5: 6 points give 3, Scalemail's 8 give 4 and Obsidian's
                // 10 give 5. The int cast loses nothing here because all three are whole.
                double gain = numPoints*InterNotifyDuration;
                runner.TakeDamage((float)-gain); // negative damage heals
                _screen.NotifyHealthGained((int)gain);
                
                _timeLastNotify = time.TotalGameTime;
            }
        }
    }
    
    public class StaminaTrackSprite : TrackSprite
    {
        private TimeSpan _timeLastNotify = TimeSpan.Zero;

        public StaminaTrackSprite(RunnerSpriteScreen screen)
            : base(screen)
        {
            Width = BaseRadius * 2;
            Height = BaseRadius * 2;
            Color = Microsoft.Xna.Framework.Color.LightGreen;
            StrokeColor = Color.Green;
            StrokeThickness = 4;
            TextColor = StrokeColor;
            Text = "+";
        }

        public override void ApplyRunnerEffect(GameEngineTime time, RunnerSprite runner)
        {
            base.ApplyRunnerEffect(time, runner);

            const double InterNotifyDuration = 0.5;

            // cooldown for notifying gain...
            if ((time.TotalGameTime - _timeLastNotify).TotalSeconds > InterNotifyDuration)
            {
                int numPoints = 6;
                if (runner.Equipment.Armor == HurdleHeroEquipment.ArmorType.Scalemail)
                    numPoints += 2;
                else if (runner.Equipment.Armor == HurdleHeroEquipment.ArmorType.Obsidian)
                    numPoints += 4;

                double gain = numPoints*InterNotifyDuration;
                // A negative consumption restores stamina by the same 3, 4 or 5 that the health
                // tile heals.
                runner.ConsumeStamina((float)-gain);
                _screen.NotifyStaminaGained((int)gain);

                _timeLastNotify = time.TotalGameTime;
            }
        }
    }
}
