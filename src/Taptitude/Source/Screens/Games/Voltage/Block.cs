/*
 * Models one rotatable circuit tile on the Voltage board. Its type and facing decide which of its
 * four sides conduct, and the per-frame Update moves it through three stages: falling into its
 * grid slot, turning to a new facing, and fading its light colour. The block writes itself into
 * screen.Board.Grid as it falls or finishes a turn and clears its old cell, so other blocks and
 * bugs read the grid to see what lies below or beside it. Callers set Blue, Yellow and Breaking
 * and then call UpdateColor to start a fade. Waiting turns true once falling, turning, fading and
 * any attached Bug or PowerUp have all settled.
 */
using Microsoft.Xna.Framework;
using XNAEngine;
using MiveNix.Core;
using MiveNix.Graphics;
using Taptitude.Screens;
using System.Collections.Generic;
using System;
using MiveNix.Content;
using MiveNix.Util;

namespace Taptitude.Source.Screens.Games.Voltage
{
    public class Block
    {
        /// <summary>
        /// Number of conducting sides: TwoSidesOpposite opens two facing sides and TwoSidesCorner
        /// two adjacent ones. NumTypes has no case in the constructors' frame switch, so its line
        /// and light sprites get no frame.
        /// </summary>
        public enum BlockType
        {
            OneSide,
            TwoSidesOpposite,
            TwoSidesCorner,
            ThreeSides,
            FourSides,
            NumTypes
        }

        public enum BlockDirection
        {
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Falling speed in position units per second, applied as a constant speed rather than an
        /// acceleration; a 1/60 s frame moves the block 10 units.
        /// </summary>
        private const float gravity = 600f;

        public bool Dirty = true;

        public Bug Bug;
        public PowerUp PowerUp;

        private bool falling = true;
        /// <summary>
        /// Setting true also marks any attached Bug and PowerUp as falling so they follow the block
        /// down; setting false leaves their flags unchanged, and Bug.Update clears the bug's own
        /// flag when it reaches the block.
        /// </summary>
        public bool Falling
        {
            get { return falling; }
            set
            {
                falling = value;
                if (value && Bug != null)
                    Bug.Falling = true;
                if (value && PowerUp != null)
                    PowerUp.Falling = true;
            }
        }

        /// <summary>
        /// Colour is settled when previousColor equals desiredColor, because Update copies one into
        /// the other only when a fade completes; rotation must match desiredRotation exactly.
        /// </summary>
        public bool Waiting
        {
            get { return !Falling && blockSprite.Rotation == desiredRotation && previousColor.Equals(desiredColor) && (Bug == null || Bug.Waiting) && (PowerUp == null || PowerUp.Waiting); }
        }

        private FrameSprite blockSprite;
        public FrameSprite Sprite { get { return blockSprite; } }
        private FrameSprite lineSprite;
        private FrameSprite lightSprite;

        public bool Blue, Yellow, Breaking;
        /// <summary>
        /// Start and end colours of the current light fade as RGBA vectors; while they differ a
        /// fade is in progress, and the blend always runs from this starting colour.
        /// </summary>
        Vector4 previousColor = Color.Transparent.ToVector4();
        Vector4 desiredColor = Color.Transparent.ToVector4();
        private float desiredRotation;
        /// <summary>
        /// Fade progress from 0 to 1, reset to 0 by UpdateColor and clamped to 1 by Update.
        /// </summary>
        private float percentColorChanged;

        private BlockDirection direction;
        /// <summary>
        /// Maps the facing to a target rotation in radians (Up 0, Right π/2, Left −π/2, Down −π).
        /// The sprite turns toward it in Update instead of jumping, unless Sprite.Rotation is also
        /// set, as both constructors do.
        /// </summary>
        public BlockDirection Direction
        {
            get { return direction; }
            set
            {
                switch (value)
                {
                    case BlockDirection.Up:
                        desiredRotation = 0;
                        break;
                    case BlockDirection.Down:
                        desiredRotation = -(float)Math.PI;
                        break;
                    case BlockDirection.Left:
                        desiredRotation = -(float)Math.PI / 2f;
                        break;
                    case BlockDirection.Right:
                        desiredRotation = (float)Math.PI / 2f;
                        break;
                }

                direction = value;
            }
        }

        /// <summary>
        /// Sides follow from type and facing. OneSide is open only on the side opposite Direction,
        /// and ThreeSides is closed only on the side Direction names. TwoSidesCorner facing Up is
        /// open down and left, and facing Right it is open left and up.
        /// Bug.findNewTargetAlongCircuit pairs this FlowsDown with FlowsUp on the block below, so
        /// the four properties must agree for a link to form.
        /// </summary>
        public bool FlowsDown
        {
            get
            {
                switch (blockType)
                {
                    case BlockType.FourSides:
                        return true;
                    case BlockType.OneSide:
                        return Direction == BlockDirection.Up;
                    case BlockType.ThreeSides:
                        return Direction != BlockDirection.Down;
                    case BlockType.TwoSidesCorner:
                        return Direction == BlockDirection.Left || Direction == BlockDirection.Up;
                    case BlockType.TwoSidesOpposite:
                        return Direction == BlockDirection.Up || Direction == BlockDirection.Down;
                }
                return false;
            }
        }

