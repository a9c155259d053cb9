/*
 * Abstract base for mob controllers. It keeps the mob given at construction, and each Update call
 * returns the next IGameAction. Reset does nothing unless overridden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.Actions;

namespace SelsaVik.AI
{
    public abstract class Input
    {
        public abstract IGameAction Update(float elapsed);
        Mobile mob;
        public Mobile Mob { get { return mob; } }
        public Input(Mobile mob)
        {
            this.mob = mob;
        }
        public virtual void Reset()
        {
        }
    }
}
