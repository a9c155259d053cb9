using System;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using MiveNix.Input.Accelerometer;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// An accelerometer class for accessing the device accelerometer
    /// </summary>
    public class AndroidAccelerometerDevice : IAccelerometerDevice
    {
        private readonly Accelerometer _accelerometer;
        /// <summary>
        /// Number of outstanding Start calls. The sensor runs only while this is above zero.
        /// </summary>
        private int _startCount;

        private bool _calibrationMode;
        private Vector3 _calibrationVector = Vector3.Forward;
        /// <summary>
        /// Identity means readings pass through unrotated until calibration runs.
        /// </summary>
        private Quaternion _calibrationQuat = Quaternion.Identity;

        /// <summary>
        /// Creates a new <see cref="AndroidAccelerometerDevice"/>
        /// </summary>
        public AndroidAccelerometerDevice()
        {
            _accelerometer = new Accelerometer();

            // A failure to subscribe is swallowed, so Gravity then keeps its default value.
            try
            {
                _accelerometer.CurrentValueChanged += OnCurrentValueChanged;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets if the accelerometer is enabled (whether it is supported on this device)
        /// </summary>
        public bool Enabled
        {
            get
            {
                return Accelerometer.IsSupported;
            }
        }

        /// <summary>
        /// Gets the gravity direction
        /// </summary>
        public Vector3 Gravity { get; protected set; }

        /// <summary>
        /// Called when the accelerometer is changed by the OS.
        /// </summary>
        public void OnCurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            // Readings are negated and divided by standard gravity so a device at rest gives a
            // vector of length about 1. For example, (0, 0, -9.80665) becomes (0, 0, 1).
            AccelerometerReading acceleration = e.SensorReading;

            // Normalize and accept gravity values
            var vGravity = new Vector3((float)-acceleration.Acceleration.X, (float)-e.SensorReading.Acceleration.Y, (float)-e.SensorReading.Acceleration.Z) / 9.80665f;

            // Only set the calibration vector if calibration mode...
            if (_calibrationMode)
            {
                // Each new sample is averaged with the running vector. The oldest sample's weight
                // halves with every reading: after 3 readings it is 1/8.
                _calibrationVector = (_calibrationVector + vGravity) / new Vector3(2.0f);
                _calibrationVector.Normalize();

                // Find the desired gravity vector that will calibrate everything
                Vector3 cross = Vector3.Cross(_calibrationVector, Vector3.Forward);
                // The cross product is the rotation axis and the angle lies between the
                // calibration vector and Forward. Together they rotate the resting direction onto
                // Forward.
                float angle = (float)Math.Acos(Vector3.Dot(_calibrationVector, Vector3.Forward));

                _calibrationQuat = Quaternion.CreateFromAxisAngle(cross, angle);
            }

            // Perform calibration
            Gravity = Vector3.Transform(vGravity, _calibrationQuat);
        }

        /// <summary>
        /// Starts calibration so the accelerometer knows what its normal gravity orientation is
        /// </summary>
        public void StartCalibration()
        {
            // Calibration restarts from Forward. It counts as a Start, so it must be paired with
            // StopCalibration.
            _calibrationMode = true;
            _calibrationVector = Vector3.Forward;

            Start();
        }

        /// <summary>
        /// Stops calibration
        /// </summary>
        public void StopCalibration()
        {
            _calibrationMode = false;

            Stop();
        }

        /// <summary>
        /// Starts the accelerometer reader
        /// </summary>
        public void Start()
        {
            // Only the first Start touches the hardware. It is tried twice, and the count grows
            // even if both tries fail.
            if (_startCount == 0)
            {
                try
                {
                    _accelerometer.Start();
                }
                catch
                {
                    // One more try...
                    try
                    {
                        _accelerometer.Start();
                    }
                    catch
                    {
                    }
                }
            }

            ++_startCount;
        }

        /// <summary>
        /// Stops the accelerometer reader
        /// </summary>
        public void Stop()
        {
            // Each Stop must pair with an earlier Start. The hardware stops only when the count
            // returns to zero.
            --_startCount;

            if (_startCount == 0)
            {
                try
                {
                    _accelerometer.Stop();
                }
                catch
                {
                    // One more try...
                    try
                    {
                        _accelerometer.Stop();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
