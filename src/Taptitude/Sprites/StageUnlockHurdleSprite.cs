using Microsoft.Xna.Framework;
using Taptitude.Screens;

namespace Taptitude.Sprites
{
    /// <summary>
    /// Gate at the start of a Hurdle Hero stage: passing it, by hitting, jumping or running, unlocks
    /// the stage's checkpoint once and hands out the stage's spell reward.
    /// </summary>
    public class StageUnlockHurdleSprite : HurdleSprite
    {
        private HurdleHeroScreen.HurdleHeroStage _stage;

        public StageUnlockHurdleSprite(RunnerSpriteScreen screen, HurdleHeroScreen.HurdleHeroStage stage)
            : base(screen)
        {
            _stage = stage;
            Width = 20;
            Height = 300;
            Shape = new TaptitudeRectangleSprite(screen.Content)
            {
                Width = Width, Height = Height, Color = Color.Gold * 0.5f, StrokeColor = Color.Gold, StrokeThickness = 3
            };
            Children.Add(Shape);
        }

        public override void OnHit(RunnerSprite runner)
        {
            Destroyed = true;
            Unlock(runner);
        }

        public override void OnCleared(RunnerSprite runner)
        {
            Cleared = true;
            Unlock(runner);
        }

        public override void OnMissed(RunnerSprite runner)
        {
            Cleared = true;
            Unlock(runner);
        }

        private void Unlock(RunnerSprite runner)
        {
            runner.UnlockCheckpoint(_stage.Id);
            string spell = Screen.RewardSpell(_stage.SpellReward);
            Screen.NotifyText(_stage.Name + " unlocked!" + (spell != null ? " New spell: " + spell : ""), 3);
            Burst();
        }
    }
}
