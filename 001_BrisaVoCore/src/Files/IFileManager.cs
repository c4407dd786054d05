using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Calibration.Sensor;
using System;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.Core.Files
{
    /// <summary>
    /// Managable file actions
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// Sensor calibration goes to two formats, CSV and Mxc. Sessions are saved as .eldedex or as
        /// CSV.
        /// </summary>
        ISensorCalibrationSet OpenSensorCalibration(string filePath);
        void SaveSensorCalibrationToCsv(string filePath, ISensorCalibration calibration);
        void SaveSensorCalibrationToMxc(string filePath, ISensorCalibration calibration);

        void SaveSessionToCsv(string filename, ISession session);

        /// <summary>
        /// Save Session Using .eldedex format
        /// </summary>
        void SaveSession(string filename, ISession session);
        void SaveSession(ISession session, EldedexFile eldedexFile, SessionFile sessionFile);

        /// <summary>
        /// This overload reports its outcome through the callbacks instead of a return value; the
        /// overload below returns the session directly.
        /// </summary>
        void LoadSession(string filepath,
                               Action<ISession> whenSessionLoaded,
                               Action<Exception> onError);

        /// <summary>
        /// Load from .eldedex format @since v3.51.30.8
        /// </summary>
        ISession LoadSession(string filepath);
    }
}
