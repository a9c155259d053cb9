/*
 * Holds one public Rectangle, Location, which the constructor sets.
 */
using Microsoft.Xna.Framework;

namespace XNAEngine.PixelArt
{
    public class Thruster
    {
        public Rectangle Location;
        
        public Thruster(Rectangle location)
        {
            this.Location = location;
        }
    }
}
