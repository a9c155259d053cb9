/*
 * Drops a power-up sprite onto a target block and keeps it there. The constructor links the
 * power-up to the block and calls InitSprite, which takes the type's frame and tint from the
 * screen's VoltageContent and starts the sprite at y -80 in the block's column. Each Update moves
 * it toward the block's current position. Once it lands on a block that is not falling, the sprite
 * moves into the active bug layer's root and Waiting turns true.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Core;
using Taptitude.Screens;
using System.Runtime.CompilerServices;
using Taptitude.Sprites;

namespace Taptitude.Source.Screens.Games.Voltage
{
    public class PowerUp
    {
        /// <summary>
        /// NumTypes only counts the four real types; VoltageContent has no frame for it.
        /// </summary>
        public enum PowerUpType
        {
            Loot = 0,
            Health = 1,
            Bomb = 2,
            Spike = 3,
            NumTypes = 4
        }

        private Vector2 targetPosition;
        public FrameSprite Sprite
        {
            get { return sprite; }
        }
        private Block target;
        private FrameSprite sprite;

        protected VoltageScreen screen;
        protected bool moving;

        public Loot Loot;

        public PowerUpType Type;

        public bool Waiting
        {
            get
            {
                return !moving && !Falling;
            }
        }

        protected float speed = 500.0f;

        public bool Falling = true;

        public PowerUp(VoltageScreen screen, Block target, PowerUpType type)
        {
            this.screen = screen;
            this.target = target;
            Type = type;
            InitSprite();
            target.PowerUp = this;
        }

        public void InitSprite()
        {
            Falling = true;

            sprite = new FrameSprite(screen.VoltageContent.PowerUp[Type]);
            switch (Type)
            {
                case PowerUpType.Bomb:
                    sprite.Color = screen.VoltageContent.GreenLight;
                    break;
                case PowerUpType.Health:
                    sprite.Color = screen.VoltageContent.RedLight;
                    break;
                case PowerUpType.Loot:
                    sprite.Color = screen.VoltageContent.WhiteLight;
                    break;
                case PowerUpType.Spike:
                    sprite.Color = screen.VoltageContent.PurpleLight;
                    break;
            }

            sprite.Position = new Vector2(target.Sprite.Position.X, -80);
            targetPosition = target.Sprite.Position;
        }

        public void Update(GameEngineTime time)
        {
            if (moving || Falling)
            {
                if (target != null)
                {
                    targetPosition = target.Sprite.Position;
                }

                // At 500 units per second, a 1/60 s frame moves about 8.3 units.
                float speedThisFrame = speed * (float)time.ElapsedGameTime.TotalSeconds;
                Vector2 offset = targetPosition - Sprite.Position;

                // && binds before ||: the sprite snaps to a still-falling target so they move
                // together, or snaps when the gap fits in one step, which avoids overshoot and
                // makes the exact equality below hold.
                if (target != null && target.Falling || offset.Length() <= speedThisFrame)
                {
                    Sprite.Position = targetPosition;
                }
                else
                {
                    offset.Normalize();
                    Sprite.Position += offset * speedThisFrame;
                }

                if (Sprite.Position == targetPosition)
                {
                    // On a falling block Falling stays set, so the sprite keeps tracking it until
                    // the block settles.
                    if (target == null || !target.Falling)
                    {
                        Sprite.Parent.Children.Remove(sprite);
                        screen.ActiveBugLayer.SpriteManager.Root.Children.Add(sprite);
                        Falling = moving = false;
                    }
                }
            }
        }
    }
}
