/*
 * Steers the player's character on the maze grid. It turns touch input into one of four unit
 * directions, refuses any turn into a wall tile, and scales speed by whether the engine is powered
 * up. The spawn position is kept from construction and restored on every Reset.
 */
using System;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Animation;
using MiveNix.Util;
using MiveNix.Graphics;
using Taptitude.Screens;

namespace Taptitude.Screens.Games.NomMan
{
    class NomManSprite : CharacterSprite
    {
        /// <summary>
        /// Spawn position captured once in the constructor; Reset copies it back into both Position
        /// and targetPos.
        /// </summary>
        Vector2 initialPosition;

        public NomManSprite(NomManEngine engine, Frame frame, Vector2 position)
            : base(engine, frame)
        {
            Color = Color.Yellow;
            this.Position = this.targetPos = initialPosition = position;
        }

        public override void Reset()
        {
            base.Reset();

            // Runs after base.Reset, so this spawn position wins over any position the base class
            // sets.
            this.Position = this.targetPos = initialPosition;
        }

        public void BeginPowerup()
        {
        }

        public void EndPowerup()
        {
        }

        /// <summary>
        /// The larger input component picks the axis. Ties go to the vertical branch, where a Y of
        /// zero or less means up. Tile coordinates are truncated by the int casts, and only the
        /// neighbour on the chosen axis is checked: if it is a wall, the current direction is kept.
        /// Example: input (30, -10) at tile (5, 7) checks tile (6, 7) and returns (1, 0) unless
        /// that tile is a wall.
        /// </summary>
        protected override Vector2 UpdateDirection(Vector2 tile, Vector2 inputVector)
        {
            if (Math.Abs(inputVector.X) > Math.Abs(inputVector.Y))
            {
                if (inputVector.X > 0)
                {
                    if (engine.GetTileType((int)tile.X + 1, (int)tile.Y) != NomManEngine.TileType.Wall)
                    {
                        return new Vector2(1, 0);
                    }
                }
                else
                {
                    if (engine.GetTileType((int)tile.X - 1, (int)tile.Y) != NomManEngine.TileType.Wall)
                    {
                        return new Vector2(-1, 0);
                    }
                }
            }
            else
            {
                if (inputVector.Y > 0)
                {
                    if (engine.GetTileType((int)tile.X, (int)tile.Y + 1) != NomManEngine.TileType.Wall)
                    {
                        return new Vector2(0, 1);
                    }
                }
                else
                {
                    if (engine.GetTileType((int)tile.X, (int)tile.Y - 1) != NomManEngine.TileType.Wall)
                    {
                        return new Vector2(0, -1);
                    }
                }
            }

            return direction;
        }

        protected override void UpdateSpeed()
        {
            base.UpdateSpeed();

            if (engine.PoweredUp)
            {
                this.Speed *= engine.NomManFrightSpeedMultiplier;
            }
            else
            {
                this.Speed *= engine.NomManNormalSpeedMultiplier;
            }
        }
    }
}
