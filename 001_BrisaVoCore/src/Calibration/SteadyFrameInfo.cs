/*
 * Holds a frame number, its time stamp and a steady weight as plain public fields, with no logic
 * of its own.
 */
namespace BrisaVo.Core.Calibration
{

    internal class SteadyFrameInfo
    {

        public int FrameNumber;
        public double TimeStamp;
        public double SteadyWeight;

    }

}
