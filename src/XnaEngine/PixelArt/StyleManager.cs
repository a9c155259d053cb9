/*
 * Holds every ship style, keyed first by seed class and then by style name. LoadContent must run
 * before GetStyle; it creates four styles, each once for Normal and once for Mini from separate
 * assets, and records their names in StyleNames in load order. Calling it again replaces the
 * per-class dictionaries and the name array.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace XNAEngine.PixelArt
{
    public class StyleManager
    {
        /// <summary>
        /// Both classes are filled with the same names, so any StyleNames entry can be looked up in
        /// either.
        /// </summary>
        public static Dictionary<SpaceshipSeed.SeedClass, Dictionary<string, SpaceshipStyle>> Styles = new Dictionary<SpaceshipSeed.SeedClass, Dictionary<string, SpaceshipStyle>>();
        /// <summary>
        /// Null until LoadContent runs.
        /// </summary>
        public static string[] StyleNames = null;

        public static void LoadContent(ContentManager content)
        {
            Styles[SpaceshipSeed.SeedClass.Normal] = new Dictionary<string, SpaceshipStyle>();
            Styles[SpaceshipSeed.SeedClass.Mini] = new Dictionary<string, SpaceshipStyle>();

            StyleNames = new string[4];

            StyleNames[0] = "A";
            Styles[SpaceshipSeed.SeedClass.Normal]["A"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\styles\\AStyle"), "A");
            Styles[SpaceshipSeed.SeedClass.Mini]["A"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\ministyles\\AStyle"), "A");

            StyleNames[1] = "C";
            Styles[SpaceshipSeed.SeedClass.Normal]["C"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\styles\\CStyle"), "C");
            Styles[SpaceshipSeed.SeedClass.Mini]["C"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\ministyles\\CStyle"), "C");

            StyleNames[2] = "H";
            Styles[SpaceshipSeed.SeedClass.Normal]["H"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\styles\\HStyle"), "H");
            Styles[SpaceshipSeed.SeedClass.Mini]["H"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\ministyles\\HStyle"), "H");

            StyleNames[3] = "V";
            Styles[SpaceshipSeed.SeedClass.Normal]["V"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\styles\\VStyle"), "V");
            Styles[SpaceshipSeed.SeedClass.Mini]["V"] = new BilateralStyle(content.Load<MiveNix.Content.ColorArray>("Images\\ParticleShooter\\ministyles\\VStyle"), "V");
        }

        /// <summary>
        /// The Dictionary indexers throw KeyNotFoundException for an unknown name or a class with
        /// no loaded styles.
        /// </summary>
        public static SpaceshipStyle GetStyle(string id, SpaceshipSeed.SeedClass seedClass) {
            return Styles[seedClass][id];
        }
    }
}
