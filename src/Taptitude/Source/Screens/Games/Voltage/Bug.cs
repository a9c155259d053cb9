/*
 * Drives one enemy that rides on a Block. The bug is bound to a target block and follows that
 * block's sprite. On each MakeMove it steps down the board to a free block below or, from the
 * bottom row, off the board. Update plays the animation, moves the sprite toward its target, takes
 * extra steps for Fast bugs and runs the red growl fade with its scale pulse. Bug and block point
 * at each other through Bug.Block and Block.Bug, and every retarget moves that link. Reaching a
 * position with no target block, or passing y 820, sets Attacking.
 */
using Microsoft.Xna.Framework;
using XNAEngine;
using MiveNix.Core;
using MiveNix.Graphics;
using Taptitude.Screens;
using System;
using System.Collections.Generic;
using MiveNix.Util;

namespace Taptitude.Source.Screens.Games.Voltage
{
    public class Bug
    {
        /// <summary>
        /// Bit flags combined into the traits field; Normal is zero, so HasTrait(Normal) is always
        /// false.
        /// </summary>
        [Flags] public enum BugTrait
        {
            Normal,
            Diagnal = 1 << 0,
            Tough = 1 << 1,
            Fast = 1 << 2,
        }

        public enum BugType
        {
            Normal, //Cannot move diagnal, not tough, not fast
            Diagnal,//Can move diagnal, not tough, not fast
            Tough,  //Cannot move diagnal, is tough, not fast
            /// <summary>
            /// SmallTough and SmallKing are reached through TakeDamage and keep the traits computed
            /// for Tough or King; a bug constructed directly as one of them gets no traits from
            /// SetTraits' default case.
            /// </summary>
            SmallTough,
            Fast,   //Cannot move diagnal, not tough, is fast
            King,   //Can move diagnal, is tough, is fast
            SmallKing,
            NumTypes
        }

        private Vector2 targetPosition;
        private Block target;

        public Block Block { get { return target; } }

        private FrameSprite sprite;
        public FrameSprite Sprite { get { return sprite; } }

        public BugType Type;
        /// <summary>
        /// Set once by SetTraits in the constructor; later Type changes in TakeDamage do not
        /// recompute it.
        /// </summary>
        private int traits;

        public bool HasTrait(BugTrait trait)
        {
            return (traits & (int) trait) != 0;
        }

        private bool damaged = false;
        public bool Damaged { get { return damaged; } }
        public bool NearDeath { get { return !HasTrait(BugTrait.Tough) || Damaged; } }

        /// <summary>
        /// A Tough bug that is not yet damaged absorbs the first hit: it becomes damaged, switches
        /// Tough to SmallTough or King to SmallKing with their idle animation, and returns false.
        /// Every other call returns true, so a second hit on a damaged Tough bug returns true.
        /// </summary>
        public bool TakeDamage()
        {
            if (HasTrait(BugTrait.Tough) && !Damaged)
            {
                damaged = true;

                switch (Type)
                {
                    case BugType.Tough:
                        Type = BugType.SmallTough;
                        animation = screen.VoltageContent.CreateBugIdleAnimation(Type);
                        break;
                    case BugType.King:
                        Type = BugType.SmallKing;
                        animation = screen.VoltageContent.CreateBugIdleAnimation(Type);
                        break;
                }

                return false;
            }
            return true;
        }

        protected VoltageScreen screen;

        /// <summary>
        /// Travel speed toward targetPosition, in position units per second.
        /// </summary>
        protected float speed = 200;
        protected bool moving;
        protected bool growing;
        protected bool shrinking;
        protected bool growling;

        public bool Falling = true;

        public bool Growling {
            get { return growling; }
            // Setting true starts a fade to red and the anger animation; Update then fades back
            // once red is reached. Setting false only clears the flag.
            set
            {
                growling = value;
                if (growling)
                {
                    desiredColor = Color.Red.ToVector4();
                    percentColorChanged = 0;
                    animation = screen.VoltageContent.CreateBugAngerAnimation(Type);
                }
            }
        }

        private bool attacking;
        public bool Attacking { get { return attacking; } }
        /// <summary>
        /// previousColor equal to desiredColor means no colour fade is pending.
        /// </summary>
        public bool Waiting { get { return !moving && !growing && !shrinking && !Growling && !Falling && previousColor.Equals(desiredColor); } }

