using System;
using System.Collections.Generic;
using MiveNix.Screens;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Entities;
using MiveNix.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using MiveNix.Animation;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	public partial class TapSlideScreen: TaptitudeGameScreen
	{
		private struct RoundInfo
		{
			public Func<IEnumerable<IOperation>> Operation;
			public string Description;
			// DoGame's rounds: a name, a time limit and the sliders' tracks.
			public string Name;
			public int Seconds;
			public SliderInfo[] Sliders;
			public class SliderInfo { public string Desc; public Vector2 Start, End; }
		}

#if NOT_BUILT_TapSlide // uncalled; waits on IsNowLevelComplete, which exists nowhere, and runs MainGameSequence (kept out with it)
		/// <summary>
		/// Runs the round sequence until the level is flagged complete; whichever finishes first
		/// ends the race, then OnLevelComplete always runs once.
		/// </summary>
		IEnumerable<IOperation> MainGame()
		{
			yield return BasicOps.Race(
				BasicOps.SubSequence(MainGameSequence()),
				BasicOps.WaitUntil(elapsed => { return IsNowLevelComplete; }));
			OnLevelComplete();
		}
#endif
				
		/// <summary>
		/// Creates one numbered circle per position, labelled from startIndex upward, then waits
		/// for them to be tapped strictly in that order.
		/// </summary>
		IEnumerable<IOperation> TapSequence(int startIndex, List<Vector2> positions, float radius = 40, bool randomlyMove = false)
		{
			List<Sprite> circles = new List<Sprite>();
			for (int i = 0; i < positions.Count; ++i)
			{
				var circle = new TaptitudeCircleSprite(Content)
					{
						Text = (startIndex + i).ToString(),
						Radius = radius,
						StrokeThickness=3,
						Position = positions[i],
					};

				if (randomlyMove)
				{
					AddRecursiveRandomMoveAnimation(circle);
				}

				MainLayer.SpriteManager.Root.Children.Add(circle);
				DoAddAnimation(circle);
				circles.Add(circle);
			}

			// Every circle is already on screen before waiting starts, so taps on later circles
			// are ignored until each earlier one has been tapped.
			foreach (var circle in circles)
			{
				// Copied into a local so each wait lambda captures its own circle.
				Sprite mark = circle;
				yield return BasicOps.WaitUntil(elapsed => { 
					return IsTouchedBeganThisFrame(mark); });
				HandleTappedCircle(mark);
				// A circle may carry a Clock in its Tag; it is stopped once the circle is tapped.
				if(mark.Tag is Clock) 
				{
					(mark.Tag as Clock).Stop();
				}
			}
		}		
	}
}
