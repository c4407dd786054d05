using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Stateless factory; every call wraps the given frames in a new sensor calibration, so callers
/// never share results.
/// </summary>
internal sealed class SensorCalibrationFactory : ISensorCalibrationFactory
{
	/// <summary>
	/// Creates an <see cref="ISensorCalibration"/> from the specified Sensor Calibration frames.
	/// </summary>
	/// <param name="frames">The Sensor Calibration Frames.</param>
	/// <returns>An <see cref="ISensorCalibration"/>.</returns>
	public ISensorCalibration Create(IEnumerable<ICalibrationFrame> frames) => new SensorCalibration(frames);
}
