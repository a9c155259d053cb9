/*
 * Loads the shooter's textures through a ContentManager and exposes them as public fields and as
 * dictionaries keyed by body and head type, next to fixed source rectangles into the head sprite
 * sheet. LoadContent has to run before anything reads them: until then the texture fields are null
 * and both dictionaries are empty. Explosion and Head read these members every time they build or
 * refresh a sprite.
 */
using System.Collections.Generic;

using System.Runtime.Serialization.Json;




using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using SelsaVik;
using SelsaVik.Actions;

using Taptitude.Sprites;

using Newtonsoft;
using System.Net.NetworkInformation;

using Taptitude.Source.Screens.Games.Shooter;

namespace Taptitude.Source.Screens.Games.Shooter
{
    /// <summary>
    /// Loads and holds the shooter textures and head sprite-sheet rectangles.
    /// </summary>
    public class ShooterContent
    {
        public Isometric.View.IsoContent IsometricContent = new Isometric.View.IsoContent();

        /// <summary>
        /// LoadContent fills this with only Box, Tracked and Wheeled, so indexing it with any other
        /// BodyType throws KeyNotFoundException.
        /// </summary>
        public Dictionary<Body.BodyType, Texture2D> Body = new Dictionary<Body.BodyType,Texture2D>();

        public Dictionary<Head.HeadType, Texture2D> Head = new Dictionary<Head.HeadType,Texture2D>();

        /// <summary>
        /// Explosion reads five 32-pixel frames across the top row, up to x 160, so this sheet must
        /// be at least 160 by 32.
        /// </summary>
        public Texture2D ExplosionTexture;

        public Texture2D PowerUpsTexture;
        /// <summary>
        /// 32-pixel cells in a 4×2 grid. Head.UpdateSprite maps directions onto these through a
        /// shifted table.
        /// </summary>
        public Rectangle HumanSoutheast = new Rectangle(0, 0, 32, 32);
        public Rectangle HumanNortheast = new Rectangle(32, 0, 32, 32);
        public Rectangle HumanNorthwest = new Rectangle(64, 0, 32, 32);
        public Rectangle HumanSouthwest = new Rectangle(96, 0, 32, 32);
        /// <summary>
        /// The second row starts at y 32, so together with the first row these cells need a sheet
        /// of at least 128 by 64 pixels.
        /// </summary>
        public Rectangle HumanEast = new Rectangle(0, 32, 32, 32);
        public Rectangle HumanNorth = new Rectangle(32, 32, 32, 32);
        public Rectangle HumanSouth = new Rectangle(64, 32, 32, 32);
        public Rectangle HumanWest = new Rectangle(96, 32, 32, 32);
        
        public void LoadContent(ContentManager content)
        {
            // The isometric content is loaded first, through the same ContentManager as the
            // shooter textures below.
            this.IsometricContent.LoadContent(content);
            // Asset names are relative to the ContentManager's root directory and leave out file
            // extensions.
            ExplosionTexture = content.Load<Texture2D>("Images\\Shooter\\explosion");

            PowerUpsTexture = content.Load<Texture2D>("Images\\Voltage\\PowerUps");


            // Dictionary.Add throws on duplicate keys, so LoadContent must run only once per
            // instance.
            this.Body.Add(Source.Screens.Games.Shooter.Body.BodyType.Box, content.Load<Texture2D>("Images\\Shooter\\body_box"));
            this.Body.Add(Source.Screens.Games.Shooter.Body.BodyType.Tracked, content.Load<Texture2D>("Images\\Shooter\\body_track"));
            this.Body.Add(Source.Screens.Games.Shooter.Body.BodyType.Wheeled, content.Load<Texture2D>("Images\\Shooter\\body_wheeled"));

            // Every HeadType except NumTypes needs an entry, or Head's lookup will throw.
            this.Head.Add(Source.Screens.Games.Shooter.Head.HeadType.Brain, content.Load<Texture2D>("Images\\Shooter\\head_brain"));
            this.Head.Add(Source.Screens.Games.Shooter.Head.HeadType.AntennaBrain, content.Load<Texture2D>("Images\\Shooter\\head_antenna"));
            this.Head.Add(Source.Screens.Games.Shooter.Head.HeadType.Box, content.Load<Texture2D>("Images\\Shooter\\head_box"));
            this.Head.Add(Source.Screens.Games.Shooter.Head.HeadType.Laser, content.Load<Texture2D>("Images\\Shooter\\head_laser"));
            this.Head.Add(Source.Screens.Games.Shooter.Head.HeadType.Chip, content.Load<Texture2D>("Images\\Shooter\\head_chip"));
            this.Head.Add(Source.Screens.Games.Shooter.Head.HeadType.Sphere, content.Load<Texture2D>("Images\\Shooter\\head_sphere"));
        }
    }
}
