/*
 * Defines a robot Mobile built from a body sprite with a Head sprite attached as a child. The body
 * type, head type, team, power-ups and boss flag set its stats. Any of these changes flows into
 * OnPropertyChanged, which rebuilds radius, scale, life, shield, speed and turn rate from fixed
 * bases and then lets the head recompute. Team changes reach the head through OnSetTeam. Each
 * update the body runs Mobile.Update before updating the head, and a player body with the magnet
 * power-up also pulls nearby loot in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using XNAEngine;
using Taptitude.Screens;
using System;

namespace Taptitude.Source.Screens.Games.Shooter
{
    public class Body : Mobile
    {
        public enum BodyType
        {
            Tracked,
            Wheeled,
            Box,
            NumTypes,
        }

        protected Frame frame;
        Head head;

        protected BodyType type;
        public BodyType Type
        {
            get { return type; }
        }

        public Body(ShooterScreen screen, BodyType type, Head.HeadType headType) : base(screen, null)
        {
            this.type = type;
            Texture2D tex = Screen.ShooterContent.Body[type];

            frame = new Frame(tex, new Vector2(16, 24), SpriteEffects.None);

            Sprite.Frame = frame;
            Sprite.Scale = Vector2.One * 2;

            // The head must exist before OnSetTeam runs below, because OnSetTeam and
            // OnPropertyChanged both read it.
            head = new Head(screen, this, headType);
            head.Direction = MobileDirection.North;

            Sprite.Children.Add(head.Sprite);
            OnSetTeam();
        }

        /// <summary>
        /// Refills life to its raw maximum and empties the shield, so Alive is true again.
        /// </summary>
        public void Ressurect()
        {
            life = maxLife;
            shield = 0;
        }

        /// <summary>
        /// Only the sprite is refreshed; the stats take on the new types the next time
        /// OnPropertyChanged runs, e.g. through SetBoss or a team change.
        /// </summary>
        public void SetType(BodyType bodyType, Head.HeadType headType)
        {
            type = bodyType;
            head.SetType(headType);
            UpdateSprite();
        }

        /// <summary>
        /// Mobile's OnSetTeam is empty; rerunning OnPropertyChanged applies or removes the
        /// player-only bonuses.
        /// </summary>
        protected override void OnSetTeam()
        {
            head.Team = Team;
            base.OnSetTeam();
            OnPropertyChanged();
        }

        /// <summary>
        /// Boss is cleared before base.Reset, so if taking on the parent's team triggers
        /// OnPropertyChanged, the stats are rebuilt without boss bonuses.
        /// </summary>
        public override void Reset(Mobile parent, Vector2 position, float rotation)
        {
            boss = false;
            base.Reset(parent, position, rotation);
        }

        public void SetBoss(bool boss)
        {
            this.boss = boss;
            OnPropertyChanged();
        }

        /// <summary>
        /// Each call starts from fixed bases, so repeated calls never compound bonuses. Because
        /// MaximumLife and MaximumShield keep the current fraction, a rebuild rescales life and
        /// shield instead of refilling them. A player with a Wheeled body, Laser head and both
        /// power-ups gets life 7 × 10/3 ≈ 23.3, shield 5 × 10/3 ≈ 16.7 and speed 128 × 1.5 × 1.5 =
        /// 288.
        /// </summary>
        public override void OnPropertyChanged()
        {
            base.OnPropertyChanged();

            radius = 16;
            Sprite.Scale = Vector2.One * 2;

            MaximumLife = 3;
            MaximumShield = 3;

            moveSpeed = 64 * 2;
            turnRate = MathHelper.Pi / 16;

            switch (type)
            {
                case BodyType.Box:
                    turnRate = MathHelper.PiOver4;
                    MaximumLife += 2;
                    break;
                case BodyType.Wheeled:
                    moveSpeed = moveSpeed * 1.5f;
                    break;
                case BodyType.Tracked:
                    break;
            }

            switch (head.Type)
            {
                case Head.HeadType.Box:
                case Head.HeadType.Laser:
                    MaximumLife += 2;
                    break;
            }

            if (Team == MobileTeam.Player)
            {
                moveSpeed *= 1.5f;
                turnRate = MathHelper.TwoPi;

                if (Screen.PowerUpHealth)
                {
                    MaximumLife += 2;
                }

                if (Screen.PowerUpShield)
                {
                    MaximumShield += 2;
                }

                MaximumLife = MaximumLife * (10.0f / 3.0f);
                MaximumShield = MaximumShield * (10.0f / 3.0f);
            }

            // Boss bonuses apply last: an enemy Box body with a Box head gets life (3 + 2 + 2) ×
            // 10 = 70, shield 15, speed 96, and twice the radius and scale.
            if (boss)
            {
                radius = 32;
                Sprite.Scale = Vector2.One * 4;

                MaximumLife *= 10;
                MaximumShield *= 5;

                moveSpeed *= 3.0f / 4;
            }

            // The head recomputes after the body's own values are set.
            head.OnPropertyChanged();
        }

        public override MobileTeam Team
        {
            get
            {
                return base.Team;
            }
            set
            {
                // The base setter already calls OnSetTeam, which copies the team to the head; the
                // head is then set once more.
                base.Team = value;
                head.Team = value;
            }
        }

        protected override void UpdateSprite()
        {
            // The texture follows the current body type, so a SetType change shows here; the
            // source rectangle is taken from the shared content by the eight-way Direction.
            Texture2D tex = Screen.ShooterContent.Body[type];

            frame.Texture = tex;
            Sprite.Frame = frame;
            switch (Direction)
            {
                case MobileDirection.East:
                    frame.SourceRect = Screen.ShooterContent.HumanNortheast;
                    break;
                case MobileDirection.North:
                    frame.SourceRect = Screen.ShooterContent.HumanNorthwest;
                    break;
                case MobileDirection.NorthEast:
                    frame.SourceRect = Screen.ShooterContent.HumanNorth;
                    break;
                case MobileDirection.NorthWest:
                    frame.SourceRect = Screen.ShooterContent.HumanWest;
                    break;
                case MobileDirection.South:
                    frame.SourceRect = Screen.ShooterContent.HumanSoutheast;
                    break;
                case MobileDirection.SouthEast:
                    frame.SourceRect = Screen.ShooterContent.HumanEast;
                    break;
                case MobileDirection.SouthWest:
                    frame.SourceRect = Screen.ShooterContent.HumanSouth;
                    break;
                case MobileDirection.West:
                    frame.SourceRect = Screen.ShooterContent.HumanSouthwest;
                    break;
            }

            Sprite.Frame = frame;
        }

        public override void Aim(float aimDirection)
        {
            // Only the head turns, so the body's heading stays under Move's control.
            head.Aim(aimDirection);
        }

        public override void Update(GameEngineTime time)
        {
            if (Team == MobileTeam.Player && Screen.PowerUpMagnet)
            {
                // Loot farther than 32 units is moved using the angle MathUtils gives for the two
                // positions; nearer loot is collected at once. Any mob on the Loot team must be a
                // Collectable for the cast below.
                Screen.SpatialIndex.Interact(this, 16 * 16, (Mobile m) =>
                    {
                        if (m.Team != MobileTeam.Loot)
                        {
                            return;
                        }

                        if ((m.Position - Position).LengthSquared() > 32 * 32)
                        {
                            float dir = MathUtils.GetAngle(m.Position, Position);
                            m.Move(dir);
                        }
                        else
                        {
                            (m as Collectable).Collect(this);
                        }
                    }
                );
            }

            // The body moves first, then the head updates.
            base.Update(time);
            head.Update(time);
        }

        public override void FlashDamage()
        {
            head.FlashDamage();
            base.FlashDamage();
        }

        public override void OnKilled()
        {
            base.OnKilled();
            // The explosion appears only for an initialized body, so killing one that was never
            // set up shows nothing.
            if (Initialized)
            {
                Screen.Explosions.CreateParticle(this, Position);
            }
        }
    }
}
