using System;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	/// <summary>
	/// Mystic Square, the 15-puzzle: fifteen numbered tiles and one gap on a 4x4 board. Tapping a
	/// tile in the gap's row or column slides it, and every tile between it and the gap, one step
	/// into the gap. The board is solved when the tiles read 1 to 15 row by row with the gap last;
	/// the score is the time taken. The edition upgrades colour the tiles: classic, xmas or heart.
	/// </summary>
	public class MysticSquareScreen : TaptitudeGameScreen
	{
		private const int Size = 4;
		private const float TileSize = 110f;
		private static readonly Vector2 Origin = new Vector2(TAPTITUDE_SCREEN_WIDTH / 2f - 1.5f * TileSize, 260f);

		/// <summary>Tile number per cell, 0 for the gap.</summary>
		private readonly int[,] _cells = new int[Size, Size];
		private readonly TaptitudeRectangleSprite[] _tiles = new TaptitudeRectangleSprite[Size * Size];
		private Point _gap = new Point(Size - 1, Size - 1);
		private ScreenLayer _tileLayer;
		private TimeSpan _time;
		private string _edition = "ClassicEdition";

		public MysticSquareScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);
			_edition = EnabledUpgrades.ContainsKey("XmasEdition") ? "XmasEdition" : EnabledUpgrades.ContainsKey("HeartEdition") ? "HeartEdition" : "ClassicEdition";
			ColorTiles();
		}

		public override void LoadLevel()
		{
			base.LoadLevel();
			_tileLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

			for (int n = 1; n < Size * Size; n++)
			{
				var tile = new TaptitudeRectangleSprite(Content)
				{
					Width = TileSize - 8,
					Height = TileSize - 8,
					StrokeThickness = 6,
					Text = n.ToString(),
					TextScale = new Vector2(1.2f),
					Tag = n
				};
				_tiles[n] = tile;
				_tileLayer.SpriteManager.Root.Children.Add(tile);
			}

			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++)
					_cells[x, y] = (y * Size + x + 1) % (Size * Size);

			// Random slides of the gap from the solved board keep the puzzle solvable.
			Point last = _gap;
			while (IsSolved())
			{
				for (int i = 0; i < 300; i++)
				{
					Point next;
					do
					{
						next = _gap + new Point[] { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) }[MathUtil.RandomInt(4)];
					}
					while (next.X < 0 || next.Y < 0 || next.X >= Size || next.Y >= Size || next == last);
					last = _gap;
					_cells[_gap.X, _gap.Y] = _cells[next.X, next.Y];
					_cells[next.X, next.Y] = 0;
					_gap = next;
				}
			}

			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++)
					if (_cells[x, y] != 0)
						_tiles[_cells[x, y]].Position = CellPosition(x, y);

			ColorTiles();
		}

		private static Vector2 CellPosition(int x, int y)
		{
			return Origin + new Vector2(x * TileSize, y * TileSize);
		}

		private void ColorTiles()
		{
			for (int n = 1; n < _tiles.Length; n++)
			{
				var tile = _tiles[n];
				if (tile == null)
					continue;
				switch (_edition)
				{
					case "XmasEdition":
						tile.Color = n % 2 == 0 ? Color.DarkGreen : Color.DarkRed;
						tile.StrokeColor = Color.Gold;
						tile.TextColor = Color.White;
						break;
					case "HeartEdition":
						tile.Color = n % 2 == 0 ? Color.HotPink : Color.Crimson;
						tile.StrokeColor = Color.Pink;
						tile.TextColor = Color.White;
						break;
					default:
						tile.Color = Theme.CircleColor;
						tile.StrokeColor = Theme.CircleStrokeColor;
						tile.TextColor = Theme.CircleStrokeColor;
						break;
				}
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (!IsComplete && !IsPaused && !UpgradeHudHandledInput)
			{
				var tile = _tileLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeRectangleSprite;
				if (tile != null)
					Slide((int)tile.Tag);
			}
			UpgradeHudHandledInput = false;
		}

		/// <summary>Slides tile n, with the tiles between it and the gap, one step toward the gap.</summary>
		private void Slide(int n)
		{
			Point at = Point.Zero;
			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++)
					if (_cells[x, y] == n)
						at = new Point(x, y);

			if (at.X != _gap.X && at.Y != _gap.Y)
				return;

			var step = new Point(Math.Sign(at.X - _gap.X), Math.Sign(at.Y - _gap.Y));
			while (_gap != at)
			{
				Point from = _gap + step;
				int moving = _cells[from.X, from.Y];
				_cells[_gap.X, _gap.Y] = moving;
				_cells[from.X, from.Y] = 0;
				MoveTile(_tiles[moving], CellPosition(_gap.X, _gap.Y));
				_gap = from;
			}
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\click", SoundEffectPlayFlags.None);

			if (IsSolved())
				OnLevelComplete();
		}

		private void MoveTile(TaptitudeRectangleSprite tile, Vector2 to)
		{
			new Vector2FromToAnimation(ClockManager)
			{
				From = tile.Position,
				To = to,
				Duration = 0.1f,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v => tile.Position = v
			}.Start();
		}

		private bool IsSolved()
		{
			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++)
					if (_cells[x, y] != (y * Size + x + 1) % (Size * Size))
						return false;
			return true;
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);
			if (!IsComplete)
				_time += time.ElapsedGameTime;
		}

		public override void UpdateScore()
		{
			// The score is the time taken in milliseconds.
			Score = (float)_time.TotalMilliseconds;
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
			float delay = 0;
			for (int n = 1; n < _tiles.Length; n++)
			{
				var tile = _tiles[n];
				new Timer(ClockManager, 0.5f + delay, true, (s, e) =>
				{
					tile.StrokeColor = Theme.CircleStrokeColor;
					tile.Explode(ClockManager, MathUtil.RandomInt(3, 9), MathUtil.RandomFloat(0.25f, 1.5f), MathUtil.RandomFloat(100, 400));
				});
				delay += 0.05f;
			}
		}
	}
}
