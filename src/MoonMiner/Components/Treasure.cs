/*
 * Data-only component holding an upgrade reference, a value that defaults to 100 and a size that
 * defaults to 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.GamerServices;

using XnaEngine.Components;
using Taptitude.Upgrades;

namespace MoonMiner.Components
{
  class Treasure : Component
  {
    public Upgrade Upgrade;
    public float Value = 100;
    public float Size = 1;
  }
}
