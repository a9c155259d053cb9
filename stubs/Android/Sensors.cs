// Stand-in for Microsoft.Devices.Sensors (Accelerometer) as the Android port gives it: readings in
// m/s^2 in Android's axes. The stand-in device lies still, face up: every reading is (0, 0, 9.80665),
// reported every TimeBetweenUpdates while started.
using System;
using System.Threading;
using Microsoft.Xna.Framework;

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
            var reading = new AccelerometerReading { Acceleration = new Vector3(0, 0, StandardGravity), Timestamp = DateTimeOffset.Now };
            var handler = CurrentValueChanged;
            if (handler != null)
                handler(this, new SensorReadingEventArgs<AccelerometerReading> { SensorReading = reading });
        }
    }
}
