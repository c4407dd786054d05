using System.Collections.Generic;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// The line-adjustment measures in µS, by gain and delay.
    /// </summary>
    class LineAdjustmentMeasureSet
    {
        public Dictionary<GainDelay, List<LineAdjustmentMeasure>> GainDelays { get; set; } = new Dictionary<GainDelay, List<LineAdjustmentMeasure>>();
    }
}
