/*
 * Holds one public Rectangle, Location, which the constructor sets.
 */
using Microsoft.Xna.Framework;

namespace XNAEngine.PixelArt
{
    public class Weapon
    {
        public Rectangle Location;
        
        public Weapon(Rectangle location)
        {
            this.Location = location;
        }
    }
}
