/*
 * Variant of the swirl game with two circle colors: the roller starts on the first color, and each
 * touch moves it to the next color, so the player can match incoming circles, whose hits the swirl
 * check ignores.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public class ColorDodgeBallScreen : SwirlDodgeBallScreen
    {
        public ColorDodgeBallScreen(MiveNix.Screens.ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            CircleColors = new List<Color>() { Theme.CircleColor, Theme.SecondaryCircleColor };
            MinCircleRadius = 35.0f;
            MaxCircleRadius = 120.0f;
            MinCircleDuration = 4.0f;
            MaxCircleDuration = 8.0f;
            SpawnTime = 1500;
            SpawnDecay = 0.9f;
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            RollerSprite.Color = CircleColors[0];
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            for (int i = 0; i < CircleColors.Count; i++)
            {
                if (RollerSprite.Color == CircleColors[i])
                {
                    // The break stops the loop after one change. Without it, with two colors, i =
                    // 1 would match the new color and flip it straight back. For example, index 0
                    // goes to (0+1) % 2 = 1, index 1 wraps to 0, and a color not in the list stays
                    // as it is.
                    RollerSprite.Color = CircleColors[(i+1) % CircleColors.Count];
                    break;
                }
            }
            base.OnTouchBegin(id, position);
        }
    }
}