        /// <summary>
        /// Number of MakeMove calls to skip before a real move; the constructor overrides the
        /// initial value of 2.
        /// </summary>
        protected int moveCounter;
        protected int MaxMoveCounter = 2;

        private Vector4 previousColor = Color.Transparent.ToVector4();
        private Vector4 desiredColor = Color.Transparent.ToVector4();
        private float percentColorChanged;
        private Vector4 initialColor = Color.Transparent.ToVector4();

        /// <summary>
        /// Steps per MakeMove (2 for Fast) and steps taken so far; numMoved only ever holds whole
        /// numbers, so the equality test in Update is exact.
        /// </summary>
        protected int numToMove = 1;
        private float numMoved;
        /// <summary>
        /// Block just left; findNewTargetAlongCircuit excludes it so the bug does not step straight
        /// back, and MakeMove clears it.
        /// </summary>
        private Block previousBlock;

        /// <summary>
        /// Links bug and block both ways and starts the bug Falling onto the block's sprite. At
        /// level 2 or below it moves on every second MakeMove, and above that on every call.
        /// Example with MaxMoveCounter 1: the first MakeMove only drops moveCounter from 1 to 0,
        /// and the second moves and resets it to 1.
        /// </summary>
        public Bug(VoltageScreen screen, Block target, BugType type)
        {
            this.screen = screen;
            this.target = target;
            Type = type;
            SetTraits();

            InitSprite();
            target.Bug = this;

            MaxMoveCounter = 0;
            if (screen.Level <= 2)
                MaxMoveCounter = 1;

            moveCounter = MaxMoveCounter;
        }

        private void SetTraits()
        {
            switch (Type)
            {
                case BugType.Normal:
                    traits = 0;
                    break;
                case BugType.Diagnal:
                    traits = (int)BugTrait.Diagnal;
                    break;
                case BugType.Tough:
                    traits = (int)BugTrait.Tough;
                    break;
                case BugType.Fast:
                    traits = (int)BugTrait.Fast;
                    break;
                case BugType.King:
                    traits = (int)(BugTrait.Diagnal | BugTrait.Tough | BugTrait.Fast);
                    break;
                default:
                    traits = 0;
                    break;
            }

            // Fast bugs take two steps per MakeMove.
            if (HasTrait(BugTrait.Fast))
                numToMove = 2;
        }

        /// <summary>
        /// Setting numMoved to numToMove makes the first arrival end movement instead of picking
        /// another step. The three colour fields start equal, so no fade runs.
        /// </summary>
        public void InitSprite()
        {
            animation = screen.VoltageContent.CreateBugMoveAnimation(Type);
            Falling = true;
            sprite = new FrameSprite(animation.GetFrame());
            sprite.Color = screen.VoltageContent.PurpleLight;

            previousColor = desiredColor = initialColor = sprite.Color.ToVector4();

            targetPosition = target.Sprite.Position;
            numMoved = numToMove;
        }

        private FrameAnimation animation;

