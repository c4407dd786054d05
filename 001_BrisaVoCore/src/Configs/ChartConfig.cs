namespace BrisaVo.Core.Configs
{
    using Visualization;

    /// <summary>
    /// Chart configuration kept while the application runs: the chart type last picked.
    /// </summary>
    internal class ChartConfig
    {
        public ChartConfig()
        {
            ChartType = ChartTypes.AverageFp;
        }

        public ChartTypes ChartType { get; set; }
    }
}
