/*
 * Compensator that leaves every frame unchanged, returned when creep compensation cannot be
 * applied.
 */
using BrisaVo.SDK.Creep;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration.Creep.Compensators
{
    internal class EmptyCreepCompensator : ICreepCompensator
    {
        public void Compensate(IDataFrame frame)
        {
        }
    }
}
