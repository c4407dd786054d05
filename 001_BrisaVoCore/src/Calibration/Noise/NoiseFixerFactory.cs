/*
 * Maps each noise-fixing strategy to its implementation. The interpolated fixer is constructed
 * directly with the mutual weight equalizer flag, while the other single-frame and session fixers
 * are resolved from the DI container on each call.
 */
using BrisaVo.Core.Configs;

namespace BrisaVo.Core.Calibration.Noise
{
    /**
     * Factory to get specific implementation of single frame and session calibration "fixers".
     */
    internal class NoiseFixerFactory : INoiseFixerFactory
    {
        public NoiseFixerFactory()
        {
        }

        /// <summary>
        /// Both branches build the same type; only the flag passed to InterpolatedZeroNoiseFixer
        /// differs.
        /// </summary>
        public INoiseFixer Interpolated(bool useMutualWeightEqualizer)
        {
            if (useMutualWeightEqualizer)
            {
                return new InterpolatedZeroNoiseFixer(true);
            }
            else
            {
                return new InterpolatedZeroNoiseFixer(false);
            }
        }

        public INoiseFixer ZeroFrameReplacer()
        {
            var fixer = Di.Get<ReplaceZeroNoiseFixer>();
            return fixer;
        }

        public INoiseFixer TakeMax()
        {
            var fixer = Di.Get<TakeMaxNoiseFixer>();
            return fixer;
        }

        public ISessionNoiseFixer SelectedSensels()
        {
            var fixer = Di.Get<SessionNoiseFixerBySelectedSensels>();
            return fixer;
        }

        public ISessionNoiseFixer AutoFeetDetection()
        {
            var fixer = Di.Get<SessionAutoFeetDetectionNoiseFixer>();
            return fixer;
        }
    }
}
