/*
 * Raises the Psi value of each cloned calibration frame by 0.2, leaving pixel data untouched, and
 * GetStep reports that same 0.2 increment.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Calibration.WeightCorrection
{
    internal class CalibrationSignalLifterThroughPsiNominal : ICalibrationSignalLifter
    {
        public CalibrationSignalLifterThroughPsiNominal()
        {
        }

        public IList<ICalibrationFrame> LiftSignal(IList<ICalibrationFrame> calibForDepFile)
        {
            var liftedComponent = calibForDepFile.Select(frame => frame.Clone<ICalibrationFrame>()).Select(LiftFrame).ToList();
            return liftedComponent;
        }

        private ICalibrationFrame LiftFrame(ICalibrationFrame frame)
        {
            frame.Psi += 0.2;
            return frame;
        }

        /// <summary>
        /// Matches the 0.2 added to Psi in LiftFrame, so a change to one needs the same change to
        /// the other.
        /// </summary>
        public double GetStep()
        {
            return 0.2;
        }
    }
}
