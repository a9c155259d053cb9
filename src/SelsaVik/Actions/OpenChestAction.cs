/*
 * Animates a mob bumping a chest and collects what is inside. The mob faces the chest and moves a
 * quarter of the way toward it. On arrival the chest is opened, its item is collected with a
 * particle and sound, a score is counted, a save begins, and the mob is sent back to its own tile.
 * Once it is back and the chest is open, the action waits for the particle's life to run out and
 * then completes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.Particles;
using SelsaVik.UI;

namespace SelsaVik.Actions
{
    public class OpenChestAction : IGameAction
    {
        Mobile mob;
        Chest chest;
        Vector2 targetLocation;
        /// <summary>
        /// Fixed step per Update, not scaled by elapsed time, so the bump lasts a number of frames:
        /// a gap of 8 on one axis takes two updates.
        /// </summary>
        float speed = 4.0f;
        Particle particle;
        bool complete;
        
        public OpenChestAction(Mobile mob, Chest chest, int x, int y)
        {
            this.mob = mob;
            this.chest = chest;

            if (x > mob.TileX)
            {
                mob.SetDirection(Mobile.FaceDirection.Right);
            }
            else if (x < mob.TileX)
            {
                mob.SetDirection(Mobile.FaceDirection.Left);
            }
            else if (y > mob.TileY)
            {
                mob.SetDirection(Mobile.FaceDirection.Down);
            }
            else if (y < mob.TileY)
            {
                mob.SetDirection(Mobile.FaceDirection.Up);
            }

            mob.StartMoving();
            // Three quarters of the mob's tile location plus one quarter of the chest's. With
            // tiles at (64, 32) and (96, 32), the bump stops at (72, 32).
            targetLocation = mob.Level.GetTileLocation(mob.TileX, mob.TileY) * 0.75f + mob.Level.GetTileLocation(x, y) * 0.25f;
        }

        public bool IsComplete { get { return complete; } }

        public void Update(float elapsedTime)
        {
            float xDiff = targetLocation.X - mob.Position.X;
            float yDiff = targetLocation.Y - mob.Position.Y;
            if (xDiff > speed)
            {
                xDiff = speed;
            }
            else if (xDiff < -speed)
            {
                xDiff = -speed;
            }
            if (yDiff > speed)
            {
                yDiff = speed;
            }
            else if (yDiff < -speed)
            {
                yDiff = -speed;
            }

            mob.Position = new Vector2(mob.Position.X + xDiff, mob.Position.Y + yDiff);
            // Reached twice: first at the bump point while the chest is still closed, then at the
            // home tile after targetLocation is reset below. By then the chest is open, so the
            // particle check decides completion.
            if (mob.Position == targetLocation)
            {
                if (!chest.IsOpen)
                {
                    chest.OpenChest();
                    Item item = chest.Contents;
                    item.OnCollected(mob.Level);
                    if (item.Type == Item.ItemType.Upgrade)
                    {
                        // Upgrades also raise a game-wide counter. Coins get a gold particle and
                        // every other item a white one.
                        mob.Level.Game.GameData.UpgradesGranted++;
                    }
                    Color color = Color.White;
                    if (item.Type == Item.ItemType.Coin)
                        color = Color.Gold;
                    particle = ParticleManager.CreateItemCollected(item.Sprite, chest.Position, item.Quantity, color);
                    mob.Level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.CoinGet);
                    targetLocation = mob.Level.GetTileLocation(mob.TileX, mob.TileY);

                    if (chest is BigChest)
                        mob.Level.Game.Scoreboard.IncreaseScore(Score.Type.LargeChestsOpened, 1);
                    else
                        mob.Level.Game.Scoreboard.IncreaseScore(Score.Type.VelraRiaChestsOpened, 1);
                    mob.Level.Game.BeginSave();
                }
                else if (particle.Life <= 0)
                {
                    complete = true;
                    mob.StandStill();
                }
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
        }
    }
}
