/*
 * Sprite with an empty virtual Update hook for subclasses to override per frame.
 */
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Core;

namespace Taptitude.Screens
{
    public class RolyPolyBall : Sprite
    {
        public virtual void Update(GameEngineTime time)
        {
        }
    }

}
