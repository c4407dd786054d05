/*
 * Internal contract that applies creep compensation to a single data frame.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Creep
{
    internal interface ICreepCompensator
    {
        void Compensate(IDataFrame frame);
    }
}