        /// <summary>
        /// Left side; for example, a corner opens left when facing Right or Up, and OneSide opens
        /// left only when facing Right.
        /// </summary>
        public bool FlowsLeft
        {
            get
            {
                switch (blockType)
                {
                    case BlockType.FourSides:
                        return true;
                    case BlockType.OneSide:
                        return Direction == BlockDirection.Right;
                    case BlockType.ThreeSides:
                        return Direction != BlockDirection.Left;
                    case BlockType.TwoSidesCorner:
                        return Direction == BlockDirection.Right || Direction == BlockDirection.Up;
                    case BlockType.TwoSidesOpposite:
                        return Direction == BlockDirection.Left || Direction == BlockDirection.Right;
                }
                return false;
            }
        }

        /// <summary>
        /// Right side; it is paired with FlowsLeft on the block to the right.
        /// </summary>
        public bool FlowsRight
        {
            get
            {
                switch (blockType)
                {
                    case BlockType.FourSides:
                        return true;
                    case BlockType.OneSide:
                        return Direction == BlockDirection.Left;
                    case BlockType.ThreeSides:
                        return Direction != BlockDirection.Right;
                    case BlockType.TwoSidesCorner:
                        return Direction == BlockDirection.Left || Direction == BlockDirection.Down;
                    case BlockType.TwoSidesOpposite:
                        return Direction == BlockDirection.Left || Direction == BlockDirection.Right;
                }
                return false;
            }
        }

        /// <summary>
        /// Top side; it is the partner that a block above checks with its FlowsDown.
        /// </summary>
        public bool FlowsUp
        {
            get
            {
                switch (blockType)
                {
                    case BlockType.FourSides:
                        return true;
                    case BlockType.OneSide:
                        return Direction == BlockDirection.Down;
                    case BlockType.ThreeSides:
                        return Direction != BlockDirection.Up;
                    case BlockType.TwoSidesCorner:
                        return Direction == BlockDirection.Down || Direction == BlockDirection.Right;
                    case BlockType.TwoSidesOpposite:
                        return Direction == BlockDirection.Up || Direction == BlockDirection.Down;
                }
                return false;
            }
        }

        private BlockType blockType;
        public BlockType Type { get { return blockType; } }
        private int column;
        public int Column { get { return column; } }
        /// <summary>
        /// Row can be negative while the block is above the board. Update writes a grid cell only
        /// once the row is 0 or more.
        /// </summary>
        private int row;
        public int Row { get { return row; } }

        protected VoltageScreen screen;

        /// <summary>
        /// Builds a block with a random board frame, a random art variant and a random facing. It
        /// is placed at its column's x and half its grid y. It does not write itself into the grid;
        /// the first falling Update claims a row for it, since falling starts true.
        /// </summary>
        public Block(VoltageScreen screen, int column, int row, BlockType type)
        {
            this.row = row;
            this.screen = screen;

            blockType = type;
            // Picks one of 8 art variants. The same index selects the line frame and its matching
            // light frame, so every frame array needs at least 8 entries.
            int lightSpriteIndex = screen.Random.Next(0, 8);

            this.column = column;

            lightSprite = new FrameSprite();
            lineSprite = new FrameSprite();
            lineSprite.Children.Add(lightSprite);

            blockSprite = new FrameSprite();
            blockSprite.Frame = screen.VoltageContent.GetRandomBoard(screen.Random);
            blockSprite.Position = screen.Board.GetGridLocation(column, row);
            blockSprite.Position = new Vector2(blockSprite.Position.X, blockSprite.Position.Y / 2);

            blockSprite.Children.Add(lineSprite);

            switch (blockType)
            {
                case BlockType.OneSide:
                    lineSprite.Frame = screen.VoltageContent.OneCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.OneCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.TwoSidesCorner:
                    lineSprite.Frame = screen.VoltageContent.CornerCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.CornerCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.TwoSidesOpposite:
                    lineSprite.Frame = screen.VoltageContent.TwoCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.TwoCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.ThreeSides:
                    lineSprite.Frame = screen.VoltageContent.ThreeCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.ThreeCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.FourSides:
                    lineSprite.Frame = screen.VoltageContent.FourCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.FourCircuitHotFrame[lightSpriteIndex];
                    break;
            }

            // The light starts transparent, matching previousColor, so no fade runs until
            // UpdateColor is called; the line gets a fixed grey.
            lightSprite.Color = Color.Transparent;
            lineSprite.Color = new Color(196, 196, 196);

            // Random.Next(0, 4) yields 0 to 3, which covers the four BlockDirection values in
            // declaration order. Copying desiredRotation straight into the sprite skips the turn
            // animation for a new block.
            Direction = (BlockDirection)screen.Random.Next(0, 4);
            Sprite.Rotation = desiredRotation;
        }

