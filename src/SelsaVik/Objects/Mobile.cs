/*
 * A movable game unit built on PhysicalObject that owns statistics, energy, spell effects and
 * eight directional sprites, with equipped items feeding stat bonuses keyed by item type.
 * LoadContent builds its sprites from a sheet produced by the level's mob content loader, and
 * Reset revives it facing down. SetDirection, StandStill and StartMoving pick which idle or
 * walking sprite plays. Each Update moves it by knockBack or movement scaled by MovementSpeed and
 * elapsed time, then clears movement while alive. TakeDamage applies immunity, resistance and
 * weakness masks before subtracting hit points, and reaching zero runs OnKilled, which takes the
 * unit off its tile and out of the level.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SelsaVik.Objects.Stats;
using SelsaVik.Particles;
using SelsaVik.Actions.SpellEffects;
using SelsaVik.AI;
using SelsaVik.UI;

namespace SelsaVik.Objects
{
    public class Mobile : PhysicalObject, ISpeed
    {
        public enum FaceDirection
        {
            Left,
            Up,
            Right,
            Down
        }

        protected const float MaxDamageTime = 0.4f;
        protected const float MaxBlinkTime = 0.05f; 

        // Stat collection describing many attributes of this unit
        protected Statistics stats;

        // Energy for actions
        private Energy energy;

        // Spell effects
        protected SpellEffectManager spellEffects = new SpellEffectManager();

        // Character animations
        protected Sprite spriteU, spriteD, spriteL, spriteR;
        protected Sprite spriteMoveU, spriteMoveD, spriteMoveL, spriteMoveR;

        /// <summary>
        /// Direction vector for the current frame; ApplyPhysics scales it by MovementSpeed and
        /// elapsed time, and Update zeroes it afterwards while alive, so it must be set again every
        /// frame to keep moving.
        /// </summary>
        protected Vector2 movement;
        /// <summary>
        /// When nonzero this replaces movement entirely in ApplyPhysics; nothing in this class
        /// resets it, so it keeps pushing until other code sets it back to zero.
        /// </summary>
        protected Vector2 knockBack;

        // List of clothes/weapons worn to add bonuses
        protected Dictionary<string, Item> Inventory = new Dictionary<string, Item>();

        // what tiles this unit collides with
        protected int collidesWith = (int)(TileType.Wall | TileType.Ceiling | TileType.Pit | TileType.Lava | TileType.Water | TileType.ClosedDoor | TileType.LockedDoor);

        // damage time is time since last hit so that we can blink.
        protected float damageTime = 0;

        protected bool shouldBlink = false;
        
        protected float blinkTime = 0;
        /// <summary>
        /// Bit masks tested against the damage type in TakeDamage; a type present in both the
        /// weakness and resistant masks gets neither the halving nor the doubling.
        /// </summary>
        protected int damageTypeWeakness;
        protected int damageTypeResistant;
        protected int damageTypeImmune;

        /// <summary>
        /// TakeDamage checks whether this is an AllyInput to decide whether the player earns
        /// experience for the kill.
        /// </summary>
        public Input Input;

        /// <summary>
        /// Statistics and Energy are each handed this unit when created.
        /// </summary>
        public Mobile()
        {
            stats = new Statistics(this);
            energy = new Energy(this);
        }

        /// <summary>
        /// Getters return the Current value while setters write the Base value, so reading a stat
        /// right after setting it need not give back the number written.
        /// </summary>
        public int Defense { get { return stats.Defense.Current; } set { stats.Defense.Base = value; } }
        public int Intellect { get { return stats.Intellect.Current; } set { stats.Intellect.Base = value; } }
        public int Luck { get { return stats.Luck.Current; } set { stats.Luck.Base = value; } }
        public int Speed { get { return stats.Speed.Current; } set { stats.Speed.Base = value; } }
        public int Strength { get { return stats.Strength.Current; } set { stats.Strength.Base = value; } }
        public Statistics Statistics { get { return stats; } }
        public SpellEffectManager SpellEffects { get { return spellEffects; } }
        public Energy Energy { get { return energy; } }

        #region Object Properties
        /// <summary>
        /// Whether or not this mobile is alive and able to interact
        /// </summary>
        public bool IsAlive { get; protected set; }

        /// <summary>
        /// Returns the current direction this mobile is facing
        /// </summary>
        public FaceDirection Direction { get; protected set; }
        #endregion

        /// <summary>
        /// Sets the direction of this mobile
        /// </summary>
        /// <param name="direction"></param>
        public virtual void SetDirection(FaceDirection direction)
        {
            Direction = direction;
        }

        /// <summary>
        /// Plays the single-frame idle sprite that matches the current Direction.
        /// </summary>
        public virtual void StandStill()
        {
            switch (Direction)
            {
                case FaceDirection.Up:
                    spritePlayer.PlaySprite(spriteU,true);
                    break;
                case FaceDirection.Down:
                    spritePlayer.PlaySprite(spriteD,true);
                    break;
                case FaceDirection.Left:
                    spritePlayer.PlaySprite(spriteL,true);
                    break;
                case FaceDirection.Right:
                    spritePlayer.PlaySprite(spriteR,true);
                    break;
            }
        }

        /// <summary>
        /// Plays the two-frame walking sprite that matches the current Direction; call SetDirection
        /// first so the right one is chosen.
        /// </summary>
        public virtual void StartMoving()
        {
            // Take care of sprite handling for moving
            switch (Direction)
            {
                case FaceDirection.Up:
                    spritePlayer.PlaySprite(spriteMoveU,true);
                    break;
                case FaceDirection.Down:
                    spritePlayer.PlaySprite(spriteMoveD,true);
                    break;
                case FaceDirection.Left:
                    spritePlayer.PlaySprite(spriteMoveL,true);
                    break;
                case FaceDirection.Right:
                    spritePlayer.PlaySprite(spriteMoveR,true);
                    break;
            }
        }
        /// <summary>
        /// Down-facing idle sprite, which Reset plays after setting Direction to Down.
        /// </summary>
        public Sprite DefaultSprite
        {
            get
            {
                return spriteD;
            }
        }
        /// <summary>
        /// ApplyPhysics multiplies this by the vector and elapsed time; for example movement (1, 0)
        /// with elapsed 0.5 moves the unit 64 along X.
        /// </summary>
        public virtual float MovementSpeed { get { return 128f; } }

        /// <summary>
        /// Zeroes each item's bonus key before emptying the dictionary, so the stat bonuses it
        /// granted are removed along with the items.
        /// </summary>
        public void ClearInventory()
        {
            foreach (string key in Inventory.Keys)
            {
                Item item = Inventory[key];
                ClearBonus("Item" + item.Type);
            }
            Inventory.Clear();
        }

        /// <summary>
        /// Sets all six stats to 0 under the key, which covers whichever stats the item's case in
        /// AddItemToInventory touched.
        /// </summary>
        void ClearBonus(string key)
        {
            Statistics.Defense.SetBonus(key, 0);
            Statistics.Intellect.SetBonus(key, 0);
            Statistics.Luck.SetBonus(key, 0);
            Statistics.Speed.SetBonus(key, 0);
            Statistics.Strength.SetBonus(key, 0);
            Statistics.Vitality.SetBonus(key,0);
        }

        /// <summary>
        /// Dictionary.Add throws on a key already in use, before any bonus is set. The bonus key
        /// comes from the item type, not the dictionary key, so two items of the same type share
        /// one bonus key. For example ArmorPlate sets Defense +3, Speed -2 and Intellect -2 under
        /// "ItemArmorPlate"; types with no case here, such as Coin, are stored with no bonus.
        /// </summary>
        public void AddItemToInventory(string key, Item item)
        {
            Inventory.Add(key, item);
            var bonusKey = "Item" + item.Type;
            switch (item.Type)
            {
                case Item.ItemType.ArmorChain:
                    Statistics.Defense.SetBonus(bonusKey, 2);
                    Statistics.Speed.SetBonus(bonusKey, -1);
                    Statistics.Intellect.SetBonus(bonusKey, -1);
                    break;
                case Item.ItemType.ArmorCloth:
                    Statistics.Defense.SetBonus(bonusKey, 0);
                    Statistics.Speed.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.ArmorLeather:
                    Statistics.Defense.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.ArmorNone:
                    Statistics.Speed.SetBonus(bonusKey, 1);
                    break;                               
                case Item.ItemType.ArmorPlate:
                    Statistics.Defense.SetBonus(bonusKey, 3);
                    Statistics.Speed.SetBonus(bonusKey, -2);
                    Statistics.Intellect.SetBonus(bonusKey, -2);
                    break;

                case Item.ItemType.ArmorRobe:
                    Statistics.Intellect.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.FaceGlasses:
                    Statistics.Intellect.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.HatCrown:
                    Statistics.Luck.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.HatFeatheredCap:
                    Statistics.Speed.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.HatHelmet:
                    Statistics.Defense.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.HatHornedHelmet:
                    Statistics.Defense.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.HatWizard:
                    Statistics.Intellect.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.ItemDagger:
                    Statistics.Strength.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.ItemOrb:
                    Statistics.Intellect.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.ItemShield:
                    Statistics.Defense.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.ItemStaff:
                    Statistics.Intellect.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.ItemSword:
                    Statistics.Strength.SetBonus(bonusKey, 2);
                    break;
                case Item.ItemType.NeckAmuletIntellect:
                    Statistics.Intellect.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.NeckAmuletStrength:
                    Statistics.Strength.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.NeckAmuletVitality:
                    Statistics.Vitality.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.NeckCapeProtection:
                    Statistics.Defense.SetBonus(bonusKey, 1);
                    break;
                case Item.ItemType.NeckCapeSpeed:
                    Statistics.Speed.SetBonus(bonusKey, 1);
                    break;
            }
        }

        /// <summary>
        /// True when any flag of the tile overlaps the collidesWith mask, so a tile combining
        /// several flags collides if just one of them is blocked.
        /// </summary>
        public bool CollidesWith(TileType tile)
        {
            return ((collidesWith & (int)tile) != 0);
        }
        /// <summary>
        /// Turns the Y position into a layer value within the level's height in 32-pixel tiles:
        /// with Height 10 and Y 156, the layer is 1 - 160/320 = 0.5, and larger Y gives a smaller
        /// value.
        /// </summary>
        protected override void UpdateDepth()
        {
            spritePlayer.Layer = 1.0f - ((Position.Y + 4) / (32 * level.Height));
        }
        #region GameObject Implementation

        /// <summary>
        /// The base reset runs first, then energy is randomized, the unit revived and turned to
        /// face down before the matching default sprite is played.
        /// </summary>
        public override void Reset(Vector2 position)
        {            
            base.Reset(position);
            Energy.Randomize();
            IsAlive = true;
            Direction = FaceDirection.Down;
            spritePlayer.PlaySprite(DefaultSprite,true);
        }
        /// <summary>
        /// Sounds load before animations; both are virtual hooks for subclasses.
        /// </summary>
        public override void LoadContent()
        {
            LoadSounds();
            LoadAnimations();
        }
        protected virtual void LoadSounds()
        {
            
        }
        /// <summary>
        /// The sheet has one 48-pixel-high row per direction (Down at 0, Up at 48, Left at 96,
        /// Right at 144), with the idle frame in column 0 and the two walking frames at X 32 and
        /// 64, each shown for 0.2. The loader is given this unit and its Inventory.
        /// </summary>
        protected virtual void LoadAnimations()
        {
            Texture2D spriteSheet = level.MobContentLoader.RandomMob(Level.Game.GraphicsDevice,this,this.Inventory);

            #region Load Sprites
            // 4 sprites/frames   

            spriteD = new Sprite(spriteSheet, new Rectangle(0, 0, 32, 48));

            spriteU = new Sprite(spriteSheet, new Rectangle(0, 48, 32, 48));

            spriteL = new Sprite(spriteSheet, new Rectangle(0, 96, 32, 48));

            spriteR = new Sprite(spriteSheet, new Rectangle(0, 144, 32, 48));


            List<Sprite.Frame> frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 0, 32, 48), 0.2f));
            spriteMoveD = new Sprite(spriteSheet, frames);
            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 48, 32, 48), 0.2f));
            spriteMoveU = new Sprite(spriteSheet, frames);
            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 96, 32, 48), 0.2f));
            spriteMoveL = new Sprite(spriteSheet, frames);
            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), 0.2f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 144, 32, 48), 0.2f));
            spriteMoveR = new Sprite(spriteSheet, frames);
            #endregion

            // Collision bounds are 32 by 32 even though sprite frames are 48 tall; Draw uses this
            // height to lift the sprite.
            int width = 32;
            int left = 0;
            int height = 32;
            int top = 0;
            localBounds = new Rectangle(left, top, width, height);
            // Plays the idle sprite for the current Direction so reloading through ResetAnimations
            // keeps the facing.
            switch (Direction)
            {
                case FaceDirection.Down:
                    spritePlayer.PlaySprite(spriteD, true);
                    break;
                case FaceDirection.Left:
                    spritePlayer.PlaySprite(spriteL, true);
                    break;
                case FaceDirection.Right:
                    spritePlayer.PlaySprite(spriteR, true);
                    break;
                case FaceDirection.Up:
                    spritePlayer.PlaySprite(spriteU, true);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds every sprite from a freshly requested sheet, which is passed the current
        /// Inventory.
        /// </summary>
        public void ResetAnimations()
        {
            LoadAnimations();
        }

        /// <summary>
        /// The base update runs before physics, and movement is cleared only while alive.
        /// </summary>
        public override void Update(float gameTime)
        {
            base.Update(gameTime);

            ApplyPhysics(gameTime);

            if (IsAlive)
            {
                movement = Vector2.Zero;
            }
        }

        /// <summary>
        /// Record damage and then take it.
        /// </summary>
        /// <param name="other"></param>
        /// <param name="damage"></param>
        public override void TakeDamage(PhysicalObject other, Damage damage)
        {
            // Working copy of the damage, so resistances and immunity never change the Damage
            // object itself.
            int amount = damage.Amount;
            if (IsAlive)
            {
                // Only decides whether floating damage text is shown: any non-null source counts.
                bool fromPlayer = true;
                
                if (other == null)
                {
                    fromPlayer = false;
                }

                Color color = Color.Red;

                bool resist = ((damageTypeResistant & (int)damage.Type) != 0);
                bool weak = ((damageTypeWeakness & (int)damage.Type) != 0);
                bool immune = ((damageTypeImmune & (int)damage.Type) != 0);

                // Immunity drops the amount to 0, so the next branch also fires and a sourced hit
                // shows both "Immune" and "Miss".
                if (immune == true)
                {
                    amount = 0;
                    if (fromPlayer)
                        ParticleManager.CreateDamageText(this.Position, "Immune", Color.White);
                }

                if (amount <= 0)
                {
                    if (fromPlayer)
                        ParticleManager.CreateDamageText(this.Position, "Miss", Color.LightBlue);
                }
                else
                {
                    // Resistance halves with integer division (5 becomes 2) and shows yellow;
                    // weakness doubles (5 becomes 10) and shows purple; when both flags are set
                    // the damage stays unchanged and red.
                    if (resist == true && weak == false)
                    {
                        amount = amount / 2;
                        color = Color.Yellow;
                    }

                    if (weak == true && resist == false)
                    {
                        amount = amount * 2;
                        color = Color.Purple;
                    }
                    if (fromPlayer)
                        ParticleManager.CreateDamageText(this.Position, "" + amount, color);
                }
                // do the blink effect
                damageTime = 0;

                Statistics.HitPoints.Current -= amount;

                // OnKilled runs before experience is granted; a killed unit that is neither under
                // AllyInput nor the player itself gives the player experience.
                if (Statistics.HitPoints.Current <= 0)
                {
                    OnKilled();
                    if (!(Input is SelsaVik.AI.AllyInput))
                    {
                        // if we killed this mob we should gain some experience!
                        var player = level.Game.Player;
                        if (this != player)
                            player.GainExperience(this);
                    }
                }
            }


        }

        /// <summary>
        /// Knockback wins over movement when both are set: knockBack (0, -1) at speed 128 and
        /// elapsed 0.25 moves the unit 32 upward whatever movement holds. The depth is recomputed
        /// after every move.
        /// </summary>
        public void ApplyPhysics(float elapsed)
        {
            Vector2 moveVector;
            if (knockBack != Vector2.Zero)
            {
                moveVector = this.knockBack * MovementSpeed * elapsed;                    
            }
            else
            {
                moveVector = this.movement * MovementSpeed * elapsed;
            }

            Position += moveVector;

            UpdateDepth();
        }

        /// <summary>
        /// Marks the unit dead and clears its tile's occupant before removing it from the level.
        /// </summary>
        public virtual void OnKilled()
        {
            IsAlive = false;
            if (this.Tile != null)
                this.Tile.Object = null;
            Level.RemoveObject(this);
        }

        /// <summary>
        /// Draw overridden to shade it by the visibility of its tile
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public override void Draw(float gameTime, SpriteBatch spriteBatch)
        {
            // Dead units are not drawn; without a tile, visibility defaults to 0.5, and a fully
            // hidden tile skips drawing.
            if (!IsAlive)
            {
                return;
            }
            float visibility = 0.5f;
            if (Tile != null)
                visibility = Tile.Visibility;
            if (visibility == 0)
                return;


            // Scales the tint by visibility, so White at 0.5 becomes about (127, 127, 127).
            Color color = new Color((byte)(Color.R * visibility), (byte)(Color.G * visibility), (byte)(Color.B * visibility));


            // Draws raised by a quarter of the 32-pixel bounds height, that is 8, and resets Color
            // to White afterwards so a tint set before Draw lasts only one frame.
            spritePlayer.Draw(gameTime, spriteBatch, Position + new Vector2(0, -localBounds.Height / 4), SpriteEffects.None, color);
            Color = Color.White;
        }

        #endregion
    }
}
