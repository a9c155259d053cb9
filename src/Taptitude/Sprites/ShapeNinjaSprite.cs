/*
 * A convex polygon sprite with motion state that can be cut into two pieces. Split copies scale,
 * colour, stroke colour, position and rotation into two new pieces, which have no stroke. It
 * pushes them apart horizontally at a random speed and spins them in opposite directions. Each
 * piece's outline comes from the Left/Right or Top/Bottom lists, chosen by the cut direction and
 * by the sprite's rotation. If a half list is missing, the piece takes the full Vertices instead.
 * Subclasses can override CreatePiece to make pieces of their own type.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Screens;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class ShapeNinjaSprite : ConvexPolygonSprite
    {
        /// <summary>
        /// ShapePart is not set by the constructor, so a new sprite has the default Full; Split
        /// marks its pieces with a half.
        /// </summary>
        public enum ShapePartType { Full, Left, Right, Top, Bottom };

        public ShapeNinjaSprite()
        {
            HasRoundedStroke = false;
        }

        public Vector2 Velocity { get; set; }
        public float AngularVelocity { get; set; }

        /// <summary>
        /// Outlines for each half; when one is null, Split gives that piece the full outline.
        /// </summary>
        public List<Vector2> Left { get; set; }
        public List<Vector2> Right { get; set; }
        public List<Vector2> Top { get; set; }
        public List<Vector2> Bottom { get; set; }

        /// <summary>
        /// When set, Split clears Rotation first, so the cut ignores how the sprite is turned.
        /// </summary>
        public bool IgnoreRotation { get; set; }

        public bool IsBomb { get; set; }
        public Loot Loot { get; set; }

        public ShapePartType ShapePart { get; protected set; }
        public void Split(HitTestResult result, out ShapeNinjaSprite left, out ShapeNinjaSprite right)
        {
            if (IgnoreRotation)
            {
                Rotation = 0;
            }

            // A horizontal cut throws the pieces apart faster, 4–12 rather than 2–8 along x.
            float xLow = result == HitTestResult.Horizontal ? 4 : 2;
            float xHigh = result == HitTestResult.Horizontal ? 12 : 8;

            var xswap = MathUtil.RandomFloat(xLow, xHigh);

            left = CreatePiece();
            left.Scale = Scale;
            left.Color = Color;
            left.StrokeColor = StrokeColor;
            left.StrokeThickness = 0;
            left.Position = Position;
            // Both pieces get the same x speed in opposite directions, plus the same small −0.05
            // along y.
            left.Velocity = Velocity + new Vector2(-xswap, -0.05f);
            // Opposite spin; the right piece keeps the original AngularVelocity.
            left.AngularVelocity = -AngularVelocity;
            left.Rotation = Rotation;

            right = CreatePiece();
            right.Scale = Scale;
            right.Color = Color;
            right.StrokeColor = StrokeColor;
            right.StrokeThickness = 0;
            right.Position = Position;
            right.Velocity = Velocity + new Vector2(xswap, -0.05f);
            right.AngularVelocity = AngularVelocity;
            right.Rotation = Rotation;

            bool swap = false;
            bool isRight = false;

            // Reads the normalized rotation. From π/4 to 3π/4 and from −3π/4 to −π/4, the sprite
            // is turned about a quarter, so the cut axis is swapped. Above 3π/4 or below −3π/4,
            // and also above π/4, the halves are mirrored through isRight. For example, π/2 with a
            // vertical cut becomes a horizontal cut in which the left piece takes Bottom.
            float rotationBack = MathUtil.NormalizeRotation(Rotation);
            if (rotationBack > 0)
            {
                if (rotationBack > MathHelper.PiOver4)
                {
                    isRight = true;

                    if (rotationBack < 3 * MathHelper.PiOver4)
                    {
                        swap = true;
                    }
                }
            }
            else if (rotationBack < -MathHelper.PiOver4)
            {
                if (rotationBack > -3 * MathHelper.PiOver4)
                {
                    swap = true;
                }
                else
                {
                    isRight = true;
                }
            }

            if (swap)
            {
                result = result == HitTestResult.Horizontal ? HitTestResult.Vertical : HitTestResult.Horizontal;
            }

            if (result == HitTestResult.Vertical)
            {
                left.ShapePart = isRight ? ShapePartType.Right : ShapePartType.Left;
                // With isRight the pieces trade halves, so the piece moving left takes the half
                // lying on the left side after the rotation.
                left.Vertices = isRight ? Right : Left;
                right.ShapePart = isRight ? ShapePartType.Left : ShapePartType.Right;
                right.Vertices = isRight ? Left : Right;
            }
            else
            {
                left.ShapePart = isRight ? ShapePartType.Bottom : ShapePartType.Top;
                left.Vertices = isRight ? Bottom : Top;
                right.ShapePart = isRight ? ShapePartType.Top : ShapePartType.Bottom;
                right.Vertices = isRight ? Top : Bottom;
            }

            // Shapes with no half outlines, such as those with only Vertices set, give both pieces
            // the whole shape.
            if (left.Vertices == null)
            {
                left.Vertices = Vertices;
            }

            if (right.Vertices == null)
            {
                right.Vertices = Vertices;
            }
        }

        /// <summary>
        /// Called twice per Split; subclasses return their own type so the pieces keep that
        /// subtype.
        /// </summary>
        protected virtual ShapeNinjaSprite CreatePiece()
        {
            return new ShapeNinjaSprite();
        }
    }
}
