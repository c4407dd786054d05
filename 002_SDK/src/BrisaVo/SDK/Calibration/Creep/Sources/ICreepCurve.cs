/*
 * Internal contract that maps a time in seconds to a creep factor.
 */
namespace BrisaVo.SDK.Calibration.Creep.Sources
{
    internal interface ICreepCurve
    {
        double GetFactor(double seconds);
    }
}
