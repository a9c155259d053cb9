/*
 * Runs a tile-based maze game: a 28×31 character map becomes a grid of tile types plus wall and
 * pellet sprites, and the engine places a player sprite and four ghost sprites on that grid. Each
 * frame, Update advances the scatter/chase schedule, the fright timer, the bonus item, movement,
 * pellet pickups, ghost release from the pen and collisions. Level flow runs as operation
 * sequences executed by the screen. SetupLevelSequence builds the board and then starts
 * StartLevelSequence, which clears loadingLevels. LifeLostSequence and EndLevelSequence set
 * loadingLevels again and chain back into start or setup, and Update does nothing while that flag
 * is set. The player and ghost sprites receive the engine in their constructors, and its public
 * members (tile lookup, coordinate conversion, speed multipliers, DesiredBehavior, ScaredColor,
 * timers) are the state the engine offers them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Screens.NomMan;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Screens.Games.NomMan
{
    /// <summary>
    /// The engine is itself a sprite. Its Children hold every wall, pellet, actor, life icon and
    /// text sprite, so clearing Children removes the whole board.
    /// </summary>
    class NomManEngine : Sprite
    {
        #region Public members
        /// <summary>
        /// Pixel size of one tile. TileToWorld and WorldToTile both depend on it.
        /// </summary>
        public const int TileWidth = 16;
        public const int TileHeight = 16;
        /// <summary>
        /// The grid dimensions used for the tiles and pellets arrays and for wrap-around in
        /// GetTileType.
        /// </summary>
        public const int TilesWide = 28;
        public const int TilesHigh = 31;
        /// <summary>
        /// Setup assigns only Empty, Wall or Tunnel. A map character that matches no case leaves
        /// the default Empty.
        /// </summary>
        public enum TileType
        {
            Empty,
            Wall,
            Door,
            Tunnel,
            VertWall,
            HorzWall,
            NorthWestCorner,
            NorthEastCorner,
            SouthWestCorner,
            SouthEastCorner
        }
        /// <summary>
        /// Update flips between the two modes each time totalElapsedTime passes the next entry in
        /// behaviorTimers.
        /// </summary>
        public enum BehaviorMode
        {
            Scatter,
            Chase
        }

        /// <summary>
        /// These are the level 1 values. For level 2 and above, setup overwrites every multiplier,
        /// and the level 1 branch leaves these initializers untouched.
        /// </summary>
        public float NomManNormalSpeedMultiplier = 0.8f;
        public float NomManFrightSpeedMultiplier = 0.9f;
        public float GhostNormalSpeedMultiplier = 0.7f;
        public float GhostFrightSpeedMultiplier = 0.5f;
        public float GhostTunnelSpeedMultiplier = 0.4f;
        /// <summary>
        /// Update sets this when a ghost touches the player with no extra lives left. The engine
        /// itself only returns from that frame.
        /// </summary>
        public bool GameOver = false;
        /// <summary>
        /// Update swaps this between blue and white while the fright time is running out, and setup
        /// and each power pellet reset it to blue.
        /// </summary>
        public Color ScaredColor = Color.Blue;
        /// <summary>
        /// Length in seconds of each color swap in the fright warning.
        /// </summary>
        public float FlashTime = 0.25f;
        public int NumberOfFlashes = 4;
        /// <summary>
        /// Setup recomputes both thresholds for every level, and the second is half the first. For
        /// example, level 1 falls through to the 40 case, giving 40 and 20.
        /// </summary>
        public int ElroyThreshhold1 = 20;
        public int ElroyThreshhold2 = 10;
        private int score = 0;
        public int Score
        {
            get
            {
                return score;
            }
        }
        /// <summary>
        /// Used both for floating score numbers and for the round countdown text.
        /// </summary>
        private SpriteFont ScoreFont;
        /// <summary>
        /// Remembers the last state applied by SetUpgradeLife, so repeated calls with the same
        /// value do not grant or remove a life twice.
        /// </summary>
        private bool upgradeLifeGranted;
        /// <summary>
        /// Acts only when the value changes: true grants an extra life and false takes one away.
        /// </summary>
        public void SetUpgradeLife(bool life)
        {
            if (this.upgradeLifeGranted != life)
            {
                this.upgradeLifeGranted = life;
                if (life)
                {
                    this.GrantExtraLife();
                }
                else
                {
                    this.RemoveExtraLife();
                }
            }
        }

        /// <summary>
        /// Lights the icon at the current count and then increments, so icons fill left to right.
        /// With two lives, icon index 2 turns yellow and the count becomes 3.
        /// </summary>
        public void GrantExtraLife()
        {
            if (this.extraLifeSprites[this.extraLives] != null)
            {
                this.extraLifeSprites[this.extraLives].Color = Color.Yellow;
            }
            this.extraLives++;
        }

        /// <summary>
        /// Decrements first, then hides the icon at the new count, which undoes GrantExtraLife. The
        /// count may go below zero, and the icon is skipped in that case.
        /// </summary>
        public void RemoveExtraLife()
        {
            this.extraLives--;
            if (this.extraLives >= 0 && this.extraLifeSprites[this.extraLives] != null)
            {
                this.extraLifeSprites[this.extraLives].Color = Color.Transparent;
            }
        }

        /// <summary>
        /// Adds points, grants one extra life when the score first crosses 10000, and can show the
        /// amount as a fading number.
        /// </summary>
        private void AddScore(int amount, Vector2 location, bool showScore)
        {
            // Only a change that starts below 10000 and ends at or above it triggers the bonus.
            // For example, 9990 + 50 grants a life, but later additions from 10040 do not.
            if (this.score < 10000 && this.score + amount >= 10000)
            {
                this.GrantExtraLife();
                this.playSoundEffect(this.bonusSymbolSound);
            }
            this.score += amount;
            if (showScore)
            {
                // Hiding the player also pauses the game. Update returns early while the player is
                // transparent, so ghosts and the player freeze for the 0.5 s fade.
                this.nomMan.Color = Color.Transparent;
                TextSprite scoreSprite = new TextSprite(this.ScoreFont);
                this.Children.Add(scoreSprite);
                scoreSprite.Text = amount + "";
                scoreSprite.Color = Color.White;
                scoreSprite.Position = location;
                FloatFromToAnimation fadeAnimation = new FloatFromToAnimation(Screen.ClockManager);
                fadeAnimation.From = 1f;
                fadeAnimation.To = 0f;
                fadeAnimation.Duration = 0.5;
                fadeAnimation.ProgressTransform = ProgressTransforms.Snake;
                fadeAnimation.Apply = v =>
                {
                    scoreSprite.Color = Color.White * v;
                };
                // When the fade completes, the text sprite is removed and the player color is
                // restored, which lets Update run again.
                fadeAnimation.Complete += (s, e) =>
                {
                    // The text sprite may already be gone, because setup clears all children when
                    // a level is rebuilt.
                    if (scoreSprite.Parent != null)
                    {
                        scoreSprite.Parent.Children.Remove(scoreSprite);
                    }
                    this.nomMan.Color = Color.Yellow;
                };
                fadeAnimation.Start();
            }
        }
        /// <summary>
        /// Wraps coordinates that are one step off the board, so tunnels connect both edges. For
        /// example, x = -1 reads column 27 and x = 28 reads column 0. The wrap is applied once, so
        /// inputs must lie within one grid width or height of the board.
        /// </summary>
        public TileType GetTileType(int x, int y)
        {
            if (x < 0)
            {
                x += TilesWide;
            }
            else if (x >= TilesWide)
            {
                x -= TilesWide;
            }
            if (y < 0)
            {
                y += TilesHigh;
            }
            else if (y >= TilesHigh)
            {
                y -= TilesHigh;
            }
            return this.tiles[x, y];
        }
        public Frame VerticalTileFrame
        {
            get
            {
                return this.vertTileFrame;
            }
        }
        public Frame HorizontalTileFrame
        {
            get
            {
                return this.horzTileFrame;
            }
        }
        public NomManSprite NomMan
        {
            get
            {
                return this.nomMan;
            }
        }
        public GhostSprite Blinky
        {
            get
            {
                return this.ghosts[0];
            }
        }
        public GhostSprite Pinky
        {
            get
            {
                return this.ghosts[1];
            }
        }
        public GhostSprite Inky
        {
            get
            {
                return this.ghosts[2];
            }
        }
        public GhostSprite Clyde
        {
            get
            {
                return this.ghosts[3];
            }
        }
        /// <summary>
        /// Converts a tile index to the world position of its center, with the grid centered on the
        /// origin. For example, tile (13, 23) gives x = (13 − 14 + 0.5) × 16 = −8 and y = (23 − 15
        /// + 0.5) × 16 = 136.
        /// </summary>
        public Vector2 TileToWorld(int x, int y)
        {
            x -= TilesWide / 2;
            y -= TilesHigh / 2;
            return new Vector2((x + 0.5f) * TileWidth, (y + 0.5f) * TileHeight);
        }
        /// <summary>
        /// Inverse of TileToWorld. The cast to int truncates toward zero, so one is subtracted for
        /// negative coordinates to floor them. For example, x = −8 gives −0.5 − 1 = −1.5, which
        /// truncates to −1 and becomes column 13 after adding 14.
        /// </summary>
        public Vector2 WorldToTile(Vector2 position)
        {
            float x = position.X / TileWidth;
            x -= position.X < 0 ? 1 : 0;
            float y = position.Y / TileHeight;
            y -= position.Y < 0 ? 1 : 0;
            return new Vector2((float)((int)x + TilesWide / 2), (float)((int)y + TilesHigh / 2));
        }
        public bool PoweredUp
        {
            get
            {
                return this.powerUpMode;
            }
        }
        #endregion
        #region Variables
        /// <summary>
        /// The current round. EndLevelSequence increments it, and setup uses it to choose every
        /// per-level table.
        /// </summary>
        public int Level = 1;
        /// <summary>
        /// True while a setup, countdown, life-lost or level-end sequence is running. Update does
        /// nothing until StartLevelSequence clears it.
        /// </summary>
        bool loadingLevels = true;
        /// <summary>
        /// Lives in reserve, which also equals the number of visible life icons.
        /// </summary>
        int extraLives = 2;
        public Random Random = new Random();
        /// <summary>
        /// Reseeded with 0 at every setup, so anything drawing from it repeats the same sequence
        /// each level. Random is not reseeded, and it sets the bonus lifetime.
        /// </summary>
        public Random NotSoRandom = new Random(0);
        /// <summary>
        /// Both arrays are indexed [x, y], like the level map, and setup replaces both for each
        /// level.
        /// </summary>
        TileType[,] tiles = new TileType[TilesWide, TilesHigh];
        FrameSprite[,] pellets = new FrameSprite[TilesWide, TilesHigh];
        /// <summary>
        /// Fixed order: Blinky, Pinky, Inky, Clyde, as the named properties read it.
        /// </summary>
        GhostSprite[] ghosts = new GhostSprite[4];
        public BehaviorMode DesiredBehavior;
        /// <summary>
        /// Seconds of play since the level started. It only advances until every behavior timer has
        /// fired.
        /// </summary>
        float totalElapsedTime = 0;
        /// <summary>
        /// Cumulative times in seconds at which the mode flips, and behaviorIndex points at the
        /// next one.
        /// </summary>
        int[] behaviorTimers = new int[7];
        int behaviorIndex = 0;
        public int NumberPelletsEaten = 0;
        public int NumberPelletsRemaining = 0;
        /// <summary>
        /// True means pellets count toward the first waiting ghost's own counter. False switches to
        /// the shared globalPelletCounter, which LifeLostSequence enables.
        /// </summary>
        bool individualCounter = true;
        int globalPelletCounter = 0;
        /// <summary>
        /// Seconds since the last pellet. When it passes noPelletThreshhold, one waiting ghost is
        /// released.
        /// </summary>
        float timeSincePelletEatern = 0;
        float noPelletThreshhold = 4;
        Frame vertTileFrame;
        Frame horzTileFrame;
        Frame nwTileFrame;
        Frame neTileFrame;
        Frame swTileFrame;
        Frame seTileFrame;
        Frame nomManFrame;
        Frame ghostFrame;
        NomManSprite nomMan;
        /// <summary>
        /// Seconds the player must stand still after eating: 0.03 for a dot and 0.1 for a power
        /// pellet.
        /// </summary>
        float playerDelay = 0;
        Texture2D tileTexture;
        Texture2D spriteTexture;
        public float FrightTime = 0;
        bool powerUpMode = false;
        /// <summary>
        /// Seconds left in the current power-up. flashTimer is the frightTimer value at which the
        /// next color swap happens.
        /// </summary>
        float frightTimer;
        float flashTimer;
        int flashesRemaining;
        /// <summary>
        /// eatenWhilePoweredUp counts ghosts eaten in the current power-up chain and sets the
        /// 200/400/800/1600 value. completeEats counts chains where all four were eaten.
        /// </summary>
        int eatenWhilePoweredUp = 0;
        int completeEats = 0;
        /// <summary>
        /// Five life icons are drawn below the board, and only the first extraLives of them are
        /// visible.
        /// </summary>
        FrameSprite[] extraLifeSprites = new FrameSprite[5];
        FrameSprite bonusCircle;
        /// <summary>
        /// A bonus item and the circle behind it exist from the 70th or 170th pellet until
        /// collected or expired. Both are null otherwise.
        /// </summary>
        Sprites.Loot bonusSymbol;
        float bonusSymbolTimer;
        int BonusSymbolValue;
        /// <summary>
        /// Character map of the current level, indexed [x, y].
        /// </summary>
        char[,] level;
        Color wallColor;
        NomManScreen Screen;
        #endregion
        /// <summary>
        /// Loads textures, the font and sound names, cuts the sprite frames, and loads level data.
        /// It then starts the first setup sequence, so construction begins play without a separate
        /// call.
        /// </summary>
        public NomManEngine(NomManScreen screen)
        {
            this.Screen = screen;
            ContentManager Content = screen.Content;
            this.tileTexture = Content.Load<Texture2D>("Images\\NomMan\\tiles");
            this.spriteTexture = Content.Load<Texture2D>("Images\\NomMan\\sprites");
            this.ScoreFont = Content.Load<SpriteFont>("Fonts\\nes_large");
            this.pelletSound = "Sounds\\Coin";
            this.applauseSound = "Sounds\\applause";
            this.bonusSymbolSound = "Sounds\\upgradeloot";
            this.nomManKilledSound = this.ghostKilledSound = "Sounds\\pop1";
            this.powerUpSound = "Sounds\\powerup";
            // Tile frames are 16×16 cuts at half-tile offsets in the tile texture: x at 8, 40, 72
            // or 104 pixels and y at 8 or 40. The origin is at the tile center, so sprite
            // positions are tile centers.
            this.vertTileFrame = new Frame(
                tileTexture,
                new Rectangle(TileWidth / 2, TileHeight / 2, TileWidth, TileHeight),
                new Vector2(TileWidth / 2, TileHeight / 2),
                SpriteEffects.None);
            this.horzTileFrame = new Frame(tileTexture,
                new Rectangle(5 * TileWidth / 2, TileHeight / 2, TileWidth, TileHeight),
                new Vector2(TileWidth / 2, TileHeight / 2),
                SpriteEffects.None);
            this.nwTileFrame = new Frame(
                tileTexture,
                new Rectangle(9 * TileWidth / 2, TileHeight / 2, TileWidth, TileHeight),
                new Vector2(TileWidth / 2, TileHeight / 2),
                SpriteEffects.None);
            this.neTileFrame = new Frame(tileTexture,
                new Rectangle(13 * TileWidth / 2, TileHeight / 2, TileWidth, TileHeight),
                new Vector2(TileWidth / 2, TileHeight / 2),
                SpriteEffects.None);
            this.swTileFrame = new Frame(tileTexture,
                new Rectangle(9 * TileWidth / 2, 5 * TileHeight / 2, TileWidth, TileHeight),
                new Vector2(TileWidth / 2, TileHeight / 2),
                SpriteEffects.None);
            this.seTileFrame = new Frame(tileTexture,
                new Rectangle(13 * TileWidth / 2, 5 * TileHeight / 2, TileWidth, TileHeight),
                new Vector2(TileWidth / 2, TileHeight / 2),
                SpriteEffects.None);
            // The player and ghost frames are 32×32, two tiles square, with their origin at the
            // center.
            this.nomManFrame = new Frame(spriteTexture,
                new Rectangle(0, 0, 2 * TileWidth, 2 * TileHeight),
                new Vector2(TileWidth, TileHeight),
                SpriteEffects.None);
            this.ghostFrame = new Frame(spriteTexture,
                new Rectangle(2 * TileWidth, 0, 2 * TileWidth, 2 * TileHeight),
                new Vector2(TileWidth, TileHeight),
                SpriteEffects.None);
            // Level data must be loaded before setup, because setup asks for a map.
            Source.Screens.Games.NomMan.NomManLevels.LoadContent(Content);

            this.Screen.ExecuteSequence(SetupLevelSequence());
        }
        private void playSoundEffect(string effect)
        {
            this.playSoundEffect(effect, 1.0f);
        }
        private void playSoundEffect(string effect, float volume)
        {
            ServiceCache<SoundManager>.Get(this.Screen.TaptitudeGame).PlayEffect(effect, SoundEffectPlayFlags.None, volume);
        }
        /// <summary>
        /// Resets every per-level field, picks a map, applies the level tables, rebuilds the board
        /// and actors, then starts the countdown sequence. It is used both for the first level and
        /// after each cleared level.
        /// </summary>
        IEnumerable<IOperation> SetupLevelSequence()
        {
            // set level state
            NomManStats.LevelReached(this.Screen.TaptitudeGame, this.Level);
            // With the map pack upgrade enabled, each level gets a random map and wall color.
            // Otherwise the classic map and color are used.
            if (this.Screen.EnabledUpgrades.ContainsKey(Source.Screens.Games.NomMan.NomManUpgrades.MapPackOne))
            {
                this.level = Source.Screens.Games.NomMan.NomManLevels.GetRandomLevel();
                this.wallColor = Source.Screens.Games.NomMan.NomManLevels.GetRandomColor();
            }
            else
            {
                this.level = Source.Screens.Games.NomMan.NomManLevels.GetClassicLevel();
                this.wallColor = Source.Screens.Games.NomMan.NomManLevels.GetClassicColor();
            }
            this.NotSoRandom = new Random(0);
            this.DesiredBehavior = BehaviorMode.Scatter;
            this.totalElapsedTime = 0;
            this.behaviorIndex = 0;
            this.NumberPelletsEaten = 0;
            this.NumberPelletsRemaining = 0;
            this.individualCounter = true;
            this.globalPelletCounter = 0;
            this.timeSincePelletEatern = 0;
            this.noPelletThreshhold = 4;
            this.playerDelay = 0;
            this.FrightTime = 0;
            this.powerUpMode = false;
            this.frightTimer = 0;
            this.flashTimer = 0;
            this.flashesRemaining = 0;
            this.ScaredColor = Color.Blue;
            this.FlashTime = 0.25f;
            this.NumberOfFlashes = 4;
            this.eatenWhilePoweredUp = 0;
            this.completeEats = 0;
            // The previous bonus item's sprite is detached from its parent before the reference is
            // dropped.
            if (this.bonusSymbol != null)
            {
                this.bonusSymbol.Sprite.Parent.Children.Remove(this.bonusSymbol.Sprite);
            }
            this.bonusSymbol = null;
            this.bonusSymbolTimer = 0;
            this.BonusSymbolValue = 0;
            this.tiles = new TileType[TilesWide, TilesHigh];
            this.pellets = new FrameSprite[TilesWide, TilesHigh];
            // The timers are cumulative. On level 1 the mode starts as Scatter and flips at 7, 27,
            // 34, 54, 59, 79 and 84 s, ending in Chase after 84 s with no further flips.
            if (this.Level <= 1)
            {
                this.behaviorTimers[0] = 7;
                this.behaviorTimers[1] = 27;
                this.behaviorTimers[2] = 34;
                this.behaviorTimers[3] = 54;
                this.behaviorTimers[4] = 59;
                this.behaviorTimers[5] = 79;
                this.behaviorTimers[6] = 84;
            }
            else if (this.Level <= 4)
            {
                this.behaviorTimers[0] = 7;
                this.behaviorTimers[1] = 27;
                this.behaviorTimers[2] = 34;
                this.behaviorTimers[3] = 54;
                this.behaviorTimers[4] = 59;
                // Both remaining thresholds are equal, so after 1092 s the mode flips to Scatter
                // and then back to Chase on the next frame.
                this.behaviorTimers[5] = 1092;
                this.behaviorTimers[6] = 1092;
                this.NomManNormalSpeedMultiplier = 0.9f;
                this.NomManFrightSpeedMultiplier = 0.95f;
                this.GhostNormalSpeedMultiplier = 0.85f;
                this.GhostFrightSpeedMultiplier = 0.55f;
                this.GhostTunnelSpeedMultiplier = 0.45f;
            }
            else
            {
                this.behaviorTimers[0] = 5;
                this.behaviorTimers[1] = 25;
                this.behaviorTimers[2] = 30;
                this.behaviorTimers[3] = 50;
                this.behaviorTimers[4] = 55;
                this.behaviorTimers[5] = 1092;
                this.behaviorTimers[6] = 1092;
                // From level 5, an idle player releases a waiting ghost after 3 s instead of 4.
                this.noPelletThreshhold = 3;
                // The player runs at full speed from level 5 through 20 and at 0.9 from level 21
                // on.
                this.NomManNormalSpeedMultiplier = this.Level < 21 ? 1 : 0.9f;
                this.NomManFrightSpeedMultiplier = 1;
                this.GhostNormalSpeedMultiplier = 0.95f;
                this.GhostFrightSpeedMultiplier = 0.6f;
                this.GhostTunnelSpeedMultiplier = 0.5f;
            }
            // Points for collecting the bonus item, rising by level to 5000 from level 13.
            if (this.Level == 1)
            {
                this.BonusSymbolValue = 100;
            }
            else if (this.Level == 2)
            {
                this.BonusSymbolValue = 300;
            }
            else if (this.Level <= 4)
            {
                this.BonusSymbolValue = 500;
            }
            else if (this.Level <= 6)
            {
                this.BonusSymbolValue = 700;
            }
            else if (this.Level <= 8)
            {
                this.BonusSymbolValue = 1000;
            }
            else if (this.Level <= 10)
            {
                this.BonusSymbolValue = 2000;
            }
            else if (this.Level <= 12)
            {
                this.BonusSymbolValue = 3000;
            }
            else
            {
                this.BonusSymbolValue = 5000;
            }
            // Power-up length in seconds and the number of warning flashes per level. The table is
            // not monotonic: levels 6 and 10 give 5 s, and level 9 gives 1 s.
            if (this.Level == 1)
            {
                this.FrightTime = 8;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level == 2)
            {
                this.FrightTime = 5;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level == 3)
            {
                this.FrightTime = 4;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level == 4)
            {
                this.FrightTime = 3;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level == 5)
            {
                this.FrightTime = 2;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level == 6)
            {
                this.FrightTime = 5;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level <= 8)
            {
                this.FrightTime = 2;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level == 9)
            {
                this.FrightTime = 1;
                this.NumberOfFlashes = 3;
            }
            else if (this.Level == 10)
            {
                this.FrightTime = 5;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level == 11)
            {
                this.FrightTime = 2;
                this.NumberOfFlashes = 5;
            }
            else if (this.Level <= 13)
            {
                this.FrightTime = 1;
                this.NumberOfFlashes = 3;
            }
            else if (this.Level == 14)
            {
                this.FrightTime = 3;
                this.NumberOfFlashes = 5;
            }
            else
            {
                this.FrightTime = 1;
                this.NumberOfFlashes = 3;
            }
            // The first test matches level 2 only, so level 1 takes the 40 branch.
            if (this.Level == 2)
            {
                this.ElroyThreshhold1 = 30;
            }
            else if (this.Level <= 5)
            {
                this.ElroyThreshhold1 = 40;
            }
            else if (this.Level <= 8)
            {
                this.ElroyThreshhold1 = 50;
            }
            else if (this.Level <= 11)
            {
                this.ElroyThreshhold1 = 60;
            }
            else if (this.Level <= 14)
            {
                this.ElroyThreshhold1 = 80;
            }
            else if (this.Level <= 17)
            {
                this.ElroyThreshhold1 = 100;
            }
            else
            {
                this.ElroyThreshhold1 = 120;
            }
            // Integer division, so 30 gives 15 and 120 gives 60.
            this.ElroyThreshhold2 = this.ElroyThreshhold1 / 2;
            // Removes the previous board, actors, life icons and bonus circle before rebuilding.
            this.Children.Clear();
            // Two 32×32 pellet frames: the dot frame is scaled to half and tinted yellow, and the
            // other is left untinted. Update later uses the yellow tint to tell dots from power
            // pellets.
            Frame bigFrame = new Frame(this.tileTexture, new Rectangle(0, TileHeight*2, TileWidth*2, TileHeight*2), new Vector2(TileWidth, TileHeight), SpriteEffects.None);
            Frame horizontalDashFrame = new Frame(this.tileTexture, new Rectangle(TileWidth*2, TileHeight*2, TileWidth*2, TileHeight*2), new Vector2(TileWidth, TileHeight), SpriteEffects.None);
            FrameSprite wall, pickup;
            char currentTile;
            for (int x = 0; x < TilesWide; x++)
            {
                for (int y = 0; y < TilesHigh; y++)
                {
                    currentTile = this.level[x, y];
                    wall = null;
                    pickup = null;
                    // Map legend: '-' and '~' are horizontal walls ('~' drawn white), '|'
                    // vertical, 'T', '7', 'L', 'J' the four corners, '.' a dot, 'O' a power pellet
                    // and '=' tunnel. Anything else is empty floor.
                    switch (currentTile)
                    {
                        case '-':
                        {
                            this.tiles[x, y] = TileType.Wall;
                            wall = new FrameSprite(this.horzTileFrame);
                            wall.Color = this.wallColor;
                            break;
                        }
                        case '7':
                        {
                            this.tiles[x, y] = TileType.Wall;
                            wall = new FrameSprite(this.neTileFrame);
                            wall.Color = this.wallColor;
                            break;
                        }
                        case 'L':
                        {
                            this.tiles[x, y] = TileType.Wall;
                            wall = new FrameSprite(this.swTileFrame);
                            wall.Color = this.wallColor;
                            break;
                        }
                        case 'J':
                        {
                            this.tiles[x, y] = TileType.Wall;
                            wall = new FrameSprite(this.seTileFrame);
                            wall.Color = this.wallColor;
                            break;
                        }
                        case '.':
                        {
                            this.tiles[x, y] = TileType.Empty;
                            pickup = new FrameSprite(bigFrame);
                            pickup.Color = Color.Yellow;
                            pickup.Scale = new Vector2(0.5f, 0.5f);
                            break;
                        }
                        case 'O':
                        {
                            this.tiles[x, y] = TileType.Empty;
                            pickup = new FrameSprite(horizontalDashFrame);
                            break;
                        }
                        case '|':
                        {
                            this.tiles[x, y] = TileType.Wall;
                            wall = new FrameSprite(this.vertTileFrame);
                            wall.Color = this.wallColor;
                            break;
                        }
                        case 'T':
                        {
                            this.tiles[x, y] = TileType.Wall;
                            wall = new FrameSprite(this.nwTileFrame);
                            wall.Color = this.wallColor;
                            break;
                        }
                        case '~':
                        {
                            this.tiles[x, y] = TileType.Wall;
                            wall = new FrameSprite(this.horzTileFrame);
                            wall.Color = Color.White;
                            break;
                        }
                        case '=':
                        {
                            this.tiles[x, y] = TileType.Tunnel;
                            break;
                        }
                    }
                    if (wall != null)
                    {
                        wall.Position = this.TileToWorld(x, y);
                        this.Children.Add(wall);
                    }
                    // Every pickup is counted in NumberPelletsRemaining, so clearing the level
                    // means eating dots and power pellets alike.
                    if (pickup != null)
                    {
                        this.pellets[x, y] = pickup;
                        pickup.Position = this.TileToWorld(x, y);
                        this.Children.Add(pickup);
                        this.NumberPelletsRemaining++;
                    }
                }
            }
            // Spawn points are shifted right by half a tile, so actors start between two columns.
            // For example, (13, 23) gives (−8, 136) + (8, 0) = (0, 136).
            this.nomMan = new NomManSprite(this, this.nomManFrame, this.TileToWorld(13, 23) + new Vector2(TileWidth / 2, 0));
            this.Children.Add(this.nomMan);
            this.ghosts[0] = new BlinkyGhostSprite(this, this.ghostFrame, this.TileToWorld(13, 11) + new Vector2(TileWidth / 2, 0));
            this.Children.Add(this.ghosts[0]);
            this.ghosts[1] = new PinkyGhostSprite(this, this.ghostFrame, this.TileToWorld(13, 14) + new Vector2(TileWidth / 2, 0));
            this.Children.Add(this.ghosts[1]);
            this.ghosts[2] = new InkyGhostSprite(this, this.ghostFrame, this.TileToWorld(11, 14) + new Vector2(TileWidth / 2, 0));
            this.Children.Add(this.ghosts[2]);
            this.ghosts[3] = new ClydeGhostSprite(this, this.ghostFrame, this.TileToWorld(15, 14) + new Vector2(TileWidth / 2, 0));
            this.Children.Add(this.ghosts[3]);
            // Icons sit on row 33, two rows below the board, in columns 2, 4, 6, 8 and 10.
            for (int i = 0; i < extraLifeSprites.Length; i++)
            {
                this.extraLifeSprites[i] = new FrameSprite(this.nomManFrame);
                this.extraLifeSprites[i].Color = i < this.extraLives ? Color.Yellow : Color.Transparent;
                this.extraLifeSprites[i].Scale = Vector2.One * 1.5f;
                this.extraLifeSprites[i].Position = this.TileToWorld(2 + (i * 2), TilesHigh + 2);
                this.Children.Add(this.extraLifeSprites[i]);
            }
            // The countdown is started from inside setup, and the final zero wait ends this
            // sequence.
            this.Screen.ExecuteSequence(this.StartLevelSequence());
            yield return BasicOps.Wait(0);
        }
        /// <summary>
        /// Resets the player and ghosts, shows the round number and then Ready/Set/GO for 3.5 s in
        /// total, and only then enables Update.
        /// </summary>
        IEnumerable<IOperation> StartLevelSequence()
        {
            this.nomMan.Reset();
            for (int i = 0; i < 4; i++)
            {
                this.ghosts[i].Reset();
            }
            TextSprite roundText = new TextSprite(this.ScoreFont);
            roundText.Position = new Vector2(0, TileHeight * 2.5f);
            roundText.Text = "Round " + this.Level;
            this.Children.Add(roundText);
            yield return BasicOps.Wait(1);
            roundText.Text = "Ready?";
            yield return BasicOps.Wait(1);
            roundText.Text = "Set?";
            yield return BasicOps.Wait(1);
            roundText.Text = "GO!";
            yield return BasicOps.Wait(0.5f);
            this.Children.Remove(roundText);
            this.loadingLevels = false;
        }
        /// <summary>
        /// Freezes play, uses up a life and restarts the countdown without rebuilding the board, so
        /// eaten pellets stay eaten. Ghost release switches to the shared pellet counter.
        /// </summary>
        IEnumerable<IOperation> LifeLostSequence()
        {
            this.loadingLevels = true;
            this.extraLives--;
            yield return BasicOps.Wait(1);
            // The count can be negative or past the icon array, so the icon is hidden only when
            // the index is in range.
            if (this.extraLives >= 0 && this.extraLives < this.extraLifeSprites.Length)
            {
                this.extraLifeSprites[this.extraLives].Color = Color.Transparent;
            }
            this.globalPelletCounter = 0;
            this.individualCounter = false;
            this.Screen.ExecuteSequence(this.StartLevelSequence());
        }
        /// <summary>
        /// Plays applause, freezes play for a second and rebuilds the board for the next level.
        /// </summary>
        IEnumerable<IOperation> EndLevelSequence()
        {
            this.playSoundEffect(this.applauseSound);
            this.loadingLevels = true;
            yield return BasicOps.Wait(1);
            this.Level++;
            this.Screen.ExecuteSequence(this.SetupLevelSequence());
        }
        /// <summary>
        /// Per-frame step, in order: mode schedule, fright timer, bonus expiry, movement, pellet
        /// handling and ghost release, bonus pickup, then ghost collisions. Clearing the last
        /// pellet or touching a ghost returns before later steps.
        /// </summary>
        public void Update(float elapsedTime, Vector2 inputVector)
        {
            if (this.loadingLevels)
            {
                return;
            }
            if (this.behaviorIndex < this.behaviorTimers.Length)
            {
                this.totalElapsedTime += elapsedTime;
                // At most one flip per frame, even if a long frame passes several thresholds.
                if (this.totalElapsedTime > this.behaviorTimers[this.behaviorIndex])
                {
                    this.behaviorIndex++;
                    this.DesiredBehavior = this.DesiredBehavior == BehaviorMode.Chase ? BehaviorMode.Scatter : BehaviorMode.Chase;
                    for (int i = 0; i < 4; i++)
                    {
                        this.ghosts[i].UpdateDesiredState();
                    }
                }
            }
            // With FrightTime 8 and 5 flashes, flashTimer starts at 10 × 0.25 = 2.5. Over the last
            // 2.5 s the color swaps every 0.25 s, then fright ends at zero.
            if (this.powerUpMode)
            {
                this.frightTimer -= elapsedTime;
                if (this.frightTimer <= 0)
                {
                    this.powerUpMode = false;
                    this.nomMan.EndPowerup();
                    for (int i = 0; i < 4; i++)
                    {
                        this.ghosts[i].NoLongerFrightened();
                    }
                }
                else if (this.frightTimer <= this.flashTimer)
                {
                    this.flashesRemaining--;
                    this.flashTimer = this.flashesRemaining * this.FlashTime;
                    this.ScaredColor = this.ScaredColor == Color.Blue ? Color.White : Color.Blue;
                }
            }
            if (this.bonusSymbol != null)
            {
                this.bonusSymbolTimer -= elapsedTime;
                if (this.bonusSymbolTimer <= 0)
                {
                    this.bonusSymbol.Remove();
                    this.bonusSymbol = null;
                    this.Children.Remove(this.bonusCircle);
                    this.bonusCircle = null;
                }
            }
            // The player is transparent while a score popup fades, and this pauses everything but
            // the timers above.
            if (this.nomMan.Color == Color.Transparent)
            {
                return;
            }
            // A delay longer than the frame is consumed. Otherwise the player moves for the
            // leftover time. For example, a 0.03 s delay over 0.016 s frames leaves 0.014, then
            // the player moves 0.002 s on the next frame.
            if (this.playerDelay > elapsedTime)
            {
                this.playerDelay -= elapsedTime;
            }
            else
            {
                this.nomMan.Update(elapsedTime - this.playerDelay, inputVector);
                this.playerDelay = 0;
            }
            for (int i = 0; i < 4; i++)
            {
                this.ghosts[i].Update(elapsedTime, Vector2.Zero);
            }
            // The pellet check uses the tile under the player's center.
            Vector2 tilePos = this.WorldToTile(this.nomMan.Position);
            Sprite pickup = this.pellets[(int)tilePos.X, (int)tilePos.Y];
            if (pickup != null)
            {
                this.NumberPelletsEaten++;
                this.NumberPelletsRemaining--;
                // Eating the last pellet ends the level at once, and the rest of this frame is
                // skipped.
                if (this.NumberPelletsRemaining == 0)
                {
                    this.Screen.ExecuteSequence(this.EndLevelSequence());
                    return;
                }
                // A bonus item appears at the 70th and the 170th eaten pellet if none is showing.
                // It sits in a circle centered just below the pen and lasts 9 to 10 s.
                if (this.NumberPelletsEaten == 70 && this.bonusSymbol == null)
                {
                    this.bonusCircle = new FrameSprite(this.nomManFrame);
                    this.bonusCircle.Scale = Vector2.One * 2;
                    this.bonusCircle.Position = this.TileToWorld(13, 17) + new Vector2(TileWidth / 2, 0);
                    this.Children.Add(this.bonusCircle);
                    this.bonusSymbol = new Sprites.UpgradeLoot(
                        this.Screen, 
                        ServiceCache<Upgrades.UpgradeInventoryService>.Get(this.Screen.TaptitudeGame).GetRandomLootUpgrade(),
                        this.bonusCircle,
                        Vector2.Zero
                    );
                    this.bonusSymbol.Sprite.Scale = Vector2.One * 0.25f;
                    this.bonusSymbolTimer = (float)this.Random.NextDouble() + 9;
                }
                else if (this.NumberPelletsEaten == 170 && this.bonusSymbol == null)
                {
                    this.bonusCircle = new FrameSprite(this.nomManFrame);
                    this.bonusCircle.Scale = Vector2.One * 2;
                    this.bonusCircle.Position = this.TileToWorld(13, 17) + new Vector2(TileWidth / 2, 0);
                    this.Children.Add(this.bonusCircle);
                    this.bonusSymbol = new Sprites.UpgradeLoot(
                        this.Screen,
                        ServiceCache<Upgrades.UpgradeInventoryService>.Get(this.Screen.TaptitudeGame).GetRandomLootUpgrade(),
                        this.bonusCircle,
                        Vector2.Zero
                    );
                    this.bonusSymbol.Sprite.Scale = Vector2.One * 0.25f;
                    this.bonusSymbolTimer = (float)this.Random.NextDouble() + 9;
                }
                this.timeSincePelletEatern = 0;
                // Any eaten pellet releases Inky if he is still waiting in the pen.
                if (this.Inky.State == GhostSprite.GhostState.WaitingInPen)
                {
                    this.Inky.ExitHouse();
                }
                // Clearing the grid entry stops the same pellet from being counted again on the
                // next frame.
                pickup.Parent.Children.Remove(pickup);
                this.pellets[(int)tilePos.X, (int)tilePos.Y] = null;

                this.Screen.AwardPellet(pickup);

                // The dot tint set in setup is what separates dots from power pellets here.
                if (pickup.Color == Color.Yellow)
                {
                    NomManStats.ReportDotEaten(Screen.TaptitudeGame);
                    this.playSoundEffect(this.pelletSound, 0.5f);
                    this.playerDelay = 0.03f;
                    this.AddScore(10, pickup.Position, false);
                }
                else
                {
                    NomManStats.ReportEnergizerEaten(Screen.TaptitudeGame);
                    this.playSoundEffect(this.powerUpSound);
                    this.playerDelay = 0.1f;
                    this.AddScore(50, pickup.Position, false);
                    // tell the ghosts to be frightened
                    for (int i = 0; i < 4; i++)
                    {
                        this.ghosts[i].BecomeFrightened();
                    }
                    // Each flash is two color swaps, so the count is doubled.
                    this.flashesRemaining = this.NumberOfFlashes * 2;
                    this.flashTimer = this.flashesRemaining * this.FlashTime;
                    this.ScaredColor = Color.Blue;
                    // The eat counter resets only when a new power-up starts. A power pellet eaten
                    // during fright keeps the 200/400/800/1600 chain going and restarts the timer.
                    if (!this.powerUpMode)
                    {
                        this.eatenWhilePoweredUp = 0;
                    }
                    this.powerUpMode = true;
                    this.frightTimer = this.FrightTime;
                    this.nomMan.BeginPowerup();
                }
                // Only the first ghost still waiting, in the order Pinky, Inky, Clyde, has a
                // pellet counted.
                if (this.individualCounter)
                {
                    // no global counter - test against the individual ghosts
                    if (this.Pinky.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Pinky.CountPellet();
                    }
                    else if (this.Inky.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Inky.CountPellet();
                    }
                    else if (this.Clyde.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Clyde.CountPellet();
                    }
                }
                else
                {
                    // After a lost life, ghosts leave at the 7th, 17th and 32nd pellet. Clyde
                    // leaving at 32 switches back to individual counters. If he is not waiting
                    // then, the shared counter stays in use.
                    this.globalPelletCounter++;
                    if (this.globalPelletCounter == 7 && this.Pinky.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Pinky.ExitHouse();
                    }
                    else if (this.globalPelletCounter == 17 && this.Inky.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Inky.ExitHouse();
                    }
                    else if (this.globalPelletCounter == 32 && this.Clyde.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Clyde.ExitHouse();
                        this.individualCounter = true;
                    }
                }
            }
            else
            {
                this.timeSincePelletEatern += elapsedTime;
                // Subtracting the threshold keeps the leftover time. If no pellets are eaten, one
                // waiting ghost leaves every 4 s (3 s from level 5).
                if (this.timeSincePelletEatern > this.noPelletThreshhold)
                {
                    this.timeSincePelletEatern -= this.noPelletThreshhold;
                    if (this.Pinky.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Pinky.ExitHouse();
                    }
                    else if (this.Inky.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Inky.ExitHouse();
                    }
                    else if (this.Clyde.State == GhostSprite.GhostState.WaitingInPen)
                    {
                        this.Clyde.ExitHouse();
                    }
                }
            }
            if (this.bonusSymbol != null)
            {
                Vector2 delta = this.nomMan.Position - this.bonusCircle.Position;
                // The bonus is collected when the player's center is within one tile (16 px) of
                // the circle's center.
                if (delta.LengthSquared() <= (TileWidth * TileWidth))
                {
                    NomManStats.ReportBonusSymbolEaten(Screen.TaptitudeGame);
                    this.playSoundEffect(bonusSymbolSound);
                    this.AddScore(this.BonusSymbolValue, this.bonusSymbol.Sprite.Position, true);
                    this.bonusSymbol.Collect();
                    this.bonusSymbol = null;
                    this.Children.Remove(this.bonusCircle);
                    this.bonusCircle = null;
                }
            }
            // The collision reach is 16 px while powered up and 8 px otherwise, compared as
            // squares: 256 and 64.
            int closeEnough = this.PoweredUp ? TileWidth * TileWidth : TileWidth * TileWidth / 4;
            for (int i = 0; i < 4; i++)
            {
                // Ghosts heading back to or into the pen cannot touch the player.
                if (this.ghosts[i].State != GhostSprite.GhostState.ReturningToPen && this.ghosts[i].State != GhostSprite.GhostState.EnteringPen)
                {
                    Vector2 delta = this.nomMan.Position - this.ghosts[i].Position;
                    if (delta.LengthSquared() <= closeEnough)
                    {
                        // ghost is still alive
                        if (this.PoweredUp)
                        {
                            // eat the ghost
                            NomManStats.ReportGhostEaten(Screen.TaptitudeGame);
                            this.playSoundEffect(this.ghostKilledSound);
                            this.ghosts[i].ReturnToHome();
                            int score = 0;
                            this.eatenWhilePoweredUp++;
                            // Eating all four ghosts in one power-up completes a set, and the
                            // fourth completed set awards 12000, shown above the top of the board.
                            if (this.eatenWhilePoweredUp == 4)
                            {
                                // eating super combo
                                this.completeEats++;
                                if (this.completeEats == 4)
                                {
                                    this.AddScore(12000, new Vector2(0, -(TilesHigh + 1) * TileHeight / 2), true);
                                }
                            }
                            // Ghost value doubles with each ghost eaten in a chain: 200, 400, 800,
                            // then 1600 for the fourth and any later ones.
                            switch (this.eatenWhilePoweredUp)
                            {
                                case 1:
                                    score = 200;
                                    break;
                                case 2:
                                    score = 400;
                                    break;
                                case 3:
                                    score = 800;
                                    break;
                                case 4:
                                default:
                                    score = 1600;
                                    break;
                            }
                            this.AddScore(score, this.ghosts[i].Position, true);
                        }
                        else
                        {
                            // ghost eats you
                            this.playSoundEffect(this.nomManKilledSound);
                            // With no reserve lives the frame only sets GameOver and returns.
                            // Otherwise the life-lost sequence freezes play and restarts the
                            // round.
                            if (this.extraLives <= 0)
                            {
                                this.GameOver = true;
                                return;
                            }
                            else
                            {
                                this.Screen.ExecuteSequence(this.LifeLostSequence());
                                return;
                            }
                        }
                    }
                }
            }
        }

        #region Sounds
        /// <summary>
        /// Asset names for effects, assigned in the constructor. The ghost-eaten and player-caught
        /// sounds share one asset.
        /// </summary>
        string applauseSound;
        string pelletSound;
        string ghostKilledSound;
        string nomManKilledSound;
        string powerUpSound;
        string bonusSymbolSound;
        #endregion

    }
}
