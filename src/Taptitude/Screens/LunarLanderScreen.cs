/*
 * Sets up a physics scene where a box lander falls under gravity onto a static floor between two
 * walls and is pushed upward while the player drags a finger. LanderEntity wraps a Box2D body with
 * one box fixture and a matching rectangle sprite, keeps both in step when resized, and records
 * its current contacts. LunarLanderScreen builds the world in LoadLevel and tracks one claimed
 * touch. It turns loot into bonus coins until the level is complete, and after that scatters
 * particles across the screen on each update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude.Descriptors;
using Taptitude.Entities;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using MiveNix.Content;
using MiveNix.Core;
using MiveNix.Entities;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Box2D.XNA;

namespace Taptitude.Screens
{
    public class LanderEntity : PhysicsEntity
    {
        private float _width;
        private float _height;
        private BodyType _bodyType;
        private float   _density;
        private float _restitution;
        private float _friction;
        private TaptitudeGameScreen _screen;

        private Color _color = Color.Purple;
        private Color _strokeColor = Color.White;

        public LanderEntity(EntityManager manager, BodyType type, float density, float restitution, float friction, TaptitudeGameScreen screen)
            : base(manager)
        {
            _bodyType = type;
            _density = density;
            _restitution = restitution;
            _friction = friction;
            _screen = screen;
            // Holds the contacts between each BeginContact and its EndContact, with starting room
            // for four.
            ActiveContacts = new List<Contact>(4);
        }

        public override void BeginContact(Contact contact)
        {
            base.BeginContact(contact);
            ActiveContacts.Add(contact);
        }

        public override void EndContact(Contact contact)
        {
            base.EndContact(contact);
            ActiveContacts.Remove(contact);
            var f = contact.GetFixtureA();
        }

        protected override Body CreateBody(World world)
        {
            var bdef = new BodyDef();
            bdef.type = _bodyType;
            // With no damping, a moving body keeps its speed except for gravity, contacts and
            // applied forces.
            bdef.angularDamping = 0f;
            bdef.linearDamping = 0f;

            var body = world.CreateBody(bdef);

            var shape = new PolygonShape();
            // SetAsBox takes half extents, so the fixture matches the full Width by Height of the
            // sprite. Both sizes must be set before the body is created.
            shape.SetAsBox(Width / 2f, Height / 2f);

            var fdef = new FixtureDef();
            fdef.shape = shape;
            fdef.density = _density;
            fdef.restitution = _restitution;
            fdef.friction = _friction;
            body.CreateFixture(fdef);

            return body;
        }

        protected override Sprite CreateSprite()
        {
            RectangleSprite = new TaptitudeRectangleSprite(_screen.TaptitudeGame.Content)
            {
                Width = this.Width,
                Height = this.Height,
                Color = _color,
                StrokeColor = _strokeColor,
                StrokeThickness = 0f
            };

            return RectangleSprite;
        }

        public override float Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;

                // The sprite stays null until CreateSprite runs, so sizes set earlier are only
                // stored and get used when the body and sprite are built. After that, the sprite
                // and the first fixture's box are resized together.
                if (RectangleSprite != null)
                {
                    RectangleSprite.Width = value;

                    var f = Body.GetFixtureList();
                    var shape = f.GetShape() as PolygonShape;
                    // Uses the current Height, so changing both dimensions refits the box twice.
                    shape.SetAsBox(Width / 2f, Height / 2f);
                }
            }
        }

        public override float Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;

                if (RectangleSprite != null)
                {
                    RectangleSprite.Height = value;

                    var f = Body.GetFixtureList();
                    var shape = f.GetShape() as PolygonShape;
                    shape.SetAsBox(Width / 2f, Height / 2f);
                }
            }
        }

        public List<Contact> ActiveContacts { get; private set; }

        public TaptitudeRectangleSprite RectangleSprite { get; set; }
    }

    public class LunarLanderScreen : TaptitudeGameScreen
    {
        #region Members

        protected ScreenLayer _mainLayer;
        protected ScreenLayer _sensorLayer;
        private LanderEntity lander;
        private int _touchID = -1;
        #endregion

        public LunarLanderScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = false;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            
            UILayer = AddLayer(MiveNix.Graphics.CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // Positive y points down the screen: the floor sits at y 12.5 and the lander starts
            // above it at a smaller y.
            PhysicsManager.World.Gravity = new Vector2(0f, 10f);

            var cameraManager       = MiveNix.Graphics.CameraManager.CreateBasic(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            this.GameplayLayer        = AddLayer(cameraManager);
            var worldCamera         = cameraManager.Cameras[0] as BasicCamera;
            // A zoom of 64 makes one world unit 64 pixels. (240, 400) / 64 = (3.75, 6.25) centres
            // the camera on a 480 by 800 screen, the same area OnUpdate scatters particles over.
            worldCamera.Zoom        = new Vector2(64f);
            worldCamera.Position    = new Vector2(240, 400) / 64f;

            // Each wall is 2 units wide, centred at x -1 and 8.5, so their inner faces sit at x 0
            // and 7.5, the screen edges in world units; 12.5 is the screen height.
            var leftWall = new WallPhysicsEntity(EntityManager);
            leftWall.Size = new Vector2(2f, 12.5f);
            leftWall.EndInit();
            leftWall.Layer = GameplayLayer;
            leftWall.Position = new Vector2(-1f, 6.25f);
            EntityManager.Entities.Add(leftWall);

            var rightWall = new WallPhysicsEntity(EntityManager);
            rightWall.Size = new Vector2(2f, 12.5f);
            rightWall.EndInit();
            rightWall.Layer = GameplayLayer;
            rightWall.Position = new Vector2(8.5f, 6.25f);
            EntityManager.Entities.Add(rightWall);
            
            // The floor reuses LanderEntity with a static body. Centred at y 12.5 with height 2,
            // its top is at 11.5, and it spans x 0 to 7.5.
            var floor = new LanderEntity(EntityManager, BodyType.Static, 1f, 0f, 1f, this);
            floor.Width = 7.5f;
            floor.Height = 2f;
            floor.EndInit();
            floor.Layer = GameplayLayer;
            floor.Position = new Vector2(3.75f, 12.5f);
            EntityManager.Entities.Add(floor);

            var lw = 100;
            var lh = 100;
            lander = new LanderEntity(EntityManager, BodyType.Dynamic, 1f, 0f, 1f, this);
            // Integer division: 100 / 64 is 1, so the lander is a 1 by 1 box, and at density 1 its
            // mass is 1.
            lander.Width = lw / 64;
            lander.Height = lh / 64;
            lander.EndInit();
            // (240, 400 - 300) / 64 places the lander at (3.75, 1.5625), centred horizontally near
            // the top.
            lander.Position = new Vector2(240, 400 - lh * 3) / 64f;
            lander.Layer = GameplayLayer;
            EntityManager.Entities.Add(lander);
        }

        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete;
            }
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            
            IsScoreEnabled = true;
            ScoreSprite.Position = ScoreSprite.Position;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);
            if (!IsComplete)
            {
                // Coin values are added only while the level is not complete: 1, 5, 25 and 100 by
                // loot type; upgrade loot is claimed instead.
                if (loot is CoinLoot)
                {
                    BonusCoins += 1;
                }
                else if (loot is DollarLoot)
                {
                    BonusCoins += 5;
                }
                else if (loot is DollarStackLoot)
                {
                    BonusCoins += 25;
                }
                else if (loot is DiamondLoot)
                {
                    BonusCoins += 100;
                }
                else if (loot is UpgradeLoot)
                {
                    CollectUpgradeReward(loot as UpgradeLoot);
                }
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);
            
            // Particles appear only after completion, one per update at a random point in the 480
            // by 800 overlay.
            if (!IsComplete)
                return;

            AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
        }



        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
            
        }

        public override void UpdateScore()
        {
            // The score stays 0 whatever happens in play.
            Score = 0;
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
            // Only the first touch is claimed; other touches are ignored until it ends.
            if (!IsPaused && !IsComplete && _touchID == -1)
            {
                _touchID = id;
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
            if (!IsPaused && !IsComplete && id == _touchID)
            {
                // Force is applied only on move events of the claimed touch. Against mass 1 and
                // gravity 10, an upward force of 10 cancels gravity for that step. Applying it at
                // the body position, the box's centre, adds no spin.
                lander.Body.ApplyForce(new Vector2(0f, -10f), lander.Body.Position);
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            // Release is checked even while paused or complete, so the claim is never left stuck.
            if (_touchID == id)
            {
                _touchID = -1;
            }
        }

        private ScreenLayer UILayer { get; set; }
        private ScreenLayer GameplayLayer { get; set; }
    }
}
