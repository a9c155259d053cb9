/*
 * Builds boss ships for the particle shooter from components, each owning a frame sprite. A
 * component given a parent attaches its sprite to the parent's children, and its Position then
 * adds up positions along the parent chain. BossShip adds health scaled by difficulty, a damage
 * method, a hurt flag and a circular hit test; subclasses supply Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Util;
using MiveNix.Graphics;
using MiveNix.Input;
using Taptitude.Screens;


namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public abstract class ShipComponent
    {
        protected ParticleShooterScreen screen;
        protected ParticleShooterContent content;
        protected ClockManager clockManager;
        protected FrameSprite baseSprite;
        protected ShipComponent parentComponent;
        public Vector2 Offset;

        public FrameSprite Sprite
        {
            get
            {
                return baseSprite;
            }
        }

        /// <summary>
        /// Reading sums the parent's Position and this sprite's local position, but writing sets
        /// only the local position. A child at local (10, -5) under a parent at (240, 144) reads
        /// (250, 139), so a child's value must be given relative to its parent.
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                if (parentComponent != null)
                {
                    return parentComponent.Position + baseSprite.Position;    
                }
                else
                {
                    return baseSprite.Position;
                }
            }
            set
            {
                baseSprite.Position = value;
            }
        }

        public ShipComponent(ParticleShooterScreen screen, ParticleShooterContent content, ClockManager clockManager, ShipComponent parent)
        {
            this.screen = screen;
            this.content = content;
            this.clockManager = clockManager;
            this.parentComponent = parent;
            this.baseSprite = new FrameSprite();
            if (parent != null)
            {
                // Adding the sprite here places it in the parent's sprite tree.
                parent.Sprite.Children.Add(baseSprite);
            }
        }

        public abstract void Update(float time);
    }

    public abstract class BossShip : ShipComponent
    {
        protected const float speed = 64;
        protected Vector2 desiredLocation = new Vector2(240, 144);

        protected float maxHealth;
        protected float health;
        /// <summary>
        /// Starts equal to hurtTime, so IsHurt reads false until the timer is set below 0.2.
        /// </summary>
        protected float hurtTimer = 0.2f;
        protected float hurtTime = 0.2f;
        protected float totalTime;

        public Color OriginalColor = Color.White;

        /// <summary>
        /// Fraction of maximum health, 1 when no damage has been taken. It goes below zero when
        /// damage exceeds what is left, since nothing clamps it.
        /// </summary>
        public float Health 
        {
            get
            {
                return health / maxHealth;
            }
        }

        public void TakeDamage(float damage)
        {
            health -= damage;
        }

        public bool Alive
        {
            get
            {
                return health > 0f;
            }
        }

        public bool IsHurt
        {
            get
            {
                return hurtTimer < hurtTime;
            }
        }

        public virtual void SetColor(Color color)
        {
            Sprite.Color = color;
        }

        protected float difficulty = 1f;

        public BossShip(ParticleShooterScreen screen, ParticleShooterContent content, ClockManager clockManager, ShipComponent parent, float difficulty)
            : base(screen, content, clockManager, parent)
        {
            // Starts at a negative Y at x 240, while desiredLocation is (240, 144).
            Sprite.Position = new Vector2(240, -100);
            Sprite.Frame = new Frame(content.BossBaseTexture, new Vector2(82, 58), SpriteEffects.None);
            // For example, a difficulty of 1.5 gives 150 health.
            maxHealth = health = 100 * difficulty;

            this.difficulty = difficulty;
        }

        public bool HitTest(Vector2 position)
        {
            // A hit is any point within 100 units of Position, boundary included, and Position
            // already includes any parent offset.
            Vector2 d = this.Position - position;
            float dist = d.Length();
            return dist <= 100;
        }
    }
}
