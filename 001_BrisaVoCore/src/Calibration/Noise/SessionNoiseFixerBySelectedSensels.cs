/*
 * Builds a noise correction from the frame the user is viewing and the mask drawn on it. Fix reads
 * the drawn mask and takes the session's current raw frame. It converts that frame with the
 * raw-to-us processor and appends it to the session's calibration component as a session noise
 * mark. It then hands the component and the mask to the fixer returned by TakeMax. The mask is
 * cleaned only after that fixer returns, and the fixer's result is what Fix returns.
 */
using BrisaVo.Core.Calibration.Zero;
using BrisaVo.Core.Localization;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{

    /// <summary>
    /// Устраняет НОИС по снятой пользователем маске выделенных сенсэлов
    /// </summary>
    class SessionNoiseFixerBySelectedSensels : ISessionNoiseFixer
    {

        private readonly EldedexFrameProcessorFactory _eldedexFrameProcessorFactory;
        private readonly INoiseFixerFactory _noiseFixerFactory;

        public SessionNoiseFixerBySelectedSensels(
            EldedexFrameProcessorFactory eldedexFrameProcessorFactory,
            INoiseFixerFactory noiseFixerFactory
        )
        {
            _eldedexFrameProcessorFactory = eldedexFrameProcessorFactory;
            _noiseFixerFactory = noiseFixerFactory;
        }

        //фиксируем фон

        public ICalibrationComponent Fix(
            ISession session,
            string calibrationLocation,
            IStructuredLogger log
        )
        {
            // The mask is looked up under DrawnMask.FIX_ZERO_MASK; with none drawn a user-facing
            // EldedexException is thrown before the calibration is touched.
            var mask = session.Masks.Get(DrawnMask.FIX_ZERO_MASK);
            if (mask == null)
                throw new EldedexException(
                    new UserMessage(ErrorTexts.NO_CALIBRATION_MASK_X_DRAWN_ON_THE_PICTURE)
                );

            // The frame is fetched before the component is touched, so a session with no raw data
            // throws before any frame is added.
            var currentFrame = GetCurrentFrame(session);
            var calibration = session.GetCalibrationComponent();
            // The frame is added before the fixer runs, so it is among the frames the fixer
            // receives.
            calibration.Add(new CalibrationFrame(currentFrame, CalibrationFrameType.SESSION_NOISE_MARK));

            calibration = _noiseFixerFactory
                .TakeMax()
                .Fix(calibration, mask);
            mask.Clean();

            return calibration;
        }


        private IDataFrame GetCurrentFrame(ISession session)
        {
            // With no raw data loaded, a user-facing error is thrown instead of reading a frame.
            if (session.DataRaw == null)
                throw new EldedexException(new UserMessage(ErrorTexts.NO_FRAME_BROWSER_DATA_LOADED));

            var frame = session.DataRaw.GetFrame(session.CurrentFrameNo);
            var processedFrame = GetPreparedFrame(frame, session);
            return processedFrame;
        }

        private IDataFrame GetPreparedFrame(IDataFrame dataFrame, ISession session)
        {
            var processor = _eldedexFrameProcessorFactory.CreateRawToUs(session);
            // Process is given the clone, so the frame returned by GetFrame is not what the
            // processor works on.
            IDataFrame processedFrame = dataFrame.Clone();
            processor.Process(processedFrame);
            return processedFrame;
        }
    }

}