        /// <summary>
        /// Builds a block with a given facing and falling state at its full grid position and
        /// registers it in Board.Grid at once, replacing whatever that cell held. Assigning the
        /// falling field directly bypasses the Falling setter, so nothing is passed on to a Bug or
        /// PowerUp.
        /// </summary>
        public Block(VoltageScreen screen, int column, int row, BlockType type, BlockDirection direction, bool falling)
        {
            this.row = row;
            this.screen = screen;

            blockType = type;

            this.column = column;

            lightSprite = new FrameSprite();
            lineSprite = new FrameSprite();
            lineSprite.Children.Add(lightSprite);

            blockSprite = new FrameSprite();
            blockSprite.Frame = screen.VoltageContent.GetRandomBoard(screen.Random);
            blockSprite.Position = screen.Board.GetGridLocation(column, row);

            blockSprite.Children.Add(lineSprite);

            int lightSpriteIndex = screen.Random.Next(0, 8);
            switch (blockType)
            {
                case BlockType.OneSide:
                    lineSprite.Frame = screen.VoltageContent.OneCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.OneCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.TwoSidesCorner:
                    lineSprite.Frame = screen.VoltageContent.CornerCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.CornerCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.TwoSidesOpposite:
                    lineSprite.Frame = screen.VoltageContent.TwoCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.TwoCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.ThreeSides:
                    lineSprite.Frame = screen.VoltageContent.ThreeCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.ThreeCircuitHotFrame[lightSpriteIndex];
                    break;
                case BlockType.FourSides:
                    lineSprite.Frame = screen.VoltageContent.FourCircuitFrame[lightSpriteIndex];
                    lightSprite.Frame = screen.VoltageContent.FourCircuitHotFrame[lightSpriteIndex];
                    break;
            }

            lightSprite.Color = Color.Transparent;
            lineSprite.Color = new Color(196, 196, 196);

            Direction = direction;
            Sprite.Rotation = desiredRotation;

            this.falling = falling;
            screen.Board.Grid[Column, Row] = this;
        }

        /// <summary>
        /// Starts a fade from the light's current on-screen colour, which may be partway through an
        /// earlier fade, to the colour implied by Blue, Yellow and Breaking; Update advances it.
        /// Call it after changing those flags.
        /// </summary>
        public void UpdateColor()
        {
            previousColor = lightSprite.Color.ToVector4();
            desiredColor = getColor().ToVector4();
            percentColorChanged = 0f;
        }

        /// <summary>
        /// Neither flag gives transparent, one flag gives its own colour, and both give green, or
        /// white when Breaking is set. Breaking has no effect unless both Blue and Yellow are set.
        /// </summary>
        private Color getColor()
        {
            if (!Blue && !Yellow)
                return Color.Transparent;
            if (Blue && !Yellow)
                return screen.VoltageContent.BlueLight;
            if (!Blue && Yellow)
                return screen.VoltageContent.YellowLight;
            if (Breaking)
                return screen.VoltageContent.WhiteLight;
            return screen.VoltageContent.GreenLight;
        }

