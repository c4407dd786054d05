/*
 * Extrapolates a point's value to Psi 0 with a quadratic Lagrange fit through calibration frames 1
 * to 3, ignoring frame 0; the three Psi values must differ. Values 10, 20 and 30 at Psi 1, 2 and 3
 * give 0.
 */
namespace BrisaVo.Core.Calibration.Zero
{
    using System.Collections.Generic;
    using System.Drawing;
    using SDK.Calibration;

    internal class InterpolatedZeroValueCalculator
    {
        public double Calc(IList<ICalibrationFrame> cal, Point point)
        {
            var a = cal[1];
            var b = cal[2];
            var c = cal[3];

            double result = ((a.Get(point) * b.Psi * c.Psi) / ((a.Psi - b.Psi) * (a.Psi - c.Psi)))
                + ((c.Get(point) * a.Psi * b.Psi) / ((c.Psi - b.Psi) * (c.Psi - a.Psi)))
                + ((b.Get(point) * a.Psi * c.Psi) / ((b.Psi - a.Psi) * (b.Psi - c.Psi)));

            return result;
        }
    }
}
