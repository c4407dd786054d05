/*
 * Lowers calibration signal by a scale-dependent offset: each frame is cloned, pixels below Scale
 * × 5 are zeroed and the rest lose that offset. GetStep reports the 5 used as the multiplier.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Calibration.WeightCorrection
{
    internal class CalibrationSignalLifterByPointReduction : ICalibrationSignalLifter
    {
        public CalibrationSignalLifterByPointReduction()
        {
        }

        public IList<ICalibrationFrame> LiftSignal(IList<ICalibrationFrame> calibForDepFile)
        {
            var liftedComponent = calibForDepFile.Select(frame => frame.Clone<ICalibrationFrame>()).Select(ReducePoint).ToList();
            return liftedComponent;
        }

        private ICalibrationFrame ReducePoint(ICalibrationFrame frame)
        {
            // e.g. Scale 2.0 gives a start point of 10, so pixels 7 and 25 become 0 and 15.
            var startPoint = (frame.Scale*5.0).ToUShort();

            var data = frame.GetArray();
            for (var i = 0; i < data.Length; i++)
            {
                // Zeroing values below the start point keeps the ushort subtraction from wrapping
                // around to a large value.
                if (data[i] < startPoint)
                {
                    data[i] = 0; 
                    continue;
                }

                data[i] = (ushort) (data[i] - startPoint);
            }

            return frame;
        }

        public double GetStep()
        {
            return 5;
        }
    }
}
