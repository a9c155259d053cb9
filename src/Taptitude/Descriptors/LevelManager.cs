/*
 * Builds the catalogue of mini-game levels, arranges them into a release made of volumes, and
 * supplies the score-formatting and star-rating helpers each level carries. The constructor fills
 * AllLevels in a fixed order and then calls GetGameReleaseDescriptor, which slices that list by
 * index into a New Release volume, numbered tiers and a retired volume. Initialize must be called
 * afterwards to attach each level's XML element from the game's content. GameOfTheDay and
 * GameOfTheHour pick levels with date-seeded random draws and skip the retired volume of the
 * stored release, so they depend on the constructor having run. The static ToStarsAsc and
 * ToStarsDesc factories and the CountConverter and TimeConverter delegates are handed to each
 * level, and LastPlayed passes changes on to the game object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Taptitude.Screens;
using SelsaVik;
using MiveNix.Screens;
using TalreRia;

namespace Taptitude.Descriptors
{
  /// <summary>
  /// Owns the level list and the release built from it; lookups by index, by retired status and the
  /// timed daily and hourly picks all go through AllLevels and GameReleaseDescriptor.
  /// </summary>
  public class LevelManager
  {
    /// <summary>
    /// Game object used in two places below: BindLevelXml loads the level XML through its Content
    /// manager, and the LastPlayed setter passes the played level's ID to it, which requires it to
    /// be a TaptitudeGame.
    /// </summary>
    ZoomShell.ZoomGame _game;
    Dictionary<int, LevelDescriptor> _hashLookup = new Dictionary<int, LevelDescriptor>();

    /// <summary>
    /// AllLevels must be assigned before GameReleaseDescriptor is computed at the end, because that
    /// call indexes into the list; the XML data is not bound here but later in Initialize.
    /// </summary>
    public LevelManager(ZoomShell.ZoomGame game)
    {
      _game = game;
      
      // Leaves every theme property at its default value; the levels given bw use those defaults.
      var bw = new TaptitudeTheme(){
      };
      // Each palette below sets the same four color properties and is named by several levels, so
      // editing a palette here changes every level that uses it.
      var purple = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.Magenta,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.Azure,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.Pink,
        ParticleColor = Microsoft.Xna.Framework.Color.Purple
      };

      var orange = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.DarkViolet,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.Gold,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.Orchid,
        ParticleColor = Microsoft.Xna.Framework.Color.Pink
      };

      var blue = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.Purple,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.Azure,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.Blue,
        ParticleColor = Microsoft.Xna.Framework.Color.CornflowerBlue
      };

      var green = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.ForestGreen,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.GreenYellow,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.LawnGreen,
        ParticleColor = Microsoft.Xna.Framework.Color.MediumSeaGreen
      };

      var blue2 = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.Turquoise,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.Coral,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.Pink,
        ParticleColor = Microsoft.Xna.Framework.Color.Orange
      };

      var purple2 = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.HotPink,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.Yellow,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.Red,
        ParticleColor = Microsoft.Xna.Framework.Color.Purple
      };

      var green2 = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.HotPink,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.Teal,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.LawnGreen,
        ParticleColor = Microsoft.Xna.Framework.Color.Turquoise
      };

      var orange2 = new TaptitudeTheme()
      {
        CircleColor = Microsoft.Xna.Framework.Color.Orange,
        SecondaryCircleColor = Microsoft.Xna.Framework.Color.LightGreen,
        CircleStrokeColor = Microsoft.Xna.Framework.Color.White,
        ParticleColor = Microsoft.Xna.Framework.Color.Yellow
      };


      
      // Every level receives one of these three values as the argument after its sort direction,
      // so changing one of them affects every level that uses it.
      var fastest = 10;
      var short_game = 30;
      var long_game = 75;



      // Order matters: GetGameReleaseDescriptor puts index 0 alone into New Release and cuts the
      // rest into tiers of five in list order, so inserting or moving an entry shifts every later
      // level into a different tier. Each ID is also matched against the XML ID attribute and
      // looked up by the preview release. Entries with SortDirection.Ascending use ToStarsDesc
      // with falling thresholds, so a lower score earns more stars; all other entries use
      // ToStarsAsc.
      this.AllLevels = new List<LevelDescriptor>()
        { 
          new LevelDescriptor("moonminer", "Moon Miner", purple,     CountConverter, SortDirection.Descending, long_game,   ToStarsAsc(2000,5000,10000, 20000, 50000), (sm, lvl) => new MoonMinerGameScreen(sm, lvl)),
          new LevelDescriptor("memorymatch", "Memory Match", bw,   TimeConverter, SortDirection.Ascending, fastest,   ToStarsDesc(90000,70000,50000,40000,30000), (sm, lvl) => new MemoryMatchScreen(sm, lvl)), 
          new LevelDescriptor("drawtriangle", "Draw a Triangle", green, CountConverter, SortDirection.Descending, fastest,   ToStarsAsc(100, 300, 750, 1500, 2000), (sm, lvl) => new DrawTriangleScreen(sm, lvl)),
          new LevelDescriptor("elematch", "Elematch", blue2,       CountConverter, SortDirection.Descending, fastest, ToStarsAsc(1000, 3000, 5000, 7000, 10000), (sm, lvl) => new ElematchScreen(sm, lvl)),
          new LevelDescriptor("shapeninja", "Shape Ninja", green,  CountConverter, SortDirection.Descending, short_game, ToStarsAsc(20, 100, 250, 500, 1000), (sm, lvl) => new ShapeNinjaScreen(sm, lvl)),
          new LevelDescriptor("coinminer", "Coin Miner", orange2,    CountConverter, SortDirection.Descending, long_game,  ToStarsAsc(5, 20, 50, 150, 300), (sm, lvl) => new CoinMinerScreen(sm, lvl)),
          new LevelDescriptor("fishfeeder", "Fish Feeder", orange2,   CountConverter, SortDirection.Descending, short_game,  ToStarsAsc(100, 200, 500, 1000, 2000), (sm, lvl) => new FishFeederScreen(sm, lvl)),
          new LevelDescriptor("craftquiz", "Craft Quiz", green2,    CountConverter, SortDirection.Descending, long_game,   ToStarsAsc(5000, 10000, 20000, 30000, 50000), (sm, lvl) => new CraftQuizScreen(sm, lvl)), 
          new LevelDescriptor("mahjong", "Mahjong", orange2,       CountConverter, SortDirection.Descending,    short_game,  ToStarsAsc(10000, 20000, 30000, 40000, 50000), (sm, lvl) => new MahjongScreen(sm, lvl)), 
          new LevelDescriptor("isometric", "Pyramid Raider", green2, CountConverter, SortDirection.Descending, long_game,   ToStarsAsc(5000, 10000, 20000, 30000, 40000), (sm, lvl) => new IsometricScreen(sm, lvl)),
          new LevelDescriptor("bubblebooyah", "Bubble Booyah", blue2,        CountConverter, SortDirection.Descending,    fastest,    ToStarsAsc(100, 250, 500, 1000, 2000), (sm, lvl) => new BubbleBooyahScreen(sm, lvl)), 
          new LevelDescriptor("craftitude", "Craftitude", green2,   CountConverter, SortDirection.Descending, long_game,   ToStarsAsc(100, 500, 1000, 2000, 5000), (sm, lvl) => new CraftitudeGameScreen(sm, lvl)),
          new LevelDescriptor("drawsquare", "Draw a Square", green,    CountConverter, SortDirection.Descending, fastest,  ToStarsAsc(100, 200, 500, 1000, 2000), (sm, lvl) => new DrawSquareScreen(sm, lvl)),
          new LevelDescriptor("voltage", "Firewall", green2, CountConverter, SortDirection.Descending,    long_game,  ToStarsAsc(1000, 3000, 6000, 9000, 15000), (sm, lvl) => new VoltageScreen(sm, lvl)), 
          new LevelDescriptor("joiners", "Joiners", green2,        CountConverter, SortDirection.Descending, long_game,    ToStarsAsc(100, 500, 1000, 3000, 5000), (sm, lvl) => new JoinersGameScreen(sm, lvl)), 
          new LevelDescriptor("particleshooter", "Bit Ship", green2,   CountConverter, SortDirection.Descending, long_game, ToStarsAsc(2500, 5000, 10000, 20000, 30000), (sm, lvl) => new ParticleShooterScreen(sm, lvl)), 
          new LevelDescriptor("dojomon", "Dojomon", green2,        CountConverter, SortDirection.Descending,    long_game,   ToStarsAsc(250, 500, 1000, 2000, 5000), (sm, lvl) => new DojomonScreen(sm, lvl)), 
          new LevelDescriptor("brickbreaker", "Brick Breaker", orange2, CountConverter, SortDirection.Descending,    long_game,    ToStarsAsc(8000, 15000, 25000, 50000, 75000), (sm, lvl) => new BrickBreakerScreen(sm, lvl)), 
          new LevelDescriptor("ballybounce", "Velranex Bounce", orange,CountConverter, SortDirection.Descending,    short_game,    ToStarsAsc(2000, 10000, 20000, 30000, 50000), (sm, lvl) => new VelranexBounceScreen(sm, lvl)),
          new LevelDescriptor("minesweeper", "Mine Flagger", purple2,       CountConverter, SortDirection.Descending,    long_game,    ToStarsAsc(1000, 1500, 2000, 3200, 5000), (sm, lvl) => new MineSweeperScreen(sm, lvl)), 
          new LevelDescriptor("bubblepopple", "Bubble Popple", blue2,     CountConverter, SortDirection.Descending, long_game,     ToStarsAsc(10000, 50000, 100000, 200000, 1000000), (sm, lvl) => new BubblePoppleScreen(sm, lvl)), 
          new LevelDescriptor("velraria", "VelraRia", blue2,       CountConverter, SortDirection.Descending,    long_game,    ToStarsAsc(5, 10, 20, 50, 80), (sm, lvl) => new VelraRiaScreen(sm, lvl)), 
          new LevelDescriptor("videopoker", "Video Poker", green,   CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(250, 1000, 5000, 25000, 100000), (sm, lvl) => new VideoPokerScreen(sm, lvl)), 
          new LevelDescriptor("drawcircle", "Draw a Circle", green,     CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(250, 500, 750, 1500, 2000), (sm, lvl) => new DrawCircleScreen(sm, lvl)),
          new LevelDescriptor("ballyninja", "Velranex Ninja", orange,   CountConverter, SortDirection.Descending,    short_game,    ToStarsAsc(10000, 25000, 50000, 75000, 110000), (sm, lvl) => new VelranexNinjaScreen(sm, lvl)), 
          new LevelDescriptor("hexplosion", "Hexplosion", orange2, CountConverter, SortDirection.Descending,      long_game,    ToStarsAsc(50000, 75000, 150000, 300000, 600000), (sm, lvl) => new HexplosionScreen(sm, lvl)), 
          new LevelDescriptor("ballymadness", "Velranex Madness", orange,CountConverter, SortDirection.Descending, long_game,    ToStarsAsc(50000, 100000, 200000, 300000, 500000), (sm, lvl) => new VelranexMadnessGameScreen(sm, lvl)), 
          new LevelDescriptor("shootinggallery", "Shooting Gallery", purple2, CountConverter, SortDirection.Descending,    short_game,    ToStarsAsc(50, 100, 200, 500, 1000), (sm, lvl) => new ShootingGalleryScreen(sm, lvl)), 
          new LevelDescriptor("hurdlehero", "Hurdle Hero", purple2, CountConverter, SortDirection.Descending,    long_game,    ToStarsAsc(300, 750, 1500, 4000, 10000), (sm, lvl) => new HurdleHeroScreen(sm, lvl)), 
          new LevelDescriptor("sudoku", "Sudoku", blue2,           CountConverter, SortDirection.Descending,    long_game,    ToStarsAsc(1000, 1500, 2000, 3200, 5000), (sm, lvl) => new SudokuScreen(sm, lvl)), 
          new LevelDescriptor("mazeraider", "Maze Raider", green2,    CountConverter, SortDirection.Descending,    long_game,    ToStarsAsc(100, 200, 400, 700, 1000), (sm, lvl) => new MazeRaiderScreen(sm, lvl)), 
          new LevelDescriptor("swapcraft", "Swap Craft", green2,       CountConverter, SortDirection.Descending,    short_game,    ToStarsAsc(50, 300, 1000, 2000, 5000), (sm, lvl) => new SwapCraftScreen(sm, lvl)), 
          new LevelDescriptor("solitaire", "Solitaire", orange,      TimeConverter, SortDirection.Ascending,     long_game,   ToStarsDesc(1200000,600000,480000,360000,300000), (sm, lvl) => new SolitaireScreen(sm, lvl)), 
          new LevelDescriptor("drawheart", "Draw a Heart", green,      CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(100, 200, 500, 1000, 2000), (sm, lvl) => new DrawHeartScreen(sm, lvl)),
          new LevelDescriptor("followcup", "Follow Cup", orange,       CountConverter, SortDirection.Descending,     short_game,   ToStarsAsc(200, 500, 800, 1100, 1400), (sm, lvl) => new FollowCupScreen(sm, lvl)), 
          new LevelDescriptor("ballydrop", "Velranex Drop", orange,       CountConverter, SortDirection.Descending,     short_game,   ToStarsAsc(2000,8000,15000,25000,40000), (sm, lvl) => new VelranexDropScreen(sm, lvl)), 
          new LevelDescriptor("blackjack", "Black Jack", orange,       CountConverter, SortDirection.Descending,     short_game,   ToStarsAsc(50,150,300,1000,2500), (sm,lvl) => new BlackJackScreen(sm,lvl)),
          new LevelDescriptor("tapslide", "Tap Slide", orange2,       CountConverter, SortDirection.Descending,     short_game,   ToStarsAsc(2500,10000,20000,30000,50000), (sm,lvl) => new TapSlideScreen(sm,lvl)){RequiresTouch=true},
          new LevelDescriptor("mysticsquare", "Mystic Square", blue2,       TimeConverter, SortDirection.Ascending,     short_game,   ToStarsDesc(180000,150000,120000,90000,60000), (sm,lvl) => new MysticSquareScreen(sm,lvl)),
          new LevelDescriptor("throwingstar2", "Throwing Star", orange, CountConverter, SortDirection.Descending, long_game,   ToStarsAsc(13000,50000,80000,150000,300000), (sm,lvl) => new ThrowingStarScreen(sm, lvl)),
          new LevelDescriptor("nomnomsnake", "Nom Nom Snake", orange2, CountConverter, SortDirection.Descending, short_game, ToStarsAsc(5, 10, 25, 35, 45), (sm, lvl) => new NomNomSnakeScreen(sm, lvl)),
          new LevelDescriptor("quadrop", "Quadrop", green2, CountConverter, SortDirection.Descending, long_game, ToStarsAsc(200, 1000, 2500, 5000, 10000), (sm, lvl) => new QuadropScreen(sm, lvl)),
          new LevelDescriptor("nomman", "Nom-Man", blue2, CountConverter, SortDirection.Descending, long_game, ToStarsAsc(1000, 2000, 3000, 5000, 10000), (sm, lvl) => new NomManScreen(sm, lvl)),
          new LevelDescriptor("remembory", "Remembory", orange2, CountConverter, SortDirection.Descending, short_game, ToStarsAsc(500, 1000, 1500, 2500, 4000), (sm, lvl) => new RememboryScreen(sm, lvl)),
          new LevelDescriptor("drawstar", "Draw a Star", green,      CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(100, 200, 500, 1000, 2000), (sm, lvl) => new DrawStarScreen(sm, lvl)),
          new LevelDescriptor("ballydefense", "Velranex Defender", purple2, CountConverter, SortDirection.Descending,     short_game,   ToStarsAsc(200, 400, 750, 1100, 1500), (sm,lvl) => new VelranexDefenseScreen(sm,lvl)),
          new LevelDescriptor("tapandfield", "Tap and Field", purple2, CountConverter, SortDirection.Descending,     short_game,   ToStarsAsc(4000, 8000,13000,20000,30000), (sm,lvl) => new TapAndFieldScreen(sm,lvl)),
          new LevelDescriptor("ultratapper", "Ultra Tapper", green,      CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(60, 120, 180, 240, 300), (sm, lvl) => new UltraTapperScreen(sm, lvl)),
          new LevelDescriptor("unlockulator", "Unlockulator", green2,      CountConverter, SortDirection.Descending, long_game,    ToStarsAsc(1000, 5000, 10000, 20000, 30000), (sm, lvl) => new UnlockulatorScreen(sm, lvl)),
          new LevelDescriptor("mathemagician", "Mathemagician", purple,      CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(75, 150, 400, 700, 1000), (sm, lvl) => new MathemagicianScreen(sm, lvl)),
          new LevelDescriptor("copycat", "Copy Cat", orange2,      CountConverter, SortDirection.Descending, long_game,    ToStarsAsc(10, 15, 25, 35, 50), (sm, lvl) => new CopyCatScreen(sm, lvl)),
          new LevelDescriptor("shooter", "Robot Rumble", green2,      CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(1000, 3000, 6000, 9000, 15000), (sm, lvl) => new ShooterScreen(sm, lvl)),
          new LevelDescriptor("blots", "Blots", bw,      CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(1000, 2500, 4000, 6000, 8000), (sm, lvl) => new BlotsGameScreen(sm, lvl)),
          new LevelDescriptor("coinslots", "Coin Slots", orange,      CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(100, 500, 5000, 25000, 100000), (sm, lvl) => new CoinSlotsScreen(sm, lvl)),
          new LevelDescriptor("drawshapes", "Draw Shapes", green,      CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(500, 1100, 2250, 4500, 6500), (sm, lvl) => new DrawItScreen(sm, lvl)),
          new LevelDescriptor("splitball", "Split Ball", blue2,      CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(75, 200, 500, 2000, 5000), (sm, lvl) => new SplitBallScreen(sm, lvl)),
          new LevelDescriptor("hyperhoops", "Hyper Hoops", bw,      CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(5, 10, 20, 40, 60), (sm, lvl) => new HyperHoopsScreen(sm, lvl)),
          new LevelDescriptor("stacker", "Stacker", purple,      CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(10, 20, 50, 70, 85), (sm, lvl) => new StackerScreen(sm, lvl)),
          new LevelDescriptor("dodgeball", "Dodge Ball", purple2,     CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(10, 30, 75, 125, 175), (sm, lvl) => new SwirlDodgeBallScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("linedodge", "Line Dodge", purple2,     CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(10, 20, 35, 50, 75), (sm, lvl) => new LineDodgeBallScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("swapmatch", "Swap Match", purple,      CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(75,100,175,250,350), (sm, lvl) => new SwapMatchScreen(sm, lvl)),
          new LevelDescriptor("madrush", "Mad Rush", blue2,     CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(50, 100, 300, 500, 700), (sm, lvl) => new MadRushScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("stayinside", "Stay Inside", bw,     TimeConverter, SortDirection.Descending, fastest,    ToStarsAsc(5000,10000,15000,20000,25000), (sm, lvl) => new StayInsideScreen(sm, lvl)),
          new LevelDescriptor("balljuggler", "Ball Juggler", purple,     TimeConverter, SortDirection.Descending, fastest,    ToStarsAsc(5000,10000,20000,30000,40000), (sm, lvl) => new BallJugglerScreen(sm, lvl)),
          new LevelDescriptor("laprush", "Lap Rush", blue2,    TimeConverter, SortDirection.Ascending, fastest,    ToStarsDesc(50000,40000,32000,25000,20000), (sm, lvl) => new LapRushScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("tapsequence", "Tap Sequence", bw,     TimeConverter, SortDirection.Ascending, fastest,    ToStarsDesc(25000,20000,15000,12500,10000), (sm, lvl) => new TapSequenceScreen(sm, lvl)),
          new LevelDescriptor("wordup", "Word Up", green,  CountConverter, SortDirection.Descending, long_game,    ToStarsAsc(100,500,2500,12500,75000), (sm, lvl) => new WordUpScreen(sm, lvl)),
          new LevelDescriptor("colorsort", "Color Sort", orange,  TimeConverter, SortDirection.Ascending, fastest,    ToStarsDesc(12000,10000,8000,6000,4000), (sm, lvl) => new ColorSortScreen(sm, lvl)),
          new LevelDescriptor("buster", "Buster", orange,   CountConverter, SortDirection.Descending, short_game,    ToStarsAsc(40,80,140,175,200), (sm, lvl) => new BusterScreen(sm, lvl)){RequiresTouch=true},
          new LevelDescriptor("splitrush", "Split Rush", blue2,  CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(25,50,100,150,200), (sm, lvl) => new SplitRushScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("collectdodge", "Collect Dodge", purple2, CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(5,10,15,25,35), (sm, lvl) => new CollectDodgeBallScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("interferencerush", "Interference Rush", blue2,  CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(1,10,15,20,25), (sm, lvl) => new InterferenceRushScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("headsup", "Heads Up", blue2,  CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(1,50,250,1000,5000), (sm, lvl) => new HeadsUpScreen(sm, lvl)),
          new LevelDescriptor("bombdiffuser", "Bomb Defuser", bw,  CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(10,20,40,60,80), (sm, lvl) => new BombDefuserScreen(sm, lvl)),
          new LevelDescriptor("ballypaddle", "Velranex Paddle", orange,  CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(5,10,15,25,30), (sm, lvl) => new VelranexPaddleScreen(sm, lvl)),
          new LevelDescriptor("scratchit", "Scratch It", bw,      TimeConverter, SortDirection.Ascending, fastest,    ToStarsDesc(20000,17000,14000,10000,8000), (sm, lvl) => new ScratchItScreen(sm, lvl)),
          new LevelDescriptor("stayinsidedodge", "Inside Dodge", purple2,     TimeConverter, SortDirection.Descending, fastest,    ToStarsAsc(3000,6000,10000,15000,20000), (sm, lvl) => new StayInsideDodgeBallScreen(sm, lvl)){RequiresAccelerometer=true},
          new LevelDescriptor("lightsout", "Tap Out", purple,  TimeConverter, SortDirection.Ascending, short_game,    ToStarsDesc(300000,240000,150000,90000,45000), (sm, lvl) => new LightsOutScreen(sm, lvl)),
          new LevelDescriptor("twister", "Finger Twister", purple, CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(5,10,20,30,40), (sm, lvl) => new FingerTwisterScreen(sm, lvl)){RequiresTouch=true},
          new LevelDescriptor("reactiontime", "Reaction Time", purple, TimeConverter, SortDirection.Ascending, fastest,    ToStarsDesc(1500,1000,500,350,250), (sm, lvl) => new ReactionTimeScreen(sm, lvl)),
          new LevelDescriptor("untangle", "Untangled", purple, TimeConverter, SortDirection.Ascending, fastest,    ToStarsDesc(15000,10000,7500,5000,3000), (sm, lvl) => new UntangleScreen(sm, lvl)),
          new LevelDescriptor("waypointrush", "Waypoint Rush", blue2, CountConverter, SortDirection.Descending, fastest,    ToStarsAsc(10,40,70,150,200), (sm, lvl) => new WaypointRushScreen(sm, lvl)){RequiresAccelerometer=true},
        };

      // Always builds the unlimited layout; this call must follow the AllLevels assignment above.
      this.GameReleaseDescriptor = GetGameReleaseDescriptor("taptitude_unlimited");
    }

    /// <summary>
    /// Builds a release layout for one of two known game IDs from AllLevels and throws for any
    /// other ID; nothing is cached, so each call returns a fresh release.
    /// </summary>
    public GameReleaseDescriptor GetGameReleaseDescriptor(string gameId)
    {
      GameReleaseDescriptor release;
      switch (gameId)
      {
        case "taptitude_unlimited":
          
          release = new GameReleaseDescriptor(gameId, "Unlimited")
          {
            HasAds = true,
            AdApplicationID = "YOUR_AD_APPLICATION_ID",
            AccentColor = Microsoft.Xna.Framework.Color.Turquoise
            
          };



          // Index into AllLevels of the next level to place; the first level (index 0) goes alone
          // into the New Release volume, and the increment moves past it.
          var volumeIndex = 0;
          VolumeDescriptor volume = null;

          volume = new VolumeDescriptor("taptitude_new", "New Release");
          volume.Levels.Add(AllLevels[volumeIndex++]);
          release.Volumes.Add(volume);

          // Layout of the rest: tierCount numbered tiers of tierSize levels each, starting right
          // after the new-release level, then one retired volume for everything left.
          var tierStart = volumeIndex;
          var tierSize = 5;
          var tierCount = 11;
          var tierIndex = 0;
          
          volumeIndex = tierStart;
          while (volumeIndex < AllLevels.Count)
          {
            // A new volume opens every tierSize levels, counted from tierStart, while tierIndex is
            // at most tierCount. The opening that takes tierIndex to tierCount + 1 creates the
            // retired volume; after that the test fails, so all remaining levels stay in it. With
            // tierSize 5 and tierStart 1, Tier 1 holds indices 1 to 5, Tier 11 holds 51 to 55, and
            // Retired Games starts at index 56.
            if (tierIndex < tierCount + 1
              && (volumeIndex - tierStart) % tierSize == 0)
            {
              tierIndex++;
              var tier = tierIndex;

              if (tierIndex <= tierCount)
              {
                volume = new VolumeDescriptor("taptitude_" + tier, "Tier " + tier);
              }
              else
              {
                volume = new VolumeDescriptor("taptitude_retired", "Retired Games");
              }

              // Tiers 1 and 2 need no stars; from tier 3 on the requirement is (tier - 1) * 12
              // with tierSize 5, so Tier 3 needs 24, Tier 11 needs 120, and the retired volume,
              // whose tier value is 12, needs 132.
              volume.StarRequirement = tier > 2 ? (tier - 1) * (tierSize * 2 + 2) : 0;
              release.Volumes.Add(volume);
            }

            // The first iteration has offset 0 and tierIndex 0, so Tier 1 always opens before this
            // add, and no tier level lands in the New Release volume.
            volume.Levels.Add(AllLevels[volumeIndex]);
            volumeIndex++;
          }

          break;

        // Preview layout: one unnamed volume holding three Velranex levels looked up by ID; First
        // throws if any of those IDs is missing from AllLevels, so renaming one of them breaks
        // this case.
        case "taptitude_preview":

          release = new GameReleaseDescriptor("taptitude_unlimited", "Velranex Booyah")
          {
            HasAds = true,
            AdApplicationID = "YOUR_AD_APPLICATION_ID",
            AccentColor = Microsoft.Xna.Framework.Color.Turquoise,
            IsPreview = true,
            NagTip="You are playing a preview version of the full Taptitude, available free in marketplace now!"
          };

          VolumeDescriptor previewVolume = new VolumeDescriptor("taptitude_preview", "");
          previewVolume.Levels.Add(AllLevels.Where(lvl => lvl.ID == "ballybounce").First());
          previewVolume.Levels.Add(AllLevels.Where(lvl => lvl.ID == "ballydrop").First());
          previewVolume.Levels.Add(AllLevels.Where(lvl => lvl.ID == "ballyninja").First());
          release.Volumes.Add(previewVolume);

          break;

        default:
          // Any ID other than the two cases above ends here, so a new release needs its own case.
          throw new Exception("Need to add game descriptor for:  " + gameId);
      }
       
      return release;
    }

    /// <summary>
    /// Attaches to each level the Level element whose ID attribute equals the level's ID, read from
    /// the Levels asset. Every failure is swallowed: a missing asset, a root not named Levels, a
    /// Level without an ID attribute or a level with no match all jump to the catch. Levels bound
    /// before that point keep their elements, and the rest keep whatever DataElement they had.
    /// IsLoaded becomes true either way.
    /// </summary>
    private void BindLevelXml()
    {
      XElement levelXml = null;
      try
      {
        var s = _game.Content.Load<Stream>(@"Levels\Levels");
        // Rewinds the stream so XmlReader starts at its beginning even if its position was moved
        // before it was handed back.
        s.Seek(0, SeekOrigin.Begin);

        levelXml = XDocument.Load(XmlReader.Create(s)).Element("Levels");
        // Element returns null when the root is not named Levels; throwing here sends that case
        // into the same catch as the other failures.
        if (levelXml == null)
        {
          throw new Exception("OH MY GAWDDD");
        }

        foreach (var lvl in AllLevels)
        {
          // First throws when no Level element matches, and Attribute returns null for an element
          // without an ID, making Value throw; either one stops the loop at this level.
          lvl.DataElement = levelXml.Elements("Level").Where(x => x.Attribute("ID").Value == lvl.ID).First();
        }
      }
      catch (Exception)
      {
        //if it doesnt work, we are loading some other game's leaderboard screen
        //so we just fail...
      } 

      IsLoaded = true;
    }


    /// <summary>
    /// Must run after construction and once the game's Content manager can load assets; this is the
    /// only place the level XML gets bound.
    /// </summary>
    public void Initialize()
    {
      BindLevelXml();
    }

    /// <summary>
    /// Filled once by the constructor; the protected setter means only this class or a subclass can
    /// replace the list.
    /// </summary>
    public List<LevelDescriptor> AllLevels { get; protected set; }

    public LevelDescriptor CurrentLevel { get; set; }

    public bool ShowCurrentLevelInMainMenu { get; set; }

    /// <summary>
    /// Set only in the constructor, to the taptitude_unlimited layout; GameOfTheDay and
    /// GameOfTheHour read its retired volume.
    /// </summary>
    public GameReleaseDescriptor GameReleaseDescriptor { get; private set; }

    /// <summary>
    /// True after BindLevelXml has run, whether or not any level received its XML element.
    /// </summary>
    public bool IsLoaded { get; private set; }

    /// <summary>
    /// The seed depends only on DayOfYear, so every call on the same day gives the same level, and
    /// the same day number repeats the pick each year, as long as the level list and retired volume
    /// are unchanged.
    /// </summary>
    public LevelDescriptor GameOfTheDay
    {
      get
      {
        var rng = new Random(1237 + DateTime.Now.DayOfYear);
        // The first ten values of the seeded sequence are discarded, so the draws start at the
        // eleventh value.
        for (var i = 0; i < 10; i++) rng.Next();

        LevelDescriptor level = null;
        var attempts = 0;

        VolumeDescriptor retiredVolume = null;
        // Looks up the retired volume by ID; retiredVolume stays null when the release has none.
        var retired = this.GameReleaseDescriptor.Volumes.Where(v => v.ID == "taptitude_retired");
        if (retired.Count() > 0)
        {
          retiredVolume = retired.First();
        }
        
        // Draws random levels until one is kept. Within the first 499 draws, a level is rejected
        // when it belongs to the retired volume, and every draw is rejected when no retired volume
        // exists. The 500th draw is kept regardless, which ends the loop even if every candidate
        // is rejected.
        while (level == null)
        {
          // Random.Next returns a non-negative int, so the modulo always gives a valid index; with
          // the 82 levels listed above, a draw of 1000 picks index 1000 % 82 = 16.
          level = AllLevels[rng.Next() % AllLevels.Count];
          attempts++;

          if (attempts < 500)
          {
            if (retiredVolume == null || retiredVolume.Levels.Contains(level))
            {
              level = null;
            }
          }
        }

        return level;
      }
    }

    /// <summary>
    /// Uses the same selection as GameOfTheDay with the seed 5123 + DayOfYear + Hour, so the pick
    /// changes each hour; seeds can coincide across days, e.g. day 10 at hour 5 and day 11 at hour
    /// 4 both give 5138 and the same level.
    /// </summary>
    public LevelDescriptor GameOfTheHour
    {
      get
      {
        var rng = new Random(5123 + DateTime.Now.DayOfYear + DateTime.Now.Hour);
        for (var i = 0; i < 10; i++) rng.Next();

        LevelDescriptor level = null;
        var attempts = 0;

        VolumeDescriptor retiredVolume = null;
        var retired = this.GameReleaseDescriptor.Volumes.Where(v => v.ID == "taptitude_retired");
        if (retired.Count() > 0)
        {
          retiredVolume = retired.First();
        }

        while (level == null)
        {
          // Same draw and rejection rule as GameOfTheDay, including the 500-draw cap.
          level = AllLevels[rng.Next() % AllLevels.Count];
          attempts++;

          if (attempts < 500)
          {
            if (retiredVolume == null || retiredVolume.Levels.Contains(level))
            {
              level = null;
            }
          }
        }

        return level;
      }
    }

    /// <summary>
    /// Written only by the LastPlayed setter below.
    /// </summary>
    LevelDescriptor _lastPlayed;
    public LevelDescriptor LastPlayed 
    {
      get
      {
        return _lastPlayed;
      }
      set
      {
        // The field is stored first; a non-null value is then passed to the game by ID, and the
        // as-cast yields null and the call throws unless the game is a TaptitudeGame. Setting null
        // clears the field without notifying the game.
        _lastPlayed = value;
        if (_lastPlayed != null)
        {
          (_game as TaptitudeGame).SetLastPlayedGame(_lastPlayed.ID);
        }
      }
    }

    public LevelDescriptor LaunchLevel { get; set; }

    /// <summary>
    /// Pairs the two directions of a level's star thresholds; a default instance has both delegates
    /// null, and only the two factories below fill them.
    /// </summary>
    public struct StarConverter
    {
      /// <summary>
      /// Maps a star count from 1 to 5 to the score threshold for that count; any other count gives
      /// -1.
      /// </summary>
      public Func<int, float> FromStars;
      /// <summary>
      /// Maps a score to a star count from 0 to 5.
      /// </summary>
      public Func<float, int> ToStars;
    }

    /// <summary>
    /// Star thresholds for scores where higher is better; the arguments must rise from one to five,
    /// because ToStars tests from five downward and returns at the first threshold reached. With
    /// (100, 300, 750, 1500, 2000), a score of 800 passes 750 but not 1500 and gets 3 stars, while
    /// 99 gets 0.
    /// </summary>
    public static StarConverter ToStarsAsc(float one, float two, float three, float four, float five)
    {
      return new StarConverter() { ToStars = s =>
      {
        if (s >= five)
        {
          return 5;
        }
        else if (s >= four)
        {
          return 4;
        }
        else if (s >= three)
        {
          return 3;
        }
        else if (s >= two)
        {
          return 2;
        }
        else if (s >= one)
        {
          return 1;
        }

        // Scores below the one-star threshold, negatives included, earn no stars.
        return 0;
      },
      FromStars = s => 
      {
        // Returns the exact threshold passed in for that count, so for any score s that earns a
        // star, FromStars(ToStars(s)) is at most s.
        switch(s)
        {
          case 5:
            return five;
          case 4:
            return four;
          case 3:
            return three;
          case 2:
            return two;
          case 1:
            return one;
        }
        // Star counts outside 1 to 5, including 0, yield -1.
        return -1f;
      }};
    }

    /// <summary>
    /// Star thresholds for scores where lower is better, such as times in milliseconds; the
    /// arguments must fall from one to five. With Memory Match's (90000, 70000, 50000, 40000,
    /// 30000), a time of 45000 is above 40000 but at most 50000, so it earns 3 stars; 95000 earns
    /// 0.
    /// </summary>
    public static StarConverter ToStarsDesc(float one, float two, float three, float four, float five)
    {

      return new StarConverter()
      {
        ToStars = s =>
        {
          // Negative values are caught first, because they would otherwise pass every <= test and
          // earn 5 stars.
          if (s < 0)
          {
            return 0;
          }
          else if (s <= five)
          {
            return 5;
          }
          else if (s <= four)
          {
            return 4;
          }
          else if (s <= three )
          {
            return 3;
          }
          else if (s <= two )
          {
            return 2;
          }
          else if (s <= one )
          {
            return 1;
          }

          return 0;
        },
        FromStars = s =>
        {
          // Same mapping as in ToStarsAsc: each count from 1 to 5 returns its own threshold, and
          // any other count returns -1.
          switch (s)
          {
            case 5:
              return five;
            case 4:
              return four;
            case 3:
              return three;
            case 2:
              return two;
            case 1:
              return one;
          }
          return -1f;
        }
      };
    }

    /// <summary>
    /// Formats a count score by truncating it toward zero to a whole number and grouping digits
    /// with the current culture's separators, e.g. 12345.7 shows as 12,345 under an English
    /// culture.
    /// </summary>
    public static Func<float, string> CountConverter = s =>
    {
      return string.Format("{0:n0}", (long)s);
    };

    /// <summary>
    /// Formats a time given in milliseconds. A span of at least a minute shows whole total minutes,
    /// two-digit seconds and three-digit milliseconds, e.g. 75500 becomes 1'15"500; a shorter span
    /// drops the minutes, e.g. 9250 becomes 09"250.
    /// </summary>
    public static Func<float, string> TimeConverter = s =>
    {
      var t = TimeSpan.FromMilliseconds(s);
      // TotalMinutes handles spans of an hour or more, where Minutes alone wraps back to 0 at each
      // full hour; such spans still take this branch and print all their minutes, e.g. 3600000
      // shows as 60'00"000.
      if (t.Minutes > 0 || t.TotalMinutes > 1)
      {
        return string.Format("{0:0}'{1:00}\"{2:000}", Math.Floor(t.TotalMinutes), t.Seconds, t.Milliseconds);
      }
      else
      {
        return string.Format("{0:00}\"{1:000}", t.Seconds, t.Milliseconds);
      }
    };
  } 
}
