using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	/// <summary>
	/// Tap Slide's helpers that its rounds call and no piece held.
	/// </summary>
	public partial class TapSlideScreen
	{
		/// <summary>One touch-driven slide from start to end, labelled index.</summary>
		private IEnumerable<IOperation> Slide(int index, Vector2 start, Vector2 end)
		{
			return SlideSequence(index, new List<Vector2> { start }, new List<Vector2> { end });
		}

		/// <summary>Runs the sequences side by side; done when every one is done.</summary>
		private IOperation ParallelEnumerators(params IEnumerable<IEnumerable<IOperation>> sequences)
		{
			return Parallel(sequences.Select(SubSequence).ToList());
		}

		/// <summary>
		/// Runs count of the choices one after another, picked at random; no choice repeats until
		/// all have run. Only the picked choices are built.
		/// </summary>
		private IOperation UseRandom(int count, params Func<IEnumerable<IOperation>>[] choices)
		{
			var left = new List<Func<IEnumerable<IOperation>>>();
			var picked = new List<IOperation>();
			for (int i = 0; i < count; i++)
			{
				if (left.Count == 0)
					left.AddRange(choices);
				int k = MathUtil.RandomInt(left.Count);
				picked.Add(SubSequence(left[k]()));
				left.RemoveAt(k);
			}
			return SubSequence(picked);
		}

		/// <summary>count taps, labelled from 1, each on one of the positions picked at random.</summary>
		private IOperation UseRandom(int count, params Vector2[] positions)
		{
			var taps = new List<IOperation>();
			for (int i = 0; i < count; i++)
				taps.Add(SubSequence(Tap(i + 1, positions[MathUtil.RandomInt(positions.Length)])));
			return SubSequence(taps);
		}

		/// <summary>A pinch about position (label index), then a slide from position to end (label index + 1).</summary>
		private IEnumerable<IOperation> DoPinchSlide(int index, Vector2 position, Vector2 end, bool horizontal, bool in1, bool in2)
		{
			yield return SubSequence(Pinch(index, position, horizontal, in1, in2));
			yield return SubSequence(Slide(index + 1, position, end));
		}

		/// <summary>Centre of cell index in a grid of count square cells a row across PlayArea.</summary>
		private Vector2 GetGridPosition(int index, int count)
		{
			float cell = PlayArea.Width / count;
			return PlayArea.Min + new Vector2(index % count + 0.5f, index / count + 0.5f) * cell;
		}

		/// <summary>
		/// True when a touch that began this frame lies on the circle and no other target holds
		/// it; the touch is then held for this circle.
		/// </summary>
		private bool IsTouchedBeganThisFrame(Sprite sprite)
		{
			float radius = sprite is TaptitudeCircleSprite circle ? circle.Radius : 40;
			foreach (var t in _touchBegins)
			{
				if ((t.Value - sprite.Position).Length() < radius * 1.5f && !_touchCaptures.Contains(t.Key))
				{
					_touchCaptures.Add(t.Key);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The round's name in a circle at the middle of the play area for the lead-in before the
		/// sliders come; it shrinks away after 2 s.
		/// </summary>
		private void DoAddCircleStartup(string name)
		{
			var circle = new TaptitudeCircleSprite(Content) { Text = name, Radius = 80, StrokeThickness = 3, Position = PlayArea.Center };
			MainLayer.SpriteManager.Root.Children.Add(circle);
			DoAddAnimation(circle);
			ExecuteSequence(new[] { Wait(2f), BasicOps.Action(() => DoRemoveAnimation(circle)) });
		}
	}
}
