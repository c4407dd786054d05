/*
 * Judges a sensor from a session recorded under a known weight, which appears only in the log.
 * Steady ranges are found after Calc, the formula pack is then recalculated, and each range's mean
 * is logged. The sensor passes when the spread between the largest and smallest mean, relative to
 * their average, is at most 0.3.
 */
namespace BrisaVo.Core.Calibration.WeightCorrection
{
    using Sessions;
    using Models;
    using System.Collections.Generic;
    using System.Linq;
    using SDK.Exceptions;

    internal class DeviceQualityAnalyzer : IDeviceQualityAnalyzer
    {
        private readonly ISteadyFramesFinder steadyFramesFinder;

        public DeviceQualityAnalyzer(ISteadyFramesFinder steadyFramesFinder)
        {
            this.steadyFramesFinder = steadyFramesFinder;
        }

        public bool Analyze(ISession session, double weight, IStructuredLogger logger)
        {
            logger.Log($@"Анализ качества датчика на весе {weight} кг...");

            var ranges = this.HalfwayRanges(session, logger);
            List<double> avers = this.Avers(session, ranges, logger);

            double average = avers.Average();
            double max = avers.Max();
            double min = avers.Min();

            logger.SubLog($@"Ср/Макс/Мин: {average} / {max} / {min}");

            // Means of 80, 100 and 120 give (120 - 80) / 100 = 0.4, which fails and logs the
            // value; means of 95, 100 and 105 give 0.1 and pass. Exactly 0.3 passes.
            const double Threshold = 0.3;
            double interval = (max - min) / average;
            bool isGood = !(interval > Threshold);
            if (!isGood)
            {
                logger.SubLog($@"{interval}, порог: {Threshold}");
            }

            return isGood;
        }

        private List<double> Avers(ISession session, IList<Range> ranges, IStructuredLogger logger)
        {
            var pack = session.FormulaPack;
            pack.ReCalc();

            List<double> avers = new List<double>();
            foreach (var range in ranges)
            {
                var average = pack.Get(range).Average(x => x.Value);
                avers.Add(average);
                logger.SubLog($@"{range}: {average}");
            }

            return avers;
        }

        private IList<Range> HalfwayRanges(ISession session, IStructuredLogger logger)
        {
            session.FormulaPack.Calc();

            IList<Range> ranges = this.steadyFramesFinder.Find(session.FormulaPack, logger);
            if (!ranges.Any())
            {
                // An empty range list ends the analysis before any averaging.
                throw new EldedexException(ErrorCode.SteadyFrameNotFound);
            }

            return ranges;
        }
    }
}
