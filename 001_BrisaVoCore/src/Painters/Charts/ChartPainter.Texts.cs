/*
 * Name and fixed display texts of the chart painter: axis titles, units, the Edit, QA Profile,
 * zoom and default period menu items, and the shortcut labels shown beside them.
 */
namespace BrisaVo.Core.Painters.Charts
{
    /// <summary>
    /// The older chart painter's name and display texts.
    /// </summary>
    internal partial class ChartPainter : IPainter
    {
        private static readonly string ChartPainterName = Painter.CHARTS;

        private const string PainterText = "Chart";

        private const string PercentSymbol = "%";

        private const string ZoneKg1 = "kg";

        private const string ZoneKg2 = "kg (measurement units)";

        private const string TimeAxisTitle = "Time, s";

        private const string TimeAxisTitleCalibration = "Pressure, PSI";

        /// <summary>
        /// {0} is the chart type that has no drawing.
        /// </summary>
        private const string UnknownChartTypeFormat = "Unknown chart type: {0}";

        /// <summary>
        /// SendKeys notation of Ctrl+C, the chart's copy shortcut.
        /// </summary>
        private const string CopyClipboardKeyName = "^c";

        private const string EditMenuItemText = "Edit";

        private const string QaProfileMenuItemText = "QA Profile";

        private const string ZoomInMenuItemText = "Zoom In";

        /// <summary>
        /// The shortcut labels are plain display text; only CopyClipboardKeyName is in SendKeys
        /// notation.
        /// </summary>
        private const string ZoomInShortcutText = "Ctrl + Plus";

        private const string ZoomOutMenuItemText = "Zoom Out";

        private const string ZoomOutShortcutText = "Ctrl + Minus";

        private const string SetDefaultPeriodMenuItemText = "Default Period";

        private const string DefaultPeriodShortcutText = "Ctrl + 0";
    }
}
