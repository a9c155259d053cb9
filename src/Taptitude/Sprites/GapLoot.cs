/*
 * Loot with no sprite and no screen that only reports a fixed height; Remove and Collect stay base
 * no-ops.
 */
namespace Taptitude.Sprites
{
    public class GapLoot : Loot
    {
        private float _height;

        public GapLoot(float height)
            : base(null)
        {
            _height = height;
        }

        public override float Height
        {
            get { return _height; }
        }
    }
}
