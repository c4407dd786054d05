/*
 * Groups ohm line adjustment measures by gain/delay setting. The dictionary starts empty, and the
 * setter replaces the whole dictionary.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Models;
 

namespace BrisaVo.SDK.Calibration {
    public class LineAdjustmentMeasureSetInOhm {
        private Dictionary<GainDelay, List<LineAdjustmentMeasureInOhm>> _gainDelays = new Dictionary<GainDelay, List<LineAdjustmentMeasureInOhm>>();

        #region Public API
        public Dictionary<GainDelay, List<LineAdjustmentMeasureInOhm>> GainDelays { get => _gainDelays; set => _gainDelays = value; }
        #endregion Public API

    }
}
