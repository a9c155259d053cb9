/*
 * Models one Elematch bubble as a circle sprite whose fill, outline and child sprites follow three
 * settable states: its type, whether it is elemental and whether it glows. Each setter stores its
 * value and then calls UpdateSprite, which rebuilds the glow square and element icon from the
 * current state. The constructor must create the circle first, because every setter writes to it.
 * Explode hands the circle to a clock-driven burst effect.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using MiveNix.Animation;

using Taptitude.Sprites;

using FrameSprite = MiveNix.Graphics.FrameSprite;
using Frame = MiveNix.Graphics.Frame;

namespace Taptitude.Screens.Games.Elematch
{
    class Bubble
    {
        public Vector2 GoalPosition;

        public TaptitudeCircleSprite Sprite;
        TaptitudeRectangleSprite rectSprite;

        FrameSprite elementSprite;

        private bool elemental;
        /// <summary>
        /// Setting this re-runs UpdateSprite. When true, the circle is filled black with an element
        /// icon drawn over it. When false, the fill returns to Color.
        /// </summary>
        public bool Elemental { 
            get { return elemental; }
            set { elemental = value; UpdateSprite(); }
        }

        private bool glowing;

        /// <summary>
        /// Glowing swaps the circle's outline for a square outline and switches the element icon to
        /// its glowing texture.
        /// </summary>
        public bool Glowing
        {
            get { return glowing; }
            set { glowing = value; UpdateSprite(); }
        }

        ContentManager content;

        /// <summary>
        /// This is the colour of the current type, copied by the Type setter. UpdateSprite uses it
        /// to restore the fill when the bubble is not elemental and to tint the cyan glowing icon.
        /// Explode uses it as the outline.
        /// </summary>
        public Color Color;

        /// <summary>
        /// The square is only added when none exists and only removed when one does, so repeated
        /// calls with the same Glowing value leave at most one square.
        /// </summary>
        void UpdateSprite()
        {
            if (Glowing)
            {
                if (rectSprite == null)
                {
                    rectSprite = new TaptitudeRectangleSprite(content)
                    {
                        StrokeColor = Color.Black,
                        Color = Color.Transparent,
                        Height = 60,
                        Width = 60,
                        StrokeThickness = 4,
                    };
                    Sprite.Children.Add(rectSprite);
                    // While glowing, the square replaces the circle's outline. The else branch
                    // restores the black outline when the square is removed.
                    Sprite.StrokeColor = Color.Transparent;
                }
            }
            else
            {
                if (rectSprite != null)
                {
                    rectSprite.Parent.Children.Remove(rectSprite);
                    rectSprite = null;
                    Sprite.StrokeColor = Color.Black;
                }
            }
            // The old element icon is discarded and reloaded, because its texture depends on both
            // the type and the glowing state.
            if ((elementSprite != null) && (elementSprite.Parent != null))
            {
                elementSprite.Parent.Children.Remove(elementSprite);
                elementSprite = null;
            }

            if (Elemental)
            {
                if (elementSprite != null)
                {
                    elementSprite.Color = Color.White;
                }

                // Each of the eight colour types has a plain texture and a glowing one, and Energy
                // has a single texture. Any other type matches no case and gets no new icon.
                switch (Type)
                {
                    case BubbleType.Black:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\stone" : "Images\\Craftitude\\darkness")));
                        break;

                    case BubbleType.Blue:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\steam" : "Images\\Craftitude\\water")));
                        break;

                    case BubbleType.Cyan:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\paper" : "Images\\Craftitude\\air")));
                        // Only the cyan glowing icon is recoloured, using the bubble's own colour.
                        // Other icons are not recoloured here.
                        if (glowing)
                        {
                            elementSprite.Color = Color;
                        }
                        break;

                    case BubbleType.Green:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\wood" : "Images\\Craftitude\\nature")));
                        break;

                    case BubbleType.Magenta:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\cloth" : "Images\\Craftitude\\spirit")));
                        break;

                    case BubbleType.Red:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\brick" : "Images\\Craftitude\\fire")));
                        break;

                    case BubbleType.White:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\wool" : "Images\\Craftitude\\light")));
                        break;

                    case BubbleType.Yellow:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>(glowing ? "Images\\Craftitude\\sand" : "Images\\Craftitude\\earth")));
                        break;

                    case BubbleType.Energy:
                        elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\electron")));
                        break;
                }

                if (elementSprite != null)
                {
                    // Energy icons are drawn at twice the scale of the others: 1.875 against
                    // 0.9375.
                    if (Type == BubbleType.Energy)
                    {
                        elementSprite.Scale = new Vector2(1.875f, 1.875f);
                    }
                    else
                    {
                        elementSprite.Scale = new Vector2(0.9375f, 0.9375f);
                    }
                    Sprite.Children.Add(elementSprite);
                    // A black fill sits behind the icon in place of the type colour.
                    Sprite.Color = Color.Black;
                }
            }
            else
            {
                Sprite.Color = Color;
            }
        }

        /// <summary>
        /// Only the eight colour types and Energy have a fill colour. Any other type, such as Brick
        /// or Dragon, gets Transparent.
        /// </summary>
        public static Color GetColor(BubbleType type)
        {
            switch (type)
            {
                case BubbleType.Black: return new Color(66, 66, 66);
                case BubbleType.Blue: return new Color(31, 31, 225);
                case BubbleType.Cyan: return new Color(44, 193, 193);
                case BubbleType.Green: return new Color(0, 99, 0);
                case BubbleType.Magenta: return new Color(206, 18, 206);
                case BubbleType.Red: return new Color(193, 0, 0);
                case BubbleType.White: return new Color(249, 249, 135);
                case BubbleType.Yellow: return new Color(194, 125, 0);
                case BubbleType.Energy: return Color.White;

                default: return Color.Transparent;
            }
        }

        BubbleType type;
        public BubbleType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;

                Sprite.Color = GetColor(type);

                // A transparent fill also hides the outline. For example, Brick gives a circle
                // with no fill and no outline, so only its children are drawn.
                if (Sprite.Color == Color.Transparent)
                {
                    Sprite.StrokeColor = Sprite.Color;
                }
                else
                {
                    Sprite.StrokeColor = Color.Black;
                }

                // Color must be set before UpdateSprite runs below, because the non-elemental
                // branch fills the circle with it.
                Color = Sprite.Color;

                // Reassigning the current Elemental value forces UpdateSprite to run, so the icon
                // matches the new type.
                Elemental = elemental;
            }
        }
        /// <summary>
        /// GetColor and UpdateSprite handle only the first eight values and Energy. The material
        /// and creature values get a transparent fill and no element icon.
        /// </summary>
        public enum BubbleType
        {
            Red, Yellow, Blue, Green, Magenta, Cyan, Black, White,
            Brick, Clay, Cloth, Glass, Metal, Ore, Paper, Sand, Soil, Steam, Stone, Wood, Wool,
            Centaur, Dragon, Hydra, Leviathan, Minotaur,
            Energy
        }
        public Bubble(ContentManager content, BubbleType type)
        {
            this.content = content;
            // The circle must exist before Type is set, because the Type setter and UpdateSprite
            // write to Sprite.
            Sprite = new TaptitudeCircleSprite(content)
            {
                StrokeColor = Color.Black,
                Color = Color.Transparent,
                Radius = 30,
                StrokeThickness = 4,
            };
            Type = type;
        }

        /// <summary>
        /// Fill and outline are swapped so the burst shows the type colour on black. Then the
        /// circle's own Explode effect runs on the given clock manager.
        /// </summary>
        public void Explode(ClockManager clockManager)
        {
            Sprite.Color = Color.Black;
            Sprite.StrokeColor = Color;
            Sprite.Explode(clockManager, 6, 1, 96);
        }
    }
}
