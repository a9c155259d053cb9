/*
 * Declares MovableTile, a class with no fields, members or behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Objects
{
    public class MovableTile
    {
    }
}
