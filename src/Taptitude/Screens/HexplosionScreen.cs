using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	/// <summary>
	/// Hexplosion: a hex board of nodes, each holding 0 (empty) to 4 health. A tap adds one health
	/// to a node; a node at 4 that is hit bursts, sending a bullet to each of its six sides. A
	/// bullet flies over empty spots and hits the first node it meets, which may burst in turn.
	/// Every burst of one chain scores 100 times its place in the chain, and every third burst of
	/// a chain gives back a tap. A cleared board pays a bonus and three taps, and a new board is
	/// laid. The game ends when the taps are spent and no bullet flies.
	/// </summary>
	public class HexplosionScreen : TaptitudeGameScreen
	{
		/// <summary>Scales the length of every node and bullet animation.</summary>
		public static readonly float DurationFactor = 0.5f;

		private const int Columns = 7;
		private const int Rows = 11;
		private const int MaxHealth = 4;
		private const float Spacing = 56f;
		private const float NodeRadius = 20f;
		private const int StartTaps = 10;
		private const int ClearBonus = 10000;

		private readonly HexplosionNode[,] _nodes = new HexplosionNode[Columns, Rows];
		private readonly List<HexplosionBullet> _bullets = new List<HexplosionBullet>();
		private ScreenLayer _bulletLayer;
		private ScreenLayer _nodeLayer;
		private int _taps = StartTaps;
		private int _chain;
		private float _score;

		public HexplosionScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		public override void LoadLevel()
		{
			base.LoadLevel();
			var overlay = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
			_bulletLayer = AddLayer(overlay);
			_nodeLayer = AddLayer(overlay);
		}

		public override void OnLoadComplete()
		{
			base.OnLoadComplete();

			// The nodes animate from the start, so the board is laid on the update thread.
			float rowHeight = Spacing * (float)Math.Sqrt(3) / 2f;
			float left = (TAPTITUDE_SCREEN_WIDTH - (Columns - 0.5f) * Spacing) / 2f;
			for (int x = 0; x < Columns; x++)
			{
				for (int y = 0; y < Rows; y++)
				{
					_nodes[x, y] = new HexplosionNode(_nodeLayer, Content, ClockManager, NodeRadius)
					{
						X = x,
						Y = y,
						Position = new Vector2(left + x * Spacing + (y % 2 == 1 ? Spacing / 2f : 0f), 250f + y * rowHeight)
					};
				}
			}

			foreach (var node in _nodes)
			{
				// Odd rows sit half a node to the right.
				int shift = node.Y % 2;
				node.Connections[(int)HexplosionDirection.Left] = NodeAt(node.X - 1, node.Y);
				node.Connections[(int)HexplosionDirection.Right] = NodeAt(node.X + 1, node.Y);
				node.Connections[(int)HexplosionDirection.UpperLeft] = NodeAt(node.X - 1 + shift, node.Y - 1);
				node.Connections[(int)HexplosionDirection.UpperRight] = NodeAt(node.X + shift, node.Y - 1);
				node.Connections[(int)HexplosionDirection.LowerLeft] = NodeAt(node.X - 1 + shift, node.Y + 1);
				node.Connections[(int)HexplosionDirection.LowerRight] = NodeAt(node.X + shift, node.Y + 1);
			}

			LayBoard();
		}

		private HexplosionNode NodeAt(int x, int y)
		{
			return x >= 0 && y >= 0 && x < Columns && y < Rows ? _nodes[x, y] : null;
		}

		/// <summary>Every spot gets a node of 1 to 4 health, or stays empty one time in five.</summary>
		private void LayBoard()
		{
			foreach (var node in _nodes)
			{
				int health = MathUtil.RandomBool(0.2f) ? 0 : MathUtil.RandomInt(1, MaxHealth + 1);
				SetHealth(node, health);
			}
		}

		private void SetHealth(HexplosionNode node, int health)
		{
			// A full node glows: the next hit bursts it.
			node.CanExplode = health >= MaxHealth;
			node.Health = health;
		}

		public override void UpdateScore()
		{
			Score = _score;
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (!IsComplete && !IsPaused && !UpgradeHudHandledInput && _bullets.Count == 0 && _taps > 0)
			{
				var sprite = _nodeLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeCircleSprite;
				var node = sprite != null ? sprite.Tag as HexplosionNode : null;
				if (node != null && node.Health > 0)
				{
					_taps--;
					_chain = 0;
					Hit(node);
				}
			}

			UpgradeHudHandledInput = false;
		}

		private void Hit(HexplosionNode node)
		{
			if (node.Health >= MaxHealth)
				Burst(node);
			else
				SetHealth(node, node.Health + 1);
		}

		private void Burst(HexplosionNode node)
		{
			_chain++;
			_score += 100 * _chain;
			if (_chain % 3 == 0)
				_taps++;
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");

			// Still marked as able to explode, so emptying it shows the burst.
			node.Health = 0;
			node.CanExplode = false;

			for (int d = 0; d < 6; d++)
			{
				var target = node.Connections[d];
				if (target == null)
					continue;
				var bullet = new HexplosionBullet(Content, node, target) { Direction = (HexplosionDirection)d };
				_bulletLayer.SpriteManager.Root.Children.Add(bullet);
				_bullets.Add(bullet);
			}
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);
			if (IsComplete)
				return;

			// A bullet crosses one spot in 0.3 s at the normal duration factor.
			float step = (float)time.ElapsedGameTime.TotalSeconds / (0.3f * DurationFactor);
			foreach (var bullet in _bullets.ToList())
			{
				float progress = bullet.Progress + step;
				while (progress >= 1f && _bullets.Contains(bullet))
				{
					progress -= 1f;
					var next = bullet.Target.Connections[(int)bullet.Direction];
					if (bullet.Target.Health > 0 || next == null)
					{
						RemoveBullet(bullet);
						if (bullet.Target.Health > 0)
							Hit(bullet.Target);
					}
					else
					{
						bullet.Source = bullet.Target;
						bullet.Target = next;
					}
				}
				if (_bullets.Contains(bullet))
					bullet.Progress = progress;
			}

			if (_bullets.Count == 0)
			{
				if (_nodes[0, 0] != null && _nodes.Cast<HexplosionNode>().All(n => n.Health == 0))
				{
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\applause", SoundEffectPlayFlags.None);
					_score += ClearBonus;
					_taps += 3;
					LayBoard();
				}
				else if (_taps == 0)
				{
					OnLevelComplete();
				}
			}

			ReasonText.Text = "Taps: " + _taps;
		}

		private void RemoveBullet(HexplosionBullet bullet)
		{
			_bullets.Remove(bullet);
			if (bullet.Parent != null)
				bullet.Parent.Children.Remove(bullet);
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
			foreach (var node in _nodes)
			{
				if (node != null && node.Health > 0)
				{
					var sprite = node.Sprite;
					new MiveNix.Animation.Timer(ClockManager, MathUtil.RandomFloat(0, 0.5f), true, (s, e) => sprite.Explode(ClockManager, 6, 1f, 100f));
				}
			}
		}
	}
}
