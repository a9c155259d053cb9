/*
 * Loads one shared object sprite sheet and cuts it into fixed sub-rectangles, giving sprites for
 * chests, big chests, a coin, a particle, a map and a key, which are exposed through read-only
 * properties. LoadContent must run before the properties are read; until then each of them returns
 * null.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SelsaVik.Objects
{
    public class ObjectContentLoader
    {
        private Texture2D objectSheet;

        private Sprite closedChest;
        private Sprite openChest;
        private Sprite closedBigChest;
        private Sprite openBigChest;
        private Sprite coin;
        private Sprite particle;
        private Sprite map;
        private Sprite key;

        public Sprite ClosedChest { get { return closedChest; } }
        public Sprite OpenChest { get { return openChest; } }
        public Sprite ClosedBigChest { get { return closedBigChest; } }
        public Sprite OpenBigChest { get { return openBigChest; } }
        public Sprite Coin { get { return coin; } }
        public Sprite Particle { get { return particle; } }
        public Sprite Map { get { return map; } }
        public Sprite Key { get { return key; } }

        public void LoadContent(ContentManager content)
        {
            // The null check turns repeated LoadContent calls into no-ops, so the sheet is loaded
            // and the sprites are built only on the first call.
            if (objectSheet == null)
            {
                objectSheet = content.Load<Texture2D>(@"Sprites\objects\objects");

                // Rectangles are x, y, width, height in sheet pixels: chests are 32x48 and big
                // chests 64x48, while coin, particle, map and key are 32x32 cells in columns 64 to
                // 127 of the top two rows.
                closedChest = new Sprite(objectSheet, new Rectangle(0, 80, 32, 48));
                openChest = new Sprite(objectSheet, new Rectangle(32, 80, 32, 48));
                closedBigChest = new Sprite(objectSheet, new Rectangle(128, 0, 64, 48));
                openBigChest = new Sprite(objectSheet, new Rectangle(192, 0, 64, 48));
                coin = new Sprite(objectSheet, new Rectangle(64, 0, 32, 32));
                particle = new Sprite(objectSheet, new Rectangle(64, 32, 32, 32));
                map = new Sprite(objectSheet, new Rectangle(96, 0, 32, 32));
                key = new Sprite(objectSheet, new Rectangle(96, 32, 32, 32));
            }
        }
    }
}
