/*
 * Corrects a frame line by line. Pixels are grouped into lines by labelling a synthetic frame and
 * passing it through the transformation mask. Every pixel in a group is then corrected from its
 * own value and the sum of its group, using a calculator chosen by the frame's gain and delay.
 * Both the point groups and the calculators are cached. UpdateMeasures must run before the first
 * AdjustLine, since it supplies the factory the calculators come from.
 */
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.LineAdjustments;
using BrisaVo.SDK.Models;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BrisaVo.SDK.Calibration.LineAdjustments
{
    class LineAdjuster : ILineAdjuster
    {
        /// <summary>
        /// Calculators are cached per gain/delay and are cleared when UpdateMeasures replaces
        /// the factory.
        /// </summary>
        readonly Dictionary<GainDelay, LineErrorCalculator> calculatorByGainDelay = new Dictionary<GainDelay, LineErrorCalculator>();
        readonly MmodeRule mmodeRule;

        List<Point[]> measurePointGroups;
        TransformationMask mask;
        Size measureSize;
        Mmode measureMmode;
        LineErrorCalculatorFactory calculatorFactory;

        public LineAdjuster()
        {
            mmodeRule = new MmodeRule();
        }

        public void AdjustLine(IDataFrame dataFrame, TransformationMask mask, Mmode mmode)
        {
            var calculator = GetCalculator(dataFrame);
            // A null calculator from the factory leaves the frame unchanged; it is cached like any
            // other, so it stays null until the next UpdateMeasures.
            if (calculator == null)
                return;

            var groups = GetMeasurePointGroups(dataFrame.Size, mask, mmode);
            groups.ForEach(_ => AdjustLine(dataFrame, _, calculator));
        }

        List<Point[]> GetMeasurePointGroups(Size size, TransformationMask mask, Mmode mmode)
        {
            // Point groups are cached and rebuilt when the mask reference, size or mmode changes.
            if (this.mask != mask || measureSize != size || !Equals(measureMmode, mmode) || measurePointGroups == null)
            {
                var frame = CreateFrame(size, mmode);
                var measurePoints = (mask?.Apply(frame) ?? frame);
                var dictionary = new Dictionary<int, List<Point>>();
                // Points are grouped by the label value they carry after the mask, and the groups
                // are ordered by label.
                measurePoints.ForAll((v, p) =>
                {
                    var key = v;
                    if (!dictionary.ContainsKey(key))
                    {
                        dictionary.Add(key, new List<Point>());
                    }
                    dictionary[key].Add(p);
                });
                this.mask = mask;
                measureSize = size;
                measureMmode = mmode;
                measurePointGroups = dictionary
                    .OrderBy(_ => _.Key)
                    .Select(_ => _.Value.ToArray())
                    .ToList();
            }
            return measurePointGroups;
        }

        /// <summary>
        /// Labels entries in runs of the pre-transformation frame width, wrapping to 0 at the end
        /// of each run until the index passes width squared, and to width after that. With width 4,
        /// entries 0 to 19 carry 0,1,2,3 repeating, and from entry 20 on they carry 4,5,6,7.
        /// </summary>
        Frame CreateFrame(Size size, Mmode mmode)
        {
            var width = (ushort)mmodeRule.GetFrameSizeBeforeTransformation(mmode).Width;
            ushort val = 0;
            var plane = new ushort[size.Capacity()];
            for (int i = 0; i < plane.Length; i++)
            {
                plane[i] = val;
                if (++val % width == 0)
                    val = i >= width * width ? width : (ushort)0;
            }
            var frame = new Frame(size.Width, size.Height, plane, System.DateTime.Now, 1, 1);
            return frame;
        }

        void AdjustLine(IDataFrame dataFrame, Point[] points, LineErrorCalculator calculator)
        {
            var values = new double[points.Length];
            // All values and the sum are read before any write, so every correction in the group
            // is computed from uncorrected neighbours.
            double sum = 0;
            for (int i = 0; i < points.Length; ++i)
            {
                var value = dataFrame.Get(points[i]) / dataFrame.Scale;
                values[i] = value;
                sum += value;
            }

            for (int i = 0; i < points.Length; ++i)
            {
                var newValue = (calculator.Calculate(values[i], sum) * dataFrame.Scale).ToUShort();
                dataFrame.Set(points[i], newValue);
            }
        }

        LineErrorCalculator GetCalculator(IDataFrame dataFrame)
        {
            var gainDelay = new GainDelay { Gain = dataFrame.Gain, Delay = dataFrame.Delay };
            if (!calculatorByGainDelay.ContainsKey(gainDelay))
            {
                var calculator = calculatorFactory.Create(gainDelay);
                calculatorByGainDelay.Add(gainDelay, calculator);
            }
            var result = calculatorByGainDelay[gainDelay];
            return result;
        }

        public void UpdateMeasures(LineAdjustmentMeasureSet measureSet)
        {
            // Clearing drops the calculators built from the previous measure set.
            calculatorFactory = new LineErrorCalculatorFactory(measureSet);
            calculatorByGainDelay.Clear();
        }
    }
}
