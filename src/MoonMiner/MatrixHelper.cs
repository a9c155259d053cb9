/*
 * Builds matrices that stretch a source rectangle to fill a destination rectangle and move it to
 * the destination's minimum corner. The scale also divides by renderScale. The local variants
 * return only that placement. The final variants also write the placement to local and then apply
 * the global matrix last. The rotated variants apply scale, then rotation, then translation, so
 * the sprite turns about its minimum corner.
 */
using Microsoft.Xna.Framework;

using MiveNix.Util;

namespace MoonMiner
{
  public static class MatrixHelper
  {
    // rects
    public static void ComputeFinalTransform(
      float renderScale, 
      ref Rectangle sourceRect,
      ref BoundingRect destRect, 
      ref Matrix global, 
      ref Matrix local, 
      out Matrix finalTransform)
    {
      // create a temporary translation matrix
      Matrix translation;
      Matrix.CreateTranslation(destRect.Min.X, destRect.Min.Y, 0, out translation);

      // create a temporary scale matrix
      Matrix newScale;
      // A destination 32 wide with a 32-wide source gives a scale of 1 at renderScale 1 and 0.5 at
      // renderScale 2. A zero source width or renderScale makes the float division infinite.
      Matrix.CreateScale((float)destRect.Width / ((float)sourceRect.Width * renderScale),
                        (float)destRect.Height / ((float)sourceRect.Height * renderScale), 1, out newScale);

      // In XNA's row-vector order the left matrix applies first, so the sprite is scaled and then
      // translated.
      Matrix.Multiply(ref newScale, ref translation, out local);
      Matrix.Multiply(ref local, ref global, out finalTransform);
    }

    public static void ComputeLocalTransform(
      float renderScale,
      ref Rectangle sourceRect,
      ref BoundingRect destRect,
      out Matrix localTransform)
    {
      // create a temporary translation matrix
      Matrix translation;
      Matrix.CreateTranslation(destRect.Min.X, destRect.Min.Y, 0, out translation);

      // create a temporary scale matrix
      Matrix newScale;
      Matrix.CreateScale((float)destRect.Width / ((float)sourceRect.Width * renderScale),
                        (float)destRect.Height / ((float)sourceRect.Height * renderScale), 1, out newScale);

      Matrix.Multiply(ref newScale, ref translation, out localTransform);
    }
    
    // rotated rects
    public static void ComputeFinalTransform(
      float renderScale,
      ref Rectangle sourceRect,
      ref BoundingRect destRect,
      ref Matrix rotation,
      ref Matrix global,
      ref Matrix local,
      out Matrix finalTransform)
    {
      // create a temporary translation matrix
      Matrix translation;
      Matrix.CreateTranslation(destRect.Min.X, destRect.Min.Y, 0, out translation);

      // create a temporary scale matrix
      Matrix newScale;
      Matrix.CreateScale((float)destRect.Width / ((float)sourceRect.Width*renderScale),
                        (float)destRect.Height / ((float)sourceRect.Height*renderScale), 1, out newScale);

      Matrix.Multiply(ref rotation, ref translation, out local);
      // Scaling is put ahead of rotation-then-translation, so the rotation turns the already-sized
      // sprite.
      Matrix.Multiply(ref newScale, ref local, out local);
      // The global matrix is applied after the whole local placement.
      Matrix.Multiply(ref local, ref global, out finalTransform);
    }

    public static void ComputeLocalTransform(
      float renderScale,
      ref Rectangle sourceRect,
      ref BoundingRect destRect,
      ref Matrix rotation,
      out Matrix localTransform)
    {
      // create a temporary translation matrix
      Matrix translation;
      Matrix.CreateTranslation(destRect.Min.X, destRect.Min.Y, 0, out translation);

      // create a temporary scale matrix
      Matrix newScale;
      Matrix.CreateScale((float)destRect.Width / ((float)sourceRect.Width * renderScale),
                        (float)destRect.Height / ((float)sourceRect.Height * renderScale), 1, out newScale);

      Matrix.Multiply(ref rotation, ref translation, out localTransform);
      Matrix.Multiply(ref newScale, ref localTransform, out localTransform);
    }
  }
}
