/*
 * Carries line adjustment debug output as a title, a list of column headers and rows of numeric
 * values. Each of these stays null until it is assigned.
 */
using System.Collections.Generic;

namespace BrisaVo.SDK.Calibration.DebugInfoProviders
{
    public class LineAdjustmentDebugInfo
    {
        private string _title;
        private List<string> _tableHeaders;
        private List<List<double>> _dataRows;

        public string Title { get => _title; set => _title = value; }

        public List<string> TableHeaders { get => _tableHeaders; set => _tableHeaders = value; }

        public List<List<double>> DataRows { get => _dataRows; set => _dataRows = value; }
    }
}
