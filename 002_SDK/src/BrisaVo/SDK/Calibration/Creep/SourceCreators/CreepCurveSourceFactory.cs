/*
 * Chooses and runs a creep curve builder for a sensor calibration. It records the config's
 * calibration type and returns null for a null calibration or the WdInterface type. It keeps only
 * frames with a positive creep target psi that match the psi of the earliest such frame, and fixes
 * the ideal time at three minutes. A Plate config uses the average builder; any other value uses
 * the per-sensel builder. A WarningException from the builder is recorded and turns into null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BrisaVo.SDK.Calibration.Creep.Sources;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    internal class CreepCurveSourceFactory
    {
        public CreepCurveSourceFactory()
        {
        }

        public ICreepCurveSource Create(ISensorCalibration calibration, CreepConfig config, IDiagnosticRecorder recorder)
        {
            recorder.Set("CreepOpType", config.Calibration);
            if (calibration == null || config.Calibration == "WdInterface") return null;

            // Cast throws on enumeration if any calibration frame is not a CalibrationFrame.
            var allFrames = calibration.GetCalFrames().Cast<CalibrationFrame>();

            var calFrames = GetFramesListAtTargetPsi(allFrames);

            if (calFrames == null)
            {
                recorder.Set("Last CalCreep PSI ", "not High Enough");
                return null;
            }

            recorder.Set("Last CalCreep PSI ", calFrames.Count);
            // Overwrites any ideal time the config carried; this and ActiveMask change the config
            // instance that the builder then reads.
            config.IdealTimeInSeconds = 3 * 60d;
            var creepCurveBuilder = GetSourceBuilder(config);
            config.ActiveMask = calibration.ActiveMask;
            try
            {
                return creepCurveBuilder.Build(calFrames, config);
            }
            catch (WarningException e)
            {
                recorder.Set("Error", e.Message);
                return null;
            }
        }

        ICreepCurveSourceBuilder GetSourceBuilder(CreepConfig config)
        {
            var returnObj = config.Calibration == "Plate" ?(ICreepCurveSourceBuilder) new AverageCreepCurveBuilder(): new PerSenselCreepCurveBuilder();
            return returnObj;
        }

        List<CalibrationFrame> GetFramesListAtTargetPsi(IEnumerable<CalibrationFrame> allFrames)
        {
            var sortedListCalFrames = allFrames.Where(frame => frame.CreepTargetPsi > 0)
                .OrderBy(frame => frame.TimeStamp)
                .ToList();

            // Null, not an empty list, signals that no frame has a positive target psi; Create
            // checks for it.
            if (sortedListCalFrames.IsEmpty()) return null;

            // The psi kept is that of the earliest frame by timestamp, e.g. psis 20, 30, 20 in
            // time order keep the two 20 frames.
            var highestPsi = sortedListCalFrames.First().CreepTargetPsi;
            var returnObj=sortedListCalFrames.Where(calFrame => calFrame.CreepTargetPsi == highestPsi).ToList();
            return returnObj;
        }
    }
}
