/*
 * Declares an accelerometer source with a gravity vector, plus start and stop calls for reading
 * and for calibration.
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Input.Accelerometer {
	public interface IAccelerometerDevice {
		#region Properties

		Vector3 Gravity { get; }

		#endregion

		#region Methods

		void Start();
		void Stop();

		void StartCalibration();
		void StopCalibration();

		#endregion
	}
}
