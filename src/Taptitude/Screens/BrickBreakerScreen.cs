/*
 * Runs a brick-breaker mini-game made of stages, each a brick grid plus an optional loot grid,
 * played one after another by an operation sequence that starts when the screen is activated.
 * Walls, the paddle, balls and bricks are physics entities in a zero-gravity world at 100 pixels
 * per unit. The entities call back into this screen on paddle hits, brick hits and destroyed
 * bricks, and the screen scores them, queues removals and drops loot. Each frame OnUpdate drains
 * the brick removal queue, moves the paddle by touch or tilt, collects loot, and removes lost
 * balls and spent fireballs. HUD upgrades start timers that slow the balls, add a ball, shoot
 * fireballs or widen the paddle, and counters let overlapping effects undo themselves cleanly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Box2D.XNA;
using Taptitude.Entities;
using MiveNix.Graphics;
using MiveNix.Entities;
using MiveNix.Input;
using MiveNix.Util;
using MiveNix.Animation;
using MiveNix.Screens;

using Taptitude.Upgrades;
using MiveNix.Core;
using Taptitude.Sprites;

using MiveNix;
using Taptitude.Stats;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
    /// <summary>
    /// Normal balls and fireballs are kept in separate lists. Only _balls counts toward the
    /// three-ball limit, the stage bonus and game over, while fireballs just break bricks and then
    /// disappear.
    /// </summary>
    public class BrickBreakerScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Each entry is one stage. Element 0 is the brick grid and element 1, when present, is the
        /// loot grid. The constructor fills the list and StartBrickBreaker plays it in index order.
        /// </summary>
        List<List<string[]>> _levels;
        /// <summary>
        /// Base ball speed. The speed actually given to a normal ball is this value times
        /// _ballSpeedFactor, and the stroke-colour bands in SetBallColorFromSpeed are fractions of
        /// it.
        /// </summary>
        float _ballSpeed = 8;
        /// <summary>
        /// 1 at normal speed. Each active slow-down takes 0.25 off, so with two active the factor
        /// is 0.5 and balls move at 4.
        /// </summary>
        float _ballSpeedFactor = 1;
        /// <summary>
        /// Counts enlarge effects still running. The paddle shrinks back only when this returns to
        /// zero, and while it is above zero the glow base colour is yellow unless a fireball volley
        /// is active.
        /// </summary>
        int _activeEnlarge = 0;
        /// <summary>
        /// Number of slow-downs in effect. SlowMoUpgradeHit refuses a new one while this is 3.
        /// </summary>
        int _activeSlows = 0;
        /// <summary>
        /// Number of fireball volleys still firing. While it is above zero, _desiredPaddStrokeColor
        /// returns red. FireBallUpgradeHit refuses a new volley at 5.
        /// </summary>
        int _activeFireBalls = 0;
        /// <summary>
        /// Gates the water upgrade. RunLevel sets it true just before launching the stage's balls
        /// and false at the start of each stage and once its bricks are gone.
        /// </summary>
        bool _allowNewBalls;
        /// <summary>
        /// Running score in points. Brick breaks and the 500-point surviving-ball bonus add to it,
        /// and UpdateScore copies it into Score.
        /// </summary>
        float _points;
        /// <summary>
        /// Used when a fireball volley ends, as the colour the paddle stroke is reset to.
        /// </summary>
        Color _ballStrokeColor = Color.White;
        /// <summary>
        /// Screen Y in pixels. Touches at or above this line, meaning a smaller Y, do not move the
        /// paddle.
        /// </summary>
        float _cuttoffY = 600;
        /// <summary>
        /// Pixel offset of the tilt target for an accelerometer gravity X of 1. It is divided by
        /// _scale before use.
        /// </summary>
        float _acelAmount = 700;
        /// <summary>
        /// Last steering X in pixels. 240 is the centre of the 480-pixel width, which is where
        /// LoadLevel places the paddle at first.
        /// </summary>
        float _lastTouchPosition = 240;
        /// <summary>
        /// Weight given to the tilt target each frame. The remaining 0.85 stays with the paddle's
        /// current X.
        /// </summary>
        float _rollerPositionBlend = 0.15f;

        /// <summary>
        /// Unscaled paddle width in pixels. LoadLevel makes the paddle a quarter of this tall,
        /// which is 25 pixels, and the enlarge upgrade animates between one and two times this
        /// width.
        /// </summary>
        float _defaultPaddleWidth = 100;

        /// <summary>
        /// The only paddle. It is created in LoadLevel, so every member that reads it, such as
        /// UpdatePaddle, OnPaddleHit and GlowPaddleTimer, needs LoadLevel to have run first.
        /// </summary>
        BrickBreakerPaddleEntity _bottomPaddle;

        /// <summary>
        /// Last layer added in LoadLevel, so it draws above gameplay. Coins, diamonds and upgrade
        /// loot placed on the board go here.
        /// </summary>
        internal ScreenLayer _lootLayer;

        /// <summary>
        /// First layer added in LoadLevel, so it draws beneath gameplay. ShowPoints puts its score
        /// popups here.
        /// </summary>
        internal ScreenLayer _effectLayer;

        /// <summary>
        /// Pixels per world unit. It is used as the camera zoom and as the divisor for every pixel
        /// constant in this class.
        /// </summary>
        float _scale = 100;

        /// <summary>
        /// Full spread of sideways velocity across the paddle. OnPaddleHit multiplies it by the
        /// ball's offset from the paddle centre divided by the paddle width.
        /// </summary>
        float _maxEdgeChangeAmount = 10;

        /// <summary>
        /// Only the six lowercase letters listed below give a brick. Every other character,
        /// including spaces and uppercase letters, returns None, which RunLevel treats as an empty
        /// cell.
        /// </summary>
        public BrickBreakerBlockType MarkupToBlockType(char blockTypeMarkup)
        {
            BrickBreakerBlockType blockType = BrickBreakerBlockType.None;

            switch (blockTypeMarkup)
            {
                case 'r':
                    blockType = BrickBreakerBlockType.Red;
                    break;
                case 'y':
                    blockType = BrickBreakerBlockType.Yellow;
                    break;
                case 'm':
                    blockType = BrickBreakerBlockType.Magenta;
                    break;
                case 'g':
                    blockType = BrickBreakerBlockType.Green;
                    break;
                case 'b':
                    blockType = BrickBreakerBlockType.Blue;
                    break;
                case 'c':
                    blockType = BrickBreakerBlockType.Cyan;
                    break;
            }

            return blockType;
        }

        /// <summary>
        /// The constructor builds stage data and HUD settings only. No physics entity exists until
        /// LoadLevel runs, and no stage starts until OnActivated.
        /// </summary>
        public BrickBreakerScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Every stage below is built inside its own brace block, so the local name stage can
            // be reused for each one.
            _levels = new List<List<string[]>>();

            {
                // Each stage list receives the brick grid first and then the loot grid. RunLevel
                // relies on that order when it reads index 0 as bricks and index 1 as loot.
                var stage = new List<string[]>();

                // Brick grid rows, top to bottom. Letters follow MarkupToBlockType and a space
                // leaves the cell empty. Each row is split into equal cells across 480 pixels.
                stage.Add(new string[]
                        {
                            "  c c  ",
                            " c   c ",
                            "       ",
                            " c   c ",
                            " c   c ",
                            "       ",
                            " c   c ",
                            "  c c  ",
                        });

                // Loot grid rows use '.', ';' and '?'. Each row is placed with GetPosition using
                // its own length and starts at the same 190-pixel top as the bricks. Loot rows may
                // outnumber the brick rows.
                stage.Add(new string[]
                        {
                            "  ? ?  ",
                            "       ",
                            "       ",
                            " ;     ",
                            "     ; ",
                            "       ",
                            " ?   . ",
                        });
                // The stage is added only after both grids are in its list, so _levels never holds
                // a stage that is half built.
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "ccccccc",
                            "c     c",
                            "c  c  c",
                            "c     c",
                            "c  c  c",
                            "c     c",
                            "c     c",
                            "ccc ccc",
                        });

                stage.Add(new string[]
                        {
                            "  ? ?  ",
                            "       ",
                            "   .   ",
                            ";      ",
                            "   .  ;",
                            "       ",
                            " ?   . ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "   c   ",
                            "  cbc  ",
                            " cbgbc ",
                            "  cbc  ",
                            "   c   ",
                        });

                stage.Add(new string[]
                        {
                            "   .   ",
                            "   ;   ",
                            " . ? . ",
                            "   ;   ",
                            "   .   ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "ggggggg",
                            "ccccccc",
                            "       ",
                            "       ",
                            "ccccccc",
                            "       ",
                            "       ",
                            "ccccccc",
                        });

                stage.Add(new string[]
                        {
                            "  ? ?  ",
                            "       ",
                            "       ",
                            "       ",
                            ";.....;",
                            "       ",
                            "       ",
                            " ?   . ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            " cb cb ",
                            " cc cc ",
                            "       ",
                            " cb cb ",
                            " cc cc ",
                            "       ",
                            " cb cb ",
                            " cc cc ",
                        });

                stage.Add(new string[]
                        {
                            " ?? ;; ",
                            " .. .. ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            " g g g ",
                            " g g g ",
                            " g   g ",
                            "       ",
                            " b   b ",
                            " c c c ",
                            " c c c ",
                        });

                stage.Add(new string[]
                        {
                            "   ?   ",
                            "   ?   ",
                            " ;   ; ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "  ccc  ",
                            "       ",
                            " cc cc ",
                            " c   c ",
                            " c   c ",
                            " cc cc ",
                            "       ",
                            "  yyy  ",
                        });

                stage.Add(new string[]
                        {
                            "  ;?;  ",
                            "       ",
                            " .   . ",
                            " .   . ",
                            "       ",
                            "    ?? ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "  ccc  ",
                            "       ",
                            " cccc  ",
                            " c     ",
                            " c     ",
                            " cccc  ",
                            "    c  ",
                            "mmmmm  ",
                        });

                stage.Add(new string[]
                        {
                            "  ...  ",
                            "       ",
                            " ....  ",
                            " .     ",
                            " .     ",
                            " ....  ",
                            "    .  ",
                            "; ; ;  ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                // A 13-column grid. Each cell is 480/13, about 36.9 pixels or 0.369 units wide, so
                // bricks here are narrower than in the 7-column stages.
                stage.Add(new string[]
                        {
                            "      r      ",
                            "             ",
                            "   yyy yyy   ",
                            "      c      ",
                            "             ",
                            "             ",
                            "      c      ",
                            "ccc       ccc",
                        });

                // Fourteen rows of coins cover the full 13-column board. The last row's centre is
                // at 190 + 13 × 35 + 17.5 = 662.5 pixels, below the 600-pixel ball start, so balls
                // can collect it near the paddle.
                stage.Add(new string[]
                        {
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                // A 9-column grid, giving cells of 480/9, about 53.3 pixels wide.
                stage.Add(new string[]
                        {
                            "  cc cc  ",
                            " ccbbbcc ",
                            "ccbbgbbcc",
                            "ccbbgbbcc",
                            " cccgccc ",
                            " ccccccc ",
                            "  ccccc  ",
                            "   ccc   ",
                            "    c    ",
                        });

                stage.Add(new string[]
                        {
                            "         ",
                            "   ...   ",
                            "  ..;..  ",
                            "  ..;..  ",
                            "    ;    ",
                            "         ",
                            "         ",
                            "         ",
                            "         ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "bbbbbbb",
                            "       ",
                            "ccccccc",
                            "  bbb  ",
                            "       ",
                            "bbbbbbb",
                        });

                stage.Add(new string[]
                        {
                            " .;?;. ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "  b b  ",
                            "  c c  ",
                            "  b b  ",
                            " bcccb ",
                            "b     b",
                            "b  c  b",
                            "   b   ",
                        });

                stage.Add(new string[]
                        {
                            "       ",
                            "       ",
                            "  ;.;  ",
                            "       ",
                            "       ",
                            "   ?   ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "c  c  c",
                            "  c  c ",
                            " c  c  ",
                            "c  c  c",
                            "  c  c ",
                            " c  c  ",
                            "c  c  c",
                        });

                stage.Add(new string[]
                        {
                            ".  .  .",
                            "  .  . ",
                            " .  .  ",
                            ".  .  .",
                            "  .  . ",
                            " .  .  ",
                            ".  .  .",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            " b   b ",
                            " c   c ",
                            " bbbbb ",
                            " ccccc ",
                            " bbbbb ",
                            "  c c  ",
                            "  b b  ",
                        });

                stage.Add(new string[]
                        {
                            " ?   ? ",
                            " .   ; ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "  c c  ",
                            " ccccc ",
                            "cc   cc",
                            " c r c ",
                            "cc   cc",
                            " ccccc ",
                            "  c c  ",
                        });

                stage.Add(new string[]
                        {
                            "  ; ;  ",
                            " ....? ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "yy         yy",
                            "             ",
                            "   yy   yy   ",
                            "      r      ",
                            "             ",
                            "             ",
                            "  ccc   ccc  ",
                            "cccc     cccc",
                        });

                stage.Add(new string[]
                        {
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            " ccccc ",
                            " cgggc ",
                            " ccgcc ",
                            " ccgcc ",
                            " ccgcc ",
                            " ccgcc ",
                            " ccgcc ",
                            " ccccc ",
                        });

                stage.Add(new string[]
                        {
                            " ..?.. ",
                            " ..... ",
                            "   ;   ",
                            "   ;   ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "ccccccc",
                            "cccgccc",
                            "ccgcgcc",
                            "cgcccgc",
                            "cgggggc",
                            "cgcccgc",
                            "cgcccgc",
                            "ccccccc",
                        });

                stage.Add(new string[]
                        {
                            "       ",
                            "   ;   ",
                            "  . .  ",
                            " .   . ",
                            " .;;;. ",
                            " .   . ",
                            " .   . ",
                            "       ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "bbbbbbb",
                            "byyyybb",
                            "bybbbyb",
                            "bybbbyb",
                            "byyyybb",
                            "bybbbbb",
                            "bybbbbb",
                            "bbbbbbb",
                        });

                stage.Add(new string[]
                        {
                            "       ",
                            " ....  ",
                            " ;   ; ",
                            " ;   ; ",
                            " ....  ",
                            " .     ",
                            " .     ",
                            "       ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            " y     ",
                            " y  c  ",
                            " y ccc ",
                            " y  c  ",
                            " y     ",
                            " yyyyyy",
                        });

                stage.Add(new string[]
                        {
                            "       ",
                            "    .  ",
                            "   ;?; ",
                            "    .  ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            " cb cb ",
                            " cc cc ",
                            "       ",
                            " g   g ",
                            " g   g ",
                            "       ",
                            " cb cb ",
                            " cc cc ",
                        });

                stage.Add(new string[]
                        {
                            " ;     ",
                            "       ",
                            "       ",
                            " ;   ; ",
                            " ?   ? ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "   y   ",
                            "  cyc  ",
                            "  cyc  ",
                            "  byb  ",
                            " yyyyy ",
                            "  byb  ",
                            "  cyc  ",
                            "  cyc  ",
                            "   y   ",
                        });

                stage.Add(new string[]
                        {
                            "   ;   ",
                            "   ?   ",
                            "   ?   ",
                            "   ;   ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            " ycccy ",
                            " ycccy ",
                            " ycccy ",
                            " ycccy ",
                            " ycccy ",
                            " ycccy ",
                            " yyyyy ",
                        });

                stage.Add(new string[]
                        {
                            " ?.... ",
                            " ....? ",
                            " ..... ",
                            " ;   ; ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "             ",
                            "             ",
                            "             ",
                            "      r      ",
                            "      r      ",
                            "    cccccc   ",
                            "  ccc   ccc  ",
                            "ccc       ccc",
                        });

                stage.Add(new string[]
                        {
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                // A 10-column grid with 10 rows. The last brick row's centre is at 190 + 9 × 35 +
                // 17.5 = 522.5 pixels.
                stage.Add(new string[]
                        {
                            "    mm    ",
                            "    mm    ",
                            "  mmyymm  ",
                            "  mmyymm  ",
                            "    mm    ",
                            "    mm bb ",
                            "   bggbbb ",
                            "  bbbbgbb ",
                            "   bbbgg  ",
                            "gggggggggg",
                        });

                stage.Add(new string[]
                        {
                            "    ..    ",
                            "    ..    ",
                            "  ..;;..  ",
                            "  ..;;..  ",
                            "    ..    ",
                            "    ..    ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                // Ten columns of 48 pixels each. Bricks sit in every third column, and the loot
                // grid below uses the same spacing, so each coin lies under a brick column.
                stage.Add(new string[]
                        {
                            "r  r  r  r",
                            "m  m  m  m",
                            "y  y  y  y",
                            "g  g  g  g",
                            "b  b  b  b",
                            "c  c  c  c",
                            "c  c  c  c",
                        });

                stage.Add(new string[]
                        {
                            ";  ;  ;  ;",
                            "?  ?  ?  ?",
                            ".  .  .  .",
                            ".  .  .  .",
                            ".  .  .  .",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "ccc    ",
                            "ccc    ",
                            "mmmmmm ",
                            "       ",
                            " yyyyyy",
                            "       ",
                            "gggggg ",
                            "       ",
                            " bbbbbb",
                        });

                stage.Add(new string[]
                        {
                            "???    ",
                            ";;;    ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "cccrccc",
                            " ccccc ",
                            "  ccc  ",
                            "   c   ",
                            "       ",
                            "yy   yy",
                            "       ",
                            "  mmm  ",
                        });

                stage.Add(new string[]
                        {
                            ".;???;.",
                            " .;?;. ",
                            "  .;.  ",
                            "   .   ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "b     b",
                            "yy   yy",
                            "       ",
                            "       ",
                            "   b   ",
                            "  yyy  ",
                            "       ",
                            "b     b",
                            "yy   yy",
                        });

                stage.Add(new string[]
                        {
                            "?     ?",
                            ";;   ;;",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "       ",
                            "       ",
                            " mm mm ",
                            " bm mb ",
                            "cbm mbc",
                            "mmm mmm",
                        });

                stage.Add(new string[]
                        {
                            "       ",
                            "       ",
                            " ;; ;; ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "c c c c",
                            " c c c ",
                            "       ",
                            "       ",
                            "cy   yc",
                            "cy   yc",
                            "yy   yy",
                        });

                stage.Add(new string[]
                        {
                            ". ? ? .",
                            " ; . ; ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "rrrrrrrrrrrrr",
                            "ccc       ccc",
                            "      r      ",
                            "ccc       ccc",
                            "      r      ",
                            "ccc       ccc",
                            "      r      ",
                            "ccc       ccc",
                        });

                stage.Add(new string[]
                        {
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "cbgcbgcbg",
                            "g        ",
                            "b gcbgcb ",
                            "g b    g ",
                            "b c  b c ",
                            "c gbcg b ",
                            "g      g ",
                            "bcgbcgbc ",
                        });

                stage.Add(new string[]
                        {
                            ";.......;",
                            ".        ",
                            ". ;....; ",
                            ". .    . ",
                            ". .  . . ",
                            ". .... . ",
                            ".      . ",
                            "........ ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "bby ybb",
                            "yyy yyy",
                            "       ",
                            "bby ybb",
                            "yyy yyy",
                            "       ",
                            "ccccccc",
                        });

                stage.Add(new string[]
                        {
                            ".;. .;.",
                            ".?. .?.",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "cycycyc",
                            "y     y",
                            "c  b  c",
                            "y  b  y",
                            "c  b  c",
                            "y  b  y",
                            "c     c",
                        });

                stage.Add(new string[]
                        {
                            ".;.?.;.",
                            "?     ?",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "       ",
                            "       ",
                            " yy yy ",
                            " y   y ",
                            " ybbby ",
                            " ybbby ",
                            " y   y ",
                            " yyyyy ",
                        });

                stage.Add(new string[]
                        {
                            "       ",
                            "       ",
                            " ;; ;; ",
                            " ;   ; ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "r      ",
                            "y r    ",
                            "y y r  ",
                            "y y y  ",
                            "yyyyyy ",
                            "bbbbbcc",
                            "ccccccc",
                            "       ",
                            " mmmmmm",
                        });

                stage.Add(new string[]
                        {
                            "?      ",
                            "; ?    ",
                            "; ; ?  ",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                // The brick rows here are seven characters wide.
                stage.Add(new string[]
                        {
                            "   r cc",
                            "   r cc",
                            "   r cc",
                            "     cc",
                            "   r cc",
                            "   r cc",
                            " rrrrrr",
                        });

                // These loot rows are six characters, so GetPosition spreads them over six columns
                // of 80 pixels rather than the brick grid's seven.
                stage.Add(new string[]
                        {
                            "    ;;",
                            "    .?",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "rrrrrrrrrrrrr",
                            "rcy       ycr",
                            "      r      ",
                            "rcy       ycr",
                            "      r      ",
                            "rcy       ycr",
                            "     rrr     ",
                            "rcy       ycr",
                        });

                stage.Add(new string[]
                        {
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                            ".............",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "ccccccc",
                            "bbbbbbc",
                            "    ybc",
                            "   y bc",
                            "  y  bc",
                            " y   bc",
                        });

                stage.Add(new string[]
                        {
                            "......?",
                            ".....;;",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                stage.Add(new string[]
                        {
                            "r      ",
                            "mmmmmm ",
                            "      r",
                            " mmmmmm",
                            "r      ",
                            "mmmmmm ",
                            "      r",
                            " mmmmmm",
                        });

                stage.Add(new string[]
                        {
                            "?      ",
                            "...... ",
                            "      ;",
                            " ......",
                            ";      ",
                            "...... ",
                            "      ?",
                            " ......",
                        });
                _levels.Add(stage);
            }

            {
                var stage = new List<string[]>();

                // A 10-row grid seven columns wide. The magenta column runs down the middle in
                // rows 0 to 7.
                stage.Add(new string[]
                        {
                            "   m   ",
                            " y m y ",
                            " y m y ",
                            " y m y ",
                            " y m y ",
                            " y m y ",
                            " y m y ",
                            " y m y ",
                            " y   yr",
                            " yyyyyy",
                        });

                // Eight upgrade loot items, one per row, sit in column 3 of rows 0 to 7. Each '?'
                // draws its own random upgrade when RunLevel places it.
                stage.Add(new string[]
                        {
                            "   ?   ",
                            "   ?   ",
                            "   ?   ",
                            "   ?   ",
                            "   ?   ",
                            "   ?   ",
                            "   ?   ",
                            "   ?   ",
                        });
                _levels.Add(stage);
            }
            // The upgrade HUD is shown with its inventory, stacked vertically and aligned to the
            // top.
            UpgradeHud.IsInventoryEnabled = true;

            UpgradeHud.Orientation = MiveNix.Layout.Orientation.Vertical;
            UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Top; 

            // The inventory service is looked up only to resolve the four upgrade objects used as
            // override keys below.
            var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);


            // The map is rebuilt here, and each of the four upgrades dispatched in
            // OnUpgradeSelected is given the value true.
            UpgradeHUDOverrides = new Dictionary<Upgrade, bool>();
            UpgradeHUDOverrides[inventory.GetUpgrade("nature")] = true;
            UpgradeHUDOverrides[inventory.GetUpgrade("water")] = true;
            UpgradeHUDOverrides[inventory.GetUpgrade("fire")] = true;
            UpgradeHUDOverrides[inventory.GetUpgrade("earth")] = true;

            RequiresCalibration = true;
        }

        /// <summary>
        /// The base class value is divided by _scale, the same factor the camera zoom uses, so the
        /// position matches this screen's world units. For example, (240, 400) becomes (2.4, 4).
        /// </summary>
        public override Vector2 CoinPositionInCameraSpace
        {
            get
            {
                return base.CoinPositionInCameraSpace / _scale;
            }
        }

        /// <summary>
        /// Dispatch uses SerializeName. Each handler does its own checks and calls TryConsume, so a
        /// request that is refused or cannot be afforded uses up nothing. The names differ, so at
        /// most one handler runs.
        /// </summary>
        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            if (upgrade.SerializeName == "nature")
                SlowMoUpgradeHit(upgrade);

            else if (upgrade.SerializeName == "water")
                AddBallUpgradeHit(upgrade);

            if (upgrade.SerializeName == "fire")
                FireBallUpgradeHit(upgrade);

            if (upgrade.SerializeName == "earth")
                EnlargePaddleUpgradeHit(upgrade);
        }

        void SlowMoUpgradeHit(Upgrade upgrade)
        {
            // At most three slow-downs can be active at once. Each one takes 0.25 off the speed
            // factor, so the factor never drops below 0.25 and the balls never stop.
            if (_activeSlows < 3)
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    // The factor is lowered here and raised by exactly the same amount when the
                    // 20-second timer completes, so overlapping slow-downs cancel out in any
                    // order.
                    _ballSpeedFactor -= .25f;

                    // Only normal balls are resliced. Fireballs keep the speed they were launched
                    // with. One slow-down gives 8 × 0.75 = 6, and since 6 > 6 is false but 6 > 4
                    // is true, the stroke turns teal. Two give 4, which is blue, and three give 2,
                    // which is purple.
                    foreach (BrickBreakerBallEntity b in _balls)
                    {
                        b.Speed = _ballSpeed * _ballSpeedFactor;
                        SetBallColorFromSpeed(b);
                        b.EnsureVelocity();
                    }

                    _activeSlows++;

                    // A 20-second timer on the screen's ClockManager. Each slow-down owns a
                    // separate timer, so they expire independently.
                    Timer t = new Timer(ClockManager) { Duration = 20 };

                    // This restores speed on every ball alive when the timer ends, including balls
                    // created after the slow-down started.
                    t.Complete += delegate(object s, EventArgs e)
                        {
                            // Decrementing first lets a new slow-down be accepted again as soon as
                            // this one ends.
                            _activeSlows--;

                            _ballSpeedFactor += .25f;


                            foreach (BrickBreakerBallEntity b in _balls)
                            {
                                b.Speed = _ballSpeed * _ballSpeedFactor;
                                SetBallColorFromSpeed(b);
                                b.EnsureVelocity();
                            }
                        };

                    t.Start();
                }
        }

        /// <summary>
        /// Only the stroke colour changes, not the fill. It is called after each speed change and
        /// when a ball starts.
        /// </summary>
        void SetBallColorFromSpeed(BrickBreakerBallEntity ball)
        {
            // The stroke colour bands are relative to base speed: above 75% the stroke is white,
            // above 50% teal, above 25% blue, and above 0 purple. At zero speed or below the
            // colour is left unchanged.
            if (ball.Speed > _ballSpeed * .75)
            {
                // White covers any speed above 6 at the base speed of 8, which includes normal
                // speed.
                ball.TaptitudeSprite.StrokeColor = Color.White;
                return;
            }
            if (ball.Speed > _ballSpeed * .50)
            {
                ball.TaptitudeSprite.StrokeColor = Color.Teal;
                return;
            }
            if (ball.Speed > _ballSpeed * .25)
            {
                ball.TaptitudeSprite.StrokeColor = Color.Blue;
                return;
            }
            if (ball.Speed > _ballSpeed * .00)
            {
                ball.TaptitudeSprite.StrokeColor = Color.Purple;
                return;
            }
        }

        void AddBallUpgradeHit(Upgrade upgrade)
        {
            // An extra ball is only granted while a stage is in play and fewer than three normal
            // balls exist. Fireballs are kept in a separate list and do not count toward that
            // limit.
            if (_allowNewBalls)
                if (_balls.Count < 3)
                {
                    // The upgrade is consumed only after the limit checks pass, so a refused
                    // request costs nothing.
                    if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                    {
                        // CreateBall adds the ball to _balls and places it at the centre, 600
                        // pixels down. StartBall then gives it the current scaled speed and a
                        // random upward angle.
                        BrickBreakerBallEntity b = CreateBall(false);

                        StartBall(b);
                    }
                }
        }

        void FireBallUpgradeHit(Upgrade upgrade)
        {
            // Up to five fireball volleys can overlap.
            if (_activeFireBalls < 5)
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    // The counter rises before the first shot, so _desiredPaddStrokeColor already
                    // returns red for any glow that runs during the volley.
                    _activeFireBalls++;

                    // The first shot does not wait for the timer. With the four loops that follow,
                    // a volley is five fireballs in all.
                    ShootFireball();

                    // One fireball is fired immediately, then the timer fires a further one on
                    // each of its four loops, about a second apart.
                    Timer t = new Timer(ClockManager) { Duration = 1, RepeatCount = 4 };

                    // ShootFireball checks IsComplete and IsPaused itself, so loops that fire
                    // after the game ends or pauses produce no fireball.
                    t.Looped += delegate(object s, EventArgs e)
                        {
                            ShootFireball();
                        };

                    // When the volley ends the paddle stroke is reset to _ballStrokeColor
                    // directly, not through the blended glow colour.
                    t.Complete += delegate(object s, EventArgs arg)
                        {
                            _activeFireBalls--;
                            _bottomPaddle.RectangleSprite.StrokeColor = _ballStrokeColor;
                        };

                    t.Start();
                }
        }

        void EnlargePaddleUpgradeHit(Upgrade upgrade)
        {
            if (upgrade.TryConsume(LevelDescriptor.ID, 1))
            {
                // The counter rises immediately, so a second enlarge during the first one's 9
                // seconds keeps the paddle wide until both timers have expired.
                _activeEnlarge++;

                // The paddle always animates between one and two times its default width rather
                // than from its current width. A second enlarge while one is active restarts the
                // grow animation from normal size.
                float from = _defaultPaddleWidth / _scale;
                float to = _defaultPaddleWidth * 2 / _scale;

                FloatFromToAnimation a = new FloatFromToAnimation(ClockManager);
                a.From = from;
                a.To = to;
                // Growing takes a quarter second. The Apply delegate writes the width in world
                // units on every step, from 1 to 2 units at the default width of 100 pixels.
                a.Duration = .25;
                a.Apply = (f) => _bottomPaddle.Width = f;

                a.Complete += delegate(object s, EventArgs e)
                {
                    // The 9-second yellow glow starts together with the 9-second timer below, so
                    // its fade-out ends about when the timer expires.
                    GlowPaddleTimer(Color.Yellow, 9, null);

                    // Each enlarge has its own 9-second timer, but only the last one to expire
                    // shrinks the paddle, because _activeEnlarge has to reach zero first.
                    Timer t = new Timer(ClockManager) { Duration = 9 };
                    t.Complete += delegate
                    {
                        _activeEnlarge--;
                        if (_activeEnlarge == 0)
                        {
                            // Three short yellow pulses warn that the paddle is about to shrink.
                            // The shrink itself starts one second later through BeginOffset.
                            GlowPaddleTimer(Color.Yellow, .33f, () => GlowPaddleTimer(Color.Yellow, .33f, () => GlowPaddleTimer(Color.Yellow, .33f, null)));

                            // The shrink animates from two widths down to one and writes to the
                            // same Width property as the grow animation.
                            FloatFromToAnimation r = new FloatFromToAnimation(ClockManager);
                            r.To = from;
                            r.From = to;
                            r.Duration = .25;
                            r.BeginOffset = 1;
                            r.Apply = (f) => _bottomPaddle.Width = f;

                            r.Start();
                        }
                    };

                    t.Start();
                };

                a.Start();
            }
        }

        /// <summary>
        /// Fireballs are created only while the game is running. Volley timers keep looping through
        /// pauses and completion, so this check is what stops them from spawning balls.
        /// </summary>
        void ShootFireball()
        {
            if (!IsComplete && !IsPaused)
            {
                var fireball = CreateBall(true);
                // Fireballs spawn one paddle-height above the paddle's centre.
                fireball.Position = _bottomPaddle.Position - new Vector2(0, _bottomPaddle.Height);
                // An angle of 270 degrees points straight up on screen, because screen Y grows
                // downward.
                fireball.StartMovement(MathHelper.ToRadians(90 + 180));

                // A fireball that has not hit a brick or left the top of the field is removed
                // after 2 seconds.
                Timer t = new Timer(ClockManager);
                t.Duration = 2;
                t.Complete += delegate(object s, EventArgs e)
                {
                    // If the fireball was already removed after a brick hit or leaving the top,
                    // the List removals inside RemoveBall find nothing to remove.
                    RemoveBall(fireball);
                };


                t.Start();
            }
        }

        /// <summary>
        /// This fades the paddle stroke toward the given colour and back again, then runs the
        /// continuation. For durations over 0.3 seconds each fade takes 0.15 s and the hold lasts
        /// for the remainder. For example, 9 s gives a 0.15 s fade in, an 8.7 s hold and a 0.15 s
        /// fade out. Shorter durations split evenly into two fades with no hold.
        /// </summary>
        void GlowPaddleTimer(Color color, float duration, Action continuation)
        {
            float dur = duration > .3f ? .15f : duration / 2;
            float wait = duration > .3f ? duration - .3f : 0;

            // Fades in by moving the blend weight from 0 to 1 between the current base stroke
            // colour and the glow colour.
            FloatFromToAnimation blur = new FloatFromToAnimation(ClockManager);

            blur.From = 0;
            blur.To = 1;
            blur.Duration = dur;
            blur.Apply = (v) =>
            {
                // The base colour is read on every frame, so the glow fades back toward whichever
                // state is current: red while fireballs are active, yellow while the paddle is
                // enlarged, and white otherwise.
                _bottomPaddle.RectangleSprite.StrokeColor = Color.Lerp(_desiredPaddStrokeColor, color, v);
            };

            // The steps run in a fixed chain: fade in, then a timer for the hold, then fade out,
            // then the continuation. Each step is created and started in the completion handler of
            // the one before it.
            blur.Complete += delegate(object s, EventArgs e)
            {
                Timer t = new Timer(ClockManager);
                t.Duration = wait;

                t.Complete += delegate(object st, EventArgs et)
                {
                    FloatFromToAnimation unblur = new FloatFromToAnimation(ClockManager);
                    unblur.From = 1;
                    unblur.To = 0;
                    unblur.Duration = dur;
                    unblur.Apply = (v) =>
                    {
                        _bottomPaddle.RectangleSprite.StrokeColor = Color.Lerp(_desiredPaddStrokeColor, color, v);
                    };


                    unblur.Complete += delegate(object s2, EventArgs e2)
                    {
                        // The continuation lets callers queue glows one after another. The enlarge
                        // expiry nests three 0.33-second pulses this way.
                        if (continuation != null)
                            continuation();
                    };

                    unblur.Start();
                };

                t.Start();
            };

            blur.Start();
        }

        /// <summary>
        /// Fireball red takes priority over enlarge yellow.
        /// </summary>
        Color _desiredPaddStrokeColor
        {
            get
            {
                Color color = Color.White;
                if (_activeFireBalls > 0)
                    color = Color.Red;
                else if (_activeEnlarge > 0)
                    color = Color.Yellow;

                return color;
            }

        }

        /// <summary>
        /// The accelerometer is started when the screen gains focus and stopped when it loses
        /// focus. The null check allows devices without one. Start runs before the base handler,
        /// and Stop runs after it.
        /// </summary>
        protected override void OnGotFocus()
        {
            var input = ServiceCache<IInputManager>.Get(ScreenManager.Game);
            if (input.Accelerometer != null)
                input.Accelerometer.Start();

            base.OnGotFocus();
        }

        protected override void OnLostFocus()
        {
            base.OnLostFocus();

            var input = ServiceCache<IInputManager>.Get(ScreenManager.Game);
            if (input.Accelerometer != null)
                input.Accelerometer.Stop();
        }

        /// <summary>
        /// The order matters here. GameplayLayer must exist before InitWalls and the paddle assign
        /// it to their Layer property, and the camera must exist before the layers are added.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            var stats = ServiceCache<PlatformServices>.Get(TaptitudeGame);
            // The same platform feature that changes the physics step is read here as a plain
            // flag.
            bool topPixelOff = stats.IsFeatureEnabled(PlatformFeatures.ClipTop80Pixels);
            // The physics step is halved when this feature is on. This gives finer collision steps
            // for fast balls.
            PhysicsManager.TimeStep = topPixelOff ? 1 / 120f : 1 / 60f;
            // Zero gravity keeps balls on straight lines between contacts. Only collisions and the
            // velocity changes in this class alter their paths.
            PhysicsManager.World.Gravity = new Vector2(0);

            var camman = CameraManager.CreateBasic(ScreenManager.Game.GraphicsDevice.PresentationParameters);

            // Layers are added in this order so that effects are under gameplay and loot is on
            // top.
            _effectLayer = base.AddLayer(camman);
            GameplayLayer = base.AddLayer(camman);
            _lootLayer = base.AddLayer(camman);

            // All three layers share this camera manager, so the zoom and position set on its
            // first camera apply to every layer.
            var cam = (camman.Cameras[0] as BasicCamera);

            // The world uses one unit per 100 pixels. Every pixel value in this class is divided
            // by _scale before it is used in physics or as a sprite position.
            cam.Zoom = new Vector2(_scale);

            // The camera centres on pixel (240, 400), which is the middle of the 480 by 800 field,
            // or (2.4, 4) in world units.
            var originy = 400;

            cam.Position = new Vector2(240, originy) / _scale;

            InitWalls();


            // Width 100 and height 25 pixels, which become 1 by 0.25 units after the division.
            var width = _defaultPaddleWidth;
            var height = _defaultPaddleWidth / 4;

            // The paddle is a static body, so physics never moves it. UpdatePaddle repositions it
            // directly every frame.
            _bottomPaddle = new BrickBreakerPaddleEntity(EntityManager, BodyType.Static, 1, 1, 0, this);
            _bottomPaddle.Width = width / _scale;
            _bottomPaddle.Height = height / _scale;

            // Width and height are set before EndInit and the position after it.
            _bottomPaddle.EndInit();

            // The paddle rests 75 pixels (three paddle heights) above the bottom of the 800-pixel
            // screen.
            _bottomPaddle.Position = new Vector2(_lastTouchPosition, 800 - height * 3) / _scale;


            _bottomPaddle.Layer = GameplayLayer;
            EntityManager.Entities.Add(_bottomPaddle);
        }

        /// <summary>
        /// Three walls are built: left, right and top. With no bottom wall, a missed ball leaves
        /// the field and UpdateBalls removes it.
        /// </summary>
        void InitWalls()
        {
            var leftWall = new WallPhysicsEntity(EntityManager);
            // The side walls are 2 units thick and centred 1 unit outside the 0 to 4.8 play width,
            // so their inner faces sit exactly at the screen edges.
            leftWall.Size = new Vector2(2, 800 / _scale);
            leftWall.EndInit();
            leftWall.Layer = GameplayLayer;
            leftWall.Position = new Vector2(-1, 400 / _scale);
            EntityManager.Entities.Add(leftWall);


            var rightWall = new WallPhysicsEntity(EntityManager);
            rightWall.Size = new Vector2(2, 800 / _scale);
            rightWall.EndInit();
            rightWall.Layer = GameplayLayer;
            // The right wall is centred at 4.8 + 1 = 5.8 units, so its inner face is at 4.8, the
            // right screen edge.
            rightWall.Position = new Vector2((480) / _scale + 1, 400 / _scale);
            EntityManager.Entities.Add(rightWall);


            var topWall = new WallPhysicsEntity(EntityManager);
            // The top wall spans the 4.8-unit width and is 2 units tall. Its centre is placed 1
            // unit above the 0.8-unit line.
            topWall.Size = new Vector2(480 / _scale, 2);
            topWall.EndInit();
            topWall.Layer = GameplayLayer;
            // The top wall's lower face sits at 80 pixels, leaving the strip above it for the HUD.
            topWall.Position = new Vector2(240 / _scale, 80 / _scale - 1);
            EntityManager.Entities.Add(topWall);

           
        }

        /// <summary>
        /// The stage sequence starts from activation rather than from LoadLevel. By then the paddle
        /// and walls already exist.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            ExecuteSequence(StartBrickBreaker());
        }

        /// <summary>
        /// An iterator consumed by ExecuteSequence. Each yielded subsequence has to finish before
        /// the loop moves to the next stage.
        /// </summary>
        IEnumerable<IOperation> StartBrickBreaker()
        {
            // Stages run strictly one after another, each waiting for its bricks to be cleared.
            // OnLevelComplete is reached only after the final stage.
            for (int levelIndex = 0; levelIndex < _levels.Count; levelIndex++)
                yield return BasicOps.SubSequence(RunLevel(_levels[levelIndex]));

            // UpdateBalls can also call OnLevelComplete when every normal ball is lost, so this is
            // only one of two ways the game ends.
            OnLevelComplete();
        }

        /// <summary>
        /// It runs one stage: it cleans up the previous stage, lays out bricks and loot, pauses
        /// with a blink, launches the balls, and then waits until no bricks remain.
        /// </summary>
        IEnumerable<IOperation> RunLevel(List<string[]> stage)
        {
            // Closing the gate first stops the water upgrade from adding balls during the blink
            // and rebuild.
            _allowNewBalls = false;
            // Balls still in play from the previous stage are frozen and blinked before the board
            // is rebuilt. On the very first stage _balls is empty and this step is skipped.
            if (_balls.Count > 0)
            {
                // Finishing a stage with the maximum of three balls counts as a finishing move.
                if (_balls.Count == 3)
                    ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("BrickBreakerFinishingMoves", 1);

                // RunClock waits for the blink animation to finish before the previous stage's
                // loot is cleared and the balls are moved.
                yield return BasicOps.RunClock(StopAndBlinkBalls());
            }

            // ResetForNextLevel must run before the new bricks are laid out. It clears leftover
            // loot, and it guarantees at least one ball exists for StartLevel to launch.
            ResetForNextLevel();

            // The brick grid is read from element 0 with no check, so every stage needs at least
            // one grid.
            var blocks = stage[0];
            string[] loot = null;
            // Index 0 of a stage is always the brick grid. Index 1 is an optional loot grid laid
            // over the same cells.
            if (stage.Count > 1)
                loot = stage[1];

            for (int y = 0; y < blocks.Length; y++)
            {
                string b = blocks[y];

                // Each row is spread across the full 480-unit width independently. A 7-character
                // row gives cells about 0.686 world units wide, and a 13-character row about 0.369
                // wide, so rows of different lengths in one grid do not line up.
                var width = 480 / _scale / (b.Length);
                // Every row is 35 pixels tall, or 0.35 units, whatever its width.
                var height = 35 / _scale;

                for (int x = 0; x < b.Length; x++)
                {
                    char currentChar = b[x];
                    var blockType = MarkupToBlockType(currentChar);

                    // Spaces and any other character that MarkupToBlockType does not recognise
                    // produce no brick.
                    if (blockType != BrickBreakerBlockType.None)
                    {
                        // The brick is sized and registered in _bricks inside CreateBrick and then
                        // moved into place here. It is counted toward the stage's end as soon as
                        // it is created.
                        var brick = CreateBrick(width, height, blockType);
                        brick.Position = GetPosition(b.Length, x, y);
                    }
                }
            }

            if (loot != null)
            {
                // Looked up once per stage, and only when a loot grid exists. It is needed to draw
                // random upgrades for '?' cells.
                var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

                for (int y = 0; y < loot.Length; y++)
                {
                    string l = loot[y];

                    for (int x = 0; x < l.Length; x++)
                    {
                        char currentChar = l[x];
                        // In loot grids '.' places a coin, ';' a diamond and '?' a random upgrade.
                        // Any other character places nothing.
                        switch (currentChar)
                        {
                            case '.':
                                // The sprite position is set again after construction, using the
                                // same GetPosition value passed to the constructor.
                                var coin = new CoinLoot(this, _lootLayer.SpriteManager.Root, GetPosition(l.Length, x, y), 1);
                                // Scale 0.5 / 100 draws the coin at half its size once the camera
                                // applies its 100 zoom.
                                coin.Sprite.Scale = new Vector2(.5f / _scale);
                                // The spin starts at a random value between 0 and 0.25, so coins
                                // next to each other do not turn in step.
                                coin.CoinSprite.BeginSpinning(ClockManager, MathUtil.RandomFloat(0, .25f));
                                coin.Sprite.Position = GetPosition(l.Length, x, y);
                                // Board loot goes into _gameLoot, which only balls can collect in
                                // UpdateLoot. ResetForNextLevel removes whatever is left before
                                // the next stage.
                                _gameLoot.Add(coin);
                                break;
                            case ';':
                                var diamond = new DiamondLoot(this, _lootLayer.SpriteManager.Root, GetPosition(l.Length, x, y));
                                diamond.Sprite.Position = GetPosition(l.Length, x, y);
                                diamond.Sprite.Scale = new Vector2(.5f / _scale);
                                _gameLoot.Add(diamond);
                                break;
                            case '?':
                                var custom = new UpgradeLoot(this, inventory.GetRandomLootUpgrade(), _lootLayer.SpriteManager.Root, GetPosition(l.Length, x, y));
                                custom.Sprite.Position = GetPosition(l.Length, x, y);
                                custom.Sprite.Scale = new Vector2(.5f / _scale);
                                _gameLoot.Add(custom);
                                break;
                        }
                    }
                }
            }


            // This second blink freezes the newly placed or repositioned balls so the player sees
            // the layout before the launch.
            yield return BasicOps.RunClock(StopAndBlinkBalls());

            // Extra balls from the water upgrade can only be added while a stage is actually
            // running, not during the blink and setup between stages.
            _allowNewBalls = true;

            // Every normal ball present is launched, including balls kept from the previous stage,
            // which ResetForNextLevel moved to their slots.
            StartLevel();

            // The level ends only when every brick has been removed from _bricks. Because removal
            // is deferred by a frame, this wait finishes at least one frame after the last brick
            // is destroyed.
            yield return BasicOps.WaitUntil((_) => _bricks.Count == 0);

            // The gate closes as soon as the bricks are gone, before the next stage's RunLevel
            // begins its own reset.
            _allowNewBalls = false;
        }

        /// <summary>
        /// This maps a grid cell to the centre of its cell in world units. The grid starts 190
        /// pixels down and uses 35-pixel rows. For example, with count 7, x 0 and y 0 the result is
        /// about (0.343, 2.075).
        /// </summary>
        Vector2 GetPosition(int count, int x, int y)
        {
            // Deeper rows extend the same formula. Row 7 with 7 columns is at y = 1.9 + 0.175 + 7
            // × 0.35 = 4.525 units, which is 452.5 pixels.
            Vector2 o = new Vector2(0, 190 / _scale);
            var width = 480 / _scale / count;
            var height = 35 / _scale;

            o += new Vector2(width / 2 + x * width, height / 2 + y * height);

            return o;
        }

        /// <summary>
        /// The animation is returned as a Clock so RunLevel can wait for it through RunClock. The
        /// blink uses the theme colours, which replace any speed-based stroke until StartBall sets
        /// the stroke colour again.
        /// </summary>
        Clock StopAndBlinkBalls()
        {
            Color origColor = Theme.CircleColor;
            Color origStroke = Theme.CircleStrokeColor;

            var blink = new FloatFromToAnimation(ClockManager);

            blink.From = 1;
            blink.To = 0;
            blink.Duration = .2f;
            blink.RepeatCount = 2;
            blink.AutoReverse = true;
            blink.BeginOffset = .5;
            // Balls are stopped on every frame of the blink so that physics cannot move them while
            // they flash.
            blink.Apply = (f) =>
                    {
                        foreach (BrickBreakerBallEntity b in _balls)
                        {
                            // StopBall runs before each colour change, and the theme colours are
                            // scaled by f, so the fill and stroke both fade together.
                            b.StopBall();
                            b.TaptitudeSprite.Color = origColor * f;
                            b.TaptitudeSprite.StrokeColor = origStroke * f;
                        }
                    };

            blink.Start();

            return blink;
        }

        /// <summary>
        /// Its job is to clear the previous stage's board loot and make sure the right balls are in
        /// position before new bricks are placed.
        /// </summary>
        void ResetForNextLevel()
        {
            // Looping backward lets RemoveAt shrink the list without skipping the next item.
            // Falling loot in _fallingLoot is not touched here.
            for (int i = _gameLoot.Count - 1; i >= 0; i--)
            {
                _gameLoot[i].Remove();
                _gameLoot.RemoveAt(i);
            }

            // A fresh ball is made only when none survived. Each surviving ball, up to three, is
            // worth 500 points and is placed in one of three fixed slots.
            if (_balls.Count == 0)
                CreateBall(false);
            else
            {
                _points += 500;
                ShowPoints(500, _balls[0]);
                // The surviving balls go to three fixed slots 600 pixels down: the first ball to
                // the centre (2.4, 6), the second to (1.2, 6) and the third to (3.6, 6).
                _balls[0].Position = new Vector2(240, 600) / _scale;

                if (_balls.Count > 1)
                {
                    _points += 500;
                    ShowPoints(500, _balls[1]);
                    _balls[1].Position = new Vector2(120, 600) / _scale;
                }

                if (_balls.Count > 2)
                {
                    _points += 500;
                    ShowPoints(500, _balls[2]);
                    _balls[2].Position = new Vector2(360, 600) / _scale;
                }
            }
        }

        /// <summary>
        /// Only normal balls are launched. Fireballs in flight keep their own movement.
        /// </summary>
        void StartLevel()
        {
            for (int i = _balls.Count - 1; i >= 0; i--)
                StartBall(_balls[i]);
        }

        void StartBall(BrickBreakerBallEntity ball)
        {
            // Using the current factor means a slow-down that is still active when a stage starts
            // or a ball is added also applies to the new launch.
            ball.Speed = _ballSpeed * _ballSpeedFactor;
            SetBallColorFromSpeed(ball);
            ball.EnsureVelocity();
            // The launch angle is random between 225 and 315 degrees, which is upward within 45
            // degrees of vertical.
            ball.StartMovement(MathUtil.RandomFloat((float)(Math.PI * 1.25f), (float)(Math.PI * 1.75f)));
        }

        /// <summary>
        /// Holds every brick created for the current stage. RunLevel treats an empty list as the
        /// stage being cleared, and RemoveBrick is the only method here that takes bricks out.
        /// </summary>
        List<BrickBreakerBrickEntity> _bricks = new List<BrickBreakerBrickEntity>();
        /// <summary>
        /// Width and height are already in world units. RunLevel passes 480 / _scale / rowLength
        /// and 35 / _scale.
        /// </summary>
        BrickBreakerBrickEntity CreateBrick(float width, float height, BrickBreakerBlockType type)
        {
            BrickBreakerBrickEntity brick = new BrickBreakerBrickEntity(EntityManager, BodyType.Static, 1, 1, 0, this);

            brick.Width = width;
            brick.Height = height;
            brick.Type = type;
            brick.EndInit();

            brick.Layer = GameplayLayer;
            EntityManager.Entities.Add(brick);
            _bricks.Add(brick);

            return brick;
        }

        /// <summary>
        /// Worked example: with a 1-unit paddle, a ball 0.25 units right of centre gains 0.25 / 1 ×
        /// 10 = 2.5 in X. With the paddle enlarged to 2 units, the same offset adds only 1.25.
        /// </summary>
        internal void OnPaddleHit(BrickBreakerBallEntity ball)
        {
            // Touching the paddle resets the ball's streak, so chain scoring counts only the
            // bricks broken between paddle hits.
            ball.BricksBroken = 0;
            ball.TotalPoints = 0;
            float middleBallX = ball.Position.X - _bottomPaddle.Position.X;
            // The ball gains sideways speed in proportion to where it hits the paddle. Centre hits
            // add nothing, and edge hits add plus or minus half of _maxEdgeChangeAmount, which is
            // 5 units per second. EnsureVelocity then runs on the new velocity.
            var addedVelocity = new Vector2((middleBallX / _bottomPaddle.Width) * _maxEdgeChangeAmount, 0);

            var velocity = ball.Body.GetLinearVelocity();

            ball.Body.SetLinearVelocity(velocity + addedVelocity);

            ball.EnsureVelocity();

            // A 0.15-second glow is split into two 0.075-second fades with no hold.
            GlowPaddleTimer(Color.Blue, .15f, null);
        }

        /// <summary>
        /// Normal balls only bounce here. Brick damage and destruction are reported separately
        /// through OnBrickDestroyed.
        /// </summary>
        internal void OnBrickHit(BrickBreakerBrickEntity b, BrickBreakerBallEntity ball)
        {
            // A fireball is queued for removal on its first brick contact. It is removed during
            // the next UpdateFireBalls pass rather than inside the contact callback.
            if (_fireBalls.Contains(ball))
                _fireBallsToRemove.Add(ball);
        }

        /// <summary>
        /// The brick is queued and not removed at once. It passes through _bricksToRemove2 and
        /// _bricksToRemove1 before UpdateBricks calls RemoveBrick.
        /// </summary>
        internal void OnBrickDestroyed(BrickBreakerBrickEntity b, BrickBreakerBallEntity ball)
        {
            _bricksToRemove2.Add(b);

            // Every destroyed brick counts toward the lifetime bricks-broken stat, including one
            // destroyed with no ball.
            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("BrickBreakerBricksBroken", 1);

            if (ball != null)
            {
                ball.BricksBroken++;
                // SetValueIfBetter records the longest streak a single ball reaches between paddle
                // touches.
                ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("BrickBreakerHotShot2", ball.BricksBroken);
            }

            // Points grow with the ball's streak, at 100 times the number of bricks broken since
            // its last paddle touch, capped at 1000. For example, the 4th brick scores 400, and
            // the 10th or any later brick scores 1000. Bricks destroyed with no ball always score
            // 100.
            int points = 100;
            if (ball != null)
                points *= ball.BricksBroken;


            if (points > 1000) points = 1000;

            if (ball != null)
            {
                ball.TotalPoints += points;
            }


            _points += points;
            ShowPoints(points, b);
        }

        /// <summary>
        /// The value controls the colour. The 500-point bonus shown in ResetForNextLevel is halfway
        /// between white and green.
        /// </summary>
        void ShowPoints(int value, Entity entity)
        {
            // The popup colour moves from white toward green as the value rises, reaching full
            // green at 1000 points.
            var color = Color.Lerp(Color.White, Color.Green, value / 1000f);
            var scale = new Vector2(3) / _scale;

            // The text starts at zero scale at the entity's position, so nothing is visible until
            // the animation's first step.
            var text = new TextSprite(TaptitudeGame.ZoomUIFont) { Text = "+" + value, Position = entity.Position, Scale = new Vector2(0f), Color = color };
            _effectLayer.SpriteManager.Root.Children.Add(text);

            var v = new FloatFromToAnimation(ClockManager);

            v.From = 0;
            v.To = 1;
            v.Duration = 1;
            v.ProgressTransform = ProgressTransforms.Snake;
            // As the transformed progress f rises, the text grows toward 0.03 scale while its
            // colour fades to transparent.
            v.Apply = (f) =>
            {
                text.Color = color * (1 - f);
                text.Scale = scale * f;
            };

            v.Start();

            // The popup is taken off the effect layer when the animation completes.
            v.Complete += delegate(object s, EventArgs e)
            {
                _effectLayer.SpriteManager.Root.Children.Remove(text);
            };
        }

        /// <summary>
        /// It turns a brick's loot into a falling pickup. Null loot, or a call while the game is
        /// complete or paused, does nothing.
        /// </summary>
        internal void DropLoop(BrickBreakerBrickEntity entity, Loot loot)
        {
            if (loot != null)
            {
                if (!IsComplete && !IsPaused)
                {
                    var origColor = loot.Sprite.Color;
                    // The loot starts transparent and fades in to its own colour before it begins
                    // to fall.
                    loot.Sprite.Color = Color.Transparent;

                    loot.Sprite.Position = entity.Position;
                    loot.Sprite.Scale = new Vector2(1 / _scale);

                    var appear = new ColorFromToAnimation(ClockManager);
                    // From reads the sprite colour that was just set to transparent, so the fade
                    // always starts from fully clear.
                    appear.From = loot.Sprite.Color;
                    appear.To = origColor;
                    appear.Duration = .15f;
                    appear.Apply = (f) =>
                    loot.Sprite.Color = f;



                    appear.Complete += delegate(object s, EventArgs e)
                    {
                        var fall = new Vector2FromToAnimation(ClockManager);
                        fall.From = loot.Sprite.Position;
                        // Loot falls to 900 pixels, below the 800-pixel screen, so UpdateLoot
                        // drops it once it passes 825.
                        fall.To = new Vector2(loot.Sprite.Position.X, 900 / _scale);
                        // The fall takes a random time between 2 and 4.5 seconds. Because the
                        // distance depends on the brick's height, drops from the same row fall at
                        // different speeds.
                        fall.Duration = (double)(MathUtil.RandomFloat(2f, 4.5f));

                        fall.Apply = (f) => loot.Sprite.Position = f;



                        fall.Start();

                        // Loot becomes collectable only after the fade-in completes.
                        _fallingLoot.Add(loot);
                    };

                    appear.Start();
                }
            }
        }

        /// <summary>
        /// Normal balls only. This list drives the three-ball limit, the 500-point stage bonus and
        /// game over when it becomes empty.
        /// </summary>
        List<BrickBreakerBallEntity> _balls = new List<BrickBreakerBallEntity>();

        /// <summary>
        /// ID of the finger steering the paddle. -1 means no finger is tracked, and a new touch may
        /// claim it.
        /// </summary>
        int _touchID = -1;
        /// <summary>
        /// Normal balls have a radius of 0.15 units, or 15 pixels, and fireballs 0.1 units. The
        /// flag also decides which list the ball joins and which colours it gets.
        /// </summary>
        internal BrickBreakerBallEntity CreateBall(bool fireball)
        {
            float radius = 15 / _scale;
            if (fireball)
                radius = 10 / _scale;

            // Balls are dynamic bodies, unlike the static paddle and bricks, so the physics world
            // moves them.
            var ball = new BrickBreakerBallEntity(EntityManager, BodyType.Dynamic, 1, 1, 0, Content);
            ball.Radius = radius;
            ball.EndInit();

            ball.Layer = GameplayLayer;
            EntityManager.Entities.Add(ball);

            if (fireball)
            {
                ball.TaptitudeSprite.Color = Color.Red;
                ball.TaptitudeSprite.StrokeColor = Color.Orange;
                _fireBalls.Add(ball);
            }
            else
            {
                ball.TaptitudeSprite.Color = Theme.CircleColor;
                ball.TaptitudeSprite.StrokeColor = Theme.CircleStrokeColor;
                _balls.Add(ball);
            }

            // Every new ball starts at the centre, 600 pixels down. ShootFireball moves fireballs
            // to the paddle afterwards.
            ball.Position = new Vector2(240, 600) / _scale;
            return ball;
        }

        /// <summary>
        /// It also clears any pending fireball removal, so UpdateFireBalls never keeps a reference
        /// to a ball that is already gone.
        /// </summary>
        internal void RemoveBall(BrickBreakerBallEntity b)
        {
            // The ball is taken out of every list, so this works for both normal balls and
            // fireballs.
            EntityManager.Entities.Remove(b);
            _balls.Remove(b);
            _fireBalls.Remove(b);

            _fireBallsToRemove.Remove(b);
        }


        /// <summary>
        /// It is called from UpdateBricks one frame after the brick is destroyed. Taking it out of
        /// _bricks is what lets RunLevel's wait finish.
        /// </summary>
        internal void RemoveBrick(BrickBreakerBrickEntity b)
        {
            EntityManager.Entities.Remove(b);
            _bricks.Remove(b);
        }

        #region Update/Draw

        /// <summary>
        /// OnBrickHit adds fireballs here and UpdateFireBalls removes them. RemoveBall also clears
        /// entries from it.
        /// </summary>
        List<BrickBreakerBallEntity> _fireBallsToRemove = new List<BrickBreakerBallEntity>();
        List<BrickBreakerBallEntity> _fireBalls = new List<BrickBreakerBallEntity>();
        /// <summary>
        /// DropLoop adds loot here once the fade-in ends. It leaves the list when it is collected
        /// or falls past the bottom.
        /// </summary>
        List<Loot> _fallingLoot = new List<Loot>();
        /// <summary>
        /// Loot placed on the board by RunLevel. Only balls can collect it, and ResetForNextLevel
        /// clears what remains.
        /// </summary>
        List<Loot> _gameLoot = new List<Loot>();

        /// <summary>
        /// Bricks that UpdateBricks removes this frame, queued during the previous frame.
        /// </summary>
        List<BrickBreakerBrickEntity> _bricksToRemove1 = new List<BrickBreakerBrickEntity>();
        /// <summary>
        /// Bricks destroyed during the current frame. OnUpdate moves them into _bricksToRemove1
        /// after this frame's updates.
        /// </summary>
        List<BrickBreakerBrickEntity> _bricksToRemove2 = new List<BrickBreakerBrickEntity>();

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = true;
            // The score text moves down 60 pixels, or 70 when the top 80 pixels are usable.
            ScoreSprite.Position += new Vector2(0, 60 + (TaptitudeGame.CanUseTop80Pixels() ? 10 : 0));
        }


        /// <summary>
        /// No reset of its own. The slow, fireball and enlarge counters are not touched here.
        /// </summary>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (!IsComplete)
            {
                // Bonus coin values are 1 for a coin, 5 for a dollar, 25 for a dollar stack and
                // 100 for a diamond. Upgrade loot grants its upgrade instead. Nothing is granted
                // once the game is complete.
                if (loot is CoinLoot)
                    BonusCoins += 1;
                else if (loot is DollarLoot)
                    BonusCoins += 5;
                else if (loot is DollarStackLoot)
                    BonusCoins += 25;
                else if (loot is DiamondLoot)
                    BonusCoins += 100;
                else if (loot is UpgradeLoot)
                    CollectUpgradeReward(loot as UpgradeLoot);
            }

        }

        /// <summary>
        /// The order inside the update matters. Last frame's bricks are removed first, then the
        /// paddle moves before loot is tested against its box, and normal balls are culled before
        /// fireballs.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsComplete)
            {
                UpdateBricks(time);
                UpdatePaddle(time);
                UpdateLoot(time);
                UpdateBalls();
                UpdateFireBalls();

                // Bricks destroyed this frame go to _bricksToRemove2 and only move to
                // _bricksToRemove1 after the frame's updates, so UpdateBricks removes them one
                // frame later. Their physics bodies are not torn out during the contact callback
                // that reported the hit.
                _bricksToRemove1.AddRange(_bricksToRemove2);
                _bricksToRemove2.Clear();
            }
        }

        /// <summary>
        /// Walks backward because RemoveBall takes the fireball out of _fireBalls during the loop.
        /// </summary>
        void UpdateFireBalls()
        {
            for (int i = _fireBalls.Count - 1; i >= 0; i--)
            {
                bool remove = false;

                if (_fireBallsToRemove.Contains(_fireBalls[i]))
                    remove = true;

                // A fireball that rises above 180 pixels, just above the brick grid's 190-pixel
                // start, is removed.
                if (_fireBalls[i].Position.Y < 180 / _scale)
                    remove = true;

                // Either reason removes the ball only once, because both checks just set the same
                // flag.
                if (remove)
                    RemoveBall(_fireBalls[i]);
            }
        }

        void UpdateBalls()
        {
            // A ball is lost once it is fully outside the 480 by 800 screen on any side, in
            // practice by falling past the paddle.
            for (int i = _balls.Count - 1; i >= 0; i--)
                if (_balls[i].Position.X > 480 / _scale + _balls[i].Radius || _balls[i].Position.X < 0 / _scale - _balls[i].Radius ||
                    _balls[i].Position.Y > 800 / _scale + _balls[i].Radius || _balls[i].Position.Y < 0 / _scale - _balls[i].Radius)
                {
                    // RemoveBall shrinks _balls, which is why this loop also runs from the end.
                    RemoveBall(_balls[i]);
                }


            // Losing every normal ball ends the game, even in the middle of a stage.
            if (_balls.Count == 0)
                OnLevelComplete();

        }

        /// <summary>
        /// The tilt upgrade key decides between accelerometer steering and touch steering each
        /// frame. Both paths change only X, and Y stays where LoadLevel put it.
        /// </summary>
        void UpdatePaddle(GameEngineTime time)
        {
            if (EnabledUpgrades.ContainsKey("TiltPaddle"))
            {
                var inputManager = ServiceCache<IInputManager>.Get(ScreenManager.Game);

                // Vector3.Up has an X of 0, so without an accelerometer the tilt target is the
                // centre at 2.4 units.
                Vector3 accel = Vector3.Up;
                if (inputManager.Accelerometer != null)
                    accel = inputManager.Accelerometer.Gravity;

                // With the tilt upgrade, a gravity X of plus or minus 1 moves the target 7 units
                // either side of centre. The target is then clamped so the paddle stays inside the
                // walls.
                var posx = accel.X * _acelAmount / _scale;
                var posx2 = posx + 240 / _scale;

                // Worked example: a gravity X of 0.3 gives 0.3 × 7 + 2.4 = 4.5, which is clamped
                // to 4.8 − 0.5 = 4.3 for a 1-unit paddle. Starting from 2.4, one frame moves the
                // paddle to 4.3 × 0.15 + 2.4 × 0.85 = 2.685.
                posx2 = Math.Max(_bottomPaddle.Width / 2, posx2);
                posx2 = Math.Min(480 / _scale - _bottomPaddle.Width / 2, posx2);

                // A NaN or infinite accelerometer reading sends the target back to centre instead
                // of spreading through the blend into the paddle position.
                if (float.IsInfinity(posx2) || float.IsNaN(posx2))
                    posx2 = 240 / _scale;

                // The paddle moves 15% of the way to the target each frame, which smooths out
                // accelerometer jitter.
                _bottomPaddle.Position = new Vector2(posx2 * _rollerPositionBlend + _bottomPaddle.Position.X * (1 - _rollerPositionBlend), _bottomPaddle.Position.Y);


            }
            else
            {
                // Touch control places the paddle directly under the touch with no smoothing and
                // no clamping to the walls.
                _bottomPaddle.Position = new Vector2(_lastTouchPosition / _scale, _bottomPaddle.Position.Y);
            }
        }


        /// <summary>
        /// Walks backward so RemoveAt keeps the remaining indices valid.
        /// </summary>
        void UpdateBricks(GameEngineTime time)
        {
            // This drains the list queued in the previous frame. Bricks destroyed during this
            // frame sit in _bricksToRemove2 until OnUpdate moves them across.
            for (int i = _bricksToRemove1.Count - 1; i >= 0; i--)
            {
                // RemoveBrick takes the brick out of the entity manager and out of _bricks, which
                // can end RunLevel's wait.
                RemoveBrick(_bricksToRemove1[i]);
                _bricksToRemove1.RemoveAt(i);
            }

        }

        /// <summary>
        /// First falling loot is checked against the paddle and balls, then board loot against
        /// balls alone.
        /// </summary>
        void UpdateLoot(GameEngineTime time)
        {
            // The paddle sprite's box is moved to the sprite's position so it can be compared with
            // loot positions in the same world space.
            BoundingRect tempPaddleBox = _bottomPaddle.RectangleSprite.BoundingRectangle(1f);
            tempPaddleBox.Translate(_bottomPaddle.RectangleSprite.Position);

            // 25 pixels, or 0.25 units. It is used both as the margin below the screen and as the
            // reach added to a ball's radius.
            float dropCheckAmount = 25 / _scale;

            for (int i = _fallingLoot.Count - 1; i >= 0; i--)
            {
                var drop = _fallingLoot[i];

                // Falling loot that goes 25 pixels past the bottom of the screen is dropped
                // without being collected.
                if (drop.Sprite.Position.Y > (800 / _scale + dropCheckAmount))
                {
                    // Only the list entry is removed here. No Collect call is made, so the player
                    // gets nothing for it.
                    _fallingLoot.RemoveAt(i);
                }
                else
                {
                    bool hit = false;
                    // Falling loot is collected when it touches the paddle or comes within 25
                    // pixels of a ball's edge.
                    if (BoundingRect.ContainsPoint(tempPaddleBox, drop.Sprite.Position))
                        hit = true;
                    else
                    {
                        for (int j = 0; j < _balls.Count; j++)
                        {
                            // Worked example: a normal ball's radius is 0.15, so falling loot
                            // within 0.4 units, or 40 pixels, of its centre is collected.
                            var length = (_balls[j].Position - drop.Sprite.Position).Length();
                            if (length < dropCheckAmount + _balls[j].Radius)
                            {
                                hit = true;
                                break;
                            }
                        }

                    }

                    if (hit)
                    {
                        _fallingLoot[i].Collect();
                        _fallingLoot.RemoveAt(i);
                    }
                }
            }

            // Board loot does not move, so only ball distance is tested. The loop runs backward
            // because collected items are removed with RemoveAt.
            for (int i = _gameLoot.Count - 1; i >= 0; i--)
            {
                var drop = _gameLoot[i];

                bool hit = false;

                for (int j = 0; j < _balls.Count; j++)
                {
                    var length = (_balls[j].Position - drop.Sprite.Position).Length();
                    // Loot placed on the board needs a closer ball, within 1/1.2 of the
                    // falling-loot radius, and the paddle cannot collect it.
                    if (length * 1.2 < dropCheckAmount + _balls[j].Radius)
                    {
                        hit = true;
                        break;
                    }
                }

                if (hit)
                {
                    _gameLoot[i].Collect();
                    _gameLoot.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Drawing is left entirely to the base screen and its layers.
        /// </summary>
        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }
        #endregion

        /// <summary>
        /// The float score is assigned as is, so all point values come from _points.
        /// </summary>
        public override void UpdateScore()
        {
            Score = _points;
        }



        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // Only the first finger to touch down steers the paddle. Other touches are ignored
            // until that finger lifts.
            if (!IsPaused && !IsComplete)
                if (_touchID == -1)
                {
                    // The ID is recorded even for a touch above the cutoff, so that finger still
                    // blocks other touches until it lifts.
                    _touchID = id;

                    // Touches above 600 pixels still claim the steering finger but do not move the
                    // paddle. This leaves the upper screen free for HUD taps.
                    if (position.Y > _cuttoffY)
                        _lastTouchPosition = position.X;
                }
        }
        /// <summary>
        /// Moves from any finger other than the tracked one are ignored. Moves above the cutoff
        /// keep the last valid X.
        /// </summary>
        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete)
                if (id == _touchID)
                    if (position.Y > _cuttoffY)
                        _lastTouchPosition = position.X;
        }
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (!IsPaused && !IsComplete)
                if (_touchID == id)
                {
                    // Lifting the tracked finger frees the slot. Its final position also moves the
                    // paddle if it is below the cutoff.
                    _touchID = -1;
                    if (position.Y > _cuttoffY)
                        _lastTouchPosition = position.X;
                }
        }

        public override void OnPhoneDeactivated()
        {
            // Releasing the tracked finger here means a touch-end lost during deactivation or
            // pause cannot lock out steering.
            _touchID = -1;
            base.OnPhoneDeactivated();
        }
        /// <summary>
        /// A pause clears the tracked finger. The touch handlers ignore input while paused, so a
        /// lift during the pause would otherwise go unseen.
        /// </summary>
        protected override void OnPaused()
        {
            _touchID = -1;
            base.OnPaused();
        }

        /// <summary>
        /// Set in LoadLevel as the middle layer. Walls, the paddle, bricks and balls are all
        /// assigned to it.
        /// </summary>
        internal ScreenLayer GameplayLayer { get; set; }
    }

}
