// Stand-in for Microsoft.Devices.Sensors (Accelerometer) as the Android port gives it: readings in
// m/s^2 in Android's axes. The stand-in device lies still, face up, reading (0, 0, 9.80665), reported
// every TimeBetweenUpdates while started; the desktop's arrow keys tilt it: while one is held, that
// side of the phone leans down by 30 degrees (two keys at right angles lean it both ways).
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Devices.Sensors
{
    public interface ISensorReading
    {
        DateTimeOffset Timestamp { get; }
    }

    public struct AccelerometerReading : ISensorReading
    {
        public Vector3 Acceleration { get; internal set; }
        public DateTimeOffset Timestamp { get; internal set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs where T : ISensorReading
    {
        public T SensorReading { get; set; }
    }

    public sealed class Accelerometer
    {
        const float StandardGravity = 9.80665f;
        const float TiltSine = 0.5f; // sin 30 degrees

        Timer timer;

        public static bool IsSupported { get { return true; } }

        public TimeSpan TimeBetweenUpdates { get; set; } = TimeSpan.FromMilliseconds(20);

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start()
        {
            if (timer == null)
                timer = new Timer(_ => Report(), null, TimeSpan.Zero, TimeBetweenUpdates);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        void Report()
        {
            // The sensor reads the opposite of gravity: the side leaning down reads negative.
            var keys = Keyboard.GetState();
            var tilt = new Vector2((keys.IsKeyDown(Keys.Left) ? 1 : 0) - (keys.IsKeyDown(Keys.Right) ? 1 : 0),
                (keys.IsKeyDown(Keys.Down) ? 1 : 0) - (keys.IsKeyDown(Keys.Up) ? 1 : 0)) * TiltSine;
            var acceleration = new Vector3(tilt, (float)Math.Sqrt(1 - tilt.LengthSquared())) * StandardGravity;
            var reading = new AccelerometerReading { Acceleration = acceleration, Timestamp = DateTimeOffset.Now };
            var handler = CurrentValueChanged;
            if (handler != null)
                handler(this, new SensorReadingEventArgs<AccelerometerReading> { SensorReading = reading });
        }
    }
}
