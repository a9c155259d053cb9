/*
 * Spawners for the tap-slide screen, each an iterator that yields operations for a sequence
 * runner. A spawner places a sprite, then waits until a new touch lands near it or its time runs
 * out, and reacts to whichever happens first. Touches are read from _touchBegins, which pairs a
 * touch id with its position. The id is then added to _touchCaptures, so each touch claims at most
 * one target. Larger patterns are built by nesting the single-target spawners through
 * BasicOps.SubSequence.
 */
using System.Linq;
using MiveNix.Input;
using System;
using System.Collections.Generic;
using MiveNix.Core;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	public partial class TapSlideScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Shows a random loot upgrade from the inventory service and waits up to duration seconds
		/// for it to be tapped.
		/// </summary>
		private IEnumerable<IOperation> SpawnLoot (Vector2 position, float duration)
		{
			int radius = 40;
			var loot = new UpgradeLoot (this, ServiceCache<UpgradeInventoryService> .Get (TaptitudeGame).GetRandomLootUpgrade() , MainLayer.SpriteManager.Root, position);
            DoAddAnimation(loot.Sprite);
			bool tappedLoot = false;
			// The hit test accepts touches within radius * 1.5 of the spawn point, so 60 units for
			// radius 40. Touch ids already in _touchCaptures are skipped, and the first remaining
			// id is captured.
			yield return BasicOps.WaitUntil (secs => {
				// If player touches the sprite without another part of the sequence touching first, return true
				IEnumerable<int> touch = from t in _touchBegins where
					((t.Value - position).Length() < radius * 1.5) && !_touchCaptures.Contains(t.Key)
					select t.Key;
				if (touch.Count() != 0)
				{
					_touchCaptures.Add(touch.First());
					loot.Collect();
					tappedLoot = true;
					return true;
				}

				// If the duration is over
				if (secs > duration)
				{
					return true;
				}

				return false;
			});
			
			// The removal animation plays only when the wait ended because time ran out.
			if (!tappedLoot)
			{
				DoRemoveAnimation(loot.Sprite);
			}
		}
		
		/// <summary>
		/// Works like SpawnLoot, but with a bang sprite built here and added to the root. A tap
		/// hands the sprite to HandleTappedBang.
		/// </summary>
		private IEnumerable<IOperation> SpawnBang (Vector2 position, float duration)
		{
			int radius = 40;
			Sprite bang = new Sprite() { Position = position };
			var frameSprite = new FrameSprite (new Frame(this.Content.Load<Texture2D>("Images\\CoinMiner\\bang")));
			bang.Children.Add (frameSprite);
            MainLayer.SpriteManager.Root.Children.Add(bang);
			DoAddAnimation(bang);
			bool tappedBang = false;
			yield return BasicOps.WaitUntil (secs => {
				// If player touches the sprite without another part of the sequence touching first, return true
				IEnumerable<int> touch = from t in _touchBegins where
					((t.Value - position).Length() < radius * 1.5) && !_touchCaptures.Contains(t.Key)
					select t.Key;
				if (touch.Count() != 0)
				{
					_touchCaptures.Add(touch.First());
					HandleTappedBang(bang);
					tappedBang = true;
					return true;
				}

				// If the duration is over
				if (secs > duration)
				{
					return true;
				}

				return false;
			});
			
			if (!tappedBang)
			{
				DoRemoveAnimation(bang);
			}
		}
			
		
		protected IEnumerable<IOperation> Tap(int index, Vector2 position, float radius = 40)
		{
			
			// Taken before the wait so that AddScore can measure how long the circle took to be
			// tapped.
			float startTime = _elapsedTime;
			TaptitudeCircleSprite circle = new TaptitudeCircleSprite(Content);
			circle.Text = index.ToString();
			circle.Radius = radius;
			circle.StrokeThickness = 3;
			circle.Position = position;
			
			MainLayer.SpriteManager.Root.Children.Add(circle);
			DoAddAnimation(circle);
			
			// This wait has no timeout, so the sequence stays here until the circle is tapped.
			yield return BasicOps.WaitUntil(secs => {
				// If player touches the sprite without another part of the sequence touching first, return true
				IEnumerable<int> touch = from t in _touchBegins where
					((t.Value - position).Length() < radius * 1.5) && !_touchCaptures.Contains(t.Key)
					select t.Key;
				if(touch.Count() != 0)
				{
					_touchCaptures.Add(touch.First());
					AddScore(circle.Position, startTime, 1f);
					return true;
				}
				
				return false;
			});
			
			// Runs only after a touch has been captured and the score added.
			HandleTappedCircle (circle);
		}

		/// <summary>
		/// Builds 30 rows of paired taps, with row indexes 1 to 30.
		/// </summary>
		protected IEnumerable<IOperation> SpawnSpeeder()
		{
			for (int i = 0; i < 30; i++)
			{
				float radiusX = 40f;
				// The negative radius mirrors the right circle. At i = 0, cos is 1, so the left
				// circle sits at centerX + 40 and the right one at centerX2 - 40.
				float radiusY = -40f;
				float angularVelocity1 = (float)Math.PI * 0.3f;
				float angularVelocity2 = (float)Math.PI * 0.3f;
				float centerX = PlayArea.Center.X - PlayArea.Width / 4f;
				float centerX2 = PlayArea.Center.X + PlayArea.Width / 4f;
				// Dividing by 29 spreads the rows evenly: i = 0 lands on the top edge and i = 29
				// on the bottom edge.
				float y = PlayArea.Top + i * PlayArea.Height / 29f;
				yield return BasicOps.SubSequence(DualTap(i + 1, new Vector2(centerX + (float)Math.Cos(i * angularVelocity1) * radiusX, y),
				                 new Vector2(centerX2 + (float)Math.Cos(i * angularVelocity2) * radiusY, y)));
			}
		}

		protected IEnumerable<IOperation> SpawnArcs()
		{
			float y = 0f;
			int id = 1;
			for (int i = 0; i < 10; i++)
			{
				// Rows are 50 units apart from Top + 30, so the tenth row sits at Top + 480. Even
				// rows hold one centre tap, and odd rows hold a random pair.
				y = PlayArea.Top + (30f) + i * 50f;
				if (i % 2 == 0)
				{
					yield return BasicOps.SubSequence(Tap(id++, new Vector2(PlayArea.Center.X, y)));
				}
				else
				{
					if (MathUtil.RandomBool())
					{
						yield return BasicOps.SubSequence(DualTap(id, new Vector2(PlayArea.Center.X - 100f, y), new Vector2(PlayArea.Center.X + 100f, y)));
						// The index advances by two after a DualTap.
						id += 2;
					}
					else
					{
						if (MathUtil.RandomBool())
						{
							yield return BasicOps.SubSequence(BangTap(id++, new Vector2(PlayArea.Center.X - 100f, y), new Vector2(PlayArea.Center.X + 100f, y)));
						}
						else
						{
							yield return BasicOps.SubSequence(BangTap(id++, new Vector2(PlayArea.Center.X + 100f, y), new Vector2(PlayArea.Center.X - 100f, y)));
						}
					}
				}
			}

			// Starts from the y of the last row, with each step moving 100 units up.
			yield return BasicOps.SubSequence(TapLine(id++, 5, new Vector2(PlayArea.Center.X, y), new Vector2(0, -100f)));

			for (int i = 0; i < 5; i++)
			{
				// Five rows 100 units apart, from Top + 60 to Top + 460, each with a random left
				// or right order.
				y = PlayArea.Top + 60f + i * 100f;
				if (MathUtil.RandomBool())
				{
					yield return BasicOps.SubSequence(BangTap(id++, new Vector2(PlayArea.Center.X - 100f, y), new Vector2(PlayArea.Center.X + 100f, y)));
				}
				else
				{
					yield return BasicOps.SubSequence(BangTap(id++, new Vector2(PlayArea.Center.X + 100f, y), new Vector2(PlayArea.Center.X - 100f, y)));
				}
			}

			yield return BasicOps.SubSequence(TapSequence(id, GetRandomPositions(5)));
		}
		
		protected IEnumerable<IOperation> SpawnCrooked(int startIndex, int count, Vector2 startPos, Vector2 delta, float seconds)
		{
			// Spawn circles one after another with the same delta from start
			for (int i = 0; i < count; i++)
			{
				// Circle i sits at startPos + delta * i, and each tap must finish before the next
				// one appears.
				yield return BasicOps.SubSequence(Tap(startIndex + i, startPos + delta * i));
			}
		}			
	}
}
