/*
 * Retunes the sensor calibration so that a session recorded under a known weight reads closer to
 * it. Correct checks the weight and the raw data, and finds steady ranges on the original session.
 * It copies only those raw frames into a new session built on a cloned device. It then rebuilds
 * that copy, measures 0.8 of its mean, and lifts the copy's Up frames until the loop stops.
 * Finally the copy's Up frames replace the Up frames in the original device's calibration.
 */
namespace BrisaVo.Core.Calibration.WeightCorrection
{
    using Sessions;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SDK.Api;
    using SDK.Calibration;
    using SDK.Exceptions;
    using Zero;

    internal class CalibrationWeightCorrector : ICalibrationWeightCorrector
    {
        private readonly ISteadyFramesFinder steadyFramesFinder;
        private readonly SessionFactory sessionFactory;
        private readonly SessionStoreRebuilder rebuilder;
        private readonly ICalibrationSignalLifter calibrationSignalLifter;
        private readonly ISensorCalibrationFactory calibrationFactory;

        public CalibrationWeightCorrector(ISteadyFramesFinder steadyFramesFinder, SessionFactory sessionFactory, SessionStoreRebuilder rebuilder, ICalibrationSignalLifter calibrationSignalLifter)
        {
            this.steadyFramesFinder = steadyFramesFinder;
            this.sessionFactory = sessionFactory;
            this.rebuilder = rebuilder;
            this.calibrationSignalLifter = calibrationSignalLifter;
            // The factory comes from the service locator rather than the constructor, and it
            // builds every calibration this class assigns.
            this.calibrationFactory = SdkServiceLocator.SensorCalibrationFactory();
        }
        public void Correct(ISession session, double weight, IStructuredLogger logger)
        {
            this.CheckSession(session, weight);

            // Ranges are found on the original session; the cut copy holds only their frames, one
            // range after another.
            IList<Range> ranges = this.HalfwayRanges(session, logger);
            ISession halfwaySession = this.CutSession(session, ranges);

            this.Rebuild(halfwaySession);

            logger.Log("Применение поправки...");
            logger.SubLog($@"{weight} кг");
            this.LogRanesInSession(halfwaySession, ranges, logger, "Отсечки:");

            const int MaxHalfWayCount = 100;

            // Lifting goes on only while the residue lies in [10, weight - 5]; anything else ends
            // the loop, as do 100 passes. Example: weight 300 and a frame mean of 250 give a
            // residue of 200, which is inside that band, so the signal is lifted once and measured
            // again.
            for (int i = 0; i < MaxHalfWayCount; i++)
            {
                double residue = this.Residue(halfwaySession);
                logger.SubLog($@"{residue} / {this.calibrationSignalLifter.GetStep()} / {i}");

                if (residue < 10)
                {
                    break;
                }
                if (residue > weight || weight - residue < 5)
                {
                    break;
                }

                this.AddHalfwayFrame(halfwaySession, logger);
            }

            this.LogRanesInSession(halfwaySession, ranges, logger, "Отсечки после перестройки:");
            // The original session gets the copy's calibration even when the loop stopped on its
            // first pass.
            this.ApplySessionCalibration(session, halfwaySession, logger);
        }

        /// <summary>
        /// Logs each range's mean as seen in the cut session, where range k starts at the sum of
        /// the earlier ranges' counts. It then logs the overall mean and the largest deviation from
        /// it as a percentage; means 90, 100 and 110 give 100 and 10 %.
        /// </summary>
        private void LogRanesInSession(
            ISession session,
            IList<Range> ranges,
            IStructuredLogger logger,
            string header)
        {
            const double Factor = 100;
            string format = @"{0}: {1}";

            logger.SubLog(header);
            int from = 0;

            List<double> avers = new List<double>();
            double average;
            var pack = session.FormulaPack;
            foreach (var item in ranges)
            {
                average = pack.Get(new Range(from, from + item.Count - 1)).Average(x => x.Value);
                avers.Add(average);

                from += item.Count;

                logger.SubSubLog(string.Format(format, item.ToString().PadRight(10), average));
            }

            double av = avers.Average();
            double max = avers.Max(x => Math.Abs(x - av));
            double proc = max / av * Factor;

            logger.SubSubLog($@"{av} кал, {proc} %");
        }

