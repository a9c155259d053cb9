/*
 * Models one bubble in a puzzle game as a circle sprite whose fill and stroke colours follow its
 * type, with an optional element icon attached as a child sprite. Setting Type recomputes the
 * colours and then reapplies Elemental, which keeps the icon and the dark fill in step with the
 * type. The constructor stores the content manager and builds Sprite before assigning Type,
 * because both setters write to Sprite and the Elemental setter loads textures through content.
 * Explode swaps the fill and stroke colours, then starts the sprite's explosion effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Core;
using Taptitude.Sprites;
using Taptitude.Screens;
using MiveNix.Animation;

namespace Taptitude.Screens.Games.BubblePopple
{
    class Bubble
    {
        public TaptitudeCircleSprite Sprite;
        /// <summary>
        /// Count is not a playable colour: the Type setter sends it to its default branch, which
        /// makes the bubble transparent.
        /// </summary>
        public enum BubbleType { 
            Red=0, 
            Yellow=1, 
            Blue=2, 
            Green=3, 
            Magenta=4,
            Cyan=5,
            Black=6, 
            White=7,
            Count=8
        }
        /// <summary>
        /// Holds the current element icon, added to Sprite's children while Elemental is true.
        /// </summary>
        FrameSprite elementSprite;
        public bool Connected = false;
        bool elemental = false;
        ContentManager content;

        public bool Elemental
        {
            get { return elemental; }
            set 
            {
                // Removing the old icon first means repeated calls, such as the one made by the
                // Type setter, never stack more than one icon on the sprite.
                if (elementSprite != null && elementSprite.Parent != null)
                {
                    elementSprite.Parent.Children.Remove(elementSprite);
                    elementSprite = null;


                }
                elemental = value;
                if (elemental)
                {
                    // A type that matches no case, such as Count, leaves elementSprite null, so no
                    // icon is added even though elemental stays true.
                    switch (type)
                    {
                        case Bubble.BubbleType.Black:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\darkness")));
                            break;
                        case Bubble.BubbleType.Blue:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\water")));
                            break;
                        case Bubble.BubbleType.Cyan:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\air")));
                            break;
                        case Bubble.BubbleType.Green:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\nature")));
                            break;
                        case Bubble.BubbleType.Magenta:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\spirit")));
                            break;
                        case Bubble.BubbleType.Red:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\fire")));
                            break;
                        case Bubble.BubbleType.White:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\light")));
                            break;
                        case Bubble.BubbleType.Yellow:
                            elementSprite = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\Craftitude\\earth")));
                            break;
                    }
                    if (elementSprite != null)
                    {
                        // Shrinks the icon to 0.625 of its texture size.
                        elementSprite.Scale = new Vector2(10/16f,10/16f);
                        Sprite.Children.Add(elementSprite);
                        // With an icon present the fill turns black; the type colour stays in
                        // Color so it can be restored when Elemental is cleared.
                        Sprite.Color = Color.Black;
                    }
                }
                else
                {
                    // Restores the fill from Color, which the Type setter last computed.
                    Sprite.Color = Color;
                }
            }
        }
        /// <summary>
        /// The type's colour from the last Type assignment; Sprite.Color can differ from it while
        /// the bubble is elemental or exploding.
        /// </summary>
        public Color Color;
        BubbleType type;

        public BubbleType Type
        {
            get { return type; }
            set 
            {
                type = value;
                // Every branch below, including default, overwrites this starting value.
                Color realColor = Color.HotPink;
                switch (type)
                {
                    case BubbleType.Black:	
                        realColor = new Color(66,66,66);	
                        break;
                    case BubbleType.Blue:	
                        realColor = new Color(31,31,225);	
                        break;
                    case BubbleType.Cyan:	
                        realColor = new Color(44,193,193);	
                        break;
                    case BubbleType.Green:	
                        realColor = new Color(0, 99,0);	
                        break;
                    case BubbleType.Magenta:	
                        realColor = new Color(206,18,206);
                        break;
                    case BubbleType.Red:	
                        realColor = new Color(193,0,0);
                        break;
	                case BubbleType.White:
                        realColor = new Color(249, 249, 135);
 		                break;
	                case BubbleType.Yellow:	
                        realColor = new Color(194,125,0);	
                        break;
	                // Covers Count and any other value cast to BubbleType; a transparent fill and
	                // stroke make the bubble invisible.
	                default:		
                        realColor = Color.Transparent;	
                        break;
                }

                Sprite.Color = realColor;
                if (realColor == Color.Transparent)
                {
                    Sprite.StrokeColor = realColor;
                }
                else
                {
                    Sprite.StrokeColor = Color.Black;
                }
                Color = realColor;
                // Reapplying Elemental rebuilds the icon for the new type, so an elemental Red
                // bubble changed to Blue loses the fire icon, gains the water icon and keeps a
                // black fill.
                Elemental = elemental;
            }


        }

        public Bubble(ContentManager content, BubbleType type)
        {
            this.content = content;
            // Sprite has to exist before Type is assigned below, since the Type setter sets its
            // colours.
            Sprite = new TaptitudeCircleSprite(content)
            {
                StrokeColor = Color.Black,
                Color = Color.Black,
                Radius = 24f,
                StrokeThickness = 4f
            };
           
            this.Type = type;
        }

        public void Explode(ClockManager clockManager)
        {
            // Swaps the colours so the explosion shows the type colour as the stroke over a black
            // fill.
            Color realColor = Color;
            Sprite.Color = Color.Black;
            Sprite.StrokeColor = realColor;
            Sprite.Explode(clockManager, 6, 1f, 96f);
        }

       
    }
}
