/*
 * Loads the Voltage game's fonts and images once, in the constructor, and cuts them into frames,
 * colors and per-bug animation steps that the rest of the game reads. Circuit frames come in plain
 * and hot pairs taken from the same cell of paired sheets, so one index picks the same shape in
 * either set. Power-up frames are keyed by PowerUpType and bug animations by BugType. The
 * Create*Animation methods wrap a stored step array in a new FrameAnimation on each call, and
 * GetRandomBoard picks from the board frames.
 */
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;

namespace Taptitude.Source.Screens.Games.Voltage
{
    public class VoltageContent
    {
        /// <summary>
        /// Tints for sprites; PowerUp picks green, red, white or purple by its type.
        /// </summary>
        public Color BlueLight = new Color(147, 205, 221);
        public Color YellowLight = new Color(234, 200, 93);
        public Color GreenLight = new Color(173, 222, 147);
        public Color RedLight = new Color(255, 147, 173);
        public Color WhiteLight = new Color(255, 255, 255);
        public Color PurpleLight = new Color(251, 163, 251);

        public Frame LifeFrame;

        /// <summary>
        /// Board frames
        /// </summary>
        public Frame[] BoardFrame;

        /// <summary>
        /// 1 connection frames
        /// </summary>
        public Frame[] OneCircuitFrame;
        /// <summary>
        /// Each Hot array mirrors the plain array above it, cut from the matching hot sheet at the
        /// same cells.
        /// </summary>
        public Frame[] OneCircuitHotFrame;

        /// <summary>
        /// Opposite-type connection frames
        /// </summary>
        public Frame[] CornerCircuitFrame;
        public Frame[] CornerCircuitHotFrame;

        /// <summary>
        /// Same-type connection frames
        /// </summary>
        public Frame[] TwoCircuitFrame;
        public Frame[] TwoCircuitHotFrame;

        /// <summary>
        /// 3 connection frames
        /// </summary>
        public Frame[] ThreeCircuitFrame;
        public Frame[] ThreeCircuitHotFrame;

        /// <summary>
        /// 4 connection frames
        /// </summary>
        public Frame[] FourCircuitFrame;
        public Frame[] FourCircuitHotFrame;

        /// <summary>
        /// Filled in the constructor for Loot, Bomb, Health and Spike; NumTypes gets no entry.
        /// </summary>
        public Dictionary<PowerUp.PowerUpType, Frame> PowerUp = new Dictionary<PowerUp.PowerUpType, Frame>();

        /// <summary>
        /// Private step arrays per bug type; callers get them only through the Create methods.
        /// </summary>
        Dictionary<Bug.BugType, FrameAnimation.Step[]> BugIdleAnimation;
        Dictionary<Bug.BugType, FrameAnimation.Step[]> BugMoveAnimation;
        Dictionary<Bug.BugType, FrameAnimation.Step[]> BugAngerAnimation;

        /// <summary>
        /// Cells are 80 by 80 on a 100-unit pitch, leaving a 20-unit gap: (2, 1) gives the
        /// rectangle at (200, 100), 80 wide and 80 high.
        /// </summary>
        private Rectangle FrameCoordinates(int x, int y)
        {
            return new Rectangle(100 * x, 100 * y, 80, 80);
        }

        public SpriteFont SmallFont;
        public SpriteFont LargeFont;

        /// <summary>
        /// Centre of an 80 by 80 cell, used as the origin for board and circuit frames.
        /// </summary>
        Vector2 FrameCenter = new Vector2(40, 40);

