/*
 * Accumulates the count, sum, minimum and maximum of a sensel's nonzero readings, taken from
 * frames or fed one value at a time, and reports 0 for any figure that has no data yet.
 */
using System.Drawing;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Visualization
{

    public class SenselStat
    {
        private int count;
        private double min;
        private double max;
        public double Total;

        public SenselStat()
        {
            this.max = double.MinValue;
            this.min = double.MaxValue;
        }

        public double Max
        {
            // Negative maxima, including the starting MinValue, also read as 0.
            get => this.max < 0 ? 0 : this.max;
            set => this.max = value;
        }

        public double Min
        {
            get => this.min.IsEqualTo(double.MaxValue) ? 0 : this.min;
            set => this.min = value;
        }

        public double Average => this.count == 0 ? 0 : this.Total / this.count;

        /// <summary>
        /// Sum and count behind Average, for callers that gather the values themselves.
        /// </summary>
        public double AvgSum
        {
            get => this.Total;
            set => this.Total = value;
        }

        /// <summary>
        /// Average divides AvgSum by this count, so setting it to 0 makes Average 0 whatever the
        /// sum.
        /// </summary>
        public int AvgItemsCount
        {
            get => this.count;
            set => this.count = value;
        }

        /// <summary>
        /// Adds the sensel's value from every frame.
        /// </summary>
        public void Update(IDataFrame[] frames, Point point)
        {
            foreach (var frame in frames)
            {
                this.Calc(frame.Get(point));
            }
        }

        public void Calc(double value)
        {
            // Zero readings are ignored entirely: Calc(0), Calc(2), Calc(4) give count 2, Total 6,
            // Average 3, Min 2, Max 4.
            if (value.IsZero())
            {
                return;
            }

            this.count++;
            this.Total += value;
            this.CalcMinMax(value);
        }

        public void CalcMinMax(double value)
        {
            if (value > this.max)
            {
                this.max = value;
            }

            // Only positive values can lower min, while max takes any value; CalcMinMax on its own
            // leaves count and Total unchanged.
            if (value < this.min && value > 0)
            {
                this.min = value;
            }
        }
    }
}
