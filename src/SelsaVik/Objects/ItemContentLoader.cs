/*
 * Loads the heal spell icon once, as a 32 by 32 sprite from the top-left of its texture. Later
 * calls skip loading, and SpellHeal is null until the first call.
 */
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Content;

namespace SelsaVik.Objects
{
    public class ItemContentLoader
    {
        bool loaded = false;

        Sprite spellHeal;

        public Sprite SpellHeal
        {
            get { return spellHeal; }
        }

        public void LoadContent(ContentManager content)
        {
            if (!loaded)
            {
                loaded = true;

                spellHeal = new Sprite(content.Load<Texture2D>("Sprites\\Upgrades\\SpellHeal"), new Rectangle(0, 0, 32, 32));
            }
        }
    }
    
}
