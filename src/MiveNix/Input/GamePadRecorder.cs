/*
 * Records a game pad's state frame by frame into a binary stream and rebuilds GamePadState values
 * from such a stream. StartRecording wraps the stream and writes a one-byte version header. Each
 * RecordFrame call then appends one fixed-size frame read from the wrapped IGamePad, and
 * StopRecording closes the writer. ReadFrame is the static inverse of RecordFrame: it reads the
 * same fields in the same order into a RecordedGamePadFrame, whose Buttons property turns the
 * flags into the array the GamePadState constructor takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MiveNix.Input
{
    public class GamePadRecorder
    {
        public GamePadRecorder(IGamePad gamePad)
        {
            _gamePadRecording = gamePad;
        }

        /// <summary>
        /// Written as the first byte of every recording. ReadFrame takes the version as an argument
        /// instead of reading it, so the caller must read this byte first.
        /// </summary>
        static byte s_GamePadRecorderVersion = 1;

        Boolean _isRecording;
        IGamePad _gamePadRecording;
        BinaryWriter _writer;

        /// <summary>
        /// The BinaryWriter takes over the stream, and BinaryWriter.Close in StopRecording closes
        /// the underlying stream as well.
        /// </summary>
        public void StartRecording(Stream writeStream)
        {
            _writer = new BinaryWriter(writeStream);
            _isRecording = true;
            _writer.Write(s_GamePadRecorderVersion);
        }

        public void StopRecording()
        {
            _writer.Close();
            _isRecording = false;
        }

        /// <summary>
        /// Call only between StartRecording and StopRecording, since this writes through _writer
        /// without checking IsRecording. Each frame is 38 bytes: six 4-byte floats (the triggers,
        /// then left and right stick X and Y) followed by fourteen 1-byte booleans. This order is
        /// the file format, so a change here must be mirrored in ReadFrame.
        /// </summary>
        public void RecordFrame()
        {
            GamePadState gps = _gamePadRecording.State;            

            _writer.Write(gps.Triggers.Left);
            _writer.Write(gps.Triggers.Right);
            _writer.Write(gps.ThumbSticks.Left.X);
            _writer.Write(gps.ThumbSticks.Left.Y);
            _writer.Write(gps.ThumbSticks.Right.X);
            _writer.Write(gps.ThumbSticks.Right.Y);

            _writer.Write(gps.IsButtonDown(Buttons.A));
            _writer.Write(gps.IsButtonDown(Buttons.B));
            _writer.Write(gps.IsButtonDown(Buttons.X));
            _writer.Write(gps.IsButtonDown(Buttons.Y));
            _writer.Write(gps.IsButtonDown(Buttons.DPadDown));
            _writer.Write(gps.IsButtonDown(Buttons.DPadLeft));
            _writer.Write(gps.IsButtonDown(Buttons.DPadUp));
            _writer.Write(gps.IsButtonDown(Buttons.DPadRight));
            _writer.Write(gps.IsButtonDown(Buttons.LeftShoulder));
            _writer.Write(gps.IsButtonDown(Buttons.RightShoulder));
            _writer.Write(gps.IsButtonDown(Buttons.LeftStick));
            _writer.Write(gps.IsButtonDown(Buttons.RightStick));
            _writer.Write(gps.IsButtonDown(Buttons.Back));
            _writer.Write(gps.IsButtonDown(Buttons.Start));
        }

        /// <summary>
        /// The reader must be positioned at the start of a frame, past the version header. A stream
        /// that ends mid-frame makes BinaryReader throw EndOfStreamException.
        /// </summary>
        public static GamePadState ReadFrame(byte version, BinaryReader reader)
        {
            // C# definite assignment requires every field of this struct local to be set before
            // gps.Buttons is read, so a field added to RecordedGamePadFrame must also be read here
            // or this will not compile.
            RecordedGamePadFrame gps;
            
            gps.LeftTrigger = reader.ReadSingle();
            gps.RightTrigger = reader.ReadSingle();
            // Arguments are evaluated left to right, so X is read before Y, matching the write
            // order.
            gps.LeftStickDirection = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            gps.RightStickDirection = new Vector2(reader.ReadSingle(), reader.ReadSingle());

            gps.A = reader.ReadBoolean();
            gps.B = reader.ReadBoolean();
            gps.X = reader.ReadBoolean();
            gps.Y = reader.ReadBoolean();
            gps.DPadDown = reader.ReadBoolean();
            gps.DPadLeft = reader.ReadBoolean();
            gps.DPadUp = reader.ReadBoolean();
            gps.DPadRight = reader.ReadBoolean();
            gps.LeftShoulder = reader.ReadBoolean();
            gps.RightShoulder = reader.ReadBoolean();
            gps.LeftStick = reader.ReadBoolean();
            gps.RightStick = reader.ReadBoolean();
            gps.Back = reader.ReadBoolean();
            gps.Start = reader.ReadBoolean();           

            // Only the fourteen recorded buttons can appear in the array passed here.
            return new GamePadState(gps.LeftStickDirection, gps.RightStickDirection, gps.LeftTrigger, gps.RightTrigger, gps.Buttons);
        }

        public Boolean IsRecording
        {
            get { return _isRecording; }
        }
    }

    public struct RecordedGamePadFrame
    {
        public float LeftTrigger;
        public float RightTrigger;

        public Vector2 LeftStickDirection;
        public Vector2 RightStickDirection;

        public bool X;
        public bool Y;
        public bool B;
        public bool A;

        public bool DPadLeft;
        public bool DPadUp;
        public bool DPadRight;
        public bool DPadDown;
        public bool LeftShoulder;
        public bool RightShoulder;
        public bool LeftStick;
        public bool RightStick;
        public bool Start;
        public bool Back;

        /// <summary>
        /// Builds a new array on each read, holding one Buttons value per true flag in X, Y, B, A,
        /// D-pad, shoulder, stick, Start, Back order. With no flag set it returns an empty array,
        /// and with A and Start set it returns { A, Start }.
        /// </summary>
        public Buttons[] Buttons
        {
            get
            {
                List<Buttons> buttons = new List<Buttons>();

                if (X)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.X);
                }

                if (Y)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.Y);
                }

                if (B)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.B);
                }

                if (A)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.A);
                }

                if (DPadLeft)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.DPadLeft);
                }

                if (DPadUp)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.DPadUp);
                }

                if (DPadRight)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.DPadRight);
                }

                if (DPadDown)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.DPadDown);
                }

                if (LeftShoulder)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.LeftShoulder);
                }

                if (RightShoulder)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.RightShoulder);
                }

                if (LeftStick)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.LeftStick);
                }

                if (RightStick)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.RightStick);
                }

                if (Start)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.Start);
                }

                if (Back)
                {
                    buttons.Add(Microsoft.Xna.Framework.Input.Buttons.Back);
                }

                return buttons.ToArray();
            }
        }
    }
}
