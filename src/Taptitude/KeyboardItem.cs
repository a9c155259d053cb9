using MiveNix;
using Microsoft.Xna.Framework;
using MiveNix.Input;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;

namespace Taptitude
{
	/// <summary>
	/// Provides the a keyboard elemnt that triggers input back to the screen.
	/// </summary>
	public class KeyboardItem : ItemBase
	{
		private KeySprite _lastKey; 
		private KeyboardSprite _ks;
		private ScreenLayer _layer;
		
		public KeyboardItem (ScreenLayer layer) : base(layer)
		{
			_layer = layer;
			_ks = new KeyboardSprite(_layer.Screen);
			Width = 410;
			Height = 300;
			Sprite.Children.Add(_ks);
		}
		
		/// <summary>
		/// Gets or sets the width of the keyboard element (item).
		/// </summary>
		/// <value>The width.</value>
		public override float Width {
			get{
				var width = 0.0f;
				if(_ks != null)
				{
					width = _ks.Width;
				} 
				return width; 
			}
			set{ 
				if(_ks != null){
					_ks.Width = value; 
					UpdatePosition(); 
				}
			} 
		}
		
		/// <summary>
		/// Gets or sets the height of the keyboard element.
		/// </summary>
		/// <value>The height.</value>
		public override float Height {
			get{
				var height = 0.0f;
				if(_ks != null)
				{
					height = _ks.Height;
				} 
				return height; 
			}
			set{ 
				if(_ks != null){
					_ks.Height = value; 
					UpdatePosition(); 
				}
			} 
		}
		
		/// <summary>
		/// Updates the position of the keyboard element.
		/// Note that the origin of the keyboard sprite is in the center, and the origin
		/// of the parent element is in the top-left corner of screen. 
		/// We need to position the keyboard element over the targetted element with regards
		/// to the center of the keyboard sprite.
		/// </summary>
		private void UpdatePosition(){
			// The keyboard sprite is drawn around its center, so placing it at half its size
			// aligns its top-left corner with the item's origin; both size setters call this to
			// keep that true.
			_ks.Position = new Vector2(_ks.Width/2f, _ks.Height/2f);
		}
		
		/// <summary>
		/// Respond, appropriately to a touchmove event, if the touch move event presses a key of the keyboard.
		/// Note that if there was a previously pressed key, it will 'unglow'.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="position">Position.</param>
		public override bool OnTouchMove(int id, Vector2 position)
		{
			return BlinkKey(position);
		}
		
		/// <summary>
		/// Respond, appropriately to a touchbegin event, if the touchbegin event presses a key of the keyboard.
		/// Note that if there was a previously pressed key, it will 'unglow'.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="position">Position.</param>
		public override bool OnTouchBegin(int id, Vector2 position)
		{
			return BlinkKey(position); 
		}
		
		/// <summary>
		/// Blinks a key if touched.
		/// </summary>
		/// <param name="position">Position.</param>
		private bool BlinkKey(Vector2 position)
		{ 
			// Touches that miss every key leave the previously glowing key as it is and report the
			// event as unhandled.
			var key = _ks.FindKey(position); 
			if(key != null){	// if we have another key to blink from, stop blinking it
				// A move within the same key skips StopBlink and only restarts the blink on it.
				if(_lastKey != null && _lastKey != key) {
					_lastKey.StopBlink();
				} 
				// _lastKey is kept even after touch end stops all blinks, so the next touch on
				// another key stops a key that is no longer blinking.
				_lastKey = key;  
				key.StartBlink(Color.White);
			} 
			
			return key != null; 
		}
		
		/// <summary>
		/// Responds to on-touch-end event. 
		/// It stops the last blinking key (if any) and attempts a dispatch of the touch event to the particular key. 
		/// </summary>
		/// <param name="id">Touch identifier.</param>
		/// <param name="position">Touch position.</param>
		public override bool OnTouchEnd(int id, Vector2 position)
		{
			// Stop all previously blinking keys!
			_ks.RunKeyboardAction((k) => { k.StopBlink();}); 
			
			// The hit is resolved at the release position, which can differ from the key that was
			// glowing during the move.
			return _ks.TryHitKey(position); 
		}
		
		protected override Vector2 MeasureCore (Vector2 availableSize)
		{
			// The keyboard sprite is updated only while the item has focus, and only when a layout
			// measure pass runs.
			if(HasFocus){ 
				_ks.Update();
			}
			return base.MeasureCore (availableSize);
		}
		
		/// <summary>
		/// The keyboard sprite.
		/// </summary>
		public KeyboardSprite Keyboard{
			get { return _ks; }
		}
		
		private static System.Action<KeySprite> beh;
	}
}
