/*
 * Runs a timed 9x9 Sudoku round. LoadLevel builds a SudokuBoard from the difficulty chosen in
 * ResetUpgrades, then lays out 81 cell buttons, a row of nine digit buttons and a pencil and an
 * erase button. Pressing a cell goes through SelectCell. Each control handler routes its edit
 * through SetValue or through the pencil-mark list kept in each cell's Tag, and then calls
 * UpdateControls so that the enabled and toggled states match the selected cell. Scribble upgrades
 * fill pencil marks from the board's possible values via AutoScratch, and OnUpdate adds up solving
 * time until completion, which UpdateScore turns into a score from the time left under the
 * one-hour cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Layout;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Input;
using Taptitude.Descriptors;
using MiveNix.Animation;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// The selection state in _currentCell, _currentRow and _currentColumn is read by every
    /// handler, so any change to the selection must set all three together and then call
    /// UpdateControls.
    /// </summary>
    public class SudokuScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// UpdateScore multiplies by this value; LoadLevel raises it to 2 for MediumMode or 3 for
        /// HardMode, and otherwise it stays at 1.
        /// </summary>
        private int _scoreMultiplier = 1;

        private ToggleButton _currentCell;
        private ToggleButton _pencilButton;
        private GameButton _eraseButton;
        private StackPanel _boardUI;
        /// <summary>
        /// _cells and _board.Board share the same [i, j] indexing, and the first index picks the
        /// on-screen column because LoadLevel stacks vertical column panels side by side.
        /// </summary>
        private ToggleButton[,] _cells;
        private SudokuBoard _board;

        /// <summary>
        /// The value -1 marks that no cell is selected, and the handlers check for it before
        /// indexing the board.
        /// </summary>
        private int _currentRow = -1;
        private int _currentColumn = -1;
        /// <summary>
        /// Each board cell is 158 / 3, about 52.67 px, so nine cells span 474 px; _largeSize is
        /// used only as the divisor when scaling pencil-mark text.
        /// </summary>
        private float _largeSize = 158f;
        private float _smallSize = 158f / 3f;

        private List<ToggleButton> _digitButtons = new List<ToggleButton>();

        private TimeSpan _timeToSolve = TimeSpan.Zero;
        /// <summary>
        /// Once _timeToSolve passes this cap, UpdateScore clamps the score to zero.
        /// </summary>
        private TimeSpan _maxTime = TimeSpan.FromMinutes(60);

        private float _fontScale = 1.35f;

        private string _font = @"Fonts\Menu";

        public SudokuScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
        {
            BackgroundOpacityMultiplier = 0.5f;

            //enable upgrades
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Stretch;
            UpgradeHud.HorizontalAlignment = HorizontalAlignment.Right;
            UpgradeHud.Orientation = Orientation.Vertical;

            UpgradeInventoryService service = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            ResetUpgrades(service); //set default upgrades based on difficulties
        }

        /// <summary>
        /// Difficulty defaults to 35. MediumMode is checked before HardMode, so Medium's 45 wins if
        /// both are enabled. LoadLevel reads Difficulty only when it creates the board, so a later
        /// change does not alter the current puzzle.
        /// </summary>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            //hard-easy depends on difficulty
            Difficulty = 35;
            if (EnabledUpgrades.ContainsKey("MediumMode"))
            {
                Difficulty = 45;
            }
            else if (EnabledUpgrades.ContainsKey("HardMode"))
            {
                Difficulty = 50;
            }
        }

        /// <summary>
        /// For AutoScribble the empty-cell test comes before TryConsume, and &amp;&amp;
        /// short-circuits, so a charge is spent only on an empty selected cell. MegaScribble spends
        /// a charge whenever it is selected and then rewrites the marks of every empty cell on the
        /// board.
        /// </summary>
        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);

            //auto scribble
            if (upgrade.SerializeName == "AutoScribble" && _currentCell != null && _currentRow != -1 && _currentColumn != -1)
            {
                if (_board.Board[_currentRow, _currentColumn] == 0 && upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    AutoScratch(_currentRow, 1, _currentColumn, 1);
                }
            }
            else if (upgrade.SerializeName == "MegaScribble" && upgrade.TryConsume(LevelDescriptor.ID, 1))
            {
                AutoScratch(0, 9, 0, 9);
            }
        }

        /// <summary>
        /// ReasonText, which UpdateScore fills with the elapsed time, is moved to the score
        /// sprite's position.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            ReasonText.Position = ScoreSprite.Position;
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // After completion one particle spawns per update at a random point within 480x800;
            // before completion each frame's elapsed time is added to _timeToSolve.
            if (IsComplete)
            {
                AddParticle(BoardLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
            }
            else
            {
                _timeToSolve += (time.ElapsedGameTime);
            }
        }

        public int Difficulty { get; set; }

        public ScreenLayer BoardLayer { get; set; }
        public ScreenLayer BoardBackgroundLayer { get; set; }

        public override void LoadLevel()
        {
            base.LoadLevel();
            // The board must exist before the cell loop, because each cell's starting text reads
            // _board.Board.
            _board = new SudokuBoard(ClockManager, Difficulty);
            if (EnabledUpgrades.ContainsKey("MediumMode"))
            {
                _scoreMultiplier = 2;
            }
            else if (EnabledUpgrades.ContainsKey("HardMode"))
            {
                _scoreMultiplier = 3;
            }

            // BoardBackgroundLayer holds the three background textures and BoardLayer holds the
            // interactive layout.
            BoardLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            BoardBackgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            FrameSprite bgsprite = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Sudoku\SudokuBackgroundColor"), Vector2.Zero, SpriteEffects.None))
                { Position = new Vector2(0, 140) };
            BoardBackgroundLayer.SpriteManager.Root.Children.Add(bgsprite);

            FrameSprite bgsprite2 = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Sudoku\SudokuBackgroundSmallGrid"), Vector2.Zero, SpriteEffects.None))
                { Position = new Vector2(0, 140) };
            BoardBackgroundLayer.SpriteManager.Root.Children.Add(bgsprite2);

            // The textures are added in the order colour, small grid, large grid, all at (0, 140);
            // only the large grid is tinted with Theme.CircleColor.
            FrameSprite bgsprite3 = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Sudoku\SudokuBackgroundLargeGrid"), Vector2.Zero, SpriteEffects.None))
                { Position = new Vector2(0, 140), Color = Theme.CircleColor };
            BoardBackgroundLayer.SpriteManager.Root.Children.Add(bgsprite3);

            _cells = new ToggleButton[9, 9];

            // The margin places the first cell 3 px right of and 3 px below the background
            // textures' origin at (0, 140).
            _boardUI = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(03f, 143f, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };
            BoardLayer.LayoutManager.RootElement.Children.Add(_boardUI);

            // Each pass of i builds one vertical column, so i is the horizontal position and j the
            // vertical one, yet SelectCell receives i as the row.
            for (int i = 0; i < 9; i++)
            {
                StackPanel column = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                };
                _boardUI.Children.Add(column);
                for (int j = 0; j < 9; j++)
                {
                    // Tag holds the cell's pencil marks as zero-based digit indices, 0 for digit 1
                    // up to 8 for digit 9, and starts empty.
                    var cell = new ToggleButton(this, BoardLayer, Color.Transparent, Theme.SecondaryCircleColor)
                    {
                        Width = _smallSize,
                        Height = _smallSize,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Tag = new List<int>()
                    };
                    _cells[i, j] = cell;
                    // A C# for-loop variable is shared across iterations, so the handler captures
                    // copies; capturing i or j directly would make every handler see 9.
                    int i1 = i;
                    int j1 = j;
                    cell.Pressed += (s, e) =>
                    {
                        if (!IsComplete && !IsPaused)
                        {
                            SelectCell(cell, i1, j1);
                        }
                    };

                    column.Children.Add(_cells[i, j]);

                    // Empty cells still get a TextBlock showing "0", hidden by the transparent
                    // colour, while given digits are white; SetValue later replaces this
                    // TextBlock.
                    Color textColor = Color.Transparent;
                    if (_board.Board[i, j] != 0)
                    {
                        textColor = Color.White;
                    }

                    var txt = new TextBlock(ScreenManager.Game.Content.Load<SpriteFont>(_font))
                    {
                        Text = _board.Board[i, j].ToString(),
                        Color = textColor,
                        Scale = new Vector2(_fontScale),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    _cells[i, j].Border.Children.Add(txt);
                }
            }

            
            // controlGrid stacks two rows at the bottom centre: the nine digits, then pencil and
            // erase.
            var controlGrid = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            BoardLayer.LayoutManager.RootElement.Children.Add(controlGrid);

            {
                StackPanel colOne = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                };
                controlGrid.Children.Add(colOne);
                {
                    float controlWidth = 160f / 3f;
                    float controlHeight = 85f;

                    
                    
                    // Digit buttons start disabled until UpdateControls enables them, and a
                    // button's position in _digitButtons equals its digit minus one.
                    for (int i = 0; i < 9; i++)
                    {
                        var digit = new ToggleButton(this, BoardLayer)
                        {
                            Width = controlWidth,
                            Height = controlHeight,
                            IsEnabled = false,
                            SuperText = @"<Text Align=""Center"" Font=""" + _font + @""" Color=""White"" Scale=""1"">" + (i + 1).ToString() + "</Text>"
                        };
                        digit.Pressed += (s, e) =>
                        {
                            if (!IsComplete && !IsPaused)
                            {
                                // _pencilButton.IsEnabled also serves as the check that the
                                // selected cell is not a given, because UpdateControls enables it
                                // only where StartBoard holds 0.
                                if (_currentCell != null && _pencilButton.IsEnabled)
                                {
                                    int index = _digitButtons.IndexOf(digit);
                                    // In pencil mode a digit toggles its index in the mark list,
                                    // so pressing 5 twice adds and then removes index 4.
                                    // SetValue(0, false) clears the board value without touching
                                    // the visuals, and SetScratchValue then redraws the cell as
                                    // the mark grid.
                                    if (_pencilButton.IsToggled)
                                    {
                                        List<int> list = _currentCell.Tag as List<int>;
                                        if (!list.Contains(index))
                                        {
                                            list.Add(index);
                                        }
                                        else
                                        {
                                            list.Remove(index);
                                        }

                                        SetValue(0, false);
                                        SetScratchValue();
                                    }
                                    else
                                    {
                                        // Entering a real value discards the cell's marks and
                                        // writes index + 1 with fresh text, which can end the
                                        // round through SetValue's solved check.
                                        _currentCell.Tag = new List<int>();
                                        SetValue(index + 1, true);
                                    }
                                }

                                // Runs even when nothing was edited, so the digit toggles follow
                                // the current mark list or board value.
                                UpdateControls();
                            }
                        };
                        colOne.Children.Add(digit);
                        _digitButtons.Add(digit);
                    }

                    StackPanel controlGridTwo = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Stretch
                    };
                    controlGrid.Children.Add(controlGridTwo);
                    _pencilButton = new ToggleButton(this, BoardLayer)
                    {
                        Width = controlWidth,
                        Height = controlHeight,
                        IsEnabled = false,
                        SuperText = @"<Text Align=""Center"" Font=""" + _font + @""" Color=""White"" Scale=""1"">" +
                                    "<Image Source=\"Icons\\pencil\" Scale=\".75\" />" + "</Text>"
                    };
                    // A new list is made, and the value cleared, only when the cell has no Tag;
                    // UpdateControls then sets the digit toggles for the mode given by the pencil
                    // button's own toggle state.
                    _pencilButton.Pressed += (s, e) =>
                    {
                        if (!IsComplete && !IsPaused && _currentCell != null)
                        {
                            if (_currentCell.Tag == null)
                            {
                                _currentCell.Tag = new List<int>();
                                SetValue(0, false);
                            }

                            UpdateControls();
                        }
                    };
                    controlGridTwo.Children.Add(_pencilButton);

                    _eraseButton = new GameButton(this, BoardLayer)
                    {
                        Width = controlWidth,
                        Height = controlHeight,
                        IsEnabled = false,
                        SuperText = @"<Text Align=""Center"" Font=""" + _font + @""" Color=""White"" Scale=""1"">" +
                                    "<Image Source=\"Icons\\erase\" Scale=\".75\" />" + "</Text>"
                    };
                    _eraseButton.Pressed += (s, e) =>
                    {
                        // Erase clears both the marks and the value; with updateCellText true the
                        // cell is redrawn as a transparent "0".
                        if (!IsComplete && !IsPaused && _currentCell != null && _pencilButton.IsEnabled)
                        {
                            _currentCell.Tag = new List<int>();
                            SetValue(0, true);
                            UpdateControls();
                        }
                    };
                    controlGridTwo.Children.Add(_eraseButton);
                }
            }
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            //score is disabled because the actual score is calculated via timing
            IsScoreEnabled = false;
        }

        /// <summary>
        /// Builds a 3x3 panel of small digits from mark indices through GetScratchArray. Text scale
        /// is (52.67 × 1.35) / 158 = 0.45, a third of the full cell scale. As on the board, the
        /// outer i is the screen column, so index 1 maps to grid[0, 1] and shows in the left
        /// column, middle slot. Empty slots hold 0 and are drawn transparent.
        /// </summary>
        private StackPanel Get3x3Grid(IEnumerable<int> available)
        {
            int[,] grid = GetScratchArray(available);

            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            for (int i = 0; i < 3; i++)
            {
                StackPanel column = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                panel.Children.Add(column);
                for (int j = 0; j < 3; j++)
                {
                    string text = grid[i, j].ToString();
                    Color textColor = Color.Transparent;
                    if (grid[i, j] != 0)
                    {
                        textColor = Theme.CircleColor;
                    }

                    Element content = new Element()
                    {
                        Width = _smallSize / 3,
                        Height = _smallSize / 3,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    TextBlock tb = new TextBlock(ScreenManager.Game.Content.Load<SpriteFont>(_font))
                    {
                        Scale = new Vector2((_smallSize * _fontScale) / _largeSize),
                        Text = text,
                        Color = textColor,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    content.Children.Add(tb);

                    column.Children.Add(content);
                }
            }

            return panel;
        }

        /// <summary>
        /// Pressing the selected cell again clears the selection; otherwise the previous button is
        /// untoggled before the new cell and its coordinates are recorded.
        /// </summary>
        private void SelectCell(ToggleButton cell, int row, int column)
        {
            if (!IsComplete && !IsPaused)
            {
                if (_currentCell == cell)
                {
                    _currentCell = null;
                    _currentRow = -1;
                    _currentColumn = -1;
                }
                else
                {
                    if (_currentCell != null)
                    {
                        _currentCell.IsToggled = false;
                    }

                    _currentCell = cell;
                    _currentRow = row;
                    _currentColumn = column;
                }

                UpdateControls();
            }
        }

        /// <summary>
        /// Replaces whatever text or mark grid the selected cell shows with a grid built from its
        /// current Tag list.
        /// </summary>
        private void SetScratchValue()
        {
            if (_currentCell != null)
            {
                _currentCell.Border.Children.Clear();
                _currentCell.Border.Children.Add(Get3x3Grid(_currentCell.Tag as List<int>));
            }
        }

        /// <summary>
        /// A value of 0 means empty. With updateCellText false the board changes but the cell's
        /// visuals are left to the caller.
        /// </summary>
        private void SetValue(int value, bool updateCellText)
        {
            if (!IsComplete && !IsPaused && _currentCell != null)
            {
                if (_currentRow != -1 && _currentColumn != -1)
                {
                    // Validity is checked before SetCell, so it judges the value against the board
                    // as it stood before the write; only the PuzzleBuddy blink uses it.
                    bool isCorrect = _board.IsValidCell(_currentRow, _currentColumn, value);
                    _board.SetCell(_currentRow, _currentColumn, value);

                    if (updateCellText)
                    {
                        //Text control
                        var txt = new TextBlock(ScreenManager.Game.Content.Load<SpriteFont>(_font))
                        {
                            Text = _board.Board[_currentRow, _currentColumn].ToString(),
                            Scale = new Vector2(_fontScale),
                            Color = Theme.CircleColor,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center
                        };

                        Color textColor = Color.Transparent;
                        if (_board.Board[_currentRow, _currentColumn] != 0)
                        {
                            // With PuzzleBuddy a wrong nonzero value starts red, and a timer with
                            // a 0.1 s duration and RepeatCount 7 swaps the colour between red and
                            // CircleColor on each loop.
                            if (EnabledUpgrades.ContainsKey("PuzzleBuddy") && !isCorrect)
                            {
                                //blink red (transient)
                                textColor = Color.Red;
                                Timer t = new Timer(ClockManager)
                                {
                                    BeginOffset = 0,
                                    Duration = .1,
                                    RepeatCount = 7
                                };
                                t.Looped += (s, e) =>
                                {
                                    if (txt != null)
                                    {
                                        txt.Color = txt.Color == Color.Red ? Theme.CircleColor : Color.Red;
                                    }
                                };
                                t.Start();
                            }
                            else
                            {
                                textColor = Theme.CircleColor;
                            }
                        }
                        // A value of 0 keeps the transparent colour, so an erased cell shows
                        // nothing.
                        txt.Color = textColor;

                        _currentCell.Border.Children.Clear();
                        _currentCell.Border.Children.Add(txt);
                    }
                    // The solved check runs after every write, including the 0 written by pencil
                    // mode and erase.
                    if (_board.IsSolved())
                    {
                        OnLevelComplete();
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the controls with the selection. With no selection every digit is untoggled and
        /// disabled. In pencil mode each digit's toggle shows whether its index is in the mark
        /// list; otherwise only the digit equal to the cell's value is toggled, and on a given cell
        /// none are, since enable is false there.
        /// </summary>
        private void UpdateControls()
        {
            //Update controls
            if (!IsComplete && !IsPaused)
            {
                bool enable = false;
                if (_currentCell != null && _currentRow != -1 && _currentColumn != -1)
                {
                    // A cell is editable only if the starting board holds 0 there; given digits
                    // leave pencil, erase and digits disabled.
                    enable = _board.StartBoard[_currentRow, _currentColumn] == 0;
                }
                
                _pencilButton.IsEnabled = enable;
                _eraseButton.IsEnabled = enable;

                int i = 0;
                foreach (var digit in _digitButtons)
                {
                    if (_currentCell == null || _currentColumn == -1 || _currentRow == -1)
                    {
                        digit.IsToggled = false;
                        digit.IsEnabled = false;
                    }
                    else
                    {
                        if (_pencilButton.IsToggled)
                        {
                            List<int> list = _currentCell.Tag as List<int>;
                            digit.IsToggled = list.Contains(i);
                        }
                        else
                        {
                            if (_board.Board[_currentRow, _currentColumn] == i + 1)
                            {
                                digit.IsToggled = enable;
                            }
                            else
                            {
                                digit.IsToggled = false;
                            }
                        }
                        digit.IsEnabled = enable;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Visits rows rowStart to rowStart + rowCount - 1 and the matching columns, so (r, 1, c,
        /// 1) is one cell and (0, 9, 0, 9) the whole board. Filled cells are skipped, and each
        /// empty cell's marks are replaced by its possible values.
        /// </summary>
        private void AutoScratch(int rowStart, int rowCount, int colStart, int colCount)
        {
            for (int i = rowStart; i < rowStart + rowCount; i++)
            {
                for (int j = colStart; j < colStart + colCount; j++)
                {
                    int value = _board.Board[i, j];
                    if (value == 0)
                    {
                        _cells[i, j].Border.Children.Clear();
                        // PossibleValues are shifted down by one to zero-based mark indices. The
                        // Select query is deferred, so it is enumerated once by Get3x3Grid and
                        // again by the List constructor.
                        var available = _board.PossibleValues(i, j).Select(i1 => i1 - 1);
                        _cells[i, j].Border.Children.Add(Get3x3Grid(available));
                        
                        var list = new List<int>(available);
                        _cells[i, j].Tag = list;
                    }
                }
            }

            UpdateControls();
        }

        /// <summary>
        /// Maps each index p to grid[p / 3, p % 3] = p + 1, so 7 goes to grid[2, 1] as 8. Indices
        /// outside 0 to 8 are ignored, and a duplicate writes the same digit into the same slot
        /// again.
        /// </summary>
        private int[,] GetScratchArray(IEnumerable<int> availableIndecies)
        {
            int[,] grid = new int[3, 3];
            foreach (var pair in availableIndecies)
            {
                if (pair >= 0 && pair < 9)
                {
                    int row = pair / 3;
                    int column = pair % 3;

                    grid[row, column] = pair + 1;
                }
            }
            return grid;
        }

        /// <summary>
        /// The score is the seconds left of the 60-minute cap times the multiplier, clamped at
        /// zero; a 12:30 solve in MediumMode gives (3600 - 750) × 2 = 5700, and any solve over an
        /// hour gives 0.
        /// </summary>
        public override void UpdateScore()
        {
            Score = (float)(_maxTime - _timeToSolve).TotalSeconds;
            Score *= _scoreMultiplier;
            if (Score < 0)
            {
                Score = 0;
            }
            // Shows whole minutes, then seconds padded to two digits, so 12 minutes 5 seconds
            // reads 12'05".
            ReasonText.Text = string.Format("{0}'{1:00}\"", (int)_timeToSolve.TotalMinutes, _timeToSolve.Seconds);
        }
    }
}
