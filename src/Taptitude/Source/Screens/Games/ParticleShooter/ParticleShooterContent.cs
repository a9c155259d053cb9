/*
 * Loads the particle shooter's art in small steps so that a loading screen can redraw and show
 * progress between them. Initialize must run first: it prepares the PixelScreen and style content,
 * keeps the content manager and graphics device, builds two star fields and fills the three colour
 * tables. Each later LoadContent call runs the one step chosen by a shared counter, sets the Task
 * text and moves the counter on. The tenth call marks loading done and runs OnComplete.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using XNAEngine.PixelArt;
using MiveNix;
using MiveNix.Screens;
using Color = Microsoft.Xna.Framework.Color;
using MiveNix.Content;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    /**********************************************
     * PARTICLE SHOOTER CONTENT
     * Loads PixelScreen content.
	 *********************************************/
    public class ParticleShooterContent
    {
        /* Elemental types used in content loading & gameplay */
        public enum ElementalType { None = 0, Air, Darkness, Earth, Fire, Light, Nature, Spirit, Water, NumTypes }
        
        /// <summary>
        /// Kept by Initialize so that later LoadContent calls can load assets. Calling LoadContent
        /// before Initialize would dereference null here.
        /// </summary>
        Microsoft.Xna.Framework.Content.ContentManager content;
        Microsoft.Xna.Framework.Graphics.GraphicsDevice graphics;
        private bool contentLoaded = false;

        /// <summary>
        /// Both fields are 60x100 and are filled one texture per step in steps 0 to 3.
        /// </summary>
        StarField ForegroundField, BackgroundField;
        public Texture2D SpaceForeground, SpaceBackground;
        public Texture2D StarsForeground, StarsBackground;

        public Texture2D ElementalTexture;
        public Texture2D BulletTexture;
        public Texture2D MenuButtonTexture;

        public Texture2D UiButtonTexture;
        /// <summary>
        /// NumTypes is 9, minus one because None has no button, so there are eight slots. A slot is
        /// the element value minus 1, so Air (1) goes to slot 0 and Water (8) to slot 7.
        /// </summary>
        public Texture2D[] ElementalButtonTextures = new Texture2D[(int)(ElementalType.NumTypes) - 1];

        public Texture2D BossBaseTexture;
        public Texture2D CannonsTexture;

        public Texture2D MineTexture;

        public PixelScreen PixelScreen;

        /// <summary>
        /// LoadContent uses this to pick its switch case and PercentComplete reads it. Call k,
        /// counting from zero, runs case k and then increments it.
        /// </summary>
        private int numUpdates = 0;

        public Action OnComplete = null;

        public string Task = "Loading Additional Content...";

        /// <summary>
        /// Each table has nine entries, one per enum value from None through Water, and all are
        /// filled in Initialize.
        /// </summary>
        public Color[] LightColors = new Color[9], MediumColors = new Color[9], DarkColors = new Color[9];
        /// <summary>
        /// Stays null until step 7 copies the boss-base pixels into it.
        /// </summary>
        public Color[,] BossColors = null;

        /// <summary>
        /// Has all content been loaded.
        /// </summary>
        public bool ContentLoaded { get { return contentLoaded; } }
        /// <summary>
        /// Percent (0.00-1.00) of content that has been loaded.
        /// </summary>
        public float PercentComplete { get { return numUpdates / 9.0f; } }

        /// <summary>
        /// Initializes this IScreen to prepare for loading.
        /// </summary>
        /// <param name="content">The game's content manager.</param>
        public void Initialize(Microsoft.Xna.Framework.Content.ContentManager content, GraphicsDevice graphics, PixelScreen pixelScreen)
        {
			PixelScreen = pixelScreen;
            PixelScreen.LoadContent(graphics, content, content.Load<Texture2D>(@"Images\ParticleShooter\pixel")); // PixelScreen Must be loaded first to create the effects required for other content!
            // Runs after PixelScreen.LoadContent, which the comment above says must come first.
            StyleManager.LoadContent(content);
            this.content = content;
            this.graphics = graphics;

            // Size 60x100 matches the rectangles passed when their textures are generated in
            // LoadContent.
            ForegroundField = new StarField(60, 100, pixelScreen);
            BackgroundField = new StarField(60, 100, pixelScreen);

            LightColors[0] = new Color(240, 240, 240);
            MediumColors[0] = new Color(229, 229, 229);
            DarkColors[0] = new Color(204, 204, 204);

            LightColors[1] = new Color(212, 240, 240);
            MediumColors[1] = new Color(136, 215, 215);
            DarkColors[1] = new Color(63, 189, 189);

            LightColors[2] = new Color(197, 197, 197);
            MediumColors[2] = new Color(112, 112, 112);
            DarkColors[2] = new Color(63, 63, 63);

            LightColors[3] = new Color(240, 225, 212);
            MediumColors[3] = new Color(215, 170, 136);
            DarkColors[3] = new Color(189, 117, 63);
                                      
            LightColors[4] = new Color(240, 212, 212);
            MediumColors[4] = new Color(215, 136, 136);
            DarkColors[4] = new Color(189, 63, 63);
                                      
            LightColors[5] = new Color(240, 240, 212);
            MediumColors[5] = new Color(215, 202, 136);
            DarkColors[5] = new Color(189, 168, 63);
                                      
            LightColors[6] = new Color(228, 240, 212);
            MediumColors[6] = new Color(181, 215, 136);
            DarkColors[6] = new Color(134, 189, 63);
                                      
            LightColors[7] = new Color(237, 212, 240);
            MediumColors[7] = new Color(206, 136, 215);
            DarkColors[7] = new Color(175, 63, 189);

            LightColors[8] = new Color(212, 212, 240);
            MediumColors[8] = new Color(136, 151, 215);
            DarkColors[8] = new Color(36, 86, 189);
        }

        /// <summary>
        /// Performs one loading step per call and returns true from the call that runs case 9
        /// onward. Later calls match no case, but they still advance the counter and return true,
        /// so OnComplete runs only once.
        /// </summary>
        public bool LoadContent()
        {
            switch (numUpdates)
            {
                case 0: // Load Background Stars
                    ForegroundField.GenerateSpaceTexture(new Microsoft.Xna.Framework.Rectangle(0, 0, 60, 100));
                    SpaceForeground = ForegroundField.SpaceTexture;
                    // Task is set after the step's work, so the text describes the step that the
                    // next call will do while the screen shows it.
                    Task = "Generating Stars...";
                    break;
                case 1:
                    ForegroundField.GenerateStarTexture(new Microsoft.Xna.Framework.Rectangle(0, 0, 60, 100));
                    StarsForeground = ForegroundField.StarTexture;
                    break;
                case 2:
                    BackgroundField.GenerateSpaceTexture(new Microsoft.Xna.Framework.Rectangle(0, 0, 60, 100));
                    SpaceBackground = BackgroundField.SpaceTexture;
                    break;
                case 3:
                    BackgroundField.GenerateStarTexture(new Microsoft.Xna.Framework.Rectangle(0, 0, 60, 100));
                    StarsBackground = BackgroundField.StarTexture;
                    Task = "Generating Projectiles...";
                    break;
                case 4:
					BulletTexture = PixelScreen.LoadPixelSprite(content.Load<ColorArray>(@"Images\ParticleShooter\bullets"), 4, false);
					ElementalTexture = PixelScreen.LoadPixelSprite(content.Load<ColorArray>(@"Images\ParticleShooter\elementals"), 4, false);
                    Task = "Generating PowerUps...";
                    break;
				case 5:
					MenuButtonTexture = PixelScreen.LoadPixelSprite(content.Load<ColorArray>(@"Images\ParticleShooter\button"), 4, false);

                    // The enum values are offset by one because the array has no slot for None.
                    ElementalButtonTextures[(int)ElementalType.Air - 1] = content.Load<Texture2D>(@"Images\Craftitude\air");
                    ElementalButtonTextures[(int)ElementalType.Darkness - 1] = content.Load<Texture2D>(@"Images\Craftitude\darkness");
                    ElementalButtonTextures[(int)ElementalType.Earth - 1] = content.Load<Texture2D>(@"Images\Craftitude\earth");
                    ElementalButtonTextures[(int)ElementalType.Fire - 1] = content.Load<Texture2D>(@"Images\Craftitude\fire");
                    ElementalButtonTextures[(int)ElementalType.Light - 1] = content.Load<Texture2D>(@"Images\Craftitude\light");
                    ElementalButtonTextures[(int)ElementalType.Nature - 1] = content.Load<Texture2D>(@"Images\Craftitude\nature");
                    ElementalButtonTextures[(int)ElementalType.Spirit - 1] = content.Load<Texture2D>(@"Images\Craftitude\spirit");
                    ElementalButtonTextures[(int)ElementalType.Water - 1] = content.Load<Texture2D>(@"Images\Craftitude\water");
                    // This step mixes a pixel sprite with eight prebuilt textures loaded from the
                    // Craftitude image folder.
                    Task = "Generating Obstacles...";
                    break;
				case 6:
					MineTexture = PixelScreen.LoadPixelSprite(content.Load<ColorArray>(@"Images\ParticleShooter\mine"), 4, true);
                    Task = "Generating Bosses...";
                    break;
                case 7:
                    // The ColorArray is loaded once and used twice: its pixels are copied into
                    // BossColors, then the same object is turned into the boss sprite.
                    var colorArr = content.Load<ColorArray>(@"Images\ParticleShooter\boss-base");
                        var colorData = colorArr.Data;
                        BossColors = new Color[colorArr.Width, colorArr.Height];
                        for (int x = 0; x < colorArr.Width; ++x)
                            for (int y = 0; y < colorArr.Height; ++y)
                            {
                                // Data is stored row by row, so pixel (x, y) sits at Width*y + x.
                                // For example, with width 10 the pixel (3, 2) is at index 23.
                                // BossColors is indexed [x, y].
                                int t = (colorArr.Width) * y + x;
                                BossColors[x, y] = colorData[t];
                            }
                        BossBaseTexture = PixelScreen.LoadPixelSprite(colorArr, 4, true);
                    break;
                case 8:
					CannonsTexture = PixelScreen.LoadPixelSprite(content.Load<ColorArray>(@"Images\ParticleShooter\cannons"), 4, true);
                    break;
                // Loads nothing. It only flips the flag and notifies the listener, on the tenth
                // call.
                case 9:
                    contentLoaded = true;
                    if (OnComplete != null)
                        OnComplete();
                    break;
            }
            // Runs for every call, including calls after completion, so the counter keeps growing
            // past 9.
            numUpdates++;
            return contentLoaded;
        }
    }
}
