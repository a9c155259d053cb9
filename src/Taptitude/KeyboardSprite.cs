/*
 * Provides an on-screen keyboard that lays out rows of key sprites inside a sized area centred on
 * its own position and gathers the typed text in a TextEditor. Each of four layouts is built by a
 * BuildKeyboardMode method: it removes the previous keys from Children, fills _keys row by row,
 * adds the new keys back and calls UpdateSize. Some keys switch between these builders. Callers
 * pass touch points to TryHitKey, which locates a key with FindKey and runs its action against
 * this keyboard. They also call Update each frame, so edits made through the TextEditor raise
 * OnKeyPressed too.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Util;
using MiveNix.Screens;
using Microsoft.Xna.Framework.Input;
using Taptitude.Layout;

namespace Taptitude
{
    public class KeyboardSprite : Sprite
    {
        /// <summary>
        /// Raised by any "ok" key in every layout, before the OnKeyPressed that TryHitKey raises
        /// for the same hit.
        /// </summary>
        public Action OnCompleted { get; set; }
        /// <summary>
        /// Raised after every key hit in TryHitKey, including layout switches and "ok" that leave
        /// Result unchanged, and by Update only when the editor changed Result.
        /// </summary>
        public Action OnKeyPressed { get; set; }

        //These rows will be displayed
        private string _row1simple = "qwertyuiop";
        /// <summary>
        /// The digit and symbol rows below keep these lengths of 10, 9 and 7, so every layout fills
        /// its first three rows with the same number of character keys.
        /// </summary>
        private string _row2simple = "asdfghjkl";
        private string _row3simple = "zxcvbnm";
        private string _row4simple = "#, .";

        //When shift is down
        private string _row1caps = "QWERTYUIOP";
        private string _row2caps = "ASDFGHJKL";
        private string _row3caps = "ZXCVBNM";

        //When numbers
        private string _row1nums = "1234567890";
        private string _row2nums = "!@#$%^&*?";
        private string _row3nums = ";()[]:-";

        private readonly Screen _screen;

        private float _width;
        private float _height;

        private SpriteFont _font;
        private Frame _arrowFrame;

        /// <summary>
        /// Rows from top to bottom, each holding keys from left to right; FindKey and UpdateSize
        /// both rely on this order.
        /// </summary>
        private List<List<KeySprite>> _keys = new List<List<KeySprite>>();

        private TextEditor _editor;

        public KeyboardSprite(Screen screen)
        {
            HitTestSkipChildren = true;
            _screen = screen;

            // The font and arrow frame are loaded once here and shared by the icons of every key
            // in every layout.
            _font = _screen.Content.Load<SpriteFont>("Fonts\\TaptitudeZoomUI");
            _arrowFrame = new Frame(_screen.Content.Load<Texture2D>("Icons\\quit"));

            // These must be set before BuildKeyboardMode1 runs, because its UpdateSize divides
            // them to get the key cell size; with zero, every key would be placed at zero size.
            _width = 480;
            _height = 400;
            _editor = new TextEditor(ServiceCache<IInputManager>.Get(screen.ScreenManager.Game));
            // Starting from an empty string keeps the backspace keys' Length check and the
            // appending keys from ever working on a null Result.
            _editor.Result = string.Empty;
            BuildKeyboardMode1();
        }

        /// <summary>
        /// Drives the TextEditor for one frame with a fresh GameEngineTime and raises OnKeyPressed
        /// only if that frame changed the text.
        /// </summary>
        public void Update()
        {
            // Result is captured before the editor update, so the string comparison below detects
            // any edit the editor made during this frame.
            var oldVal = Result;
            _editor.Update(new GameEngineTime());

            if (Result != oldVal)
            {
                if (OnKeyPressed != null)
                    OnKeyPressed();
            }
        }

        /// <summary>
        /// Returns false and does nothing when the point lies on no key. Otherwise it runs the
        /// key's action with this keyboard as argument, so every "ks" inside a KeyAction lambda is
        /// the keyboard and not the key.
        /// </summary>
        public bool TryHitKey(Vector2 point)
        {
            bool hit = false;
            KeySprite sprite = FindKey(point);
            if (sprite != null)
            {
                // A layout-switch action rebuilds _keys here. That is safe because FindKey has
                // already returned, and the hit key is simply dropped from Children.
                if (sprite.KeyAction != null)
                    sprite.KeyAction(this);

                if (OnKeyPressed != null)
                    OnKeyPressed();

                hit = true;
            }
            return hit;
        }

        /// <summary>
        /// Scans rows top to bottom and keys left to right, returning the first key whose rectangle
        /// contains the point, or null when none does.
        /// </summary>
        public KeySprite FindKey(Vector2 point)
        {
            KeySprite sprite = null;


            foreach (var row in _keys)
            {
                foreach (var key in row)
                {
                    // Keys are compared in root coordinates, so the point passed in must use the
                    // same space as GetRootPosition.
                    Vector2 pos = key.GetRootPosition();
                    // The rectangle is centred on the key's position. For example, a 48 by 100 key
                    // at root (100, 300) spans x 76 to 124 and y 250 to 350.
                    var rect = new BoundingRect(pos - new Vector2(key.Width / 2, key.Height / 2), pos + new Vector2(key.Width / 2, key.Height / 2));
                    if (BoundingRect.ContainsPoint(rect, point))
                    {
                        return key;
                    }
                }
            }

            return sprite;
        }

        /// <summary>
        /// Appends one key per character of chars, whose icon shows that character and whose action
        /// appends it to Result.
        /// </summary>
        private void AddSimpleKeys(List<KeySprite> row, string chars)
        {
            foreach (char c in chars)
            {
                // Each iteration's closure captures its own string, so pressing the key for 'q'
                // appends "q" and not the last character of the row.
                string letter = c.ToString();
                row.Add(new KeySprite(_screen)
                {
                    Icon = new TextSprite(_font)
                    {
                        Text = c.ToString(),
                        Color = Color.White,
                    },
                    KeyAction = (ks) =>
                    {
                        ks.Result += letter;
                    }
                });
            }
        }

        /// <summary>
        /// Builds the lowercase layout. The rotated arrow key switches to the capitals layout, "#"
        /// switches to the digits layout, and the unrotated arrow deletes the last character.
        /// </summary>
        private void BuildKeyboardMode1()
        {
            // The old keys are removed while _keys still lists them. Replacing the list first
            // would leave the previous layout's keys attached as children.
            RunKeyboardAction(ks=>Children.Remove(ks));
            _keys = new List<List<KeySprite>>();

            var row1 = new List<KeySprite>();
            AddSimpleKeys(row1, _row1simple);
            _keys.Add(row1);

            var row2 = new List<KeySprite>();
            AddSimpleKeys(row2, _row2simple);
            _keys.Add(row2);

            var row3 = new List<KeySprite>();
            // Shift key: the same frame as backspace, turned by 90 degrees.
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame)
                        {
                            Rotation = MathUtil.ToRadians(90)
                        },
                KeyAction = ks => BuildKeyboardMode2(),
                WidthMultiplier = 1.5f
            });
            AddSimpleKeys(row3, _row3simple);
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame),
                KeyAction = ks =>
                {
                    // On an empty Result this does nothing; otherwise it drops the last character,
                    // so "abc" becomes "ab".
                    if (ks.Result.Length > 0)
                        ks.Result = ks.Result.Substring(0, ks.Result.Length - 1);
                },
                WidthMultiplier = 1.5f
            });
            _keys.Add(row3);

            var row4 = new List<KeySprite>();
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "#",
                    Color = Color.White,
                },
                KeyAction = ks => BuildKeyboardMode3(),
                WidthMultiplier = 1.5f
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ",",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += ","
            });
            // With a multiplier of 5, the space key occupies half of a ten-cell row.
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "space",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += " ",
                WidthMultiplier = 5
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ".",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += "."
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "ok",
                    Color = Color.White,
                },
                KeyAction = ks =>
                {
                    // Completion is left to the subscriber; the keyboard keeps its Result and
                    // layout.
                    if (OnCompleted != null)
                        OnCompleted();
                },
                WidthMultiplier = 1.5f
            });

            _keys.Add(row4);

            // Keys are attached first and then positioned, so UpdateSize places the keys that are
            // now children.
            RunKeyboardAction(ks=>Children.Add(ks));
            UpdateSize();
        }

        /// <summary>
        /// Builds the capitals layout, which matches BuildKeyboardMode1 except that its letters are
        /// upper case and its rotated arrow key returns to the lowercase layout.
        /// </summary>
        private void BuildKeyboardMode2()
        {
            RunKeyboardAction(ks => Children.Remove(ks));
            _keys = new List<List<KeySprite>>();

            var row1 = new List<KeySprite>();
            AddSimpleKeys(row1, _row1caps);
            _keys.Add(row1);

            var row2 = new List<KeySprite>();
            AddSimpleKeys(row2, _row2caps);
            _keys.Add(row2);

            var row3 = new List<KeySprite>();
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame)
                        {
                            Rotation = MathUtil.ToRadians(90)
                        },
                KeyAction = ks => BuildKeyboardMode1(),
                WidthMultiplier = 1.5f
            });
            AddSimpleKeys(row3, _row3caps);
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame),
                KeyAction = ks =>
                {
                    if (ks.Result.Length > 0)
                        ks.Result = ks.Result.Substring(0, ks.Result.Length - 1);
                },
                WidthMultiplier = 1.5f
            });
            _keys.Add(row3);

            var row4 = new List<KeySprite>();
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "#",
                    Color = Color.White,
                },
                KeyAction = ks => BuildKeyboardMode3(),
                WidthMultiplier = 1.5f
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ",",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += ","
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "space",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += " ",
                WidthMultiplier = 5
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ".",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += "."
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "ok",
                    Color = Color.White,
                },
                KeyAction = ks =>
                {
                    if (OnCompleted != null)
                        OnCompleted();
                },
                WidthMultiplier = 1.5f
            });

            _keys.Add(row4);

            RunKeyboardAction(ks => Children.Add(ks));
            UpdateSize();
        }

        /// <summary>
        /// Builds the first digits-and-symbols layout. The rotated arrow key moves on to the second
        /// symbol layout, and "ab" replaces "#" to return to the lowercase layout.
        /// </summary>
        private void BuildKeyboardMode3()
        {
            RunKeyboardAction(ks => Children.Remove(ks));
            _keys = new List<List<KeySprite>>();

            var row1 = new List<KeySprite>();
            AddSimpleKeys(row1, _row1nums);
            _keys.Add(row1);

            var row2 = new List<KeySprite>();
            AddSimpleKeys(row2, _row2nums);
            _keys.Add(row2);

            var row3 = new List<KeySprite>();
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame)
                        {
                            Rotation = MathUtil.ToRadians(90)
                        },
                KeyAction = ks => BuildKeyboardMode4(),
                WidthMultiplier = 1.5f
            });
            AddSimpleKeys(row3, _row3nums);
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame),
                KeyAction = ks =>
                {
                    if (ks.Result.Length > 0)
                        ks.Result = ks.Result.Substring(0, ks.Result.Length - 1);
                },
                WidthMultiplier = 1.5f
            });
            _keys.Add(row3);

            var row4 = new List<KeySprite>();
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "ab",
                    Color = Color.White,
                },
                KeyAction = ks => BuildKeyboardMode1(),
                WidthMultiplier = 1.5f
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ",",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += ","
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "space",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += " ",
                WidthMultiplier = 5
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ".",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += "."
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "ok",
                    Color = Color.White,
                },
                KeyAction = ks =>
                {
                    if (OnCompleted != null)
                        OnCompleted();
                },
                WidthMultiplier = 1.5f
            });

            _keys.Add(row4);

            RunKeyboardAction(ks => Children.Add(ks));
            UpdateSize();
        }

        /// <summary>
        /// Builds the second symbol layout from inline strings. The rotated arrow key returns to
        /// the first symbols layout, and "ab" returns to the lowercase layout.
        /// </summary>
        private void BuildKeyboardMode4()
        {
            RunKeyboardAction(ks => Children.Remove(ks));
            _keys = new List<List<KeySprite>>();

            var row1 = new List<KeySprite>();
            AddSimpleKeys(row1, "1234567890");
            _keys.Add(row1);

            var row2 = new List<KeySprite>();
            // The verbatim characters here are a double quote, apostrophe, bar, slash, backslash,
            // angle brackets, underscore and plus, nine keys in all.
            AddSimpleKeys(row2, "\"'|/\\<>_+");
            _keys.Add(row2);

            var row3 = new List<KeySprite>();
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame)
                {
                    Rotation = MathUtil.ToRadians(90)
                },
                KeyAction = ks => BuildKeyboardMode3(),
                WidthMultiplier = 1.5f
            });
            AddSimpleKeys(row3, "=()[]{}");
            row3.Add(new KeySprite(_screen)
            {
                Icon = new FrameSprite(_arrowFrame),
                KeyAction = ks =>
                {
                    if (ks.Result.Length > 0)
                        ks.Result = ks.Result.Substring(0, ks.Result.Length - 1);
                },
                WidthMultiplier = 1.5f
            });
            _keys.Add(row3);

            var row4 = new List<KeySprite>();
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "ab",
                    Color = Color.White,
                },
                KeyAction = ks => BuildKeyboardMode1(),
                WidthMultiplier = 1.5f
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ",",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += ","
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "space",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += " ",
                WidthMultiplier = 5
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = ".",
                    Color = Color.White,
                },
                KeyAction = ks => ks.Result += "."
            });
            row4.Add(new KeySprite(_screen)
            {
                Icon = new TextSprite(_font)
                {
                    Text = "ok",
                    Color = Color.White,
                },
                KeyAction = ks =>
                {
                    if (OnCompleted != null)
                        OnCompleted();
                },
                WidthMultiplier = 1.5f
            });

            _keys.Add(row4);

            RunKeyboardAction(ks => Children.Add(ks));
            UpdateSize();
        }

        /// <summary>
        /// Applies action to every key in the current _keys, row by row; the builders use it to
        /// detach and attach the whole layout.
        /// </summary>
        public void RunKeyboardAction(Action<KeySprite> action)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                for (int j = 0; j < _keys[i].Count; j++)
                {
                    action(_keys[i][j]);
                }
            }
        }

        /// <summary>
        /// Divides the area into a grid ten cells wide and four rows tall, centres each row by the
        /// sum of its width multipliers and positions each key relative to the keyboard's centre.
        /// </summary>
        protected void UpdateSize()
        {
            // With the default 480 by 400 size, a cell is 48 wide and 100 tall.
            float baseWidth = Width/10.0f;
            float baseHeight = Height/4.0f;

            for (int i = 0; i < _keys.Count; i++)
            {
                float currentWidth = 0;
                for (int j = 0; j < _keys[i].Count; j++)
                {
                    var key = _keys[i][j];

                    // Icons scale with the keyboard size; see AdjustedKeyScale.
                    key.Icon.Scale = AdjustedKeyScale;

                    // Half of the unused cells pad the left side. For example, a row whose
                    // multipliers sum to 9 with a cell width of 48 starts 48*(10-9)/2 = 24 units
                    // in.
                    float offset = (baseWidth*(10 - GetTotalWidth(_keys[i])))/2.0f;

                    key.BaseWidth = baseWidth;
                    key.BaseHeight = baseHeight;

                    // Half the key's width is added before placing it and half after, so each
                    // key's centre lies half a key from the previous key's right edge.
                    currentWidth += key.Width / 2.0f;
                    // Adding and then subtracting Position cancels out, leaving (offset - Width/2,
                    // -Height/2): the keyboard's top-left corner relative to its centre, moved
                    // right by the row padding.
                    var pos = new Vector2(offset + Position.X - Width / 2.0f, Position.Y - Height / 2.0f) - Position;
                    // When a key's Height equals the cell height, row i is centred (2i+1)
                    // half-rows below the top. With height 400, row 0 sits at y -150 and row 3 at
                    // -200 + 7*50 = 150.
                    key.Position = new Vector2(pos.X + currentWidth, pos.Y + (1 + 2 * i) * (key.Height/2.0f));
                    currentWidth += key.Width / 2.0f;

                }
            }
        }

        /// <summary>
        /// Adds up the row's WidthMultiplier values, giving the row's width in cells.
        /// </summary>
        private float GetTotalWidth(List<KeySprite> keyRow)
        {
            float width = 0;
            for (int i = 0; i < keyRow.Count; i++)
            {
                width += keyRow[i].WidthMultiplier;
            }

            return width;
        }

        /// <summary>
        /// The icon scale is the keyboard size relative to 480 by 300, so the default 480 by 400
        /// gives (1, 1.333...).
        /// </summary>
        public Vector2 AdjustedKeyScale
        {
            get { return new Vector2(Width/480, Height/300); }
        }

        /// <summary>
        /// Setting a width lays the keys out again at once; the backing field alone is set in the
        /// constructor, before any keys exist.
        /// </summary>
        public float Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                UpdateSize();
            }
        }

        public float Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                UpdateSize();
            }
        }

        /// <summary>
        /// This hides the base property, so a relayout happens only when Position is set through a
        /// KeyboardSprite reference; setting it through a Sprite reference moves the keyboard
        /// without recomputing key positions.
        /// </summary>
        public new Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                UpdateSize();
            }
        }
 

        /// <summary>
        /// Passes straight through to the TextEditor, so text typed by key hits and text edited by
        /// the editor in Update share one value.
        /// </summary>
        public string Result
        {
            get
            {
                return _editor.Result; 
            }
            set
            {
                _editor.Result = value;
            }
        }
    }
}
