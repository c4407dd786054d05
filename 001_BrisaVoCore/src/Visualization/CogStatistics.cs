/*
 * Collects the extreme X and Y of the points it is given and reports the midpoint of each range as
 * a shift, alongside two per-axis factors picked in the constructor from the unit string.
 */
using BrisaVo.SDK.Models;
namespace BrisaVo.Core.Visualization
{

    internal class CogStatistics
    {
        private double maxX;
        private double maxY;
        private double minX;
        private double minY;
        private double x_toMeasurementUnit_K;
        private double y_toMeasurementUnit_K;

        public CogStatistics(double senselWidth, double senselHeight, string measurementUnit)
        {
            string measurementUnit2 = measurementUnit;
            string text;
            // One unit keeps the sensel sizes as they are, the other scales both by 2.54; any
            // other string leaves both factors at their default of 0.
            if ((text = measurementUnit2) == f.fv(1192192233))
            {
                this.x_toMeasurementUnit_K = senselWidth;
                this.y_toMeasurementUnit_K = senselHeight;
            }
            else if (text == f.fv(1192192244))
            {
                this.x_toMeasurementUnit_K = senselWidth * 2.54;
                this.y_toMeasurementUnit_K = senselHeight * 2.54;
            }

            // Starting at the opposite extremes lets the first Add set both bounds; before any Add
            // the shifts come out as 0, since MinValue is the negation of MaxValue.
            this.maxX = this.maxY = double.MinValue;
            this.minX = this.minY = double.MaxValue;
        }

        public double X_toMeasurementUnits_K => this.x_toMeasurementUnit_K;

        public double Y_toMeasurementUnits_K => this.y_toMeasurementUnit_K;

        public void Add(double X, double Y)
        {
            this.maxX = System.Math.Max(this.maxX, X);
            this.minX = System.Math.Min(this.minX, X);
            this.maxY = System.Math.Max(this.maxY, Y);
            this.minY = System.Math.Min(this.minY, Y);
        }

        public void Add(PointD point) => this.Add(point.X, point.Y);

        /// <summary>
        /// Example: X values 2 and 10 give a shift of 6.
        /// </summary>
        public double GetShiftX() => (this.maxX + this.minX) / 2.0;

        public double GetShiftY() => (this.maxY + this.minY) / 2.0;
    }
}
