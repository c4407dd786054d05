/*
 * An empty internal class with only a parameterless constructor.
 */
namespace BrisaVo.SDK.Creep
{
    internal class CreepCalibrationFramesRange
    {
        public CreepCalibrationFramesRange() { }
    }
}
