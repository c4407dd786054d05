/*
 * Rejects a session whose formula pack yields fewer than three steady ranges. The finder runs on
 * the pack as it stands, because this class calls neither Calc nor ReCalc. With no ranges it
 * throws SteadyFrameNotFound, and with one or two it logs the message and throws WrongInput.
 */
namespace BrisaVo.Core.Calibration.WeightCorrection
{
    using Sessions;
    using Models;
    using System.Collections.Generic;
    using System.Linq;
    using SDK.Exceptions;

    internal class SessionQualityValidator : ISessionQualityValidator
    {
        private readonly ISteadyFramesFinder steadyFramesFinder;

        public SessionQualityValidator(ISteadyFramesFinder steadyFramesFinder)
        {
            this.steadyFramesFinder = steadyFramesFinder;
        }

        public void Validate(ISession session, IStructuredLogger logger)
        {
            logger.Log("Проверка сессии...");
            IList<Range> ranges = this.SteadyRanges(session, logger);
            // The range count is the only thing tested, so three or more ranges pass.
            const int MinStableCount = 3;
            bool isAllRightPoints = ranges.Count >= MinStableCount;
            if (!isAllRightPoints)
            {
                string error = $@"Количество установившихся весов {ranges.Count} меньше необходимого: {MinStableCount}";
                logger.SubLog(error);
                throw new EldedexException(ErrorCode.WrongInput, error);
            }
        }

        private IList<Range> SteadyRanges(ISession session, IStructuredLogger logger)
        {
            IList<Range> ranges = this.steadyFramesFinder.Find(session.FormulaPack, logger);
            if (!ranges.Any())
            {
                throw new EldedexException(ErrorCode.SteadyFrameNotFound);
            }

            return ranges;
        }
    }
}
