/*
 * Extends an upgrade-store button with a tiered progress bar and a value caption, both placed in
 * the inherited vertical stack. ShowProgress finds which medal band a stat's value sits in, scales
 * the earlier value and the latest gain to that band, and draws them as three coloured rectangles
 * filling a fixed width. Each method detaches the element it built on a previous call before
 * adding a new one, so both can be called repeatedly.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Sprites;
using Taptitude.Stats;

namespace Taptitude.Layout
{
	public class StatUpgradeZoomUIButton : UpgradeStoreZoomUIButton
	{
		/// <summary>
		/// The bar from the last ShowProgress call, kept so the next call can detach it.
		/// </summary>
		private Element _progressElement;
		private TextBlock _valueText;

		public StatUpgradeZoomUIButton(ScreenLayer layer, string text, int coinCount, bool showCost, Frame coinIcon, int creditCount, bool showCredits, Frame creditIcon, SpriteFont font)
			: base(layer, text, coinCount, showCost, coinIcon, creditCount, showCredits, creditIcon, font)
		{

		}

		/// <summary>
		/// deltaAmount is the gain already included in stat.Value; the value before it is drawn in
		/// the band colour and the gain in lime green.
		/// </summary>
		public void ShowProgress(Stat stat, double deltaAmount) {
			if (_progressElement != null && _progressElement.Parent != null) {
				_progressElement.Parent.Children.Remove(_progressElement);
			}

			double deltaValue = stat.Value;
			Color color = Color.Peru;
			// Below bronze the bar spans zero to BronzeValue: value 50 after a gain of 10, with
			// bronze 100, gives 0.4 filled and 0.1 gain.
			double normValue = (deltaValue - deltaAmount) / stat.BronzeValue;
			double normDelta = (deltaAmount) / stat.BronzeValue;
			if (deltaValue >= stat.GoldValue) {
				color = Color.Gold;
				normValue = 1.0;
				normDelta = 0;
			} else if (deltaValue >= stat.SilverValue) {
				color = Color.Gold;
				// When this gain crossed into the band, only progress inside the new band is shown
				// and the gain segment is dropped.
				if (deltaValue - deltaAmount < stat.SilverValue) {
					normValue = (deltaValue - stat.SilverValue) / (stat.GoldValue - stat.SilverValue);
					normDelta = 0;
				} else {
					normValue = (deltaValue - deltaAmount - stat.SilverValue) / (stat.GoldValue - stat.SilverValue);
					normDelta = deltaAmount / (stat.GoldValue - stat.SilverValue);
				}
			} else if (deltaValue >= stat.BronzeValue) {
				color = Color.Silver;
				if (deltaValue - deltaAmount < stat.BronzeValue) {
					normValue = (deltaValue - stat.BronzeValue) / (stat.SilverValue - stat.BronzeValue);
					normDelta = 0;
				} else {
					// Bronze 100, silver 200, value 150 after a gain of 20 gives 0.3 filled and
					// 0.2 gain, so widths 82.5, 55 and 137.5.
					normValue = (deltaValue - deltaAmount - stat.BronzeValue) / (stat.SilverValue - stat.BronzeValue);
					normDelta = deltaAmount / (stat.SilverValue - stat.BronzeValue);
				}
			}
			normValue = Math.Min(1.0, Math.Max(0.0, normValue));
			// Capping the gain at the remaining fraction keeps both segments within the bar, so
			// the filler width never goes negative.
			normDelta = Math.Min(1.0 - normValue, Math.Max(0.0, normDelta));

			_progressElement = new StackPanel() {
				Orientation = Orientation.Horizontal,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Left,
				Margin = new Thickness(10, 0, 40, 0),
				Width = 275,
				Height = 15
			};

			var uiButtonElement = new Element() {
				Width = _progressElement.Width * (float)normValue,
				Height = 15
			};
			uiButtonElement.Sprite = new TaptitudeRectangleSprite(ScreenLayer.Screen.ScreenManager.Game.Content) {
				StrokeColor = Color.Transparent
			};
			uiButtonElement.Color = color;
			_progressElement.Children.Add(uiButtonElement);

			var deltaButtonElement = new Element() {
				Width = _progressElement.Width * (float)normDelta,
				Height = 15
			};
			deltaButtonElement.Sprite = new TaptitudeRectangleSprite(ScreenLayer.Screen.ScreenManager.Game.Content) {
				StrokeColor = Color.Transparent
			};
			deltaButtonElement.Color = Color.LimeGreen;
			_progressElement.Children.Add(deltaButtonElement);

			// Scaling every channel, alpha included, gives the unfilled remainder a faint version
			// of the band colour.
			color *= 0.25f;
			var filler = new Element() {
				Width = _progressElement.Width * (1 - ((float)normValue + (float)normDelta)),
				Height = 15
			};
			filler.Sprite = new TaptitudeRectangleSprite(ScreenLayer.Screen.ScreenManager.Game.Content) {
				StrokeColor = Color.Transparent
			};
			filler.Color = color;
			_progressElement.Children.Add(filler);

			// Index 1 places the bar directly after the first child of the inherited stack.
			_vertStack.Children.Insert(1, _progressElement);
		}

		public void SetValue(string value) {
			if (_valueText != null && _valueText.Parent != null) {
				_valueText.Parent.Children.Remove(_valueText);
			}
			_valueText = new TextBlock(TextBlock.Font) {
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Left,
				Margin = new Thickness(10, 0, 40, 0),
				Text = value,
				Scale = new Vector2(0.5f),
				Color = Color.LightGreen
			};
			// Appended last, so the caption sits below the bar.
			_vertStack.Children.Add(_valueText);
		}
	}
}
