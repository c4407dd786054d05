/*
 * Holds a titled table for line adjustment debug output: a title, column headers and rows of
 * numbers, all null until set. When LineAdjustmentDebugInfoProvider fills it, the first header
 * labels the right-pressure column and the rest are nominal loads, so there is one more header
 * than there are loads. Error cases carry only a title.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace BrisaVo.SDK.DebugInfoProviders
{
    /// <summary>
    /// Represents debug info as a titled table
    /// </summary>
    internal class LineAdjustmentDebugInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string title;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<string> tableHeaders;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<List<double>> dataRows;

        public LineAdjustmentDebugInfo()
        {
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public List<string> TableHeaders
        {
            get
            {
                return tableHeaders;
            }
            set
            {
                tableHeaders = value;
            }
        }

        public List<List<double>> DataRows
        {
            get
            {
                return dataRows;
            }
            set
            {
                dataRows = value;
            }
        }
    }
}
