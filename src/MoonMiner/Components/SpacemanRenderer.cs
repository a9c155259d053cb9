/*
 * Animates and draws the spaceman sprite, choosing an animation on each update from the Mobile and
 * Flying state and emitting jet particles while flying. LoadContent must run first: it loads the
 * sprite sheet, builds the five animations and makes idle the current one. Update is driven by
 * "update" messages. Draw scales the current frame's colour by a light level taken from the entity
 * or from the grid cell it occupies, and skips drawing when that level is zero or below.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MiveNix.Graphics;
using MiveNix.Util;

using Taptitude.Screens;

namespace MoonMiner.Components
{
    class SpacemanRenderer : DependantComponent, IRenderer, IContentLoader, IUpdateable
    {
        protected override Type[] Dependencies
        {
            get
            {
                return new[] { typeof(BoundingBox), typeof(Mobile), typeof(InRoom), typeof(Facing) };
            }
        }

        /// <summary>
        /// Holds the animation that is currently playing; Draw returns early while it is null.
        /// </summary>
        private FrameAnimation Animation;

        public FrameAnimation IdleAnimation;
        public FrameAnimation WalkingAnimation;
        public FrameAnimation JumpingAnimation;
        public FrameAnimation FlyingAnimation;
        public FrameAnimation FallingAnimation;

        /// <summary>
        /// Time accumulated since the last jet particle, compared against 0.1 in Update.
        /// </summary>
        float timeSinceParticle = 0;

        private Color color = Color.White;
        private Random random = new Random();

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Resets the animation only when it changes. Calling this every frame with the same
        /// animation lets it keep playing instead of restarting at its first frame.
        /// </summary>
        public void PlayAnimation(FrameAnimation anim)
        {
            if (Animation != anim)
            {
                this.Animation = anim;
                anim.Reset();
            }
        }

        #region Content

        private Texture2D spaceman;

        #endregion

        #region Methods - IContentLoader

        public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
        {
            spaceman = content.Load<Texture2D>("Images\\MoonMiner\\spaceman");

            // Every frame is a 36x36 cell with origin (18, 18). Row 0 holds 10 idle frames at 0.2
            // each and row 1 holds 8 walking frames at 0.05. Row 2 holds 3 flying frames, then the
            // single jump frame at x 108 and the single fall frame at x 144.
            FrameAnimation.Step[] stand = new FrameAnimation.Step[10];
            for (int i = 0; i < 10; i++) { stand[i] = new FrameAnimation.Step(new Frame(spaceman, new Rectangle(i * 36, 0, 36, 36), new Vector2(18, 18), SpriteEffects.None), 0.2f); }
            IdleAnimation = new FrameAnimation(stand, true);

            FrameAnimation.Step[] walk = new FrameAnimation.Step[8];
            for (int i = 0; i < 8; i++) { walk[i] = new FrameAnimation.Step(new Frame(spaceman, new Rectangle(i * 36, 36, 36, 36), new Vector2(18, 18), SpriteEffects.None), 0.05f); }
            WalkingAnimation = new FrameAnimation(walk, true);

            FrameAnimation.Step[] fly = new FrameAnimation.Step[3];
            for (int i = 0; i < 3; i++) { fly[i] = new FrameAnimation.Step(new Frame(spaceman, new Rectangle(i * 36, 72, 36, 36), new Vector2(18, 18), SpriteEffects.None), 0.1f); }
            FlyingAnimation = new FrameAnimation(fly, true);

            FrameAnimation.Step[] jump = new FrameAnimation.Step[1];
            jump[0] = new FrameAnimation.Step(new Frame(spaceman, new Rectangle(108, 72, 36, 36), new Vector2(18, 18), SpriteEffects.None), 0.1f);
            JumpingAnimation = new FrameAnimation(jump, false);

            FrameAnimation.Step[] fall = new FrameAnimation.Step[1];
            fall[0] = new FrameAnimation.Step(new Frame(spaceman, new Rectangle(144, 72, 36, 36), new Vector2(18, 18), SpriteEffects.None), 0.1f);
            FallingAnimation = new FrameAnimation(fall, false);

            // Idle is the current animation until the first update picks another.
            Animation = IdleAnimation;
        }

        #endregion

        #region Methods - IUpdateble

        /// <summary>
        /// On the ground it shows walking for any horizontal velocity and idle otherwise. In the
        /// air it shows falling when Y velocity exceeds 0.01, so positive Y counts as downward.
        /// Otherwise it shows flying when the jet is enabled, pressed and not dead, and jumping in
        /// any other case. The chosen animation then advances by elapsed.
        /// </summary>
        public void Update(float elapsed)
        {
            var physical = Entity.GetComponent<Physical>();
            var mobile = Entity.GetComponent<Mobile>();
            var flying = Entity.GetComponent<Flying>();

            if (mobile.OnGround)
            {
                if (mobile.Velocity.X != 0)
                {
                    PlayAnimation(WalkingAnimation);
                }
                else
                {
                    PlayAnimation(IdleAnimation);
                }
            }
            else
            {
                if (mobile.Velocity.Y > 0.01f)
                {
                    PlayAnimation(FallingAnimation);
                }
                else
                {
                    if (flying.Enabled && flying.FlyButtonPressed && !flying.IsDead)
                    {
                        PlayAnimation(FlyingAnimation);

                        // Emits at most one particle per 0.1 of accumulated time. Time accumulates
                        // only while flying, and the frame that emits resets the counter without
                        // adding its own elapsed time.
                        if (timeSinceParticle >= 0.1)
                        {
                            timeSinceParticle = 0;

                            var room = Entity.GetComponent<InRoom>().Room;

                            // The angle lies in [-π/4, π/4). (0, 100) is rotated by that angle and
                            // (0, 50) is added, so an angle of 0 gives (0, 150) and every
                            // direction points downward. The spawn point is 8 pixels to the side
                            // opposite the facing and 8 pixels down.
                            float radians = (float)random.NextDouble() * MathHelper.PiOver2 - MathHelper.PiOver4;
                            Vector2 direction = Vector2.Transform(new Vector2(0, 100), Matrix.CreateRotationZ(radians)) + new Vector2(0, 50);
                            Entity particle = room.GetComponent<ParticleManager>().CreateParticle(physical.Position + new Vector2(Entity.GetComponent<Facing>().Left ? 8 : -8, 8), direction,
                                                                                                  0.1f);
                            // Red is 200 to 249, green 0 to 99, blue 0 and alpha 128, giving a
                            // half-transparent orange-red exhaust.
                            particle.GetComponent<HitBoxRenderer>().Color = new Color(random.Next(50) + 200, random.Next(100), 0, 128);
                        }
                        else
                        {
                            timeSinceParticle += elapsed;
                        }
                    }
                    else
                    {
                        PlayAnimation(JumpingAnimation);
                    }
                }
            }

            if (Animation != null)
            { Animation.Update(elapsed); }
        }

        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("update", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("update", this);
            base.Unregister(entity);
        }

        public override void Receive(string message, object data)
        {
            if (message.Equals("update"))
            {
                float? time = data as float?;
                Update((float)time);
            }
        }

        #endregion

        #region Methods - IRenderer

        private Matrix finalTransform;
        private Matrix localTransform;

        private Vector2? lastPosition = null;

        public void Draw(DrawingContext context, ref Matrix transform)
        {
            if (Animation == null)
            {
                return;
            }

            // If the entity has its own Lightable, that value is used. Otherwise the light comes
            // from the grid entity the room's ItemGrid returns for it: a lit Lightable gives its
            // Light, an unlit one gives 0, and a missing entity or one without Lightable leaves 1.
            float light = 1;

            if (Entity.HasComponent<Lightable>())
            {
                light = Entity.GetComponent<Lightable>().Light;
            }
            else
            {
                var room = Entity.GetComponent<InRoom>().Room;
                var entity = room.GetComponent<ItemGrid>()[Entity];
                if (entity != null)
                {
                    if (entity.HasComponent<Lightable>())
                    {
                        if (entity.GetComponent<Lightable>().IsLit)
                        {
                            light = entity.GetComponent<Lightable>().Light;
                        }
                        else
                        {
                            light = 0;
                        }
                    }
                    else
                    {
                        light = 1;
                    }
                }
            }

            if (light <= 0)
            {
                return;
            }

            var frame = Animation.GetFrame();
            // When Facing.Left is set, the frame is mirrored horizontally.
            frame.FlipMode = Entity.GetComponent<Facing>().Left ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            var position = Entity.GetComponent<Physical>().Position;
            // Recomputes the local transform on the first draw and whenever the position moves,
            // and reuses it otherwise. All frames are 36x36, so the cached transform fits every
            // animation.
            if (lastPosition == null || !position.Equals(lastPosition.Value))
            {
                var size = Entity.GetComponent<BoundingBox>().Bounds;
                // The destination is a frame-sized rectangle anchored at the bounding box centre.
                var destRect = new BoundingRect(new Rectangle(size.Center.X, size.Center.Y, frame.SourceRect.Width, frame.SourceRect.Height));
                MatrixHelper.ComputeLocalTransform(context.RenderScale, ref frame.SourceRect, ref destRect, out localTransform);
                lastPosition = position;
            }
            Matrix.Multiply(ref localTransform, ref transform, out finalTransform);

            Vector3 clr = color.ToVector3();
            // Each colour channel is multiplied by the light level, so white at light 0.5 draws
            // mid grey. The three-float Color constructor gives full alpha.
            context.Draw(ref frame, new Color(clr.X * light, clr.Y * light, clr.Z * light), ref finalTransform);
        }

        #endregion
    }
}
