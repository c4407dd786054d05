/*
 * Builds a calibration frame halfway between a zero frame and a higher bruto frame, point by
 * point. It starts from a clone of bruto, so any point it skips keeps bruto's value.
 */
namespace BrisaVo.Core.Calibration.Zero
{
    using SDK.Calibration;
    using SDK.Models;
    using System.Linq;
    using SDK.Api;
    using SDK.Devices;
    using SDK.Extensions;

    internal class ZeroHalfer
    {
        public ZeroHalfer()
        {
        }

        public ICalibrationFrame HalfZero(ICalibrationFrame zero, ICalibrationFrame bruto, FrameMask noiseMask)
        {
            var result = (ICalibrationFrame)bruto.Clone();

            var zeroFramePlates = zero.GetArray();
            var zerofixFramePlates = bruto.GetArray();
            var resultPlates = result.GetArray();
            bool[] maskPlates = noiseMask?.GetArray();

            for (int i = 0; i < resultPlates.Length; i++)
            {
                // With a null mask every point is processed; otherwise only points set in the mask
                // are processed.
                bool lowQuality = maskPlates != null && !maskPlates[i];
                if (lowQuality)
                {
                    continue;
                }

                // Points where bruto is not above zero stay unchanged; zero 100 and bruto 300 give
                // 200.
                var allHalfway = zerofixFramePlates[i] - zeroFramePlates[i];
                bool needNoChange = allHalfway <= 0;
                if (needNoChange)
                {
                    continue;
                }

                var halfway = (zeroFramePlates[i] + (allHalfway / 2d)).ToUShort();
                resultPlates[i] = System.Math.Max(zeroFramePlates[i], halfway);
            }

            return result;
        }
    }
}
