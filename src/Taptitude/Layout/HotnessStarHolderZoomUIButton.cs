using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;

namespace Taptitude.Layout
{
	/// <summary>
	/// Additional star used to support "hotness". The "hotness" visually represents how
	/// lit of annoying a challenge is.
	/// </summary>
	public class HotnessStarHolderZoomUIButton : StarHolderZoomUIButton
	{
		public const float c_iconScale = 1.8f;
		
		private float _hotness;
		private ContentManager _content;

		/// <summary>
		/// Hotness indexes _hotnessImages up to this count, so it must match the number of images
		/// built in the constructor.
		/// </summary>
		private int _maxFlames = 3;
		private List<Image> _hotnessImages = new List<Image>();

		public HotnessStarHolderZoomUIButton(ScreenLayer layer, string text, SpriteFont font, Frame starFrame, ContentManager contentMan) : base(layer, text, font, starFrame)
		{
			_content = contentMan;
			var flamesPanel = new StackPanel ();
			flamesPanel.Orientation = Orientation.Horizontal; 
			flamesPanel.HorizontalAlignment = HorizontalAlignment.Right;
			flamesPanel.VerticalAlignment = VerticalAlignment.Center; 
			flamesPanel.Margin = new Thickness(0, 0, 30, 0);
			
			// List the index of all flames progressively - using on, and off flames.
			for (var i = 0; i < _maxFlames; i++) {
				var image = new Image() { 
					VerticalAlignment = VerticalAlignment.Center, 
					HorizontalAlignment = HorizontalAlignment.Right, 
					Color = Color.White * 0.0f,
					Frame = new Frame(_content.Load<Texture2D>("Icons\\hot")),
				};
				image.Margin = new Thickness(-10f, 0f,0f,0f);	// -10f helps to close the gap. 
				// Sized from the star sizes at construction, so the defaults of 38 by 38 apply
				// unless StarWidth or StarHeight is changed later.
				image.Width = c_iconScale * StarWidth * (StarHeight/ (float)image.Frame.Texture.Height);
				image.Height = image.Width; 
				// Inserting at the front reverses the list against the panel order, so
				// _hotnessImages[0] is the rightmost flame and flames light from right to left.
				_hotnessImages.Insert(0, image);										
				flamesPanel.Children.Add(image);
			}
			
			Children.Add(flamesPanel);
		}
		
		public override float StarHeight
		{
			get
			{
				return base.StarHeight;
			}
			set
			{
				base.StarHeight = value;
				for(var i = 0; i < _hotnessImages.Count; i++)
				{
					// Height here follows only the star height, while the constructor makes flames
					// square; after this setter width and height are scaled differently.
					_hotnessImages[i].Height =  c_iconScale * value; 
					_hotnessImages[i].Width = c_iconScale * this.StarWidth * (StarHeight/_hotnessImages[i].Frame.Texture.Height); 
				}
			}
		}
		
		public override float StarWidth
		{
			get
			{
				return base.StarWidth;
			}
			set
			{
				base.StarWidth = value;
				for(var i = 0; i < _hotnessImages.Count; i++)
				{
					_hotnessImages[i].Width = c_iconScale * this.StarWidth * (StarHeight/_hotnessImages[i].Frame.Texture.Height); 
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the hotness.
		/// This resposible for making visible how annoying a level should be.
		/// </summary>
		/// <value>The hotness.</value>
		public float Hotness
		{
			get { return _hotness;} 
			set { 
				_hotness = value;
				
				// Managing the count
				var flames = (_hotness >= 0.75f ? 3 : (_hotness >= 0.50f ? 2 : (_hotness > 0.25f ? 1 : 0)));
				for(var i = 0; i < _maxFlames; i++)
				{
					if(i < flames){
						_hotnessImages[i].Color = Color.White;
					}else{
						_hotnessImages[i].Color = Color.White * 0f;
					}
				}
			}
		}
	}
}
