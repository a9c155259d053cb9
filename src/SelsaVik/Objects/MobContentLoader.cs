/*
 * Loads mob sprite pixel data through the content manager, upscales it 2x into GPU textures and
 * exposes the results through read-only properties. Dragon and hatchling sprites get one copy per
 * damage type, recolored during upscaling by swapping exact colors. Humanoid sprites are built by
 * stacking named doll layers back to front in blitStack order, with layers picked by mob type and
 * equipment slots, and the result is then upscaled the same way. LoadContent must run before
 * RandomMob, because RandomMob reads the doll layers that LoadContent stores in Textures. Dispose
 * releases the textures this class created.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Content;

namespace SelsaVik.Objects
{
    /// <summary>
    /// An instance owns every Texture2D it creates, so Dispose must be called explicitly once the
    /// sprites are no longer drawn; after that the getters return null.
    /// </summary>
    public class MobContentLoader
    {
        /// <summary>
        /// Upscaled slime sprite: set by LoadContent, released and set to null by Dispose.
        /// </summary>
        private Texture2D slimeTexture;

        /// <summary>
        /// Standalone bat sprite. It is a separate Texture2D from the Bat entry in animalTexture,
        /// although both come from the same asset, so each is disposed on its own.
        /// </summary>
        private Texture2D batTexture;

        private Texture2D minotaurTexture;

        /// <summary>
        /// Two elemental sheets, each upscaled from its own asset with its original colors.
        /// </summary>
        private Texture2D elementalTexture;
        private Texture2D elementalTexture2;

        /// <summary>
        /// Two material sheets, upscaled with their original colors like the elemental pair.
        /// </summary>
        private Texture2D materialTexture;
        private Texture2D materialTexture2;

        /// <summary>
        /// Dragon sprites keyed by damage type. The Fire entry keeps the asset's own colors; every
        /// other entry is a recolored copy of the same source pixels.
        /// </summary>
        private Dictionary<Damage.DamageType, Texture2D> dragonTexture = new Dictionary<Damage.DamageType, Texture2D>();
        /// <summary>
        /// Hatchling sprites, filled in step with dragonTexture, so both dictionaries hold the same
        /// six keys.
        /// </summary>
        private Dictionary<Damage.DamageType, Texture2D> hatchlingTexture = new Dictionary<Damage.DamageType, Texture2D>();

        /// <summary>
        /// Each getter returns the current field, so it yields null before LoadContent and after
        /// Dispose; the dictionary getters hand out the live instances, not copies.
        /// </summary>
        public Texture2D SlimeTexture { get { return this.slimeTexture; } }
        public Texture2D BatTexture { get { return this.batTexture; } }
        public Texture2D MinotaurTexture { get { return this.minotaurTexture; } }
        public Dictionary<Damage.DamageType, Texture2D> DragonTexture { get { return this.dragonTexture; } }
        public Dictionary<Damage.DamageType, Texture2D> HatchlingTexture { get { return this.hatchlingTexture; } }

        public Texture2D ElementalTexture { get { return this.elementalTexture; } }
        public Texture2D ElementalTexture2 { get { return this.elementalTexture2; } }

        public Texture2D MaterialTexture { get { return this.materialTexture; } }
        public Texture2D MaterialTexture2 { get { return this.materialTexture2; } }


        /// <summary>
        /// Animal sprites keyed by AnimalType; LoadContent adds eleven entries with original
        /// colors.
        /// </summary>
        private Dictionary<Animal.AnimalType, Texture2D> animalTexture = new Dictionary<Animal.AnimalType, Texture2D>();

        /// <summary>
        /// Layer draw order for RandomMob, back to front: each later layer overwrites earlier ones
        /// wherever its pixels are not fully transparent. The background item layers come before
        /// the body so the body covers them, and the foreground item layers come last so they sit
        /// over hair and hat.
        /// </summary>
        private string[] blitStack = { "shadow", "ritem_bg", "litem_bg", "body", "face", "armor", "neck", "bangs_bg", "hair", "hat", "bangs_fg", "ritem_fg", "litem_fg" };

        private Random random = new Random();

        /// <summary>
        /// Raw doll-layer pixel data kept on the CPU for compositing, never uploaded as is. Being
        /// null also marks that LoadContent has not finished loading, and RandomMob indexes it
        /// directly, so a missing key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, ColorArray> Textures;

        /// <summary>
        /// Composite sprites built by RandomMob with no equipment, once per LoadContent.
        /// </summary>
        private Texture2D skeletonTexture;
        private Texture2D zombieTexture;
        public Texture2D SkeletonTexture { get { return this.skeletonTexture; } }
        public Texture2D ZombieTexture { get { return this.zombieTexture; } }
        public Dictionary<Animal.AnimalType, Texture2D> AnimalTexture { get { return this.animalTexture; } }

        /// <summary>
        /// Composite canvas size in source pixels, before the 2x upscale. Every doll layer's Data
        /// must hold at least Width * Height colors laid out in rows Width pixels long.
        /// </summary>
        private int Height = 128;
        private int Width = 64;

        /// <summary>
        /// Fills every texture field and dictionary in one pass. The Textures dictionary must be
        /// filled before the skeleton and zombie sprites are generated, since RandomMob reads from
        /// it.
        /// </summary>
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content, GraphicsDevice graphics)
        {
            // Textures is assigned only after the animal and dragon dictionaries are filled, so
            // once loading completes, a later call skips everything and does not re-add duplicate
            // keys.
            if (Textures == null)
            {
                // Load animals
                this.animalTexture.Add(Animal.AnimalType.Bat, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\bat"), null));
                // Each animal is loaded and upscaled with a null color map, keeping the asset's
                // own colors.
                this.animalTexture.Add(Animal.AnimalType.Bird, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\bird"), null));
                this.animalTexture.Add(Animal.AnimalType.Cat, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\cat"), null));
                this.animalTexture.Add(Animal.AnimalType.DireRat, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\direrat"), null));
                this.animalTexture.Add(Animal.AnimalType.Dog, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\dog"), null));
                this.animalTexture.Add(Animal.AnimalType.Frog, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\frog"), null));
                this.animalTexture.Add(Animal.AnimalType.Mouse, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\mouse"), null));
                this.animalTexture.Add(Animal.AnimalType.Pig, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\pig"), null));
                this.animalTexture.Add(Animal.AnimalType.Rabbit, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\rabbit"), null));
                this.animalTexture.Add(Animal.AnimalType.Rat, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\rat"), null));
                this.animalTexture.Add(Animal.AnimalType.Snake, MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\snake"), null));

                // Scale up a bunch of textures
                this.slimeTexture = MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\slime"), null);
                // Loads the same bat asset as the Bat animal entry, producing a second,
                // independent texture.
                this.batTexture = MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\bat"), null);
                this.minotaurTexture = MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\minotaur"), null);
                this.elementalTexture = MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\elementals"), null);
                this.elementalTexture2 = MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\elementals2"), null);
                this.materialTexture = MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\materials"), null);
                this.materialTexture2 = MobContentLoader.ScaleTexture(graphics, content.Load<ColorArray>(@"Sprites\mobs\materials2"), null);

                // One color map is reused for all recolored variants. It is cleared before each
                // new pair because Dictionary.Add throws on a key that is already present.
                // ScaleTexture only reads the map during the call, so clearing it afterwards does
                // not affect textures already built.
                Dictionary<Color, Color> colorChange = new Dictionary<Color, Color>();
                // Each source is loaded once and shared by all six variants; ScaleTexture only
                // reads the source pixels, so every variant starts from the same unmodified
                // colors.
                ColorArray dragonTex = content.Load<ColorArray>(@"Sprites\mobs\dragon");
                ColorArray dragonHatchlingTex = content.Load<ColorArray>(@"Sprites\mobs\dragonHatchling");

                // Fire passes a null map, so the dragon keeps its two source reds.
                this.dragonTexture.Add(Damage.DamageType.Fire, MobContentLoader.ScaleTexture(graphics, dragonTex, null));
                this.hatchlingTexture.Add(Damage.DamageType.Fire, MobContentLoader.ScaleTexture(graphics, dragonHatchlingTex, null));

                // This first Clear acts on an empty map and changes nothing; it keeps each variant
                // block in the same pattern.
                colorChange.Clear();
                // Matching is exact Color equality. Color(r, g, b) sets alpha to 255, so only
                // fully opaque pixels of exactly (200, 46, 46) or (127, 0, 0) change; any other
                // shade passes through untouched.
                colorChange.Add(new Color(200, 46, 46), new Color(208, 208, 235));
                colorChange.Add(new Color(127, 0, 0), new Color(0, 106, 127));

                this.dragonTexture.Add(Damage.DamageType.Ice, MobContentLoader.ScaleTexture(graphics, dragonTex, colorChange));
                this.hatchlingTexture.Add(Damage.DamageType.Ice, MobContentLoader.ScaleTexture(graphics, dragonHatchlingTex, colorChange));

                colorChange.Clear();
                colorChange.Add(new Color(200, 46, 46), new Color(52, 200, 46));
                colorChange.Add(new Color(127, 0, 0), new Color(0, 127, 0));

                this.dragonTexture.Add(Damage.DamageType.Acid, MobContentLoader.ScaleTexture(graphics, dragonTex, colorChange));
                this.hatchlingTexture.Add(Damage.DamageType.Acid, MobContentLoader.ScaleTexture(graphics, dragonHatchlingTex, colorChange));

                colorChange.Clear();
                colorChange.Add(new Color(200, 46, 46), new Color(200, 197, 46));
                colorChange.Add(new Color(127, 0, 0), new Color(124, 124, 0));

                this.dragonTexture.Add(Damage.DamageType.Lightning, MobContentLoader.ScaleTexture(graphics, dragonTex, colorChange));
                this.hatchlingTexture.Add(Damage.DamageType.Lightning, MobContentLoader.ScaleTexture(graphics, dragonHatchlingTex, colorChange));

                colorChange.Clear();
                colorChange.Add(new Color(200, 46, 46), new Color(208, 208, 235));
                // Weapon uses the same light replacement as Ice and differs only in the dark one,
                // (127, 127, 127) instead of (0, 106, 127).
                colorChange.Add(new Color(127, 0, 0), new Color(127, 127, 127));

                this.dragonTexture.Add(Damage.DamageType.Weapon, MobContentLoader.ScaleTexture(graphics, dragonTex, colorChange));
                this.hatchlingTexture.Add(Damage.DamageType.Weapon, MobContentLoader.ScaleTexture(graphics, dragonHatchlingTex, colorChange));

                colorChange.Clear();
                colorChange.Add(new Color(200, 46, 46), new Color(76, 76, 76));
                colorChange.Add(new Color(127, 0, 0), new Color(51, 51, 51));

                // Unknown swaps both reds for two greys.
                this.dragonTexture.Add(Damage.DamageType.Unknown, MobContentLoader.ScaleTexture(graphics, dragonTex, colorChange));
                this.hatchlingTexture.Add(Damage.DamageType.Unknown, MobContentLoader.ScaleTexture(graphics, dragonHatchlingTex, colorChange));



                // Actually load our stuff
                this.Textures = new Dictionary<string, ColorArray>();
                // These keys are exactly the strings RandomMob looks up, so renaming one here
                // needs the matching change there.
                this.Textures.Add("ArmorChain", content.Load<ColorArray>(@"Sprites\dolls\ArmorChain"));
                this.Textures.Add("ArmorRobe", content.Load<ColorArray>(@"Sprites\dolls\ArmorRobe"));
                this.Textures.Add("ArmorSuit", content.Load<ColorArray>(@"Sprites\dolls\ArmorSuit"));
                this.Textures.Add("BangsBg", content.Load<ColorArray>(@"Sprites\dolls\BangsBg"));
                this.Textures.Add("BangsFg", content.Load<ColorArray>(@"Sprites\dolls\BangsFg"));
                this.Textures.Add("BodyHuman", content.Load<ColorArray>(@"Sprites\dolls\BodyHuman"));
                this.Textures.Add("BodySkeleton", content.Load<ColorArray>(@"Sprites\dolls\BodySkeleton"));
                this.Textures.Add("EyesGlasses", content.Load<ColorArray>(@"Sprites\dolls\EyesGlasses"));
                this.Textures.Add("EyesHoles", content.Load<ColorArray>(@"Sprites\dolls\EyesHoles"));
                this.Textures.Add("EyesNormal", content.Load<ColorArray>(@"Sprites\dolls\EyesNormal"));
                this.Textures.Add("EyesPatch", content.Load<ColorArray>(@"Sprites\dolls\EyesPatch"));
                this.Textures.Add("HairBalding", content.Load<ColorArray>(@"Sprites\dolls\HairBalding"));
                this.Textures.Add("HairFull", content.Load<ColorArray>(@"Sprites\dolls\HairFull"));
                this.Textures.Add("HatBandana", content.Load<ColorArray>(@"Sprites\dolls\HatBandana"));
                this.Textures.Add("HatCrown", content.Load<ColorArray>(@"Sprites\dolls\HatCrown"));
                this.Textures.Add("HatFeatheredCap", content.Load<ColorArray>(@"Sprites\dolls\HatFeatheredCap"));
                this.Textures.Add("HatHelmet", content.Load<ColorArray>(@"Sprites\dolls\HatHelmet"));
                this.Textures.Add("HatHornedHelmet", content.Load<ColorArray>(@"Sprites\dolls\HatHornedHelmet"));
                this.Textures.Add("HatWizard", content.Load<ColorArray>(@"Sprites\dolls\HatWizard"));
                this.Textures.Add("ItemBgDagger", content.Load<ColorArray>(@"Sprites\dolls\ItemBgDagger"));
                this.Textures.Add("ItemBgOffDagger", content.Load<ColorArray>(@"Sprites\dolls\ItemBgOffDagger"));
                this.Textures.Add("ItemBgOrb", content.Load<ColorArray>(@"Sprites\dolls\ItemBgOrb"));
                this.Textures.Add("ItemBgShield", content.Load<ColorArray>(@"Sprites\dolls\ItemBgShield"));
                this.Textures.Add("ItemBgStaff", content.Load<ColorArray>(@"Sprites\dolls\ItemBgStaff"));
                this.Textures.Add("ItemBgSword", content.Load<ColorArray>(@"Sprites\dolls\ItemBgSword"));
                this.Textures.Add("ItemFgDagger", content.Load<ColorArray>(@"Sprites\dolls\ItemFgDagger"));
                this.Textures.Add("ItemFgOffDagger", content.Load<ColorArray>(@"Sprites\dolls\ItemFgOffDagger"));
                this.Textures.Add("ItemFgOrb", content.Load<ColorArray>(@"Sprites\dolls\ItemFgOrb"));
                this.Textures.Add("ItemFgShield", content.Load<ColorArray>(@"Sprites\dolls\ItemFgShield"));
                this.Textures.Add("ItemFgStaff", content.Load<ColorArray>(@"Sprites\dolls\ItemFgStaff"));
                this.Textures.Add("ItemFgSword", content.Load<ColorArray>(@"Sprites\dolls\ItemFgSword"));
                this.Textures.Add("MaskSkull", content.Load<ColorArray>(@"Sprites\dolls\MaskSkull"));
                this.Textures.Add("NeckAmulet", content.Load<ColorArray>(@"Sprites\dolls\NeckAmulet"));
                this.Textures.Add("NeckCape", content.Load<ColorArray>(@"Sprites\dolls\NeckCape"));
                this.Textures.Add("Shadow", content.Load<ColorArray>(@"Sprites\dolls\Shadow"));

                // Generate our texture for skeleton and zombie
                this.skeletonTexture = this.RandomMob(graphics, new Skeleton(false, false), new Dictionary<string, Item>());
                this.zombieTexture = this.RandomMob(graphics, new Zombie(false, false), new Dictionary<string, Item>());
            }
        }


        /// <summary>
        /// Releases every texture this class created and nulls each field, so the getters return
        /// null afterwards.
        /// </summary>
        public void Dispose()
        {
            if (this.skeletonTexture != null) { this.skeletonTexture.Dispose(); this.skeletonTexture = null; }
            if (this.zombieTexture != null) { this.zombieTexture.Dispose(); this.zombieTexture = null; }
            if (this.elementalTexture != null) { this.elementalTexture.Dispose(); this.elementalTexture = null; }
            if (this.elementalTexture2 != null) { this.elementalTexture2.Dispose(); this.elementalTexture2 = null; }
            if (this.materialTexture != null) { this.materialTexture.Dispose(); this.materialTexture = null; }
            if (this.materialTexture2 != null) { this.materialTexture2.Dispose(); this.materialTexture2 = null; }
            if (this.minotaurTexture != null) { this.minotaurTexture.Dispose(); this.minotaurTexture = null; }
            if (this.slimeTexture != null) { this.slimeTexture.Dispose(); this.slimeTexture = null; }
            if (this.batTexture != null) { this.batTexture.Dispose(); this.batTexture = null; }

            // Each dictionary is checked for null before its textures are disposed and is then set
            // to null, so calling Dispose a second time does nothing.
            if (this.animalTexture != null)
            {
                foreach (Texture2D texture in this.animalTexture.Values)
                    texture.Dispose();
                this.animalTexture = null;
            }

            if (this.hatchlingTexture != null)
            {
                foreach (Texture2D texture in this.hatchlingTexture.Values)
                    texture.Dispose();
                this.hatchlingTexture = null;
            }

            if (this.dragonTexture != null)
            {
                foreach (Texture2D texture in this.dragonTexture.Values)
                    texture.Dispose();
                this.dragonTexture = null;
            }

            // The doll layers came from content.Load, so they are only dropped here rather than
            // disposed; being null again also reopens the LoadContent guard.
            this.Textures = null;
        }

        /// <summary>
        /// Nearest-neighbour 2x upscale: each source pixel, after optional recoloring, becomes a
        /// 2x2 block in a new texture twice as wide and twice as tall. textureData.Data is expected
        /// to hold width * height colors in row-major order.
        /// </summary>
        public static Texture2D ScaleTexture(GraphicsDevice graphics, ColorArray textureData, Dictionary<Color, Color> colorChange)
        {
            int width = textureData.Width;
            int height = textureData.Height;
            Color[] data = textureData.Data;

            // Four output entries per source pixel; a 16x16 source gives 32x32 = 1024 entries.
            Color[] returnValue = new Color[width * height * 4];

            // Loops run column by column. The order does not affect the result, because every
            // output entry is written exactly once.
            for (int xPos = 0; xPos < width; xPos++)
            {
                for (int yPos = 0; yPos < height; yPos++)
                {
                    // Example with width 3, height 2: source (1, 0) reads index 1 and writes the
                    // output entries at (2,0), (3,0), (2,1) and (3,1) in a 6-wide row layout,
                    // which are indices 2, 3, 8 and 9.
                    int index = GetIndex(xPos, yPos, width);
                    Color color = data[index];

                    // A null map skips recoloring entirely. Pixels whose exact Color, alpha
                    // included, is not a key are copied unchanged.
                    if (colorChange != null && colorChange.ContainsKey(color))
                        color = colorChange[color];

                    // The inner loops fill the 2x2 block whose top-left output corner is at (2 *
                    // xPos, 2 * yPos).
                    for (int x = 0; x < 2; x++)
                    {
                        for (int y = 0; y < 2; y++)
                        {
                            returnValue[GetIndex(2 * xPos + x, 2 * yPos + y, 2 * width)] = color;
                        }
                    }
                }
            }

            // The texture size matches returnValue's length, so SetData fills it completely.
            Texture2D texture = new Texture2D(graphics, width * 2, height * 2);
            texture.SetData<Color>(returnValue);
            return texture;
        }


        /// <summary>
        /// Builds a humanoid sprite by stacking doll layers on a Width x Height canvas in blitStack
        /// order, then upscales the result 2x. The layers are chosen from the mob's runtime type
        /// and from the equipment slots "face", "hair", "hairDye", "hat", "armor", "neck",
        /// "rightHand" and "leftHand". Needs Textures to be loaded, and returns a new texture that
        /// the caller owns.
        /// </summary>
        public Texture2D RandomMob(GraphicsDevice graphics, Mobile mob, Dictionary<string, Item> equipment)
        {

            // The canvas starts as default Color values (all channels zero), so any pixel that no
            // layer covers stays fully transparent.
            Color[] data = new Color[this.Width * this.Height];
            Color[] dataBefore = new Color[this.Width * this.Height];


            foreach (string blitType in blitStack)
            {

                // A layer whose texture stays null is skipped entirely.
                ColorArray temp = null;

                // A fresh map for each layer, so a recolor chosen for one layer never applies to
                // another.
                Dictionary<Color, Color> colorChange = new Dictionary<Color, Color>();


                // blitStack holds only names handled below; a name without a case would just leave
                // temp null.
                switch (blitType)
                {
                    case "shadow":
                        temp = this.Textures["Shadow"];

                        break;

                    // Only Player, Skeleton and Zombie get a body. Any other Mobile gets no body
                    // layer.
                    case "body":
                        if (mob is Player)
                            temp = this.Textures["BodyHuman"];
                        else if (mob is Skeleton)
                            temp = this.Textures["BodySkeleton"];
                        else if (mob is Zombie)
                        {
                            temp = this.Textures["BodyHuman"];

                            // The zombie reuses the human body and swaps its two skin tones for
                            // greens.
                            colorChange.Add(new Color(237, 206, 167), new Color(184, 222, 146));
                            colorChange.Add(new Color(223, 178, 123), new Color(116, 150, 84));
                        }

                        break;

                    case "face":
                        // A face item replaces the default eyes. A face item of any type not
                        // listed below leaves the face layer empty.
                        if (equipment.ContainsKey("face"))
                        {
                            switch (equipment["face"].Type)
                            {
                                case Item.ItemType.FaceSkullMask:
                                    temp = this.Textures["MaskSkull"];
                                    break;

                                case Item.ItemType.FaceEyePatch:
                                    temp = this.Textures["EyesPatch"];
                                    break;

                                case Item.ItemType.FaceGlasses:
                                    temp = Textures["EyesGlasses"];
                                    break;
                            }
                        }
                        else
                        {
                            // Without a face item, Player and Zombie both use EyesNormal but map
                            // its pure red pixels to different colors: black for the player, grey
                            // for the zombie.
                            if (mob is Player)
                            {
                                temp = this.Textures["EyesNormal"];


                                colorChange.Add(new Color(255, 000, 000), new Color(000, 000, 000)); //Eye Color Changed

                            }
                            else if (mob is Skeleton)
                                temp = Textures["EyesHoles"];
                            else if (mob is Zombie)
                            {
                                temp = this.Textures["EyesNormal"];

                                colorChange.Add(new Color(255, 000, 000), new Color(102, 102, 102)); //Eye Color Changed


                            }

                        }

                        break;

                    case "hair":
                        // Hair is drawn only from an equipped hair item, so a mob with no "hair"
                        // entry has no hair layer, and a "hairDye" entry alone has no effect.
                        if (equipment.ContainsKey("hair"))
                        {
                            switch (equipment["hair"].Type)
                            {
                                case Item.ItemType.HairFull:
                                    temp = this.Textures["HairFull"];
                                    break;

                                case Item.ItemType.HairBalding:
                                    temp = this.Textures["HairBalding"];
                                    break;
                            }

                            // Each dye maps the same two source hair colors to a darker and a
                            // lighter replacement; a dye type not listed here leaves the hair
                            // colors as they are.
                            if (equipment.ContainsKey("hairDye"))
                            {
                                switch (equipment["hairDye"].Type)
                                {
                                    case Item.ItemType.DyeBlack:
                                        colorChange.Add(new Color(120, 080, 030), new Color(025, 025, 025));
                                        colorChange.Add(new Color(212, 148, 080), new Color(076, 076, 076));
                                        break;

                                    case Item.ItemType.DyeDarkRed:
                                        colorChange.Add(new Color(120, 080, 030), new Color(094, 012, 017));
                                        colorChange.Add(new Color(212, 148, 080), new Color(135, 031, 038));
                                        break;
                                    case Item.ItemType.DyePurple:
                                        colorChange.Add(new Color(120, 080, 030), new Color(127, 000, 127));
                                        colorChange.Add(new Color(212, 148, 080), new Color(236, 096, 180));
                                        break;
                                    case Item.ItemType.DyeWhite:
                                        colorChange.Add(new Color(120, 080, 030), new Color(204, 204, 204));
                                        colorChange.Add(new Color(212, 148, 080), new Color(229, 229, 229));
                                        break;
                                }
                            }
                        }

                        break;

                    // The back bangs are hidden under the crown, helmet, horned helmet and wizard
                    // hat; the feathered cap and bandana leave them visible.
                    case "bangs_bg":
                        // drawTop is in scope for the whole switch block, so the bangs_fg case
                        // reassigns this same variable instead of declaring its own.
                        bool drawTop = true;
                        if (equipment.ContainsKey("hat"))
                        {
                            if (equipment["hat"].Type == Item.ItemType.HatCrown || equipment["hat"].Type == Item.ItemType.HatHelmet
                            || equipment["hat"].Type == Item.ItemType.HatHornedHelmet || equipment["hat"].Type == Item.ItemType.HatWizard)
                                drawTop = false;
                        }

                        // Only HairFull has bangs. A dye is still added to the map for other hair
                        // types, but it has no effect because temp stays null.
                        if (drawTop)
                        {
                            if (equipment.ContainsKey("hair"))
                            {
                                if (equipment["hair"].Type == Item.ItemType.HairFull)
                                    temp = this.Textures["BangsBg"];

                                if (equipment.ContainsKey("hairDye"))
                                {
                                    switch (equipment["hairDye"].Type)
                                    {
                                        case Item.ItemType.DyeBlack:
                                            colorChange.Add(new Color(120, 080, 030), new Color(025, 025, 025));
                                            colorChange.Add(new Color(212, 148, 080), new Color(076, 076, 076));
                                            break;

                                        case Item.ItemType.DyeDarkRed:
                                            colorChange.Add(new Color(120, 080, 030), new Color(094, 012, 017));
                                            colorChange.Add(new Color(212, 148, 080), new Color(135, 031, 038));
                                            break;

                                        case Item.ItemType.DyeWhite:
                                            colorChange.Add(new Color(120, 080, 030), new Color(204, 204, 204));
                                            colorChange.Add(new Color(212, 148, 080), new Color(229, 229, 229));
                                            break;

                                        case Item.ItemType.DyePurple:
                                            colorChange.Add(new Color(120, 080, 030), new Color(127, 000, 127));
                                            colorChange.Add(new Color(212, 148, 080), new Color(236, 096, 180));
                                            break;
                                    }
                                }
                            }
                        }

                        break;

                    // Mirrors bangs_bg with the front bangs layer. The two must use the same hat
                    // list, or only half of the bangs would show.
                    case "bangs_fg":
                        drawTop = true;
                        if (equipment.ContainsKey("hat"))
                        {
                            if (equipment["hat"].Type == Item.ItemType.HatCrown || equipment["hat"].Type == Item.ItemType.HatHelmet
                            || equipment["hat"].Type == Item.ItemType.HatHornedHelmet || equipment["hat"].Type == Item.ItemType.HatWizard)
                                drawTop = false;
                        }

                        if (drawTop)
                        {
                            if (equipment.ContainsKey("hair"))
                            {
                                if (equipment["hair"].Type == Item.ItemType.HairFull)
                                    temp = this.Textures["BangsFg"];

                                if (equipment.ContainsKey("hairDye"))
                                {
                                    switch (equipment["hairDye"].Type)
                                    {
                                        case Item.ItemType.DyeBlack:
                                            colorChange.Add(new Color(120, 080, 030), new Color(025, 025, 025));
                                            colorChange.Add(new Color(212, 148, 080), new Color(076, 076, 076));
                                            break;

                                        case Item.ItemType.DyeDarkRed:
                                            colorChange.Add(new Color(120, 080, 030), new Color(094, 012, 017));
                                            colorChange.Add(new Color(212, 148, 080), new Color(135, 031, 038));
                                            break;

                                        case Item.ItemType.DyeWhite:
                                            colorChange.Add(new Color(120, 080, 030), new Color(204, 204, 204));
                                            colorChange.Add(new Color(212, 148, 080), new Color(229, 229, 229));
                                            break;

                                        case Item.ItemType.DyePurple:
                                            colorChange.Add(new Color(120, 080, 030), new Color(127, 000, 127));
                                            colorChange.Add(new Color(212, 148, 080), new Color(236, 096, 180));
                                            break;
                                    }
                                }
                            }
                        }

                        break;

                    // Drawn after hair, so the hat covers hair pixels wherever it is opaque.
                    case "hat":
                        if (equipment.ContainsKey("hat"))
                        {
                            switch (equipment["hat"].Type)
                            {
                                case Item.ItemType.HatFeatheredCap:
                                    temp = this.Textures["HatFeatheredCap"];
                                    break;

                                case Item.ItemType.HatBandana:
                                    temp = this.Textures["HatBandana"];
                                    break;

                                case Item.ItemType.HatCrown:
                                    temp = this.Textures["HatCrown"];
                                    break;

                                case Item.ItemType.HatHelmet:
                                    temp = this.Textures["HatHelmet"];
                                    break;

                                case Item.ItemType.HatHornedHelmet:
                                    temp = this.Textures["HatHornedHelmet"];
                                    break;

                                case Item.ItemType.HatWizard:
                                    temp = this.Textures["HatWizard"];
                                    break;
                            }
                        }

                        break;

                    // Cloth and leather share the suit art, and plate shares the chain art; only
                    // leather is recolored.
                    case "armor":
                        if (equipment.ContainsKey("armor"))
                        {
                            switch (equipment["armor"].Type)
                            {
                                case Item.ItemType.ArmorCloth:
                                    temp = this.Textures["ArmorSuit"];
                                    break;

                                // Leather swaps the suit's two greens for two browns.
                                case Item.ItemType.ArmorLeather:
                                    temp = this.Textures["ArmorSuit"];
                                    colorChange.Add(new Color(163, 206, 39), new Color(212, 148, 80));
                                    colorChange.Add(new Color(108, 138, 28), new Color(176, 132, 84));
                                    break;

                                case Item.ItemType.ArmorRobe:
                                    temp = this.Textures["ArmorRobe"];
                                    break;

                                case Item.ItemType.ArmorChain:
                                    temp = this.Textures["ArmorChain"];
                                    break;
                                case Item.ItemType.ArmorPlate:
                                    temp = this.Textures["ArmorChain"];
                                    break;
                            }
                        }

                        break;

                    // All three amulet types share one layer, and both cape types share another.
                    case "neck":
                        if (equipment.ContainsKey("neck"))
                        {
                            switch (equipment["neck"].Type)
                            {
                                case Item.ItemType.NeckAmuletStrength:
                                case Item.ItemType.NeckAmuletIntellect:
                                case Item.ItemType.NeckAmuletVitality:
                                    temp = this.Textures["NeckAmulet"];
                                    break;

                                case Item.ItemType.NeckCapeSpeed:
                                case Item.ItemType.NeckCapeProtection:
                                    temp = this.Textures["NeckCape"];
                                    break;
                            }
                        }

                        break;

                    // The right hand supports dagger, staff and sword; any other item type in that
                    // slot draws nothing.
                    case "ritem_fg":
                        if (equipment.ContainsKey("rightHand"))
                        {
                            switch (equipment["rightHand"].Type)
                            {
                                case Item.ItemType.ItemDagger:
                                    temp = this.Textures["ItemFgDagger"];
                                    break;

                                case Item.ItemType.ItemStaff:
                                    temp = this.Textures["ItemFgStaff"];
                                    break;

                                case Item.ItemType.ItemSword:
                                    temp = this.Textures["ItemFgSword"];
                                    break;
                            }
                        }

                        break;

                    case "ritem_bg":
                        if (equipment.ContainsKey("rightHand"))
                        {
                            switch (equipment["rightHand"].Type)
                            {
                                case Item.ItemType.ItemDagger:
                                    temp = this.Textures["ItemBgDagger"];
                                    break;

                                case Item.ItemType.ItemStaff:
                                    temp = this.Textures["ItemBgStaff"];
                                    break;

                                case Item.ItemType.ItemSword:
                                    temp = this.Textures["ItemBgSword"];
                                    break;
                            }
                        }

                        break;

                    // The left hand supports dagger, orb and shield, and a dagger here uses the
                    // separate off-hand art.
                    case "litem_fg":
                        if (equipment.ContainsKey("leftHand"))
                        {
                            switch (equipment["leftHand"].Type)
                            {
                                case Item.ItemType.ItemDagger:
                                    temp = this.Textures["ItemFgOffDagger"];
                                    break;

                                case Item.ItemType.ItemOrb:
                                    temp = this.Textures["ItemFgOrb"];
                                    break;

                                case Item.ItemType.ItemShield:
                                    temp = this.Textures["ItemFgShield"];
                                    break;
                            }
                        }

                        break;

                    case "litem_bg":
                        if (equipment.ContainsKey("leftHand"))
                        {
                            switch (equipment["leftHand"].Type)
                            {
                                case Item.ItemType.ItemDagger:
                                    temp = this.Textures["ItemBgOffDagger"];
                                    break;

                                case Item.ItemType.ItemOrb:
                                    temp = this.Textures["ItemBgOrb"];
                                    break;

                                case Item.ItemType.ItemShield:
                                    temp = this.Textures["ItemBgShield"];
                                    break;
                            }
                        }

                        break;
                }


                // Copies each opaque layer pixel onto the canvas, after recoloring, in place of
                // whatever was there.
                if (temp != null)
                {

                    // The loop reads only the first data.Length entries, so each layer must hold
                    // at least Width * Height colors.
                    dataBefore = temp.Data;

                    for (int i = 0; i < data.Length; i++)
                    {
                        Color dataColor = dataBefore[i];
                        // There is no blending: any nonzero alpha overwrites the pixel. For
                        // example, a body pixel with alpha 128 fully replaces the shadow pixel
                        // beneath it, and an alpha 0 pixel leaves it as it was.
                        if (dataColor.A != 0)
                        {
                            if (colorChange.ContainsKey(dataColor))
                                dataColor = colorChange[dataColor];

                            data[i] = dataColor;
                        }
                    }
                }

            }

            // Same 2x2 block upscale as ScaleTexture but without recoloring: 64x128 becomes
            // 128x256, which is 32768 entries.
            Color[] returnValue = new Color[this.Width * this.Height * 4];

            for (int xPos = 0; xPos < this.Width; xPos++)
            {
                for (int yPos = 0; yPos < this.Height; yPos++)
                {
                    int index = GetIndex(xPos, yPos, this.Width);
                    Color color = data[index];

                    for (int x = 0; x < 2; x++)
                    {
                        for (int y = 0; y < 2; y++)
                        {
                            returnValue[GetIndex(2 * xPos + x, 2 * yPos + y, 2 * this.Width)] = color;
                        }
                    }
                }
            }
            {
                // The extra braces only limit the scope of texture; the size again matches
                // returnValue's length.
                Texture2D texture = new Texture2D(graphics, this.Width * 2, this.Height * 2);
                texture.SetData<Color>(returnValue);

                return texture;
            }
        }

        /// <summary>
        /// Row-major index: for width 6, (3, 1) maps to 6 * 1 + 3 = 9.
        /// </summary>
        private static int GetIndex(int x, int y, int width)
        {
            return width * y + x;
        }

        /// <summary>
        /// Replaces the whole texture's pixels with data, which is expected to hold one Color per
        /// texel in row-major order.
        /// </summary>
        private static void UpdateTexture(Texture2D texture, Color[] data)
        {
            texture.SetData<Color>(data);
        }
    }
}
