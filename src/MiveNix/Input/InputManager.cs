/*
 * Polls the keyboard, mouse, touch panel and gestures once per Update, then advances the four
 * player gamepads, the merged Any pad and any custom pads, in that order. The constructor
 * registers the instance as the IInputManager service, enables a fixed set of touch gestures and
 * takes initial snapshots. The player properties map a PlayerIndexEx to a pad in the shared
 * GamePadsCollection and mark that pad with the matching PlayerSlot.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;

namespace MiveNix.Input {
    /// <summary>
    ///   InputManager
    /// </summary>
    public class InputManager : GameEngineComponent, IInputManager {
		private List<Microsoft.Xna.Framework.Input.Touch.GestureSample> _gestures = new List<Microsoft.Xna.Framework.Input.Touch.GestureSample>();
        /// <summary>
        ///   Initializes a new instance of the <see cref = "InputManager" /> class.
        /// </summary>
        /// <param name = "game">Main Game Object</param>
        public InputManager(GameEngine game) : base(game) {
            // Accelerometer is set only when a PlatformServices instance is found; otherwise it
            // stays null until someone assigns it.
            PlatformServices platform = MiveNix.Util.ServiceCache<PlatformServices>.Get(game);
            if (platform != null) {
                Accelerometer = platform.AccelerometerDevice;
            }

			GamePads = new GamePadsCollection();
			game.Services.AddService (typeof(IInputManager), this);

			// Gestures exposes this same list, so callers see it cleared and refilled on every
			// Update rather than getting a copy for each frame.
			Gestures = _gestures;

			Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = GestureType.VerticalDrag |
				GestureType.HorizontalDrag | GestureType.Tap | GestureType.Hold |
				GestureType.DoubleTap | GestureType.DragComplete | GestureType.Flick;


			// Reading the states here means these properties hold real values before the first
			// Update call.
			TouchState = Microsoft.Xna.Framework.Input.Touch.TouchPanel.GetState();
			MouseState = Mouse.GetState();
			KeyboardState = Keyboard.GetState();
        }

        /// <summary>
        ///   Gets or sets the accelerometer of the input manager.
        /// </summary>
        /// <value>The accelerometer.</value>
        public MiveNix.Input.Accelerometer.IAccelerometerDevice Accelerometer {
            get; set;
        }

        #region Custom actions

        /// <summary>
        ///   Adds external input action. The external actions will be called once per frame.
        /// </summary>
        /// <param name="oneTimeAction">The external action to be registered.</param>
        public void AddOneTimeAction(PlayerIndexEx index, InputAction oneTimeAction) {
            // Converts the extended index to a PlayerIndex and does nothing when that slot holds
            // no pad.
            if (GamePads[PlayerIndexHelper.Convert(index)] != null) {
                // Request an one-time action which will be called once per frame
                GamePads[PlayerIndexHelper.Convert(index)].AddOneTimeAction(oneTimeAction);
            }
        }

        #endregion

        #region Update Method

        /// <summary>
        ///   Allows the game component to update itself
        /// </summary>
        /// <param name = "gameTime">The Game Time.</param>
        public override void Update(GameEngineTime gameTime) {
			#region Keyboard

			KeyboardState = Keyboard.GetState();

			#endregion
			
			#region Mouse

			MouseState = Mouse.GetState();

			#endregion
			
			#region Touch

			TouchState = TouchPanel.GetState();
			// Gestures from the previous frame are dropped before draining every gesture the touch
			// panel has queued.
			_gestures.Clear();
			// Any exception while reading is swallowed; gestures read before it stay in the list,
			// and the rest are not collected this frame.
			try	{
				while (TouchPanel.IsGestureAvailable) 
				{
					_gestures.Add(TouchPanel.ReadGesture());
				}
			}
			catch {}

			#endregion

			#region GamePads

			for (int i = 0; i < 4; i++) {
				IGamePad gamePad = GamePads[(PlayerIndex) i];
				if (gamePad != null) {
					gamePad.Update(this, gameTime);
				}
			}

			// Runs after the four player pads because Any merges their State, which must already
			// hold this frame's input.
			GamePads.Any.Update(this, gameTime);

            // Custom pads added through GamePads.Add are updated last, once each per frame.
            foreach (IGamePad custom in GamePads.CustomGamePads) {
                custom.Update(this, gameTime);
            }

			#endregion
        }

        #endregion

		public TouchCollection TouchState { get; private set; }
		public MouseState MouseState { get; private set; }
		public KeyboardState KeyboardState { get; private set; }

		public IList<GestureSample> Gestures { get; private set; }

		public GamePadsCollection GamePads { get; private set; }
		
		public PlayerIndexEx FirstPlayer {
			// Returns the chosen pad's own Index, or None when no pad holds this role.
			get { return GamePads.FirstPlayer == null ? PlayerIndexEx.None : GamePads.FirstPlayer.Index; }
			set {
				// The pad that held this role loses its slot before the new one is chosen. For
				// example, moving FirstPlayer from Two to Three leaves Two at PlayerSlot.None and
				// Three at PlayerSlot.First, and assigning None only clears the role.
				if (GamePads.FirstPlayer != null) {
					GamePads.FirstPlayer.Slot = PlayerSlot.None;
					GamePads.FirstPlayer = null;
				}
				if (value != PlayerIndexEx.None) {
					// A pad holds only one Slot, so giving the same index to two player properties
					// leaves it with the slot of the later assignment, while both getters still
					// return its index.
					GamePads.FirstPlayer = GamePads[PlayerIndexHelper.Convert(value)];
					if (GamePads.FirstPlayer != null) {
						GamePads.FirstPlayer.Slot = PlayerSlot.First;
					}
				}
			}
		}

		public PlayerIndexEx SecondPlayer {
			get { return GamePads.SecondPlayer == null ? PlayerIndexEx.None : GamePads.SecondPlayer.Index; }
			set {
				if (GamePads.SecondPlayer != null) {
					GamePads.SecondPlayer.Slot = PlayerSlot.None;
					GamePads.SecondPlayer = null;
				}
				if (value != PlayerIndexEx.None) {
					GamePads.SecondPlayer = GamePads[PlayerIndexHelper.Convert(value)];
					if (GamePads.SecondPlayer != null) {
						// Every player property sets its own slot.
						GamePads.SecondPlayer.Slot = PlayerSlot.Second;
					}
				}
			}
		}

		public PlayerIndexEx ThirdPlayer {
			get { return GamePads.ThirdPlayer == null ? PlayerIndexEx.None : GamePads.ThirdPlayer.Index; }
			set {
				if (GamePads.ThirdPlayer != null) {
					GamePads.ThirdPlayer.Slot = PlayerSlot.None;
					GamePads.ThirdPlayer = null;
				}
				if (value != PlayerIndexEx.None) {
					GamePads.ThirdPlayer = GamePads[PlayerIndexHelper.Convert(value)];
					if (GamePads.ThirdPlayer != null) {
						GamePads.ThirdPlayer.Slot = PlayerSlot.Third;
					}
				}
			}
		}

		public PlayerIndexEx ForthPlayer	{
			get { return GamePads.ForthPlayer == null ? PlayerIndexEx.None : GamePads.ForthPlayer.Index; }
			set {
				if (GamePads.ForthPlayer != null) {
					GamePads.ForthPlayer.Slot = PlayerSlot.None;
					GamePads.ForthPlayer = null;
				}
				if (value != PlayerIndexEx.None) {
					GamePads.ForthPlayer = GamePads[PlayerIndexHelper.Convert(value)];
					if (GamePads.ForthPlayer != null) {
						GamePads.ForthPlayer.Slot = PlayerSlot.Forth;
					}
				}
			}
		}
    }
}