        /// <summary>
        /// Runs once per frame in one of two modes: while Falling it only drops toward its slot,
        /// and once settled it turns toward desiredRotation and advances the light fade.
        /// </summary>
        public void Update(GameEngineTime time)
        {
                                                        if (Falling)
                                                        {
                                                            // Scans down from the current row and stops at the
                                                            // first row whose cell below is occupied, or at row
                                                            // 7. Rows above the board skip the grid check.
                                                            // Example: from row 2 with Grid[col,5] occupied, the
                                                            // scan stops at 4. The scan reruns every frame, so
                                                            // the target follows blocks below that are still
                                                            // falling.
                                                            int desiredIndex = row;
                                                            for (; desiredIndex < 7; desiredIndex++)
                                                                        {
                                                                            if (desiredIndex >= 0 && screen.Board.Grid[Column, desiredIndex + 1] != null)
                                                                                        {
                                                                                            break;
                                                                                        }
                                                                        }

                                                            if (row != desiredIndex)
                                                                        {
                                                                            // A negative row was never written to the grid, so
                                                                            // only a cell on the board is cleared before the new
                                                                            // one is claimed.
                                                                            if (row >= 0)
                                                                            {
                                                                                screen.Board.Grid[column, row] = null;
                                                                            }
                                                                            row = desiredIndex;
                                                                            screen.Board.Grid[Column, row] = this;
                                                                        }

                                                            Vector2 desiredPosition = screen.Board.GetGridLocation(Column, row);
                                                            float forwardMove = gravity*(float) time.ElapsedGameTime.TotalSeconds;

                                                            // Landing happens when the sprite is already below
                                                            // its slot or within one frame's step of it. The
                                                            // position then snaps exactly onto the slot, and
                                                            // Falling = false goes through the setter, which
                                                            // leaves Bug and PowerUp flags alone. Otherwise the
                                                            // sprite moves straight down by gravity times
                                                            // elapsed seconds.
                                                            if (Sprite.Position.Y > desiredPosition.Y ||
                                                                (Sprite.Position - desiredPosition).Length() <= forwardMove)
                                                            {
                                                                Sprite.Position = desiredPosition;
                                                                Falling = false;
                                                                screen.SoundInterface.PlaySoundEffect(@"Sounds\Mine");
                                                            }
                                                            else
                                                            {
                                                                Sprite.Position += new Vector2(0, forwardMove);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (Sprite.Rotation != desiredRotation)
                                                            {
                                                                // The third argument is a per-frame turn amount of
                                                                // 2π times elapsed seconds, about 0.105 radians at
                                                                // 1/60 s.
                                                                Sprite.Rotation = (float)MathUtils.TurnToFace(desiredRotation,
                                                                                                       Sprite.Rotation,
                                                                                                       (float)
                                                                                                       (2f*Math.PI*
                                                                                                        time.ElapsedGameTime.
                                                                                                            TotalSeconds));
                                                                // Bulges the tile mid-turn. With the angle between
                                                                // desired and current rotation at π/4 the scale is
                                                                // 1.2, and at 0 or π/2 it is 1.0, so a quarter turn
                                                                // swells and then shrinks back.
                                                                float s = 1 + 0.2f*
                                                                          (1f -
                                                                           (float)
                                                                           (Math.Abs(MathUtils.GetAngleBetween(desiredRotation, Sprite.Rotation) - (Math.PI/4))/
                                                                            (Math.PI/4)));
                                                                blockSprite.Scale = new Vector2(s, s);
                                                                // Runs only on the frame the rotation becomes
                                                                // exactly desiredRotation. It then re-claims the
                                                                // grid cell, flags the board Dirty, resets the scale
                                                                // and moves the sprite from UpTileLayer to
                                                                // TileLayer.
                                                                if (Sprite.Rotation == desiredRotation)
                                                                {
                                                                    screen.SoundInterface.PlaySoundEffect(@"Sounds\click");
                                                                    screen.Board.Grid[Column, Row] = this;
                                                                    screen.Board.Dirty = true;
                                                                    blockSprite.Scale = Vector2.One;

                                                                    screen.UpTileLayer.SpriteManager.Root.Children.Remove(Sprite);
                                                                    screen.TileLayer.SpriteManager.Root.Children.Add(Sprite);
                                                                }
                                                            }

                                                            // Linear per-channel blend from previousColor to
                                                            // desiredColor. Breaking fades at 2 per second (0.5
                                                            // s) and other colours at 4 (0.25 s); with Breaking
                                                            // at 0.1 s per frame, the fade takes five frames.
                                                            // When progress reaches 1 it is clamped and
                                                            // previousColor takes desiredColor, which ends the
                                                            // fade and lets Waiting report true.
                                                            if (!previousColor.Equals(desiredColor))
                                                            {
                                                                percentColorChanged +=
                                                                    (Breaking ? 2f : 4f)*
                                                                    (float) time.ElapsedGameTime.TotalSeconds;
                                                                if (percentColorChanged >= 1f)
                                                                {
                                                                    percentColorChanged = 1f;
                                                                    previousColor = desiredColor;
                                                                }

                                                                lightSprite.Color = new Color(
                                                                    desiredColor.X*percentColorChanged +
                                                                    previousColor.X*(1f - percentColorChanged),
                                                                    desiredColor.Y*percentColorChanged +
                                                                    previousColor.Y*(1f - percentColorChanged),
                                                                    desiredColor.Z*percentColorChanged +
                                                                    previousColor.Z*(1f - percentColorChanged),
                                                                    desiredColor.W*percentColorChanged +
                                                                    previousColor.W*(1f - percentColorChanged));
                                                            }
                                                        }

            // The PowerUp is updated whether the block is falling or settled; the Bug is not
            // updated here.
            if (PowerUp != null)
                PowerUp.Update(time);
        }

        /// <summary>
        /// Its only constructor is private, so no code outside the class can create an instance.
        /// </summary>
        public class Test
        {
            private Test() { }
        }
    }
}
