/*
 * Reshapes each point's calibration curve. Using the first frame's value, it finds the first frame
 * pair whose 2:1 blend of upper and lower value exceeds it, then redraws frames 1 to the pair's
 * lower frame on a Psi-scaled line towards the upper frame.
 */
namespace BrisaVo.Core.Calibration.Zero
{
    using System.Collections.Generic;
    using System.Linq;
    using SDK.Calibration;
    using SDK.Extensions;
    using Zero;

    internal class CalibrationCurveFixer
    {
        public void FixCurve(IList<ICalibrationFrame> cal)
        {
            var frameValues = cal.Select(x => x.GetArray()).ToArray();

            ushort[] d0 = frameValues.First();
            for (int i = 0; i < d0.Length; i++)
            {
                ushort value = d0[i];
                const double Persantage = 0.6666666666666666;

                for (int j = 0; j < frameValues.Length - 1; j++)
                {
                    // Values 100, 90 and 400, with Psi 10 and 20 on frames 1 and 2, fail at j = 0
                    // and hold at j = 1, so frame 1 becomes 100 + 300 / 20 * 10 = 250. If frame 1
                    // exceeds frame 0, the test holds at j = 0 and nothing changes.
                    bool isUnderCurve = value < (Persantage * (frameValues[j + 1][i]) + (1d / 3) * frameValues[j][i]);
                    if (isUnderCurve)
                    {
                        for (int k = 1; k <= j; k++)
                        {
                            double val = value + ((frameValues[j + 1][i] - value) / cal[j + 1].Psi * cal[k].Psi);
                            frameValues[k][i] = val.ToUShort();
                        }

                        break;
                    }
                }
            }
        }
    }
}
