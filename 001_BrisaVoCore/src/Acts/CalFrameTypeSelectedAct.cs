/*
 * Carries a chosen calibration frame type as an IAct, and Code always returns the
 * CAL_FRAME_TYPE_SELECTED constant, so handlers can switch on the code before reading FrameType.
 */
using Microsoft.DirectX.Direct3D;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.State;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Action raised when a calibration frame type is selected.
    /// </summary>
    internal struct CalFrameTypeSelectedAct : IAct
    {
        /// <summary>
        /// Calling this() zero-initialises the struct so the auto-property can be assigned.
        /// </summary>
        public CalFrameTypeSelectedAct(CalibrationFrameType e) : this()
        {
            FrameType = e;
        }

        public string Code
        {
            get { return Act.CAL_FRAME_TYPE_SELECTED; }
        }

        public CalibrationFrameType FrameType { get; set; }
    }
}
