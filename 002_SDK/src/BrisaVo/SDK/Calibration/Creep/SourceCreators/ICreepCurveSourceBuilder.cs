/*
 * Internal contract that builds an ICreepCurveSource from a list of calibration frames and a
 * CreepConfig.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Creep.Sources;
using BrisaVo.SDK.Configs;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    internal interface ICreepCurveSourceBuilder
    {
        ICreepCurveSource Build(IList<CalibrationFrame> frames, CreepConfig config);
    }
}
