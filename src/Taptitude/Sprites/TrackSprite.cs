namespace Taptitude.Sprites
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;
    using MiveNix.Util;
    using Taptitude.Screens;
    using MiveNix.Core;

    // Visual representations of track tiles when viewed from above

    public abstract class TrackSprite : TaptitudeRectangleSprite
    {        
        /// <summary>
        /// Screen that this track tile belongs to. Subclasses use it to report health and stamina
        /// gains.
        /// </summary>
        protected RunnerSpriteScreen _screen;
        
        public static float BaseRadius = 25;

        public TrackSprite(RunnerSpriteScreen screen)
            : base(screen.Content)
        {
            _screen = screen;
            this.Hurdles = new List<HurdleSprite>();
            this.Loots = new List<Loot>();
        }

        public void AddHurdle(HurdleSprite hurdle)
        {
            hurdle.Track = this;
            this.Hurdles.Add(hurdle);
            this.Children.Add(hurdle);
        }

        public void ClearHurdles()
        {
            // Each hurdle's back reference is cleared before the list is emptied, so no hurdle
            // still points at this tile.
            for (int i = 0; i < this.Hurdles.Count; i++)
            {
                var hurdle = Hurdles[i];
                hurdle.Track = null;
                this.Children.Remove(hurdle);
            }
            this.Hurdles.Clear();
        }

        public void AddLoot(Loot loot)
        {
            this.Loots.Add(loot);
            this.Children.Add(loot.Sprite);
        }

        /// <summary>
        /// Puts loot in a slot above the tile: slot 0 rests on the tile's top and each further slot
        /// is one crate higher, the slots hurdles are stacked in. Returns the tile, so calls chain.
        /// </summary>
        public TrackSprite SetLoot(int slot, Loot loot)
        {
            loot.Sprite.Position = new Vector2(0, -Height / 2 - (slot + 0.5f) * BoxHurdleSprite.Size);
            AddLoot(loot);
            return this;
        }

        public TrackSprite SetLoot(Loot loot)
        {
            return SetLoot(0, loot);
        }

        public void ClearLoots()
        {
            for (int i = 0; i < this.Loots.Count; i++)
            {
                this.Loots[i].Remove();
            }
            this.Loots.Clear();
        }

        public void CollectLoot(Loot loot)
        {
            Loots.Remove(loot);
            // The position is read before the sprite is detached, so the loot keeps the same
            // on-screen spot when it moves to this tile's parent.
            Vector2 pos = loot.Sprite.GetRootPosition();
            Children.Remove(loot.Sprite);
            loot.Sprite.Position = pos;
            Parent.Children.Add(loot.Sprite);

            loot.Collect();
        }

        public virtual void ApplyRunnerEffect(GameEngineTime time, RunnerSprite runner)
        {
            // need to reset speed to normal since track may transition...
            runner.SetBoostSpeed(0f);
        }
        
        public List<HurdleSprite> Hurdles
        {
            get;
            private set;
        }

        public List<Loot> Loots
        {
            get;
            private set;
        }
    }
}
