using System.ComponentModel;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Chart display options.
    /// </summary>
    public enum ChartTypes
    {
        /// <summary>
        /// Description texts are display labels, kept apart from the member names.
        /// </summary>
        [Description("Average Pressure")]
        AveragePressure,

        [Description("Center of Pressure Position")]
        CogPosition,

        [Description("Total Force")]
        Weight,

        /// <summary>
        /// Pressure in PSI.
        /// </summary>
        [Description("Average Pressure - PSI")]
        AvgPressureToPsi,

        /// <summary>
        /// Members have no explicit values, so inserting one earlier renumbers the later ones.
        /// </summary>
        [Description("Dispersion Index")]
        DispersionIndex,

        /// <summary>
        /// The chart types of the newer chart performer follow; stored values are ints, so their
        /// numbers are assumed from this order.
        /// </summary>
        [Description("Average Footprint Pressure")]
        AverageFp,

        [Description("Total Footprint Pressure")]
        TotalFp,

        [Description("Center of Gravity")]
        Cog,

        [Description("Heatmap")]
        Heatmap,

        [Description("Footprint")]
        Footprint,

        [Description("Steady Frames")]
        SteadyFrames,

        [Description("Circular")]
        Circular
    }
}
