/*
 * Builds five coloured aura sprites once, all from one grayscale colour array. For each colour it
 * maps the three gray shades of the source to a light, a base and a dark shade of the target
 * colour. It passes that map and the graphics device to MobContentLoader.ScaleTexture to get a
 * texture, then wraps the texture in a three-frame animation. The loaded flag makes later calls do
 * nothing. The aura properties stay null until the first LoadContent call.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;

using MiveNix.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Objects
{
    public class FXContentLoader
    {
        /// <summary>
        /// Set before any loading starts, so even a call that fails partway is never retried.
        /// </summary>
        bool loaded = false;

        Sprite redAura;
        public Sprite RedAura
        {
            get { return redAura; }
        }

        Sprite blueAura;
        public Sprite BlueAura
        {
            get { return blueAura; }
        }

        Sprite greenAura;
        public Sprite GreenAura
        {
            get { return greenAura; }
        }

        Sprite yellowAura;
        public Sprite YellowAura
        {
            get { return yellowAura; }
        }

        Sprite purpleAura;
        public Sprite PurpleAura
        {
            get { return purpleAura; }
        }

        public void LoadContent(ContentManager content, GraphicsDevice graphics)
        {
            if (!loaded)
            {
                loaded = true;

                // All five auras come from this one asset. The path uses backslash separators.
                ColorArray colors = content.Load<ColorArray>("Sprites\\sfx\\auras");
                Texture2D shader;

                // A single dictionary is reused for every colour. It must be cleared before each
                // new set, because Dictionary.Add throws on the repeated gray keys.
                Dictionary<Color, Color> replacements = new Dictionary<Color, Color>();
                // The same list object is passed to every Sprite constructor. It holds three 48 by
                // 64 cells placed side by side at x = 0, 48 and 96, each with a 0.2 duration
                // value.
                List<Sprite.Frame> frames = new List<Sprite.Frame>();
                frames.Add(new Sprite.Frame(new Rectangle(0, 0, 48, 64), 0.2f));
                frames.Add(new Sprite.Frame(new Rectangle(48, 0, 48, 64), 0.2f));
                frames.Add(new Sprite.Frame(new Rectangle(96, 0, 48, 64), 0.2f));

                //Blue
                replacements.Clear();
                // The three source grays go from light (229) to dark (127) and are matched to the
                // light, base and dark shades of the target colour.
                replacements.Add(new Color(229, 229, 229), Color.LightBlue);
                replacements.Add(new Color(178, 178, 178), Color.Blue);
                replacements.Add(new Color(127, 127, 127), Color.DarkBlue);
                // The shader variable is simply reused. Each call's result is kept only through
                // the Sprite built from it on the next line.
                shader = MobContentLoader.ScaleTexture(graphics, colors, replacements);
                blueAura = new Sprite(shader, frames);

                //Yellow
                replacements.Clear();
                replacements.Add(new Color(229, 229, 229), Color.LightYellow);
                replacements.Add(new Color(178, 178, 178), Color.Yellow);
                replacements.Add(new Color(127, 127, 127), Color.Brown);
                shader = MobContentLoader.ScaleTexture(graphics, colors, replacements);
                yellowAura = new Sprite(shader, frames);

                //Green
                replacements.Clear();
                replacements.Add(new Color(229, 229, 229), Color.LightGreen);
                replacements.Add(new Color(178, 178, 178), Color.Green);
                replacements.Add(new Color(127, 127, 127), Color.DarkGreen);
                shader = MobContentLoader.ScaleTexture(graphics, colors, replacements);
                greenAura = new Sprite(shader, frames);

                //Red
                replacements.Clear();
                replacements.Add(new Color(229, 229, 229), Color.Pink);
                replacements.Add(new Color(178, 178, 178), Color.Red);
                replacements.Add(new Color(127, 127, 127), Color.DarkRed);
                shader = MobContentLoader.ScaleTexture(graphics, colors, replacements);
                redAura = new Sprite(shader, frames);

                //Purple
                replacements.Clear();
                replacements.Add(new Color(229, 229, 229), Color.Magenta);
                replacements.Add(new Color(178, 178, 178), Color.MediumPurple);
                replacements.Add(new Color(127, 127, 127), Color.Purple);
                shader = MobContentLoader.ScaleTexture(graphics, colors, replacements);
                purpleAura = new Sprite(shader, frames);
            }
        }
    }
}