        /// <summary>
        /// Keeps every original frame whose type differs from the copy's, then appends the copy's
        /// Up frames with Psi &gt;= 0. Original Up frames with negative Psi are removed and not put
        /// back. First throws if the copy has no such frame.
        /// </summary>
        private void ApplySessionCalibration(
            ISession originalSession,
            ISession session,
            IStructuredLogger logger)
        {
            IList<ICalibrationFrame> oldCal = this.GetCalFrames(session);

            var type = oldCal.First().Type;
            List<ICalibrationFrame> oldCleanedFrames = originalSession.Device.Settings.Cal.GetCalFrames().ToList();
            oldCleanedFrames.RemoveAll(x => x.Type == type);
            oldCleanedFrames.AddRange(oldCal);
            originalSession.Device.Settings.Cal = this.calibrationFactory.Create(oldCleanedFrames);

            logger.SubLog($@"Калибровка изменена.");
        }

        private void AddHalfwayFrame(ISession session, IStructuredLogger logger)
        {
            IList<ICalibrationFrame> originalCalFrames = this.GetCalFrames(session).Where(x => x.Psi != 0).ToList();

            var list = this.calibrationSignalLifter.LiftSignal(originalCalFrames);
            string psis = string.Join(@", ", list.Select(x => x.Psi.ToString()));
            logger.SubLog(@"Подъём сигнала: " + psis);
            // The zero frame is put back at index 0 because the lifted list is built from frames
            // with Psi > 0, sorted by Psi.
            list.Insert(0, this.GetOriginalZeroFrame(session));

            session.Device.Settings.Cal = this.calibrationFactory.Create(list);
        }

        /// <summary>
        /// Returns the first Up frame with Psi 0, or null when the calibration has none.
        /// </summary>
        private ICalibrationFrame GetOriginalZeroFrame(ISession session)
        {
            var noise = session.Device.Settings.Cal.GetCalFrames().Where(x => x.Type == CalibrationFrameType.Up);

            var zero = noise.FirstOrDefault(x => x.Psi == 0);
            return zero;
        }

        /// <summary>
        /// Up frames with non-negative Psi, in ascending Psi order, so a zero frame, if present,
        /// comes first.
        /// </summary>
        private IList<ICalibrationFrame> GetCalFrames(ISession session)
        {
            var rawSignal = session.Device.Settings.Cal.GetCalFrames();
            var signal = rawSignal.Where(x => x.Type == CalibrationFrameType.Up);

            var list = signal.Where(x => x.Psi >= 0).OrderBy(x => x.Psi).ToList();
            return list;
        }

        private void Rebuild(ISession session)
        {
            this.rebuilder.Rebuild(session.Device, session);
            var pack = session.FormulaPack;
            pack.ReCalc(); // для автозаполнения при коротких сессиях
        }

        /// <summary>
        /// Rebuilds first so that a calibration set by AddHalfwayFrame takes effect, then scales
        /// the mean over all frames by 0.8; a mean of 250 gives 200.
        /// </summary>
        private double Residue(ISession session)
        {
            this.Rebuild(session);
            var pack = session.FormulaPack;
            var avg = pack.Get(new Range(0, pack.GetMaxFrameNo())).Average(x => x.Value);
            const double Overspend = 0.8;
            var result = avg * Overspend;

            return result;
        }

        private ISession CutSession(ISession session, IList<Range> ranges)
        {
            var newSession = this.sessionFactory.Create(
                session.Device.Clone(),
                session.Data.DeviceInfo,
                session.Name,
                session.Masks);

            foreach (var item in ranges)
            {
                var raw = session.DataRaw.GetFrames(item);
                // The new store processes the frames it takes in place, so it gets copies and the
                // original's raw frames stay raw.
                newSession.AcceptFrames(raw.Select(frame => frame.Clone()));
            }

            return newSession;
        }

        /// <summary>
        /// Both bounds are inclusive, so 50 and 600 pass. The weight is checked first, so a bad
        /// weight is reported even when the session is also bad.
        /// </summary>
        private void CheckSession(ISession session, double weight)
        {
            const double MinWeight = 50;
            const double MaxWeight = 600;
            bool isBadWeight = weight < MinWeight || weight > MaxWeight;
            if (isBadWeight)
            {
                throw new EldedexException(ErrorCode.WrongWeight);
            }

            // Raw data counts as unavailable when the session or DataRaw is null, or when DataRaw
            // is the same object as Data.
            bool isRaw = session?.DataRaw == null || session.DataRaw == session.Data;
            if (isRaw)
            {
                throw new EldedexException(ErrorCode.WrongInput, @"В сессии сырые данные недоступны.");
            }
        }

        /// <summary>
        /// Calc runs before Find, and an empty range list aborts with SteadyFrameNotFound.
        /// </summary>
        private IList<Range> HalfwayRanges(ISession session, IStructuredLogger logger)
        {
            session.FormulaPack.Calc();

            IList<Range> ranges = this.steadyFramesFinder.Find(session.FormulaPack, logger);
            if (!ranges.Any())
            {
                throw new EldedexException(ErrorCode.SteadyFrameNotFound);
            }

            return ranges;
        }
    }
}
