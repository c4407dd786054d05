/*
 * Scales every pixel of every calibration frame by a factor and wraps the results in a new
 * calibration component. LiftSignal clones each frame before LiftFrame writes the scaled values
 * back through GetArray and returns that same frame.
 */
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Calibration.WeightCorrection
{
    public class CalibrationSignalLifterByMicroSimens
    {
        public CalibrationSignalLifterByMicroSimens()
        {
        }

        public ICalibrationComponent LiftSignal(ICalibrationComponent calibration, double factor)
        {
            var liftedComponent = calibration.GetFrames().Select(frame => frame.Clone<ICalibrationFrame>()).Select(frame => LiftFrame(frame, factor)).ToList();
            // The factory receives the frames in their original order.
            return CalibrationComponentFactory.Create(liftedComponent);
        }

        private ICalibrationFrame LiftFrame(ICalibrationFrame frame, double factor)
        {
            var data = frame.GetArray();

            for (var i = 0; i < data.Length; i++)
            {
                data[i] = (data[i]*factor).ToUShort();
            }

            return frame;
        }
    }
}
