/*
 * Builds one creep curve per cell. It converts the calibration frames to creep frames and finds
 * the one nearest the configured ideal time. For every cell it divides each creep frame's value by
 * the ideal frame's value at that cell and pairs the ratio with the frame's time. The curves go
 * into a per-sensel source.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Calibration.Creep.Sources;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    internal class PerSenselCreepCurveBuilder : ICreepCurveSourceBuilder
    {
        private readonly CreepFrameCreator _frameCreator;
        private readonly CreepFrameFinder _idealFrameFinder;

        public PerSenselCreepCurveBuilder()
        {
            _frameCreator = new CreepFrameCreator();
            _idealFrameFinder = new CreepFrameFinder();
        }

        public ICreepCurveSource Build(IList<CalibrationFrame> calibrationFrames, CreepConfig config)
        {
            var creepFrames = _frameCreator.Create(calibrationFrames, config);
            var idealFrame = _idealFrameFinder.FindClosestByTime(creepFrames, config.IdealTimeInSeconds);

            var returnObj = new CreepCurvePerSenselSource();

            // Grid size comes from the ideal frame, and every creep frame is read at the same
            // coordinates.
            for (var x = 0; x < idealFrame.Frame.Width; x++)
                for (var y = 0; y < idealFrame.Frame.Height; y++)
                {
                    var creepCurveforFrame =GetSenselCurve(creepFrames, idealFrame, x, y);
                    returnObj.SetCurve(x, y, creepCurveforFrame);
                }

            return returnObj;
        }

        SenselCreepCurve GetSenselCurve(IEnumerable<CreepCalibrationFrame> creepFrames, CreepCalibrationFrame idealCreepFrame,
            int x, int y)
        {
            double idealValue = idealCreepFrame.Frame.Get(x, y);
            // A zero ideal value becomes 1 to avoid dividing by zero, so that cell's curve holds
            // raw values, e.g. value 7 gives (t, 7).
            if (idealValue.IsEqualTo(0))
                idealValue = 1;
            // Each point is (time, cell value ÷ ideal value); e.g. value 12, ideal 10 gives (t, 1.2).
            var value = creepFrames.Select(frame => new KeyValuePair<double, double>(frame.Time, (double)frame.Frame.Get(x, y) / idealValue)).ToList();
            var returnObj = new SenselCreepCurve(value);
            return returnObj;
        }
    }
}
