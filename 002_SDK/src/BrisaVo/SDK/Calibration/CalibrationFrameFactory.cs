/*
 * Builds calibration frames in one of two ways: it merges a sequence of data frames with the
 * averaging constructor, or it wraps a single frame as a zero-type frame. Both start with psi 0.
 */
using BrisaVo.SDK.Models;
using System.Linq;

namespace BrisaVo.SDK.Calibration
{
    public class CalibrationFrameFactory
    {
        public ICalibrationFrame Create(System.Collections.Generic.IEnumerable<IDataFrame> frames, CalibrationFrameType type)
        {
            IDataFrame[] array = frames.ToArray();
            // First throws InvalidOperationException for an empty sequence. Gain/delay and scale
            // are taken from this first frame.
            IDataFrame first = array.First();
            ICalibrationFrame frm = new CalibrationFrame(array, type, 0, first.GainDelay)
            {
                Scale=first.Scale
            };
            return frm;
        }

        public ICalibrationFrame CreateZero(IDataFrame frame)
        {
            ICalibrationFrame frm = new CalibrationFrame(frame, CalibrationFrameType.Zero);
            return frm;
        }
    }
}
