/*
 * An enemy unit that can carry a reward item. TakeDamage notes whether it was alive before the
 * base handling, so only the killing hit triggers the payout: the reward is collected into the
 * level, shown as a particle (gold for coins), a coin sound plays, and the reward is cleared;
 * kills are then counted and scored unless an AllyInput drives it. OnKilled also asks the level to
 * check whether it has been cleared.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.Particles;
using SelsaVik.UI;
using SelsaVik.AI;

namespace SelsaVik.Objects
{
    public class Monster : Mobile
    {
        protected Item reward;
        #region Properties
        public Item Reward { get { return reward; } }
        #endregion

        public override void TakeDamage(PhysicalObject other, Damage damage)
        {
            bool wasAlive = this.IsAlive;
            base.TakeDamage(other, damage);

            if (wasAlive && !IsAlive && !(Input is AI.AllyInput))
            {
                if (reward != null)
                {
                    reward.OnCollected(level);
                    Color rewardColor = Color.White;
                    

                    if (reward.Type == Item.ItemType.Coin)
                    {
                        rewardColor = Color.Gold;
                    }

                    ParticleManager.CreateItemCollected(reward.Sprite, Position, reward.Quantity, rewardColor);

                    
                    this.level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.CoinGet);

                    this.reward = null;
                }

                level.Game.MonstersKilled++;

                level.Game.Scoreboard.IncreaseScore(Score.Type.MonstersKilled, 1);
            }
        }
        public override void OnKilled()
        {
            base.OnKilled();
            level.CheckForClear();
        }
    }
}
