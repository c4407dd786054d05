/*
 * Rebuilds a session's zero calibration from automatically detected steady ranges. Fix computes
 * the formula pack and finds steady ranges from it. It then derives one noise frame per range with
 * NoiseFrameFinder and merges those frames by per-sensel maximum. The result is added as a zero to
 * the session's calibration component, and the TakeMax fixer runs with a mask built from that
 * frame.
 */
using BrisaVo.Core.Calibration.Zero;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Tools;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using System.Linq;

namespace BrisaVo.Core.Calibration.Noise
{
    internal class SessionAutoFeetDetectionNoiseFixer : ISessionNoiseFixer
    {
        private readonly ISteadyFramesFinder calibrationFramesFinder;

        private readonly FrameMath frameMath;

        private readonly NoiseFrameFinder noiseFrameFinder;

        private readonly ZeroFixLogger zeroFixLogger;

        private readonly INoiseFixerFactory calibrationFixerFactory;

        public SessionAutoFeetDetectionNoiseFixer(ISteadyFramesFinder calibrationFramesFinder, FrameMath frameMath, NoiseFrameFinder noiseFrameFinder, ZeroFixLogger zeroFixLogger, INoiseFixerFactory calibrationFixerFactory)
        {
            this.calibrationFramesFinder = calibrationFramesFinder;
            this.frameMath = frameMath;
            this.noiseFrameFinder = noiseFrameFinder;
            this.zeroFixLogger = zeroFixLogger;
            this.calibrationFixerFactory = calibrationFixerFactory;
        }

        public ICalibrationComponent Fix(ISession session, string directoryName, IStructuredLogger structuredLogger)
        {
            // The formula pack is calculated first because the steady-frame finder reads it.
            session.FormulaPack.Calc();
            var ranges = calibrationFramesFinder.Find(session.FormulaPack, structuredLogger);
            if (!ranges.Any())
            {
                // With no steady range no zero can be built, so the method throws ZeroNotFound
                // instead of returning a component.
                throw new EldedexException(ErrorCode.ZeroNotFound);
            }
            // The logger is started before the ranges are processed, because NoiseFrameFinder logs
            // each range into it.
            zeroFixLogger.Start(session, ranges, directoryName);

            var frames = ranges.Select(range => noiseFrameFinder.Find(session, range, zeroFixLogger)).ToList();

            IDataFrame newNoiseFrame = frameMath.MergeFramesByMaxValue(frames);

            FrameMask newNoiseMask = new FrameMask(newNoiseFrame);
            zeroFixLogger.LogFinal(newNoiseFrame, newNoiseMask);

            var calibrationComponent = session.GetCalibrationComponent();
            calibrationComponent.AddZero(newNoiseFrame);

            var calibrationFixer = calibrationFixerFactory.TakeMax();
            ICalibrationComponent component = calibrationFixer.Fix(calibrationComponent, newNoiseMask);
            return component;
        }
    }
}
