using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Calibration.Noise;
using BrisaVo.Core.Extensions;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{

    /// <summary>
    /// Заменяет точки, не удовлетворяющие по крутизне и монотонности
    /// </summary>
    public class SlopeAnalyzer
    {

        private readonly SteepnessAnalyzer steepnessAnalyzer;
        private readonly MonotonocityAnalyzer monotonocityAnalyzer;
        private readonly PerimeterAnalyzer perimeterAnalyzer;

        private readonly List<CalibrationPair> pairs;
        private readonly CalibrationPair adjusterFrame;

        public SlopeAnalyzer(
            SteepnessAnalyzer steepnessAnalyzer,
            MonotonocityAnalyzer monotonocityAnalyzer,
            PerimeterAnalyzer perimeterAnalyzer
        )
        {
            this.steepnessAnalyzer = steepnessAnalyzer;
            this.monotonocityAnalyzer = monotonocityAnalyzer;
            this.perimeterAnalyzer = perimeterAnalyzer;
        }

        /// <summary>
        /// Analyzer for AdjustZero: the calibration frames and the frame recorded on the empty
        /// plate that the zero is adjusted to.
        /// </summary>
        public SlopeAnalyzer(IEnumerable<CalibrationPair> frames, CalibrationPair adjusterFrame)
            : this(new SteepnessAnalyzer(), new MonotonocityAnalyzer(), new PerimeterAnalyzer())
        {
            pairs = frames.ToList();
            this.adjusterFrame = adjusterFrame;
        }

        public SlopeAnalyzer(IEnumerable<ICalibrationFrame> calFrames, ICalibrationFrame calFrame)
            : this(calFrames.Select(f => new CalibrationPair { Raw = f }), new CalibrationPair { Raw = calFrame })
        {
        }

        /// <summary>
        /// Points found defective by the last AdjustZero.
        /// </summary>
        public IList<Point> DefectivePoints { get; private set; }

        /// <summary>
        /// Adjusts the zero of the calibration curve to the empty-plate frame (see ZeroAdjuster) on
        /// the points of the mask, or on every point when the mask is null, and finds the points
        /// that stay defective. The curve is worked on in copies; frames that are not part of the
        /// curve (masks, area) are returned as they were.
        /// </summary>
        public SlopeAnalyzerResult AdjustZero(FrameMask zeroFrame)
        {
            var curvePairs = pairs.Where(p => CalibrationComponentFrames.IsCurveFrame(p.Frame)).OrderBy(p => p.Psi).ToList();
            var curve = curvePairs.Select(p => (CalibrationFrame)p.Frame.Clone()).ToList();

            var adjustZeroResult = new ZeroAdjuster().Adjust(adjusterFrame, zeroFrame, curve);
            curve[0] = adjustZeroResult.NewFirstFrame;

            var adjustedFrames = curvePairs.Select((p, i) => Adjusted(p, curve[i])).ToList();
            adjustedFrames.AddRange(pairs.Where(p => !CalibrationComponentFrames.IsCurveFrame(p.Frame)));

            var curveFrames = curve.Cast<ICalibrationFrame>().ToList();
            DefectivePoints = FindDefectPoints(zeroFrame, null, curveFrames);

            var lastFrame = curveFrames[curveFrames.Count - 1];
            var activeSenselCount = 0;
            ProcessEveryPixel(x =>
                {
                    if ((zeroFrame == null || zeroFrame.Get(x)) && lastFrame.Get(x) > 0)
                        activeSenselCount++;
                },
                lastFrame.Size
            );

            var result = new SlopeAnalyzerResult
            {
                FixedCount = adjustZeroResult.FixedCount,
                FixedPercentage = adjustZeroResult.FixedPercentage,
                DefectiveCount = DefectivePoints.Count,
                ActiveSenselCount = activeSenselCount,
                AdjustedFrames = adjustedFrames,
                NewFirstFrame = adjustZeroResult.NewFirstFrame
            };
            return result;
        }

        /// <summary>
        /// A pair like the given one with the adjusted frame in the place of its frame.
        /// </summary>
        private CalibrationPair Adjusted(CalibrationPair pair, ICalibrationFrame frame)
        {
            var adjusted = new CalibrationPair { Description = pair.Description };
            if (pair.Processed != null)
                adjusted.Processed = frame;
            else
                adjusted.Raw = frame;
            return adjusted;
        }

        /// <summary>
        /// Возвращает новый набор калибровочных кадров без антидефектов
        /// </summary>
        /// <param name="allFrames">Исходный набор калибровочных кадров с антидефектами</param>
        /// <param name="defectPointsSaver">Позволяет опционально сохранить список точек, признанных нерегулярными.</param>
        /// <returns></returns>
        public IList<ICalibrationFrame> Fix(
            IList<ICalibrationFrame> allFrames,
            IDefectPointsSaver defectPointsSaver
        )
        {
            // Only Common and OutFilter frames are analysed, and clones of them are worked on and
            // then put back through Replace.
            var commonFrames = allFrames.FilterAndClone(new[] { CalibrationFrameType.Common, CalibrationFrameType.OutFilter });
            var frameMask = allFrames.GetActiveMask();
            var perimeter = allFrames.GetPerimeter();
            IList<Point> defectPoints = FindDefectPoints(frameMask, perimeter, commonFrames);

            // Saving is optional: a null saver skips it.
            defectPointsSaver?.Save(defectPoints, frameMask, commonFrames.First().Size);

            // Each defect point of the clones is replaced by the mean of its regular neighbours.
            var defectMask = new FrameMask(commonFrames.First().Size);
            foreach (var point in defectPoints)
                defectMask.Set(point, true);
            foreach (var frame in commonFrames)
                new BrisaVo.SDK.PointHealer().Heal(defectMask, frame);

            var result = allFrames.Replace(new[]
            {
                CalibrationFrameType.Common,
                CalibrationFrameType.OutFilter
            }, commonFrames);
            return result;
        }

        //находит среднее значение по кадрам
        private double[] CalcAveragesByFrames(IList<ICalibrationFrame> frames)
        {
            var result = new double[frames.Count];
            for (var i = 0; i < frames.Count; i++)
            {
                // Each entry is the mean of all points of one frame, one value per frame.
                result[i] = frames[i].ToArray().Average(x => x);
            }

            return result;
        }

        private void ProcessEveryPixel(System.Action<Point> apply, Size size)
        {
            var point = new Point();
            for (point.Y = 0; point.Y < size.Height; point.Y++)
                for (point.X = 0; point.X < size.Width; point.X++)
                {
                    apply(point);
                }
        }

        /// <summary>
        /// Cell-wise AND of two masks, which must be of the same size.
        /// </summary>
        private bool[,] IntersectIfNoMask(bool[,] sm, bool[,] ppm)
        {
            int rowCount = sm.GetLength(0);
            int colCount = sm.GetLength(1);
            var result = new bool[rowCount, colCount];

            for (int col = 0; col < colCount; col++)
                for (int row = 0; row < rowCount; row++)
                {
                    result[row, col] = sm[row, col] && ppm[row, col];
                }

            return result;
        }

        /// <summary>
        /// Ищет точки, не удовлетворяющие по крутизне и монотонности.
        /// </summary>
        /// <param name="activeMask">Активная маска</param>
        /// <param name="perimeter">Периметр</param>
        /// <param name="frames">Кадры, из которых ищутся точки</param>
        private IList<Point> FindDefectPoints(
            FrameMask activeMask,
            FrameMask perimeter,
            IList<ICalibrationFrame> frames
        )
        {
            var size = frames[0].Size;
            double[] colAverages = CalcAveragesByFrames(frames);

            // The array is indexed [X, Y], so dimension 0 is width. PerimeterAnalyzer's "rows" are
            // therefore X here.
            var result = new bool[size.Width, size.Height];
            ProcessEveryPixel(x => result[x.X, x.Y] = activeMask == null || activeMask.Get(x), size);

            // With no stored perimeter the matrix border is excluded; otherwise the points of the
            // stored perimeter are excluded.
            if (perimeter == null)
                result = IntersectIfNoMask(result, perimeterAnalyzer.ExcludePerimeterPoints(result));
            else
                ProcessEveryPixel(x => result[x.X, x.Y] &= !perimeter.Get(x), size);

            // A point of the mask, off the perimeter, is a defect candidate when it fails the
            // steepness or the monotonicity check (both analyzers mark the points that pass).
            var regular = IntersectIfNoMask(steepnessAnalyzer.GetPoints(frames, colAverages), monotonocityAnalyzer.GetPoints(frames));
            ProcessEveryPixel(x => result[x.X, x.Y] &= !regular[x.X, x.Y], size);

            // This runs last, so it can only clear points and never add them.
            DeleteNotIncludedToPerimeter(result, colAverages, frames);

            var defectPoints = new List<Point>();
            ProcessEveryPixel(x =>
                {
                    if (result[x.X, x.Y])
                        defectPoints.Add(x);
                },
                size
            );
            return defectPoints;
        }

        /// <summary>
        /// Исключает точки, не попадающие в периметр
        /// </summary>
        private void DeleteNotIncludedToPerimeter(
            bool[,] result,
            double[] colAverages,
            IList<ICalibrationFrame> frames
        )
        {
            var lastFrame = frames[frames.Count - 1];
            var lastAverage = colAverages[frames.Count - 1];

            ProcessEveryPixel(x =>
                {
                    // A point whose value in the last frame is below that frame's average is
                    // cleared and is not reported.
                    if (lastFrame.Get(x) < lastAverage)
                        result[x.X, x.Y] = false;
                },
                frames[0].Size
            );
        }

    }

}
