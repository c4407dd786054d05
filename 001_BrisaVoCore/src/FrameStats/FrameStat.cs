using BrisaVo.SDK.Models;

namespace BrisaVo.Core.FrameStats
{
    /// <summary>
    /// A frame split into quadrants three ways: at its centre of gravity, at the centre of the box
    /// holding most of its pressure, and at the centre of the device.
    /// </summary>
    public class FrameStat
    {
        public FrameStat(FrameQuadrants centerOfGravityQuadrants, FrameQuadrants boxAlgorithmQuadrants,
                         FrameQuadrants centerOfDeviceQuadrants)
        {
            CenterOfGravityQuadrants = centerOfGravityQuadrants;
            BoxAlgorithmQuadrants = boxAlgorithmQuadrants;
            CenterOfDeviceQuadrants = centerOfDeviceQuadrants;
        }

        public FrameQuadrants CenterOfGravityQuadrants { get; }

        public FrameQuadrants BoxAlgorithmQuadrants { get; }

        public FrameQuadrants CenterOfDeviceQuadrants { get; }
    }
}
