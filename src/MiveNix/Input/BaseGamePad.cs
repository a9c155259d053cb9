#region Using Directives

using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiveNix.Core;

#endregion

namespace MiveNix.Input {
    /// <summary>
    /// Base pad that polls the platform gamepad for its own Index; subclasses override UpdateState
    /// to supply State from other sources.
    /// </summary>
    public class BaseGamePad : IGamePad {
        #region Fields

        /// <summary>
        /// Gamepad recorder to record inputs
        /// </summary>
        private GamePadRecorder _recorder;

        #endregion

        #region Constructors

        /// <summary>
        /// The mapper is built here and never replaced, so Mapper is non-null for the pad's whole
        /// life.
        /// </summary>
        public BaseGamePad() {
			Mapper = new InputMapper(this);
        }

        #endregion

        #region Methods

		public virtual void SetVibration(float low, float high) { }

        /// <summary>
        /// Order matters: OldState must be captured before UpdateState overwrites State, or
        /// GotPressed and GotReleased would compare a state with itself. Recording runs last so it
        /// stores the frame just read.
        /// </summary>
        public void Update(InputManager inputManager, GameEngineTime time) {
            OldState = State;
            UpdateState(inputManager, time);
			Mapper.Update(inputManager, time);

            if (IsRecording) {
                _recorder.RecordFrame();
            }
        }

        public virtual void UpdateState(InputManager inputManager, GameEngineTime time) {
            // A pad with no index keeps its previous State instead of reading a device.
            if (Index != PlayerIndexEx.None) {
                State = GamePad.GetState(PlayerIndexHelper.Convert(Index));
            }
        }

        #endregion

        #region Other

        /// <summary>
        ///   Determines whether the specified button has been pressed this frame.
        /// </summary>
        /// <param name = "buttons">The buttons.</param>
        /// <returns>
        ///   <c>true</c> if [got pressed] [the specified buttons]; otherwise, <c>false</c>.
        /// </returns>
        public bool GotPressed(Buttons buttons) {
            // True only on the first frame of a press; a button held over two frames yields true
            // once.
            return State.IsButtonDown(buttons) && OldState.IsButtonUp(buttons);
        }

        /// <summary>
        ///   Determines whether the specified button has been released this frame.
        /// </summary>
        /// <param name = "buttons">The buttons.</param>
        /// <returns>
        ///   <c>true</c> if [got released] [the specified buttons]; otherwise, <c>false</c>.
        /// </returns>
        public bool GotReleased(Buttons buttons) {
            return State.IsButtonUp(buttons) && OldState.IsButtonDown(buttons);
        }

        #endregion

        #region Recording

        /// <summary>
        /// Starts recording inputs
        /// </summary>
        /// <param name="writeStream">The stream where the data should be written to.</param>
        public void StartRecording(Stream writeStream) {
            // Is there a recorder yet?
            if (_recorder == null) {
                // The recorder is created lazily and reused by later recordings.
                _recorder = new GamePadRecorder(this);
            }

            // Start recording
            _recorder.StartRecording(writeStream);
        }

        /// <summary>
        /// Stops recording inputs
        /// </summary>
        public void StopRecording() {
            // Throws if StartRecording was never called, because _recorder is still null.
            _recorder.StopRecording();
        }

        /// <summary>
        /// Is recording inputs
        /// </summary>
        public bool IsRecording {
            // Null-safe, so it can be polled every frame before any recording starts.
            get { return _recorder != null && _recorder.IsRecording; }
        }

        #endregion

        #region Custom actions

        /// <summary>
        /// Register external input action. The external actions will be called once per frame.
        /// </summary>
        /// <param name="externalAction">The external action to be registered.</param>
        public void AddOneTimeAction(InputAction externalAction) {
            // With no list on the mapper, the action is dropped silently.
            if (Mapper.OneTimeActions != null) {
				Mapper.OneTimeActions.Add(externalAction);
            }
        }

        #endregion

        #region Properties

        public GamePadState State { get; protected set; }

        /// <summary>
        /// Gets the last state.
        /// </summary>
        /// <value>
        ///   The last state.
        /// </value>
        public GamePadState OldState { get; protected set; }
		
        public InputMapper Mapper { get; private set; }

        public PlayerIndexEx Index { get; set; }
		
        public PlayerSlot Slot { get; set; }

        #endregion
    }
}