        /// <summary>
        /// The branches are exclusive and checked in order, so finishing a growl, growing or
        /// shrinking each hold off travel for that frame; the y check and colour fade run every
        /// frame.
        /// </summary>
        public void Update(GameEngineTime time)
        {
            sprite.Frame = animation.Update(time);

            // The fade to red has finished, so fade back to the initial colour; the idle animation
            // returns when that reverse fade ends.
            if(growling && previousColor.Equals(desiredColor))
            {
                growling = false;
                percentColorChanged = 0;
                desiredColor = initialColor;
            }
            else if (growing)
            {
                if (animation.IsComplete)
                {
                    growing = false;
                    animation = screen.VoltageContent.CreateBugIdleAnimation(Type);
                }
            }
            else if (shrinking)
            {
                if (animation.IsComplete)
                {
                    shrinking = false;
                    animation = screen.VoltageContent.CreateBugMoveAnimation(Type);
                    moving = true;
                }
            }
            else if (moving || Falling)
            {
                // The block's position is read each frame because the block may be falling. While
                // it falls, the bug snaps onto it instead of travelling, so it rides the block
                // down.
                if (target != null)
                    targetPosition = target.Sprite.Position;

                float forwardMove = speed * (float)time.ElapsedGameTime.TotalSeconds;
                Vector2 direction = targetPosition - Sprite.Position;

                if (((target != null) && target.Falling) || direction.Length() <= forwardMove)
                {
                    Sprite.Position = targetPosition;
                }
                else
                {
                    direction.Normalize();
                    Sprite.Position += direction * forwardMove;
                }

                // Arrival counts only once the target block has stopped falling, and the sprite
                // then moves to ActiveBugLayer. With no target, the last step went off the board,
                // so Attacking is set. Otherwise any PowerUp on the block is detached from its
                // parent sprite and unlinked. The bug then either stops with the idle animation
                // or, if steps remain, picks its next block.
                if (Sprite.Position == targetPosition)
                {
                    if (target == null || !target.Falling)
                    {
                        sprite.Parent.Children.Remove(sprite);
                        screen.ActiveBugLayer.SpriteManager.Root.Children.Add(sprite);
                        if (target == null)
                        {
                            attacking = true;
                        }
                        else
                        {
                            if (target.PowerUp != null)
                            {
                                PowerUp power = target.PowerUp;
                                power.Sprite.Parent.Children.Remove(power.Sprite);
                                target.PowerUp = null;
                            }

                            if (numMoved == numToMove)
                            {
                                moving = false;
                                Falling = false;
                                animation = screen.VoltageContent.CreateBugIdleAnimation(Type);
                            }
                            else
                            {
                                findNewTarget();
                            }
                        }
                    }
                }
            }

            // A sprite y past 820 also sets Attacking, whatever the target.
            if (Sprite.Position.Y > 820f)
            {
                attacking = true;
            }

            // Fades at 8 per second: at 1/60 s per frame progress rises about 0.133 a frame, so
            // eight frames. Fading away from the initial colour grows the sprite from scale 1.0 to
            // 1.5. Fading back shrinks it from 1.5 to 1.0 and restores the idle animation on the
            // frame progress is clamped to exactly 1.
            if (!previousColor.Equals(desiredColor))
            {
                percentColorChanged += 8 * (float)time.ElapsedGameTime.TotalSeconds;
                if (percentColorChanged >= 1)
                {
                    percentColorChanged = 1f;
                    previousColor = desiredColor;
                }

                if (desiredColor.Equals(initialColor))
                {
                    sprite.Scale = Vector2.One * (1f + (1f - percentColorChanged) / 2f);
                    if (percentColorChanged == 1f)
                    {
                        animation = screen.VoltageContent.CreateBugIdleAnimation(Type);
                    }
                }
                else
                {
                    sprite.Scale = Vector2.One * (1f + (percentColorChanged) / 2f);
                }

                sprite.Color = new Color(desiredColor.X * percentColorChanged + previousColor.X * (1 - percentColorChanged),
                        desiredColor.Y * percentColorChanged + previousColor.Y * (1 - percentColorChanged),
                        desiredColor.Z * percentColorChanged + previousColor.Z * (1 - percentColorChanged),
                        desiredColor.W * percentColorChanged + previousColor.W * (1 - percentColorChanged));
            }
        }

        /// <summary>
        /// One candidate step: Down with an optional Left or Right for diagonals, and Off when the
        /// step leaves the bottom row.
        /// </summary>
        private class MovementPattern
        {
            public bool Left, Right, Down, Off;
        }

        /// <summary>
        /// Picks a random neighbour below, right or left, never above. The neighbour must form a
        /// matching conducting side pair with the current block, must not be the block just left,
        /// and must hold no bug. The bounds checks treat columns 0 to 4 and rows 0 to 7 as the
        /// board. A move swaps the Block.Bug links and counts a step; with no candidate, numMoved
        /// is set to numToMove, which ends the move.
        /// </summary>
        private void findNewTargetAlongCircuit()
        {
            List<Block> possibles = new List<Block>();
            if (target.FlowsDown && target.Row < 7 && screen.Board.Grid[target.Column, target.Row + 1] != previousBlock && screen.Board.Grid[target.Column, target.Row + 1].FlowsUp &&
                screen.Board.Grid[target.Column, target.Row + 1].Bug == null)
            {
                possibles.Add(screen.Board.Grid[target.Column, target.Row + 1]);
            }
            if (target.FlowsRight && target.Column < 4 && screen.Board.Grid[target.Column + 1, target.Row] != previousBlock && screen.Board.Grid[target.Column + 1, target.Row].FlowsLeft &&
                screen.Board.Grid[target.Column + 1, target.Row].Bug == null)
            {
                possibles.Add(screen.Board.Grid[target.Column + 1, target.Row]);
            }
            if (target.FlowsLeft && target.Column > 0 && screen.Board.Grid[target.Column - 1, target.Row] != previousBlock && screen.Board.Grid[target.Column - 1, target.Row].FlowsRight &&
                    screen.Board.Grid[target.Column - 1, target.Row].Bug == null)
            {
                possibles.Add(screen.Board.Grid[target.Column - 1, target.Row]);
            }

            if (possibles.Count > 0)
            {
                target.Bug = null;
                previousBlock = target;
                target = possibles[screen.Random.Next(possibles.Count)];
                target.Bug = this;
                numMoved += 1f;
            }
            else
            {
                numMoved = numToMove;
            }
        }

