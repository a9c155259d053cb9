#region Using Directives

using System.IO;
using MiveNix.Core;

#endregion

namespace MiveNix.Input {
    /// <summary>
    /// Used to replay a recording
    /// </summary>
    public class RecordedGamePad : BaseGamePad {
        #region Fields

        /// <summary>
        /// The real gamepad that receives the vibration requests
        /// </summary>
        private readonly IGamePad _realProxy;

        /// <summary>
        /// Stream reader for recording
        /// </summary>
        private readonly BinaryReader _reader;

        /// <summary>
        /// Version number of recording
        /// </summary>
        private readonly byte _version;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordedGamePad"/> class.
        /// </summary>
        /// <param name="realProxy">The real proxy.</param>
        /// <param name="readStream">The read stream.</param>
        public RecordedGamePad(IGamePad realProxy, Stream readStream) {
            _realProxy = realProxy;
            _reader = new BinaryReader(readStream);
            // The stream's first byte is the format version and is read at construction, so the
            // stream must be positioned at its start.
            _version = _reader.ReadByte();
            IsEnabled = true;
        }

        #endregion

        #region Methods: The data comes from recorded FILE

        public override void SetVibration(float low, float high) {
            _realProxy.SetVibration(low, high);
        }

        /// <summary>
        /// Reads one frame per update; while disabled State stays frozen and the stream does not
        /// advance.
        /// </summary>
        public override void UpdateState(InputManager inputManager, GameEngineTime time) {
            if (IsEnabled) {
                State = GamePadRecorder.ReadFrame(_version, _reader);
            }
        }
        #endregion
        #region Properties

        public bool IsEnabled { get; set; }

        #endregion
    }
}
