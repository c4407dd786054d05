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

        /// <summary>
        /// Negative values, and the empty state, read as 0.
        /// </summary>
        public double Max => this.max < 0 ? 0 : this.max;

        public double Min => this.min.IsEqualTo(double.MaxValue) ? 0 : this.min;

        public double Average => this.count == 0 ? 0 : this.Total / this.count;

        public void Calc(double value)
        {
            // Zero readings are skipped, so they change neither the count, the total nor the
            // average.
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

            // Min only ever takes positive values, even when CalcMinMax is called directly.
            if (value < this.min && value > 0)
            {
                this.min = value;
            }
        }
    }
}
