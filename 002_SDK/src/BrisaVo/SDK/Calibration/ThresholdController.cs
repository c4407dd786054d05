using BrisaVo.SDK.Models;
using System;

namespace BrisaVo.SDK.Calibration 
{
    /// <summary>
    /// Модификация кадра образца для задания пороговых значений
    /// </summary>
    class ThresholdController
    {
        public ThresholdController() {

        }

        /// <summary>
        /// Apply threshold to frame.
        /// </summary>
        /// <param name="frame">DataFrame object to be modified</param>
        /// <param name="lower">Lower value in sampling units [us]</param>
        /// <param name="upper">Upper value in sampling units [us]</param>
        public void Apply(IDataFrame frame, double lower, double upper) {

            // Thresholds are in microseconds and are multiplied by the frame scale to get stored
            // values. The upper one is capped at 65535 before the cast to ushort.
            var lowerThreshold = (ushort)(lower * frame.Scale);
            var upperThreshold = (ushort)((upper * frame.Scale <= 65535) ? upper * frame.Scale : 65535);
            frame.SetAll((ushort value, System.Drawing.Point position) => 
            {
                // Values outside the inclusive range are replaced with SensorMinValue.
                return (value >= lowerThreshold && value <= upperThreshold) ? value : SdkConst.SensorMinValue;
            });
        }

        /// <summary>
        /// Apply threshold to frame.
        /// </summary>
        /// <param name="frame">DataFrame object to be modified</param>
        /// <param name="range">Range of value in sampling units [us]</param>
        public void Apply(IDataFrame frame, ThresholdRange range) 
        {
            this.Apply(frame, range.Lower, range.Upper);
        }
    }
}
