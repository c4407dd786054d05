/*
 * Internal contract that returns the ICreepCurve selected by the integers p25 and p50.
 */
using System;

namespace BrisaVo.SDK.Calibration.Creep.Sources
{
    internal interface ICreepCurveSource
    {
        ICreepCurve GetCurve(Int32 p25, Int32 p50);
    }
}