        public VoltageContent(ContentManager content)
        {
            // Asset paths are relative to the ContentManager's root directory.
            SmallFont = content.Load<SpriteFont>("Fonts\\nes_small");
            LargeFont = content.Load<SpriteFont>("Fonts\\nes_large");

            // Load in the sprite sheets
            Texture2D BoardSpriteSheet =
                content.Load<Texture2D>("Images\\Voltage\\Boards");
            Texture2D OneCircuitSpriteSheet =
                content.Load<Texture2D>("Images\\Voltage\\OneCircuits");
            Texture2D CornerCircuitSpriteSheet =
                content.Load<Texture2D>("Images\\Voltage\\CornerCircuits");
            Texture2D TwoCircuitSpriteSheet =
                content.Load<Texture2D>("Images\\Voltage\\TwoCircuits");
            Texture2D ThreeCircuitSpriteSheet =
                content.Load<Texture2D>("Images\\Voltage\\ThreeCircuits");
            Texture2D FourCircuitSpriteSheet =
                content.Load<Texture2D>("Images\\Voltage\\FourCircuits");
            Texture2D OneCircuitSpriteSheetHot =
                content.Load<Texture2D>("Images\\Voltage\\OneCircuitsHot");
            Texture2D CornerCircuitSpriteSheetHot =
                content.Load<Texture2D>("Images\\Voltage\\CornerCircuitsHot");
            Texture2D TwoCircuitSpriteSheetHot =
                content.Load<Texture2D>("Images\\Voltage\\TwoCircuitsHot");
            Texture2D ThreeCircuitSpriteSheetHot =
                content.Load<Texture2D>("Images\\Voltage\\ThreeCircuitsHot");
            Texture2D FourCircuitSpriteSheetHot =
             content.Load<Texture2D>("Images\\Voltage\\FourCircuitsHot");

            // There is one board frame, so GetRandomBoard can only return it.
            BoardFrame = new Frame[1];
            BoardFrame[0] = new Frame(BoardSpriteSheet,
                FrameCoordinates(0, 0), FrameCenter, SpriteEffects.None);

            // Go through the different circuits
            OneCircuitFrame = new Frame[8];
            OneCircuitHotFrame = new Frame[8];
            CornerCircuitFrame = new Frame[8];
            CornerCircuitHotFrame = new Frame[8];
            TwoCircuitFrame = new Frame[8];
            TwoCircuitHotFrame = new Frame[8];
            ThreeCircuitFrame = new Frame[8];
            ThreeCircuitHotFrame = new Frame[8];
            FourCircuitFrame = new Frame[8];
            FourCircuitHotFrame = new Frame[8];
            // Here y holds the column and x the row, and FrameCoordinates takes (column, row), so
            // index i maps to column i mod 4 and row i / 4. For example, i = 6 gives column 2, row
            // 1, the cell at (200, 100).
            for (int i = 0; i < 8; i++)
            {
                int x = 0, y = 0;
                y = i;
                if (i >= 4)
                {
                    y -= 4;
                    x = 1;
                }
                // Plain and hot arrays take the same cell from their own sheets, keeping index i
                // the same shape in both.
                OneCircuitFrame[i] = new Frame(OneCircuitSpriteSheet,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                OneCircuitHotFrame[i] = new Frame(OneCircuitSpriteSheetHot,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                CornerCircuitFrame[i] = new Frame(CornerCircuitSpriteSheet,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                CornerCircuitHotFrame[i] = new Frame(CornerCircuitSpriteSheetHot,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                TwoCircuitFrame[i] = new Frame(TwoCircuitSpriteSheet,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                TwoCircuitHotFrame[i] = new Frame(TwoCircuitSpriteSheetHot,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                ThreeCircuitFrame[i] = new Frame(ThreeCircuitSpriteSheet,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                ThreeCircuitHotFrame[i] = new Frame(ThreeCircuitSpriteSheetHot,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                FourCircuitFrame[i] = new Frame(FourCircuitSpriteSheet,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
                FourCircuitHotFrame[i] = new Frame(FourCircuitSpriteSheetHot,
                    FrameCoordinates(y, x), FrameCenter, SpriteEffects.None);
            }

            // Power-up cells sit side by side on the top row at an 80-unit pitch with no gap,
            // unlike the circuit sheets, and use origin (40, 50), 10 units below the cell centre.
            Texture2D PowerUpSpriteSheet = content.Load<Texture2D>("Images\\Voltage\\PowerUps");

            PowerUp[Voltage.PowerUp.PowerUpType.Loot] = new Frame(PowerUpSpriteSheet, // 3
                new Rectangle(240, 0, 80, 80), new Vector2(40, 50), SpriteEffects.None);
            PowerUp[Voltage.PowerUp.PowerUpType.Bomb] = new Frame(PowerUpSpriteSheet, // 0
                new Rectangle(0, 0, 80, 80), new Vector2(40, 50), SpriteEffects.None);
            PowerUp[Voltage.PowerUp.PowerUpType.Health] = new Frame(PowerUpSpriteSheet,
                new Rectangle(160, 0, 80, 80), new Vector2(40, 50), SpriteEffects.None);
            PowerUp[Voltage.PowerUp.PowerUpType.Spike] = new Frame(PowerUpSpriteSheet,
                new Rectangle(80, 0, 80, 80), new Vector2(40, 50), SpriteEffects.None);

            Texture2D VirusSpriteSheet = content.Load<Texture2D>("Images\\Voltage\\Virus");

            // A 4-column by 6-row grid indexed [column, row], cut at an 80-unit pitch with no gap;
            // the origin (40, 56) sits 16 units below each cell's centre.
            Frame[,] VirusFrame = new Frame[4, 6];
            for (int x = 0; x < 4; x++)
            {
                for (int y = 0; y < 6; y++)
                {
                    // Frame [x, y] is cut at (80x, 80y), so [2, 5] is the rectangle at (160, 400).
                    VirusFrame[x, y] = new Frame(VirusSpriteSheet, new Rectangle(x * 80, y * 80, 80, 80), new Vector2(40, 56), SpriteEffects.None);
                }
            }

            BugIdleAnimation = new Dictionary<Bug.BugType, FrameAnimation.Step[]>();
            BugMoveAnimation = new Dictionary<Bug.BugType, FrameAnimation.Step[]>();
            BugAngerAnimation = new Dictionary<Bug.BugType, FrameAnimation.Step[]>();

            // s and p get fresh arrays before each set instead of being overwritten in place,
            // which keeps the arrays already stored in the dictionaries unchanged.
            Frame[] s;
            FrameAnimation.Step[] p;

            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[0, 4];
            s[1] = VirusFrame[1, 4];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            // Idle and move hold the same array instance, two frames of row 4 each shown for 0.4
            // s, so a Normal bug looks the same standing or moving.
            BugIdleAnimation[Bug.BugType.Normal] = p;
            BugMoveAnimation[Bug.BugType.Normal] = p;
            // Anger is a single frame, the first idle frame.
            s = new Frame[1];
            p = new FrameAnimation.Step[1];
            s[0] = VirusFrame[0, 4];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            BugAngerAnimation[Bug.BugType.Normal] = p;

            // Diagnal's idle alternates columns 0 and 2 of row 5.
            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[0, 5];
            s[1] = VirusFrame[2, 5];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            BugIdleAnimation[Bug.BugType.Diagnal] = p;
            // Diagnal moves through columns 0, 2, 1, 2 of row 5 at 0.2 s per step, a 0.8 s cycle
            // with half the step time of its idle pair.
            s = new Frame[4];
            p = new FrameAnimation.Step[4];
            s[0] = VirusFrame[0, 5];
            s[1] = VirusFrame[2, 5];
            s[2] = VirusFrame[1, 5];
            s[3] = VirusFrame[2, 5];
            p[0] = new FrameAnimation.Step(s[0], 0.2f);
            p[1] = new FrameAnimation.Step(s[1], 0.2f);
            p[2] = new FrameAnimation.Step(s[2], 0.2f);
            p[3] = new FrameAnimation.Step(s[3], 0.2f);
            BugMoveAnimation[Bug.BugType.Diagnal] = p;
            s = new Frame[1];
            p = new FrameAnimation.Step[1];
            // Diagnal's anger shows column 1 of row 5, a frame its idle animation does not use.
            s[0] = VirusFrame[1, 5];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            BugAngerAnimation[Bug.BugType.Diagnal] = p;

            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[0, 2];
            s[1] = VirusFrame[1, 2];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            // Tough, like Normal, shares one array between idle and move.
            BugIdleAnimation[Bug.BugType.Tough] = p;
            BugMoveAnimation[Bug.BugType.Tough] = p;
            s = new Frame[1];
            p = new FrameAnimation.Step[1];
            s[0] = VirusFrame[0, 2];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            BugAngerAnimation[Bug.BugType.Tough] = p;

            // SmallTough uses columns 2 and 3 of the row Tough uses, with its anger frame from
            // column 2.
            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[2, 2];
            s[1] = VirusFrame[3, 2];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            BugIdleAnimation[Bug.BugType.SmallTough] = p;
            BugMoveAnimation[Bug.BugType.SmallTough] = p;
            s = new Frame[1];
            p = new FrameAnimation.Step[1];
            s[0] = VirusFrame[2, 2];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            BugAngerAnimation[Bug.BugType.SmallTough] = p;

            // Fast idles and moves on columns 0 and 1 of row 3 through one shared array.
            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[0, 3];
            s[1] = VirusFrame[1, 3];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            BugIdleAnimation[Bug.BugType.Fast] = p;
            BugMoveAnimation[Bug.BugType.Fast] = p;
            s = new Frame[1];
            p = new FrameAnimation.Step[1];
            // Fast's anger frame, column 3 of row 3, appears in no other animation.
            s[0] = VirusFrame[3, 3];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            BugAngerAnimation[Bug.BugType.Fast] = p;

            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[0, 0];
            s[1] = VirusFrame[1, 0];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            BugIdleAnimation[Bug.BugType.King] = p;
            // King gets its own move array, columns 3 then 2 of row 0, and its anger frame reuses
            // column 2.
            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[3, 0];
            s[1] = VirusFrame[2, 0];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            BugMoveAnimation[Bug.BugType.King] = p;
            s = new Frame[1];
            p = new FrameAnimation.Step[1];
            s[0] = VirusFrame[2, 0];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            BugAngerAnimation[Bug.BugType.King] = p;

            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[0, 1];
            s[1] = VirusFrame[1, 1];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            BugIdleAnimation[Bug.BugType.SmallKing] = p;
            // SmallKing follows King's layout one row down, in row 1.
            s = new Frame[2];
            p = new FrameAnimation.Step[2];
            s[0] = VirusFrame[3, 1];
            s[1] = VirusFrame[2, 1];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            p[1] = new FrameAnimation.Step(s[1], 0.4f);
            BugMoveAnimation[Bug.BugType.SmallKing] = p;
            s = new Frame[1];
            p = new FrameAnimation.Step[1];
            s[0] = VirusFrame[2, 1];
            p[0] = new FrameAnimation.Step(s[0], 0.4f);
            BugAngerAnimation[Bug.BugType.SmallKing] = p;
        }

        /// <summary>
        /// Each call wraps the shared step array in a new FrameAnimation object; a type with no
        /// entry from the constructor makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public FrameAnimation CreateBugIdleAnimation(Bug.BugType type)
        {
            return new FrameAnimation(BugIdleAnimation[type], true);
        }

        public FrameAnimation CreateBugMoveAnimation(Bug.BugType type)
        {
            return new FrameAnimation(BugMoveAnimation[type], true);
        }

        public FrameAnimation CreateBugAngerAnimation(Bug.BugType type)
        {
            return new FrameAnimation(BugAngerAnimation[type], true);
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so the index runs from 0 to Length - 1; with one
        /// board frame it is always 0.
        /// </summary>
        public Frame GetRandomBoard(Random random)
        {
            return BoardFrame[random.Next(0, BoardFrame.Length)];
        }
    }
}
