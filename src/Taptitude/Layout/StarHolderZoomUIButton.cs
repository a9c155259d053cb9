using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Layout
{
	/// <summary>
	/// Builds on top of the existing sub page button to add a star UI element to the button.
	/// </summary>
	public class StarHolderZoomUIButton : TwoRowSubPageButton
	{
		private readonly Frame _starFrame;
		protected readonly StackPanel _starsPanel;
		private int _starCount;
		private float _starHeight;
		private float _starWidth;
		private readonly Color _fadedColor = (Color.White * 0.2f);
		
		/// <summary>
		/// Constructs the button with the specified layer, text, font, and star animation frame.
		/// This frame must be configured to animate. There are a maximum of five stars used.
		/// </summary>
		/// <param name="layer">Layer.</param>
		/// <param name="text">Text.</param>
		/// <param name="font">Font.</param>
		/// <param name="starFrame">Star frame.</param>
		public StarHolderZoomUIButton(ScreenLayer layer, string text, SpriteFont font, Frame starFrame) : base(layer, text, starFrame.Texture != null, font)
		{
			_starHeight = 38;
			_starWidth = 38;
			_starFrame = starFrame;
			_starsPanel = new StackPanel ();
			_starsPanel.Orientation = Orientation.Horizontal;
			_starsPanel.HorizontalAlignment = HorizontalAlignment.Center;
			_starsPanel.VerticalAlignment = VerticalAlignment.Top;
			_vertStack.Children.Add(_starsPanel); 
		}
		
		protected virtual bool SupportsPortrait
		{
			get { return true; } 
		}
		
		/// <summary>
		/// Animations all stars into the screen from left to right.
		/// </summary>
		/// <param name="cm">Cm.</param>
		public void AnimateStarsIn(ClockManager cm)
		{
			var delay = 0.0f; 
			for (var i = 0; i < 5; i ++) 
			{
				// Indexes the first five children of the star panel directly, so Stars must have
				// been set first; with fewer than five children this throws.
				var star = _starsPanel.Children [i]; 
				// Every star restarts from the faded tint, so calling this again replays the whole
				// sequence rather than resuming.
				star.Color = _fadedColor; 
				if (_starCount > i)
				{
					var cfta = new ColorFromToAnimation(cm);
					cfta.From = star.Color ;
					cfta.To = Color.White; 
					cfta.Duration = 0.25f; 
					cfta.ProgressTransform = ProgressTransforms.Accelerate(2.5f); 
					// Earned stars begin 0.15 seconds apart: the third earned star starts at 0.30
					// seconds and finishes lighting at 0.55 seconds.
					cfta.BeginOffset = delay;
					cfta.Apply = (Color v) => { star.Color = v; };
					cfta.Start();
					// The punch starts only after its own fade-in completes, so each star grows to
					// 1.5 times its scale and back (0.15 seconds each way) just after lighting up.
					cfta.Complete += (object s, EventArgs e) => { 
						var punchAnim = new Vector2FromToAnimation(cm); 
						// Scale is read when the fade completes, not when the sequence starts, so
						// a punch that begins mid-punch grows from the enlarged scale.
						punchAnim.From = star.Sprite.Scale; 
						punchAnim.To = star.Sprite.Scale * 1.5f;
						punchAnim.Duration = 0.15f; 
						punchAnim.AutoReverse = true; 
						punchAnim.Apply = (Vector2 v) => { star.Sprite.Scale = v; }; 
						punchAnim.Start(); 
					}; 
					delay += 0.15f; 
				}
			}
		}
		
		private Image CreateStarImage(){
			var image = new Image (_starFrame); 
			image.Width = _starWidth;
			image.Height = _starHeight;
			image.VerticalAlignment = VerticalAlignment.Center;
			image.HorizontalAlignment = HorizontalAlignment.Center;
			
			return image;
		}
		
		/// <summary>
		/// Gets or sets the height of all star images.
		/// </summary>
		/// <value>The height of the star.</value>
		public virtual float StarHeight
		{
			get{ return _starHeight; } 
			set { 
				_starHeight = value; 
				// Only Image children are resized; anything else in the panel keeps its size.
				foreach(var element in _starsPanel.Children)
				{
					var image = element as Image; 
					if(image != null) image.Height = value; 
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the width of all star images.
		/// </summary>
		/// <value>The width of the star.</value>
		public virtual float StarWidth
		{
			get{ return _starWidth; } 
			set { 
				_starWidth = value; 
				foreach(var element in _starsPanel.Children)
				{
					var image = element as Image; 
					if(image != null) image.Width = value; 
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the star count.
		/// Note: The star count is limited to a maximum of 5 stars.
		/// </summary>
		/// <value>The stars count.</value>
		public int Stars
		{
			get {return _starCount; } 
			set{
				// Values above 5 add more than five lit stars and no faded ones; a negative value
				// adds five faded stars and nothing lit.
				_starCount = value; 
				// Before populating the stars, we need to push away the existing ones. 
				if(_starsPanel.Children.Count > 0)
				{
					// Existing children are never removed, so each set appends a new row of stars
					// after the old ones; the 20 right margin on the last old star separates the
					// two groups.
					_starsPanel.Children[_starsPanel.Children.Count - 1].Margin = new Thickness(0,0,20,0);
				}
				for(var i = 0; i < _starCount; i ++)
				{ 
					var image = CreateStarImage();
					_starsPanel.Children.Add(image); 
				} 
				// Pads with faded stars so a single set with 0 to 5 lit stars always adds five
				// images, which AnimateStarsIn relies on.
				for(var i = 5; i > _starCount; i --)
				{
					var image = CreateStarImage(); 
					image.Color = _fadedColor; 
					_starsPanel.Children.Add(image); 
				}
			}
		}
	} 
}
