namespace BrisaVo.Core.Painters.Charts
{
    /// <summary>
    /// ChartRange drawer versatile functionality for different purposes
    /// </summary>
    public interface IChartDrawer
    {
        void Draw(ChartRange range);

        string GetYAxisTitle { get; }
        string GetXAxisTitle { get; }

        /// <summary>
        /// The new range is derived from the position arguments and the previous range.
        /// </summary>
        ChartRange Calc(CalcChartPositionArgs args, ChartRange old);
    }
}
