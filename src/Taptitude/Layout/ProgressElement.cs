/*
 * Draws a horizontal bar filled to the share given by Progress, set inside a solid rectangle that
 * shows as a border. A background rectangle spans the element, and a horizontal stack inset by the
 * stroke thickness holds a filled part and a dimmer remainder. The Width, Height and Progress
 * setters recompute the child sizes, so each change resizes the bar.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework.Content;

using MiveNix.Layout;

namespace Taptitude.Layout
{
	public class ProgressElement : Element
	{
		ContentManager _content;
		StackPanel _stack;
		Element _backgroundElem;
		Element _progressElement;
		Element _remainderElement;
		float _progress = 0f;
		/// <summary>
		/// Inset on every side between the background's edge and the bar, which leaves the
		/// background visible as a border.
		/// </summary>
		float _strokeThickness = 4f;

		public ProgressElement(ContentManager content)
		{
			_content = content;

			_backgroundElem = new Element();
			_backgroundElem.Sprite = new Sprites.TaptitudeRectangleSprite(_content)
			{
				StrokeColor = Microsoft.Xna.Framework.Color.Transparent,
				Color = Microsoft.Xna.Framework.Color.White,
			};

			_stack = new StackPanel()
			{
				Width = Width,
				Height = 15f,
				Orientation = Orientation.Horizontal,
				Margin = new MiveNix.Util.Thickness(_strokeThickness, _strokeThickness, _strokeThickness, _strokeThickness),
			};

			_progressElement = new Element()
			{
				Width = Width,
				Height = 15f
			};
			_progressElement.Sprite = new Sprites.TaptitudeRectangleSprite(_content)
			{
				StrokeColor = Microsoft.Xna.Framework.Color.Transparent,
			};
			_progressElement.Color = Microsoft.Xna.Framework.Color.White;

			_remainderElement = new Element()
			{
				Width = 0f,
				Height = 15f
			};
			_remainderElement.Sprite = new Sprites.TaptitudeRectangleSprite(_content)
			{
				StrokeColor = Microsoft.Xna.Framework.Color.Transparent,
			};
			_remainderElement.Color = Microsoft.Xna.Framework.Color.White * 0.25f;

			_stack.Children.Add(_progressElement);
			_stack.Children.Add(_remainderElement);

			Children.Add(_backgroundElem);
			Children.Add(_stack);
		}

		/// <summary>
		/// The background shows only in the inset strip around the bar, so its sprite color acts as
		/// the stroke.
		/// </summary>
		public Microsoft.Xna.Framework.Color StrokeColor
		{
			get
			{
				return _backgroundElem.Sprite.Color;
			}
			set
			{
				_backgroundElem.Sprite.Color = value;
			}
		}

		public float Progress
		{
			get
			{
				return _progress;
			}
			set
			{
				_progress = Math.Max(0f, Math.Min(1f, value));
				// Re-assigning Width runs the Width setter, which splits the bar by the new
				// fraction.
				Width = Width;
			}
		}

		public override Microsoft.Xna.Framework.Color Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				if(_progressElement != null)
				{
					_progressElement.Color = value;
					// The remainder gets the same tint scaled by 0.3.
					_remainderElement.Color = value * .3f;
				}
			}
		}

		public override float Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
				
				// Until the constructor creates the children, only the base value is stored.
				if(_progressElement != null)
				{
					_backgroundElem.Width = value;
					// Example: width 100 with stroke 4 gives 92 inside, so progress 0.25 yields
					// parts of 23 and 69.
					float real = value - 2f * _strokeThickness;
					_stack.Width = real;
					_progressElement.Width = Math.Max(0f, real * _progress);
					_remainderElement.Width = Math.Max(0f, real * (1f - _progress));
				}
			}
		}

		public override float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
				if(_progressElement != null)
				{
					_backgroundElem.Height = value;
					// Height 30 leaves 22 for the stack and both parts.
					_stack.Height = value - 2f * _strokeThickness;
					_progressElement.Height = value - 2f * _strokeThickness;
					_remainderElement.Height = value - 2f * _strokeThickness;
				}
			}
		}
	}
}
