using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Calibration.Creep.Sources;
using BrisaVo.SDK.Configs;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    /// <summary>
    /// Builds a single curve from the masked sensor average, shared by every cell.
    /// </summary>
    internal class AverageCreepCurveBuilder:ICreepCurveSourceBuilder
    {
        private readonly CreepFrameCreator _creepFrameCreator ;

        private readonly CreepFrameFinder _creepFrameFinder;

        public AverageCreepCurveBuilder()
        {
            _creepFrameCreator = new CreepFrameCreator();

            _creepFrameFinder = new CreepFrameFinder();
        }

        public ICreepCurveSource Build(IList<CalibrationFrame> calibrationFrames, CreepConfig config)
        {
            var creepFrames = _creepFrameCreator.Create(calibrationFrames, config);
            // The frame nearest the ideal time is the point of the curve where the factor is 1.
            var idealFrame = _creepFrameFinder.FindClosestByTime(creepFrames, config.IdealTimeInSeconds);

            var idealAverage = idealFrame.CalcAverage(config.ActiveMask);
            // Each point is (time, average ÷ ideal average); e.g. average 110, ideal 100 gives
            // (t, 1.1).
            var xAndYaxis = creepFrames.Select(frame => new KeyValuePair<double, double>(frame.Time, frame.CalcAverage(config.ActiveMask) / idealAverage)).ToList();

            var creepCurve = new SenselCreepCurve(xAndYaxis);
            var source = new SingleCreepCurveSource(creepCurve);
            return source;
        }


    }

}
