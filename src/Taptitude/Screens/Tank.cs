/*
 * Holds one tank's state: the drop, fish and bubble lists, a ClockManager bound to the game, and
 * four sprite roots. The constructor creates all of them empty, so none is null after
 * construction.
 */
using System.Collections.Generic;
using Taptitude.Sprites;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Core;

namespace Taptitude.Screens
{
    public class Tank
    {
        /// <summary>
        /// The private setter stops callers replacing the list, though they can still add to it or
        /// remove from it.
        /// </summary>
        public List<Loot> Drops { get; private set; }

        /// <summary>
        /// These roots are public fields, so unlike the lists they can be reassigned from outside.
        /// </summary>
        public Sprite ExpressionRoot;
        public Sprite FishRoot;
        public Sprite DropRoot;
        public Sprite DecorationRoot;

        public List<Fish> Fish { get; private set; }

        public List<TaptitudeCircleSprite> Bubbles { get; private set; }

        public ClockManager ClockManager { get; private set; }

        public Tank(GameEngine game)
        {
            Drops = new List<Loot>();
            Fish = new List<Fish>();
            Bubbles = new List<TaptitudeCircleSprite>();
            // Each tank gets its own ClockManager built from the game passed in.
            ClockManager = new ClockManager(game);
            ExpressionRoot = new Sprite();
            FishRoot = new Sprite();
            DropRoot = new Sprite();
            DecorationRoot = new Sprite();
        }
    }
}
