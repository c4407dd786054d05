/*
 * Holds constant display labels for the minimum, maximum and average pressure statistics.
 */
namespace BrisaVo.Core.Painters.Statistics
{
    public class StatisticIndex
    {
        public const string MIN_PRESSURE = "Min Pressure";

        public const string MAX_PRESSURE = "Max Pressure";

        public const string AVG_PRESSURE = "Avg Pressure";
    }
}
