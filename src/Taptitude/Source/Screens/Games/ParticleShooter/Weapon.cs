/*
 * Abstract base for ship weapons, holding the aim, reload and bullet-size settings that a subclass
 * reads in its Update. Setting Target stores a location and asks for one shot; BigCannonWeapon,
 * for one, clears that request and fires only while loaded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Particles;
using MiveNix.Graphics;
using MiveNix.Animation;
using Taptitude.Screens;
using XNAEngine;
using Math = System.Math;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public abstract class Weapon : ShipComponent
    {
        protected bool shouldFire;
        protected Vector2? targetLocation;

        /// <summary>
        /// Sets the total reload duration that follows each shot.
        /// </summary>
        public void SetFiringRate(float reloadTime)
        {
            this.reloadTime = reloadTime;
        }

        public void SetBulletSize(int size)
        {
            bulletSize = size;
        }

        /// <summary>
        /// Write-only. Each assignment asks for one shot toward the value, so assigning it every
        /// frame keeps asking.
        /// </summary>
        public Vector2 Target
        {
            set
            {
                targetLocation = value;
                shouldFire = true;
            }
        }

        /// <summary>
        /// Null means no element; when set, the subclass uses it for the bullet type and color.
        /// </summary>
        public PowerUp.PowerUpType? PowerUp;

        protected int bulletSize = 2;
        protected double reloadTime = 0.2;
        protected double reloadTimer;
        protected bool loaded = true;
        protected bool loading;
        protected float damageMultiplier = 1f;

        public Weapon(ParticleShooterScreen screen, ParticleShooterContent content, ClockManager clockManager,
            ShipComponent parent, float damageMultiplier)
            : base(screen, content, clockManager, parent)
        {
            this.damageMultiplier = damageMultiplier;
        }

        protected bool initialized;

        public virtual void SetColor(Color color)
        {
            baseSprite.Color = color;
        }
    }
}
