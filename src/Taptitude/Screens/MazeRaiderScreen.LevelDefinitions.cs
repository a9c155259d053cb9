/*
 * Builds the Maze Raider screen's runtime state in one pass: the layers and their shared camera,
 * the per-tile color delegates, the player and skeleton animation frames, and a fixed chain of ten
 * maze levels. The color delegates read _currentMazeData each time they run, so changing that
 * field recolors floor, walls, holes and items with no need to rebuild the delegates. The levels
 * are linked by MazeHole entries whose WarpLevel points at another level in _levels, and sometimes
 * at the same level. Each level region names its exit tile in a local variable first, so a later
 * level's "previous level" hole can send the player back to that tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Util;
using Microsoft.Xna.Framework.Input;
using MiveNix;
using System.Xml.Linq;
using Isometric.View;


namespace Taptitude.Screens{
    public partial class MazeRaiderScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Fills _levels, the frame lists and the color delegates that the rest of the screen
        /// reads, and points _currentMazeData at the first level.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            // The color is White times zero, which leaves every channel and the alpha at zero, so
            // the loading text is invisible until something changes its Color.
            _loadingSprite = new TextSprite (TaptitudeGame.ZoomUIFont){
                Text = "...loading...",
                Color = Color.White * 0.00f,
                Position = new Vector2 (TAPTITUDE_SCREEN_WIDTH/2f, TAPTITUDE_SCREEN_HEIGHT/2f)
            };
            // The loading text goes on the overlay layer's root sprite, not on any of the five
            // layers created below.
            OverlayLayer.SpriteManager.Root.Children.Add (_loadingSprite);

            // Five overlay layers are added in this order: text, effect, player, wall, background.
            // Each is created from the current presentation parameters, so each starts with its
            // own camera until the next block replaces some of them.
            TextLayer = AddLayer (CameraManager.CreateOverlay (ScreenManager.Game.GraphicsDevice.PresentationParameters));
            EffectLayer = AddLayer (CameraManager.CreateOverlay (ScreenManager.Game.GraphicsDevice.PresentationParameters));
            PlayerLayer = AddLayer (CameraManager.CreateOverlay (ScreenManager.Game.GraphicsDevice.PresentationParameters));
            MazeWallLayer = AddLayer (CameraManager.CreateOverlay (ScreenManager.Game.GraphicsDevice.PresentationParameters));
            MazeBackgroundLayer = AddLayer (CameraManager.CreateOverlay (ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // The background layer's first camera becomes the one shared camera, and the wall,
            // player and effect layers are given that same instance so all four move together.
            // TextLayer keeps the camera it was created with. The 'as' cast leaves _camera null if
            // that camera is not a BasicCamera.
            _camera = MazeBackgroundLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;
            MazeWallLayer.SpriteManager.CameraManager.Cameras[0] = _camera;
            PlayerLayer.SpriteManager.CameraManager.Cameras[0] = _camera;
            EffectLayer.SpriteManager.CameraManager.Cameras[0] = _camera;

            // Every delegate takes tile coordinates (tx, ty) and returns a Color. Floor and wall
            // ignore the coordinates and return the current level's single floor or wall color.
            _floorColorAction = (tx, ty) => _currentMazeData.FloorColor;
            _wallColorAction = (tx, ty) => _currentMazeData.WallColor;
            // Looks up the tile in the current level's Holes dictionary by Point. For a hole tile
            // it returns that hole's color; for any other tile it returns the floor color, so
            // non-hole tiles match the floor. Example: in level 0, tile (8,8) gives the purple
            // exit color and (8,7) gives FloorColor.
            _holeColorAction = (tx, ty) =>{
                MazeHole hole;
                if (_currentMazeData.Holes.TryGetValue (new Point (tx, ty), out hole))
                {
                    return hole.Color;
                }
                return _currentMazeData.FloorColor;
            };
            // Takes the first item whose flag is still false and whose Position equals (tx, ty).
            // When nothing matches, FirstOrDefault yields a default pair whose Key is null, so the
            // tile gets White. Example: level 0's crystal at (6,1) shows its blue color while its
            // flag is false; once the flag is true, (6,1) falls back to White.
            _itemColorAction = (tx, ty) => {
                var specialItem = _currentMazeData.Items.FirstOrDefault (x => x.Value == false && x.Key.Position.X == tx && x.Key.Position.Y == ty);
                if (specialItem.Key != null){
                    return specialItem.Key.Color;
                }
                return Color.White;
            };
            // Same result as the floor delegate, kept as a separate delegate for callers that want
            // a neutral default.
            _defaultColorAction = (tx,ty)=>{
                return _currentMazeData.FloorColor;
            };

            // The human and the skeleton frames are cut from this one texture; IsoContent supplies
            // the source regions inside it.
            var mazeContent = Content.Load<Texture2D>("Images\\Isometric\\Human");
            var isoContent = new IsoContent ();
            isoContent.LoadContent (Content);

            // The order is northwest, northeast, southeast, southwest, so an index into this list
            // selects a facing in that order. Every frame shares the origin (32,48).
            _playerFrames = new List<Frame> {
                new Frame(mazeContent, isoContent.HumanNorthwest, new Vector2(32,48), SpriteEffects.None),
                new Frame(mazeContent, isoContent.HumanNortheast, new Vector2(32,48), SpriteEffects.None),
                new Frame(mazeContent, isoContent.HumanSoutheast, new Vector2(32,48), SpriteEffects.None),
                new Frame(mazeContent, isoContent.HumanSouthwest, new Vector2(32,48), SpriteEffects.None),
            };

            // Uses the same direction order and origin as _playerFrames, so one facing index works
            // for both lists.
            _skeletonFrames = new List<Frame> {
                new Frame(mazeContent, isoContent.SkeletonNorthwest, new Vector2(32,48), SpriteEffects.None),
                new Frame(mazeContent, isoContent.SkeletonNortheast, new Vector2(32,48), SpriteEffects.None),
                new Frame(mazeContent, isoContent.SkeletonSoutheast, new Vector2(32,48), SpriteEffects.None),
                new Frame(mazeContent, isoContent.SkeletonSouthwest, new Vector2(32,48), SpriteEffects.None),
            };

            #region Levels

            // All ten levels are created empty before any is configured, so a hole in an earlier
            // level can name a later one, such as _levels[1] from level 0, before that later
            // level's fields are set.
            _levels = new List<MazeLevelData> {
                new MazeLevelData(), 
                new MazeLevelData(), 
                new MazeLevelData(),
                new MazeLevelData(),
                new MazeLevelData(),
                new MazeLevelData(),
                new MazeLevelData(),
                new MazeLevelData(),
                new MazeLevelData(),
                new MazeLevelData()
            };

            // The first level is the starting level, and the color delegates above read it until
            // _currentMazeData changes.
            _currentMazeData = _levels [0];

            // Level 0's exit tile. Level 1's return hole warps to new Point(8,8), which has the
            // same value.
            var findExitLevelEnd = new Point (8,8);
            #region findexit
            {
                // Level 0 is a 9x9 dark maze. The player starts at the centre (4,4), and the exit
                // sits in the far corner (8,8), the last tile of a 9-wide grid.
                var level = _levels [0];
                level.Description = new[]{"Find the exit!", "", "1 hidden crystal"};
                level.RandomSeed = 447882432;
                level.Smoothness = 5;
                level.MazeSizeX = 9;
                level.MazeSizeY = 9;
                level.StartPosition = new Point (4, 4);
                level.IsDark = true;
                // Level 0 is first in the chain, so its only hole goes forward to level 1. It sets
                // no GetWarpLocation.
                level.Holes = new Dictionary<Point, MazeHole>{
                    { findExitLevelEnd, new MazeHole{ 
                            Name = "next level",
                            Color = Color.Purple.LerpToBlack(0.25f), 
                            WarpLevel = _levels[1] } }
                };
                // Items are keys in a dictionary of ItemData to bool, and every flag starts false.
                // The item color delegate and the Condition in level 6 both read this flag.
                level.Items = new Dictionary<ItemData,bool> {
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Blue.LerpToWhite(0f), 
                            Position = new Point(6,1),} , false},
                };
            }
            #endregion

            // Level 1's exit tile, (0,5): the bottom-left corner of a 30x6 grid, across from the
            // start at (29,0).
            var differentSizesLevelEnd = new Point (0,5);
            #region different sizes
            {
                var level = _levels [1];
                level.Description = new[]{"Different sizes", "", "2 hidden crystals"};
                level.RandomSeed = 534435725;
                level.Smoothness = 5;
                level.MazeSizeX = 30;
                level.MazeSizeY = 6;
                level.StartPosition = new Point (29, 0);
                level.IsDark = true;
                // The return hole sits on the start tile and warps to level 0 at (8,8), which is
                // level 0's own exit-hole tile.
                level.Holes = new Dictionary<Point, MazeHole>{
                    { level.StartPosition, 
                        new MazeHole{ 
                            Name = "previous level",
                            Color = Color.Orange.LerpToBlack(0.25f), 
                            WarpLevel = _levels[0], GetWarpLocation = l => new Point(8,8) } },

                    { differentSizesLevelEnd, new MazeHole{ 
                            Name = "next level",
                            Color = Color.Orange.LerpToBlack(0.25f), 
                            WarpLevel = _levels[2] } }
                };
                // Each painted point holds a color, a centre tile and a radius. Here the yellow
                // point and the orange point both sit at (0,5), the exit tile.
                level.PaintedPoints = new List<PaintedPoint> {
                    new PaintedPoint { Color = Color.Yellow, Position = new Point(0,5), Radius = 15 },
                    new PaintedPoint { Color = Color.Orange, Position = differentSizesLevelEnd, Radius = 15 }
                };
                level.Items = new Dictionary<ItemData,bool> {
                    { 
                        new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Red.LerpToWhite(0.2f), 
                            Position = new Point(17,3),} , false},
          
                    {   new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Plum.LerpToWhite(0.2f), 
                            Position = new Point(12,0),} , false},

                };
            }
            #endregion

            // Level 2's red exit, in the bottom-left corner of the 20x20 grid. Level 3's return
            // hole warps back to this tile.
            var redBlueLevelEnd = new Point (0,19);
            #region RedBlue
            {
                var level = _levels [2];
                level.Description = new[]{"Red vs Blue", "", "2 hidden crystals"};
                level.RandomSeed = 321738845;
                level.Smoothness = 5;
                level.MazeSizeX = 20;
                level.MazeSizeY = 20;
                level.StartPosition = new Point (10, 10);
                level.IsDark = true;
                // This level has two ways out. The red hole at (0,19) goes forward to level 3. The
                // blue hole at (19,0) goes back to level 1 at (29,0), level 1's start tile and
                // return hole, and attaches a PostWarpMessage line.
                level.Holes = new Dictionary<Point, MazeHole>{
                    { redBlueLevelEnd, 
                            new MazeHole{ 
                                Name = "red hole",
                                Color = Color.Red.LerpToBlack(0.25f), 
                                WarpLevel = _levels[3]} },
                    { new Point(19,0), 
                        new MazeHole{ 
                            Name = "blue hole", 
                            Color = Color.Blue.LerpToBlack(0.25f),  
                            WarpLevel = _levels[1],
                            GetWarpLocation = l => new Point(29,0),
                            PostWarpMessage = new[]{"This looks familiar.."} } }
                };
                // The red and blue painted points are centred on the red and blue hole tiles, with
                // radii 15 and 14.
                level.PaintedPoints = new List<PaintedPoint> {
                    new PaintedPoint { Color = Color.Red, Position = new Point(0,19), Radius = 15 },
                    new PaintedPoint { Color = Color.Blue, Position = new Point(19,0), Radius = 14 }
                };
                level.Items = new Dictionary<ItemData,bool> {
                    { 
                        new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Green.LerpToWhite(0.2f), 
                            Position = new Point(6,0),} , false},
                    {   new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Yellow.LerpToWhite(0.2f), 
                            Position = new Point(9,3),} , false}
                };
            }
            #endregion

            // Level 3's exit at the far right end of a 60x6 grid. Level 4's return hole warps to
            // this tile.
            var differentSizesChooseSideLevelEnd = new Point (59,0);;
            #region different sizes
            {
                var level = _levels [3];
                level.Description = new[]{"Dont get lost","#amiright?!", "", "1 hidden crystal"};
                level.RandomSeed = 1278472041;
                level.Smoothness = 5;
                level.MazeSizeX = 60;
                level.MazeSizeY = 6;
                level.StartPosition = new Point (30, 5);
                level.IsDark = true;
                // Three holes: the return hole on the start tile (30,5) goes to level 2 at
                // redBlueLevelEnd, the hole at (59,0) goes forward to level 4, and the hole at
                // (0,5) has WarpLevel set to this same level and lands at (30,1), near the start.
                level.Holes = new Dictionary<Point, MazeHole>{
                    { level.StartPosition, 
                        new MazeHole{ 
                            Name = "previous level",
                            Color = Color.Red.LerpToBlack(0.25f), 
                            WarpLevel = _levels[2], GetWarpLocation = l => redBlueLevelEnd } },

                    { differentSizesChooseSideLevelEnd, 
                            new MazeHole{ 
                            Name = "next level",
                            Color = Color.Purple.LerpToBlack(0.25f), 
                            WarpLevel = _levels[4] } },
                     { new Point(0,5), 
                        new MazeHole{ 
                            Name = "warp to start",
                            Color = Color.White.LerpToBlack(0.25f), 
                            WarpLevel = level, 
                            GetWarpLocation = l => new Point(30,1) } }
                };
                // Radius 30 on each end of the 60-wide corridor. The red point is centred on the
                // (0,5) warp-to-start hole and the purple one on the exit.
                level.PaintedPoints = new List<PaintedPoint> {
                    new PaintedPoint { Color = Color.Red, Position = new Point(0,5), Radius = 30 },
                    new PaintedPoint { Color = Color.Purple, Position = differentSizesChooseSideLevelEnd, Radius = 30 }
                };
                level.Items = new Dictionary<ItemData,bool> {
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.White.LerpToWhite(0.2f), 
                            Position = new Point(28,0),} , false},
                };
            }
            #endregion

            // Level 4's exit at (0,0). Level 5's return hole warps to this tile.
            var skellyLevelEnd = new Point (0,0);
            #region skelly
            {
                var level = _levels [4];
                level.Description = new[]{"Watch out for skeletons!", "", "3 hidden crystal"};
                level.RandomSeed = 225451178;
                level.Smoothness = 10;
                level.MazeSizeX = 20;
                level.MazeSizeY = 20;
                level.StartPosition = new Point (10, 10);
                level.IsDark = true;
                // This level sets its own floor and wall colors. Levels that leave them unset keep
                // whatever values a new MazeLevelData has, and the floor, wall, hole and default
                // delegates read these fields.
                level.FloorColor = Color.SandyBrown.LerpToBlack(0.1f);
                level.WallColor = Color.DarkRed.LerpToBlack(0.7f);
                level.Holes = new Dictionary<Point, MazeHole>{
                    { level.StartPosition, 
                        new MazeHole{ 
                            Name = "previous level",
                            Color = Color.Purple.LerpToBlack(0.25f), 
                            WarpLevel = _levels[3], GetWarpLocation = l => differentSizesChooseSideLevelEnd } },

                    { skellyLevelEnd, 
                            new MazeHole{ 
                                Name = "next level",
                                Color = Color.Yellow.LerpToBlack(0.25f), 
                                WarpLevel = _levels[5] } }
                };

                // Five skeletons: one at (9,9) next to the start tile (10,10), and one in each
                // corner of the 20x20 grid. The corner at (0,0) is also the exit-hole tile.
                level.SkeletonPositions = new List<Point> {
                    new Point(9,9),
                    new Point(0,0),
                    new Point(19,0),
                    new Point(19,19),
                    new Point(0,19),
                };
                level.Items = new Dictionary<ItemData,bool> {

                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.PaleGreen.LerpToWhite(0f), 
                            Position = new Point(18,16),} , false},

                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.PaleGoldenrod.LerpToWhite(0f), 
                            Position = new Point(18,5),} , false},

                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.PaleTurquoise.LerpToWhite(0f), 
                            Position = new Point(1,16),} , false},
                };
            }
            #endregion

            // (3,99) is the last tile of the 4x100 grid, the corner opposite the start at (0,0).
            // Level 6's return hole does not use this variable; it warps to (0,0) in level 5
            // instead.
            var narrowLevelEnd = new Point (3,99);
            #region narrow
            {
                var level = _levels [5];
                level.Description = new[]{"Narrow path ahead!", "", "2 hidden crystal"};
                level.RandomSeed = 1704958852;
                level.Smoothness = 5;
                // Four tiles wide and a hundred long, so the route runs down one narrow strip from
                // y = 0 to y = 99.
                level.MazeSizeX = 4;
                level.MazeSizeY = 100;
                level.StartPosition = new Point (0, 0);
                level.IsDark = true;
                level.Holes = new Dictionary<Point, MazeHole>{
                    { level.StartPosition, 
                        new MazeHole{ 
                            Name = "previous level",
                            Color = Color.Yellow.LerpToBlack(0.25f), 
                            WarpLevel = _levels[4], GetWarpLocation = l => skellyLevelEnd } },
                  

                    { narrowLevelEnd, new MazeHole{ 
                            Name = "next level",
                            Color = Color.LightGreen.LerpToBlack(0.25f), 
                            WarpLevel = _levels[6] } }
                };
                // Radius 50 on each end, centred on the start tile and the exit tile.
                level.PaintedPoints = new List<PaintedPoint> {
                    new PaintedPoint { Color = Color.Linen, Position = level.StartPosition, Radius = 50 },
                    new PaintedPoint { Color = Color.Green, Position = narrowLevelEnd, Radius = 50 }
                };
                level.Items = new Dictionary<ItemData,bool> {
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Maroon.LerpToWhite(0f), 
                            Position = new Point(1,9),} , false},
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Purple.LerpToWhite(0f), 
                            Position = new Point(0,42),} , false},
                };
            }
            #endregion

            // Level 6's exit tile. Level 7's return hole lands two rows below it, at (9,2).
            var crystalsLevelEnd = new Point (9,0);
            #region crystals
            {
                var level = _levels [6];
                level.Description = new[]{"Hunt for crystals"};
                level.RandomSeed = 2123880832;
                level.Smoothness = 10;
                level.MazeSizeX = 10;
                level.MazeSizeY = 10;
                level.StartPosition = new Point (8, 1);
                level.IsDark = true;
                level.FloorColor= Color.LightBlue.LerpToBlack(0.1f);
                level.WallColor =Color.DarkBlue.LerpToBlack(0.7f);
                // The forward hole carries a Condition. It counts the items in the level passed as
                // l whose flag is true and passes only when the count is exactly 3. This level
                // defines three items, so all three flags must be set. The return hole goes to
                // level 5 at (0,0), level 5's start and return-hole tile.
                level.Holes = new Dictionary<Point, MazeHole>{
                    { level.StartPosition, 
                        new MazeHole{ 
                            Name = "previous level",
                            Color = Color.Yellow.LerpToBlack(0.25f), 
                            WarpLevel = _levels[5], GetWarpLocation = l => new Point(0,0) } },

                    { crystalsLevelEnd, new MazeHole{ 
                            Name = "white hole",
                            Color = Color.White.LerpToBlack(0.25f),
                            WarpLevel = _levels[7], 
                            Condition = (l) => l.Items.Where(x=>x.Value).Count() == 3 } }
                };
                // Unlike the other levels, the three crystals here carry their own names and sit
                // in three corners of the 10x10 grid. The fourth corner, (9,0), holds the exit
                // hole.
                level.Items = new Dictionary<ItemData,bool> {
                    { new ItemData { 
                        Name = "Red Crystal", 
                        Icon = _crystalImage,
                        Color = Color.Red.LerpToWhite(0.5f), 
                        Position = new Point(0,0) } , false},
                    { new ItemData { 
                        Name = "Green Crystal", 
                        Icon = _crystalImage,
                        Color = Color.LightGreen, 
                        Position = new Point(0,9) } , false},
                    { new ItemData { 
                        Name = "Blue Crystal", 
                        Icon = _crystalImage,
                        Color = Color.LightBlue, 
                        Position = new Point(9,9) } , false},
                };
                // Each painted point has radius 5 and matches the corner and color of one crystal.
                level.PaintedPoints = new List<PaintedPoint> {
                    new PaintedPoint { Color = Color.Red, Position = new Point(0,0), Radius = 5 },
                    new PaintedPoint { Color = Color.Green, Position = new Point(0,9), Radius = 5 },
                    new PaintedPoint { Color = Color.Blue, Position = new Point(9,9), Radius = 5 }
                };
                // Two skeletons. The one at (0,9) shares its tile with the green crystal.
                level.SkeletonPositions = new List<Point> {
                    new Point(6,0),
                    new Point(0,9),

                };

            }
            #endregion

            // (25,25) is the middle of the 50x50 grid, and the exit is placed there.
            var warpCityLevelEnd = new Point (25,25);
            #region warpcity
            {
                var level = _levels [7];
                level.Description = new[]{"Hop skip and a jump...", "", "3 hidden crystals"};
                level.RandomSeed = 1270434618;
                level.Smoothness = 5;
                level.MazeSizeX = 50;
                level.MazeSizeY = 50;
                level.StartPosition = new Point (0, 0);
                level.FloorColor= Color.Purple.LerpToWhite(0.4f);
                level.WallColor =Color.Purple.LerpToBlack(0.7f);
                level.IsDark = true;
                // Nine holes warp inside this same level, in three colored groups of three: blue
                // on column 0, green on column 49, red on row 49. Each moves the player to a tile
                // on another edge. If l is this 50x50 level, blue A at (0,1) gives (0, 50-2) =
                // (0,48), B gives (0,49) and C gives (0,47). Green A, B and C give (49,1), (49,2)
                // and (49,0). Red A gives (48,49), B gives (49,49) and C gives (47,49). The return
                // hole goes to level 6 at (9,2).
                level.Holes = new Dictionary<Point, MazeHole>{
                    { level.StartPosition, 
                        new MazeHole{ 
                            Name = "previous level",
                            Color = Color.White.LerpToBlack(0.25f), 
                            WarpLevel = _levels[6], GetWarpLocation = l => new Point(crystalsLevelEnd.X, crystalsLevelEnd.Y+2) } },

                    {   new Point(0,1), 
                        new MazeHole{ 
                            Name = "choice A",
                            Color = Color.Blue.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(0, l.MazeSizeY-2) } },

                    {   new Point(0,2), 
                        new MazeHole{ 
                            Name = "choice B",
                            Color = Color.Blue.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(0, l.MazeSizeY-1) } },

                    {   new Point(0,3), 
                        new MazeHole{ 
                            Name = "choice C",
                            Color = Color.Blue.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(0, l.MazeSizeY-3) } },

                    {   new Point(49,48), 
                        new MazeHole{ 
                            Name = "choice A",
                            Color = Color.Green.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(49, 1) } },

                    {   new Point(49,47), 
                        new MazeHole{ 
                            Name = "choice B",
                            Color = Color.Green.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(49, 2) } },

                    {   new Point(49,46), 
                        new MazeHole{ 
                            Name = "choice C",
                            Color = Color.Green.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(49, 0) } },

                    {   new Point(1,49), 
                        new MazeHole{ 
                            Name = "choice A",
                            Color = Color.Red.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(l.MazeSizeX-2, 49) } },

                    {   new Point(2,49), 
                        new MazeHole{ 
                            Name = "choice B",
                            Color = Color.Red.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(l.MazeSizeX-1, 49) } },

                    {   new Point(3,49), 
                        new MazeHole{ 
                            Name = "choice C",
                            Color = Color.Red.LerpToBlack(0.25f), 
                            WarpLevel = level,
                            GetWarpLocation = l => new Point(l.MazeSizeX-3, 49) } },

                            { warpCityLevelEnd, 
                                new MazeHole{ 
                                    Name = "next level",
                                    Color = Color.Orange.LerpToBlack(0.25f), 
                                    WarpLevel = _levels[8] } }
                };
                // Three crystals, spread across corners of the 50x50 grid away from the start.
                level.Items = new Dictionary<ItemData,bool> {
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Magenta.LerpToWhite(0.2f), 
                            Position = new Point(10,3),} , false},
                    {        new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Lime.LerpToWhite(0.2f), 
                            Position = new Point(44,46),} , false},
                    {        new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Yellow.LerpToWhite(0.2f), 
                            Position = new Point(11,48),} , false},

                };
                // These three skeletons sit on or beside the green holes' landing tiles (49,0) and
                // (49,1) in the top-right corner.
                level.SkeletonPositions = new List<Point> {
                    new Point(49,0),
                    new Point(49,1),
                    new Point(48,0),
                };
            }
            #endregion

            // (99,99) is the last tile of the 100x100 grid, the corner opposite the start at
            // (0,0).
            var xlevelEnd = new Point (99,99);
            #region largex
            {
                var level = _levels [8];
                level.Description = new[]{"What a huge maze...", "", "6 hidden crystals"};
                level.RandomSeed = 910284411;
                level.Smoothness = 5;
                level.MazeSizeX = 100;
                level.MazeSizeY = 100;
                level.StartPosition = new Point (0, 0);
                level.IsDark = true;
                level.WallColor = Color.Gold.LerpToBlack(0.7f);
                // The return hole goes to level 7 at (49,48), the tile of level 7's green choice A
                // hole.
                level.Holes = new Dictionary<Point, MazeHole>{
                    { level.StartPosition, 
                        new MazeHole{ 
                            Name = "previous level",
                            Color = Color.Orange.LerpToBlack(0.25f), 
                            WarpLevel = _levels[7], GetWarpLocation = l => new Point(49,48) } },

                    { xlevelEnd, 
                            new MazeHole{ 
                            Name = "next level",
                            Color = Color.Blue.LerpToBlack(0.25f), 
                            WarpLevel =_levels[9] } }
                };
                // Six painted points with radius 20, each at the position of the crystal of the
                // same color below, arranged in two columns at x = 10 and x = 90.
                level.PaintedPoints = new List<PaintedPoint> {
                    new PaintedPoint { Color = Color.Red, Position = new Point(10,30), Radius = 20 },
                    new PaintedPoint { Color = Color.Green, Position = new Point(90,30), Radius = 20 },
                    new PaintedPoint { Color = Color.Blue, Position = new Point(10,60), Radius = 20 },
                    new PaintedPoint { Color = Color.White, Position = new Point(90,60), Radius = 20 },
                    new PaintedPoint { Color = Color.Purple, Position = new Point(10,90), Radius = 20 },
                    new PaintedPoint { Color = Color.Yellow, Position = new Point(90,90), Radius = 20 }
                };
                level.Items = new Dictionary<ItemData,bool> {
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Red.LerpToWhite(0.2f), 
                            Position = new Point(10,30),} , false},
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Green.LerpToWhite(0.2f), 
                            Position = new Point(90,30),} , false},
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Blue.LerpToWhite(0.2f), 
                            Position = new Point(10,60),} , false},
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.White.LerpToWhite(0.2f), 
                            Position = new Point(90,60),} , false},
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Purple.LerpToWhite(0.2f), 
                            Position = new Point(10,90),} , false},
                    { new ItemData { 
                            Name = "Hidden Crystal", 
                            Icon = _crystalImage,
                            Color = Color.Yellow.LerpToWhite(0.2f), 
                            Position = new Point(90,90),} , false},
                };
                // Nine skeletons on the diagonal, every 10 tiles from (10,10) to (90,90). The last
                // one shares its tile with the yellow crystal.
                level.SkeletonPositions = new List<Point> {
                    new Point(10,10),
                    new Point(20,20),
                    new Point(30,30),
                    new Point(40,40),
                    new Point(50,50),
                    new Point(60,60),
                    new Point(70,70),
                    new Point(80,80),
                    new Point(90,90),

                };
            }
            #endregion

            #region bonus
            {
                // The final level is a 3x3 maze that assigns no Holes. Its only item ends the run
                // through OnCollected.
                var level = _levels [9];
                level.Description = new[]{"Time Bonus Reward"};
                level.RandomSeed = 2004084653;
                level.Smoothness = 5;
                level.MazeSizeX = 3;
                level.MazeSizeY = 3;
                level.StartPosition = new Point (0, 0);
                level.IsDark = true;

                // Points is a delegate, so _timeLeft is read when Points is called, not here. The
                // float seconds are scaled by 1000 and truncated by the cast: 12.3456 seconds left
                // gives 12345. Collecting the item calls LevelFinished.
                level.Items = new Dictionary<ItemData,bool> {
                    { new ItemData { 
                            Name = "Time Bonus", 
                            Icon = _crystalImage,
                            Color = Color.Gold.LerpToWhite(0.5f), 
                            Position = new Point(2,2), 
                            Points = ()=>(int)(_timeLeft.TotalSeconds * 1000),
                            OnCollected = ()=>LevelFinished() },false},
                };
                // The two skeletons stand in the two corners other than the start (0,0) and the
                // bonus item (2,2).
                level.SkeletonPositions = new List<Point> {
                    new Point(2,0),
                    new Point(0,2),
                };
            }
            #endregion
            #endregion
        }
    }
}
