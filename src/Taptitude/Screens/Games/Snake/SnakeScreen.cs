using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Screens;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using MiveNix.Core;
using Taptitude.Descriptors;
using Taptitude.Sprites;

namespace Taptitude.Screens.Games.Snake
{
    /// <summary>
    /// A basic screen for the snake game
    /// </summary>
    public abstract class SnakeScreen : TaptitudeGameScreen
    {
        #region Constants

        /// <summary>
        /// Every circle on the field uses this radius, so one grid cell is 2 * 16 = 32 units wide;
        /// the literal 32 values in both files assume this.
        /// </summary>
        protected const float c_nodeRadius = 16f;

        #endregion

        #region Member Variables

        /// <summary>
        /// Layer containing walls
        /// </summary>
        protected ScreenLayer _wallLayer;

        /// <summary>
        /// Bounds walls
        /// </summary>
        protected BoundingRect _bounds;

        /// <summary>
        /// A drawn rectangle to mimic walls
        /// </summary>
        protected RectangleSprite _wallsRect;

        /// <summary>
        /// List of walls
        /// </summary>
        protected List<TaptitudeCircleSprite> _walls = new List<TaptitudeCircleSprite>();

        #endregion

        #region Constructor

        /// <summary>
        /// The playfield bounds and walls exist only after LoadLevel runs, not after construction.
        /// </summary>
        public SnakeScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
        }

        #endregion

        /// <summary>
        /// Whether speed boots are enabled
        /// </summary>
        public bool SpeedBootsEnabled
        {
            get;
            protected set;
        }

        /// <summary>
        /// Resets the upgrades for the inventory
        /// </summary>
        /// <param name="inventory"></param>
        public override void ResetUpgrades(Upgrades.UpgradeInventoryService inventory)
        {
            // Call the base function
            base.ResetUpgrades(inventory);

            // Setup the speed bootz
            SpeedBootsEnabled = (EnabledUpgrades.ContainsKey("SpeedBoots"));
        }

        /// <summary>
        /// Fixes the playfield to a 480 x 800 space: 16 on the left, right and bottom, and 144 at
        /// the top, giving bounds from (16, 144) to (464, 784), which is 448 x 640.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            // Walls sit on their own overlay layer, which is added here after any layer a subclass
            // adds before calling this method.
            _wallLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // Add the wall rectangle
            // Determine bounds
            Thickness wallStroke = new Thickness(c_nodeRadius, 144, c_nodeRadius, c_nodeRadius);

            // Every spawn, wall and collision position is derived from these bounds, so changing
            // them moves the whole grid.
            _bounds = new BoundingRect(new Vector2(wallStroke.Left, wallStroke.Top), new Vector2(480 - wallStroke.Right, 800 - wallStroke.Bottom));

            // The fill is fully transparent (white * 0), so only the stroke shows; the rectangle
            // is centred on the bounds because its Position is the centre.
            _wallsRect = new RectangleSprite()
            {
                Width = _bounds.Width,
                Height = _bounds.Height,
                Color = Color.White * 0,
                StrokeColor = Theme.SecondaryCircleColor,
                StrokeThickness = c_nodeRadius,
                Position = new Vector2(_bounds.Min.X + _bounds.Width / 2f, _bounds.Min.Y + _bounds.Height / 2f)
            };


            _wallLayer.SpriteManager.Root.Children.Add(_wallsRect);
        }

        /// <summary>
        /// Relies on _bounds, so call it only after LoadLevel. With the default bounds, 640 / 32 =
        /// 20 gives 18 vertical steps and 448 / 32 = 14 gives 15 horizontal positions per side.
        /// </summary>
        protected void LoadWalls()
        {
            // Number of walls vertically
            int numWallsVert = (int)(_bounds.Height / 32 /* 2 * c_nodeRadius ... is the total wall width*/);

            // Subtract 2 on both ends
            numWallsVert -= 2;

            // Wall around the outside
            float curVY = 32;
            float curRX = 0;
            // Left and right walls start 32 below the top edge, at Y = 176, 208, ... up to 176 +
            // 18 * 32 = 752 for the default bounds.
            for (int i = 0; i < numWallsVert + 1; i++)
            {
                // After the loop, curRX holds the lowest side-wall Y, and the bottom row uses it.
                // If numWallsVert is below zero the loop never runs and curRX stays 0.
                curRX = _bounds.Min.Y + curVY + 2 * i * c_nodeRadius;

                // Left
                AddWall(new Vector2(_bounds.Min.X, curRX));

                // Right
                AddWall(new Vector2(_bounds.Max.X, curRX));
            }

            // Number of walls horizontally
            int numWallsHoriz = (int)(_bounds.Width / 32 /* 2 * c_nodeRadius ... is the total wall width*/);
            // With 15 positions, X runs from 16 to 16 + 14 * 32 = 464, which lands exactly on
            // Max.X and closes the corners.
            for (int i = 0; i < numWallsHoriz + 1; i++)
            {
                // Top
                AddWall(new Vector2(_bounds.Min.X + i * 2 * c_nodeRadius, _bounds.Min.Y));

                // Bottom
                AddWall(new Vector2(_bounds.Min.X + i * 2 * c_nodeRadius, Math.Min(_bounds.Max.Y, 32 + curRX)));
            }
        }

        /// <summary>
        /// Adds a wall to the game field
        /// </summary>
        /// <param name="pos">Position of the wall</param>
        protected void AddWall(Vector2 pos)
        {
            // Each wall is both drawn on the wall layer and kept in _walls; nothing else in this
            // file reads that list.
            var wall = new TaptitudeCircleSprite(ScreenManager.Game.Content)
            {
                Radius = c_nodeRadius,
                StrokeThickness = 4,
                Color = Color.LightGreen,
                StrokeColor = Color.White,
                Position = pos
            };

            _wallLayer.SpriteManager.Root.Children.Add(wall);

            _walls.Add(wall);
        }
    }
}
