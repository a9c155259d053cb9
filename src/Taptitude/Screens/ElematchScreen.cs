using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Screens.Games.Elematch;
using Taptitude.Source.Screens.Games.Elematch;
using Taptitude.Source.Screens.Games.Elematch.Buttons;
using Taptitude.Sprites;
using Taptitude.Tutorials;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	/// <summary>
	/// Elematch: an 8x8 board of elements. Dragging an element onto a neighbour swaps the two; a
	/// swap must line up three or more of one element in a row or column, or it is undone. Matched
	/// elements clear, those above fall and new ones drop in; every further match of the same move
	/// is a combo and scores more. A line of four leaves a glowing element that blasts its whole
	/// line when it is matched again; a line of five leaves an energy that, swapped with a
	/// neighbour, clears every element of that kind. One minute of play. Slow Mo halves the clock
	/// for ten seconds; Hint rings a swap that makes a match.
	/// </summary>
	public class ElematchScreen : TaptitudeGameScreen
	{
		private const int Size = 8;
		private const float Cell = 60f;
		private const float FallSpeed = 900f;
		private const int PointsPerElement = 10;
		private static readonly Vector2 Origin = new Vector2(Cell / 2f, 250f);

		private readonly Bubble[,] _board = new Bubble[Size, Size];
		private readonly List<Explosion> _explosions = new List<Explosion>();
		private readonly List<TaptitudeCircleSprite> _hintRings = new List<TaptitudeCircleSprite>();
		private ScreenLayer _boardLayer;
		private ScreenLayer _hintLayer;
		private HintButton _hintButton;
		private SlowMoButton _slowMoButton;

		private TimeSpan _timeLeft = TimeSpan.FromMinutes(1);
		private TimeSpan _slowLeft;
		private float _score;
		private int _combo;
		private bool _slow;
		private bool _hintShowing;

		private int _touchId = -1;
		private Vector2 _touchPos;
		private Point? _touchCell;
		private Point _swapA, _swapB;
		private bool _swapPending, _swapUndo, _boardDirty;

		public ElematchScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		/// <summary>True while Slow Mo runs; the clock then counts at half speed.</summary>
		public bool Slow
		{
			get { return _slow; }
			set
			{
				_slow = value;
				if (value)
					_slowLeft = TimeSpan.FromSeconds(10);
			}
		}

		/// <summary>True while the rings of a matching swap are shown; the next swap clears it.</summary>
		public bool HintShowing
		{
			get { return _hintShowing; }
			set
			{
				_hintShowing = value;
				foreach (var ring in _hintRings)
					if (ring.Parent != null)
						ring.Parent.Children.Remove(ring);
				_hintRings.Clear();

				Point a, b;
				if (value && FindMove(out a, out b))
				{
					foreach (var p in new[] { a, b })
					{
						var ring = new TaptitudeCircleSprite(Content) { Radius = 34, StrokeThickness = 5, Color = Color.Transparent, StrokeColor = Color.White, Position = CellPosition(p.X, p.Y) };
						_hintLayer.SpriteManager.Root.Children.Add(ring);
						_hintRings.Add(ring);
					}
				}
			}
		}

		/// <summary>A power button spent one of its items: a pop, and the hud shows the new count.</summary>
		public void Pop()
		{
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\pop2", SoundEffectPlayFlags.None);
			OnUpgradeStateChanged(this, EventArgs.Empty);
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			var overlay = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
			_hintLayer = AddLayer(overlay);
			_boardLayer = AddLayer(overlay);

			for (int x = 0; x < Size; x++)
			{
				for (int y = 0; y < Size; y++)
				{
					// No line of three on the starting board.
					Bubble.BubbleType type;
					do
						type = RandomType();
					while ((x >= 2 && _board[x - 1, y].Type == type && _board[x - 2, y].Type == type)
						|| (y >= 2 && _board[x, y - 1].Type == type && _board[x, y - 2].Type == type));
					_board[x, y] = NewBubble(type, CellPosition(x, y), CellPosition(x, y));
				}
			}

			_hintButton = new HintButton(this);
			_slowMoButton = new SlowMoButton(this);
		}

		protected override void OnUpgradeSelected(Upgrade upgrade)
		{
			base.OnUpgradeSelected(upgrade);
			if (IsComplete)
				return;

			if (upgrade.SerializeName == "Hint" && !HintShowing)
				_hintButton.Execute();
			else if (upgrade.SerializeName == "SlowMo")
				_slowMoButton.Execute();
		}

		public override void UpdateScore()
		{
			Score = _score;
		}

		#region Input

		private bool CanSwap
		{
			get { return !IsComplete && !IsPaused && _timeLeft > TimeSpan.Zero && !_swapPending && !_boardDirty && _explosions.Count == 0 && IsSettled(); }
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);
			if (_touchId == -1 && !UpgradeHudHandledInput && CanSwap)
			{
				_touchId = id;
				_touchPos = position;
				_touchCell = CellAt(position);
			}
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);
			if (id != _touchId || _touchCell == null)
				return;

			// A drag of half a cell picks the neighbour along its larger axis.
			Vector2 d = position - _touchPos;
			if (d.Length() < Cell / 2f)
				return;

			Point a = _touchCell.Value;
			Point b = Math.Abs(d.X) > Math.Abs(d.Y) ? new Point(a.X + Math.Sign(d.X), a.Y) : new Point(a.X, a.Y + Math.Sign(d.Y));
			_touchCell = null;
			if (CanSwap && InBoard(b))
				BeginSwap(a, b);
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);
			if (id == _touchId)
			{
				_touchId = -1;
				_touchCell = null;
			}
			UpgradeHudHandledInput = false;
		}

		private void BeginSwap(Point a, Point b)
		{
			HintShowing = false;
			_combo = 0;
			_swapA = a;
			_swapB = b;
			_swapPending = true;
			Exchange(a, b);
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\pop1", SoundEffectPlayFlags.None);
		}

		private void Exchange(Point a, Point b)
		{
			var t = _board[a.X, a.Y];
			_board[a.X, a.Y] = _board[b.X, b.Y];
			_board[b.X, b.Y] = t;
			_board[a.X, a.Y].GoalPosition = CellPosition(a.X, a.Y);
			_board[b.X, b.Y].GoalPosition = CellPosition(b.X, b.Y);
		}

		#endregion

		#region Play

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);

			float dt = (float)time.ElapsedGameTime.TotalSeconds;
			if (!IsComplete)
			{
				_timeLeft -= TimeSpan.FromTicks((long)(time.ElapsedGameTime.Ticks * (Slow ? 0.5 : 1.0)));
				if (Slow)
				{
					_slowLeft -= time.ElapsedGameTime;
					if (_slowLeft <= TimeSpan.Zero)
						Slow = false;
				}
				ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, _timeLeft.TotalMilliseconds));
			}

			// Elements glide to their cells.
			foreach (var bubble in _board)
			{
				if (bubble == null)
					continue;
				Vector2 d = bubble.GoalPosition - bubble.Sprite.Position;
				float step = FallSpeed * dt;
				bubble.Sprite.Position = d.Length() <= step ? bubble.GoalPosition : bubble.Sprite.Position + Vector2.Normalize(d) * step;
			}

			for (int i = _explosions.Count - 1; i >= 0; i--)
			{
				var e = _explosions[i];
				e.Delay -= dt;
				_explosions[i] = e;
				if (e.Delay <= 0)
				{
					_explosions.RemoveAt(i);
					Blast(e);
				}
			}

			if (IsComplete || !IsSettled() || _explosions.Count > 0)
				return;

			if (_boardDirty)
			{
				_boardDirty = false;
				ApplyGravity();
			}
			else if (_swapPending)
			{
				_swapPending = false;
				if (_swapUndo)
					_swapUndo = false;
				else if (!ClearEnergy() && !Resolve())
				{
					// No match: the swap is undone.
					Notify("NoMatch");
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\oopsie", SoundEffectPlayFlags.None);
					Exchange(_swapA, _swapB);
					_swapPending = _swapUndo = true;
				}
			}
			else if (_combo > 0 && !Resolve())
			{
				_combo = 0;
				if (FindMove(out _, out _) == false)
					Shuffle();
			}
			else if (_combo == 0 && _timeLeft <= TimeSpan.Zero)
			{
				OnLevelComplete();
			}
		}

		/// <summary>
		/// Clears every line of three or more. A line of four leaves a glowing element, one of
		/// five or more an energy, at the swapped cell when the line holds it, else mid-line.
		/// </summary>
		private bool Resolve()
		{
			var horizontal = new bool[Size, Size];
			var vertical = new bool[Size, Size];
			var specials = new Dictionary<Point, Bubble.BubbleType>();
			bool any = false;

			for (int dir = 0; dir < 2; dir++)
			{
				for (int line = 0; line < Size; line++)
				{
					int start = 0;
					for (int i = 1; i <= Size; i++)
					{
						Bubble first = At(dir, line, start);
						Bubble cur = i < Size ? At(dir, line, i) : null;
						if (cur != null && first != null && cur.Type == first.Type && first.Type != Bubble.BubbleType.Energy)
							continue;

						int length = i - start;
						if (first != null && length >= 3 && first.Type != Bubble.BubbleType.Energy)
						{
							any = true;
							Point special = dir == 0 ? new Point(start + length / 2, line) : new Point(line, start + length / 2);
							for (int k = start; k < i; k++)
							{
								Point p = dir == 0 ? new Point(k, line) : new Point(line, k);
								(dir == 0 ? horizontal : vertical)[p.X, p.Y] = true;
								if (_combo == 0 && (p == _swapA || p == _swapB))
									special = p;
							}
							if (length >= 4)
								specials[special] = length >= 5 ? Bubble.BubbleType.Energy : first.Type;
						}
						start = i;
					}
				}
			}

			if (!any)
				return false;

			_combo++;
			Notify("Match");
			if (_combo >= 2)
				Notify("Combo");
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\pop2", SoundEffectPlayFlags.None);

			for (int x = 0; x < Size; x++)
			{
				for (int y = 0; y < Size; y++)
				{
					if (!horizontal[x, y] && !vertical[x, y])
						continue;
					Bubble.BubbleType type;
					if (specials.TryGetValue(new Point(x, y), out type) && !_board[x, y].Glowing)
					{
						_score += PointsPerElement * _combo;
						_board[x, y].Type = type;
						_board[x, y].Glowing = type != Bubble.BubbleType.Energy;
					}
					else
						ClearCell(x, y, horizontal[x, y], vertical[x, y], true);
				}
			}
			return true;
		}

		/// <summary>An energy swapped with a neighbour clears every element of that kind.</summary>
		private bool ClearEnergy()
		{
			Bubble a = _board[_swapA.X, _swapA.Y], b = _board[_swapB.X, _swapB.Y];
			Bubble energy = a.Type == Bubble.BubbleType.Energy ? a : b.Type == Bubble.BubbleType.Energy ? b : null;
			if (energy == null)
				return false;

			Bubble other = energy == a ? b : a;
			_combo = 1;
			Notify("Match");
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
			var type = other.Type;
			for (int x = 0; x < Size; x++)
				for (int y = 0; y < Size; y++)
					if (_board[x, y] != null && (_board[x, y] == energy || _board[x, y].Type == type))
						ClearCell(x, y, true, true, true);
			return true;
		}

		private void ClearCell(int x, int y, bool horizontal, bool vertical, bool awardPoints)
		{
			var bubble = _board[x, y];
			if (bubble == null)
				return;

			_board[x, y] = null;
			_boardDirty = true;
			if (awardPoints)
				_score += PointsPerElement * Math.Max(1, _combo);
			if (bubble.Glowing)
				_explosions.Add(new Explosion() { Position = new Point(x, y), Horizontal = horizontal, Vertical = vertical, AwardPoints = awardPoints, Delay = 0.25f });
			bubble.Explode(ClockManager);
		}

		/// <summary>A glowing element's blast clears its row, its column or both.</summary>
		private void Blast(Explosion e)
		{
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
			for (int i = 0; i < Size; i++)
			{
				if (e.Horizontal)
					ClearCell(i, e.Position.Y, true, true, e.AwardPoints);
				if (e.Vertical)
					ClearCell(e.Position.X, i, true, true, e.AwardPoints);
			}
		}

		/// <summary>Elements fall into the gaps below them; new ones drop in from above the board.</summary>
		private void ApplyGravity()
		{
			for (int x = 0; x < Size; x++)
			{
				int write = Size - 1;
				for (int y = Size - 1; y >= 0; y--)
				{
					if (_board[x, y] == null)
						continue;
					var bubble = _board[x, y];
					_board[x, y] = null;
					_board[x, write] = bubble;
					bubble.GoalPosition = CellPosition(x, write);
					write--;
				}
				for (int y = write; y >= 0; y--)
					_board[x, y] = NewBubble(RandomType(), CellPosition(x, y - write - 1), CellPosition(x, y));
			}
		}

		/// <summary>Finds a swap of neighbours that makes a line of three or uses an energy.</summary>
		private bool FindMove(out Point a, out Point b)
		{
			for (int x = 0; x < Size; x++)
			{
				for (int y = 0; y < Size; y++)
				{
					foreach (var n in new[] { new Point(x + 1, y), new Point(x, y + 1) })
					{
						a = new Point(x, y);
						b = n;
						if (!InBoard(b) || _board[x, y] == null || _board[b.X, b.Y] == null)
							continue;
						if (_board[x, y].Type == Bubble.BubbleType.Energy || _board[b.X, b.Y].Type == Bubble.BubbleType.Energy)
							return true;
						Exchange(a, b);
						bool match = MakesLine(a) || MakesLine(b);
						Exchange(a, b);
						if (match)
							return true;
					}
				}
			}
			a = b = Point.Zero;
			return false;
		}

		private bool MakesLine(Point p)
		{
			var type = _board[p.X, p.Y].Type;
			int h = 1 + Count(p, 1, 0, type) + Count(p, -1, 0, type);
			int v = 1 + Count(p, 0, 1, type) + Count(p, 0, -1, type);
			return h >= 3 || v >= 3;
		}

		private int Count(Point p, int dx, int dy, Bubble.BubbleType type)
		{
			int n = 0;
			for (int x = p.X + dx, y = p.Y + dy; InBoard(new Point(x, y)) && _board[x, y] != null && _board[x, y].Type == type; x += dx, y += dy)
				n++;
			return n;
		}

		/// <summary>With no swap left the elements are dealt anew, with no line and at least one move.</summary>
		private void Shuffle()
		{
			do
			{
				foreach (var bubble in _board)
				{
					bubble.Glowing = false;
					bubble.Type = RandomType();
				}
			}
			while (HasLine() || !FindMove(out _, out _));
		}

		private bool HasLine()
		{
			for (int x = 0; x < Size; x++)
				for (int y = 0; y < Size; y++)
					if (MakesLine(new Point(x, y)))
						return true;
			return false;
		}

		#endregion

		#region Board helpers

		/// <summary>Tells the tutorial what the player did: Match, Combo or NoMatch.</summary>
		private void Notify(string eventName)
		{
			var tutorials = ServiceCache<TutorialService>.Get(TaptitudeGame);
			if (tutorials != null)
				tutorials.NotifyEvent(eventName);
		}

		private Bubble At(int dir, int line, int i)
		{
			return dir == 0 ? _board[i, line] : _board[line, i];
		}

		private Bubble NewBubble(Bubble.BubbleType type, Vector2 position, Vector2 goal)
		{
			var bubble = new Bubble(Content, type) { Elemental = true };
			bubble.Sprite.Position = position;
			bubble.GoalPosition = goal;
			_boardLayer.SpriteManager.Root.Children.Add(bubble.Sprite);
			return bubble;
		}

		private static Bubble.BubbleType RandomType()
		{
			// The eight elements, Red (fire) to White (light).
			return (Bubble.BubbleType)MathUtil.RandomInt((int)Bubble.BubbleType.White + 1);
		}

		private static Vector2 CellPosition(int x, int y)
		{
			return Origin + new Vector2(x * Cell, y * Cell);
		}

		private static Point? CellAt(Vector2 position)
		{
			var p = new Point((int)Math.Floor((position.X - Origin.X) / Cell + 0.5f), (int)Math.Floor((position.Y - Origin.Y) / Cell + 0.5f));
			return InBoard(p) ? p : (Point?)null;
		}

		private static bool InBoard(Point p)
		{
			return p.X >= 0 && p.Y >= 0 && p.X < Size && p.Y < Size;
		}

		private bool IsSettled()
		{
			foreach (var bubble in _board)
				if (bubble != null && bubble.Sprite.Position != bubble.GoalPosition)
					return false;
			return true;
		}

		#endregion

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
			HintShowing = false;
			foreach (var bubble in _board)
			{
				if (bubble == null)
					continue;
				var b = bubble;
				new MiveNix.Animation.Timer(ClockManager, MathUtil.RandomFloat(0, 0.5f), true, (s, e) => b.Explode(ClockManager));
			}
		}
	}
}
