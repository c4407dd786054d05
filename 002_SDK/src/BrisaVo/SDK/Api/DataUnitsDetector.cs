/*
 * Implements the units detector interface with no members, so it adds no behavior.
 */
namespace BrisaVo.SDK.Api
{
    internal class DataUnitsDetector : IDataUnitsDetector
    {
    }
}
