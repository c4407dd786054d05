/*
 * Holds the creep settings as plain mutable properties; CreepConfigLoader fills three of them and
 * saves only Calibration.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Configs
{
    public class CreepConfig
    {
        public string CreepFrameRange { get; set; }
        public string Calibration { get; set; }
        public bool ZeroFrame { get; set; }
        public double IdealTimeInSeconds { get; set; }
        public FrameMask ActiveMask { get; set; }
    }
}
