/*
 * Produces a noise frame in microseconds for one steady range of a session, drawn from sensels
 * outside every foot footprint in that range. Find gets the range's mutual footprint, then merges
 * the session frames by maximum outside it. It builds a mask from that merged frame and takes the
 * per-sensel maximum of the converted raw frames within the mask. The footprint and the resulting
 * noise mask are logged for each range through the given ZeroFixLogger.
 */
using System.Linq;
using BrisaVo.Core.Calibration.Zero;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Tools;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{
    internal class NoiseFrameFinder
    {
        private readonly MutualFootPrintFinder footPrintFinder;

        private readonly FrameMath frameMath;

        private readonly EldedexFrameProcessorFactory eldedexFrameProcessorFactory;

        public NoiseFrameFinder(MutualFootPrintFinder footPrintFinder, FrameMath frameMath, EldedexFrameProcessorFactory eldedexFrameProcessorFactory)
        {
            this.footPrintFinder = footPrintFinder;
            this.frameMath = frameMath;
            this.eldedexFrameProcessorFactory = eldedexFrameProcessorFactory;
        }

        public IDataFrame Find(ISession session, Range range, ZeroFixLogger zeroFixLogger)
        {
            var frameProcessor = eldedexFrameProcessorFactory.CreateRawToUs(session);
            // Raw frames are converted to microseconds first, so the result uses the same units as
            // the calibration data. The processor converts in place, so copies are converted and
            // the session's raw frames are left unchanged.
            IDataFrame[] rawFrames = session.DataRaw.GetFrames(range).Select(f =>
            {
                IDataFrame frame = f.Clone();
                frameProcessor.Process(frame);
                return frame;
            }).ToArray();
            
            FrameMask footPrintMask = footPrintFinder.FindMutualPrint(session, range);
            
            // Inverting the footprint limits the first max merge to sensels outside every
            // footprint found in the range.
            FrameMask newMask = footPrintMask.Invert();
            IDataFrame newFootNoiseFrame = frameMath.MergeFramesByMaxValue(session.GetFrames(range), newMask);
            var newFootNoiseMask = new FrameMask(newFootNoiseFrame);
            
            // The second merge uses the mask built from the first, so only those sensels are taken
            // from the microsecond copies.
            IDataFrame newFootNoiseFrameRaw = frameMath.MergeFramesByMaxValue(rawFrames, newFootNoiseMask);
            
            zeroFixLogger.LogRange(session, range, footPrintMask, newFootNoiseMask);
            return newFootNoiseFrameRaw;
        }
    }
}