        /// <summary>
        /// Ignores circuit links and only avoids cells that already hold a bug. Above the bottom
        /// row the bug may step straight down, or diagonally down when it has Diagnal and that
        /// column exists. On row 7 every option leaves the board, and the straight-down one is
        /// always available.
        /// </summary>
        private void findNewTarget()
        {
            List<MovementPattern> possibles = new List<MovementPattern>();
            if (target.Row < 7)
            {
                if (screen.Board.Grid[target.Column, target.Row + 1].Bug == null)
                {
                    possibles.Add(new MovementPattern { Down = true });
                }
                if (HasTrait(BugTrait.Diagnal) && target.Column > 0 && screen.Board.Grid[target.Column - 1, target.Row + 1].Bug == null)
                {
                    possibles.Add(new MovementPattern { Down = true, Left = true });
                }
                if (HasTrait(BugTrait.Diagnal) && target.Column < 4 && screen.Board.Grid[target.Column + 1, target.Row + 1].Bug == null)
                {
                    possibles.Add(new MovementPattern { Down = true, Right = true });
                }
            }
            else if (target.Row == 7)
            {
                possibles.Add(new MovementPattern { Down = true, Off = true });
                if (HasTrait(BugTrait.Diagnal) && target.Column > 0)
                {
                    possibles.Add(new MovementPattern { Down = true, Left = true, Off = true });
                }
                if (HasTrait(BugTrait.Diagnal) && target.Column < 4)
                {
                    possibles.Add(new MovementPattern { Down = true, Right = true, Off = true });
                }
            }

            if (possibles.Count > 0)
            {
                MovementPattern selection = possibles[screen.Random.Next(possibles.Count)];
                if (selection.Off)
                {
                    target.Bug = null;
                    previousBlock = target;
                    target = null;

                    // An off-board step aims 80 units down, plus 80 left or right for a diagonal,
                    // from the block just left; with target null, arriving there sets Attacking in
                    // Update.
                    int yOffset = selection.Down ? 80 : 0;
                    
                    int xOffset = 0;
                    if (selection.Left)
                        xOffset = -80;
                    else if (selection.Right)
                        xOffset = 80;
                    targetPosition = previousBlock.Sprite.Position + new Vector2(xOffset, yOffset);
                    numMoved += 1f;
                }
                else
                {
                    target.Bug = null;
                    previousBlock = target;
                    int offsetX = 0;
                    if (selection.Left)
                        offsetX = -1;
                    else if (selection.Right)
                        offsetX = 1;
                    // A diagonal lands one column over in the row below; the candidate checks
                    // above ensure that cell is in range and had no bug.
                    target = screen.Board.Grid[target.Column + offsetX, target.Row + 1];
                    targetPosition = target.Sprite.Position;
                    target.Bug = this;
                    numMoved += 1f;
                }
            }
            else
            {
                // No free cell below, so the move is marked finished; Update then finds the bug
                // already at its position and stops it.
                numMoved = numToMove;
            }
        }

        /// <summary>
        /// Returns early while the counter is positive. A real move clears previousBlock and
        /// numMoved, picks the first step if the bug still has a block, and switches to the move
        /// animation; Update takes any further steps. Example for a Fast bug: numMoved goes from 0
        /// to 1 here and from 1 to 2 on the first arrival, and the second arrival stops it.
        /// </summary>
        public void MakeMove()
        {
            if (moveCounter > 0)
            {
                moveCounter--;
                return;
            }
            moveCounter = MaxMoveCounter;

            previousBlock = null;
            numMoved = 0;
            if (target != null)
            {
                findNewTarget();
            }
            if (!moving)
            {
                moving = true;
                animation = screen.VoltageContent.CreateBugMoveAnimation(Type);
            }
        }
    }
}
