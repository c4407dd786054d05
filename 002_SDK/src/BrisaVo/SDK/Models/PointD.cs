/*
 * Immutable point with double coordinates, used as the possibly fractional split point for
 * quadrant sums.
 */
namespace BrisaVo.SDK.Models
{
    public class PointD
    {
        public readonly double Y;
        public readonly double X;

        public PointD(double x, double y)
        {
            this.Y = y;
            this.X = x;
        }

        public override string ToString()
        {
            // Prints two decimals and uses the current culture, since no format provider is given.
            var s = string.Format("[{0:F2}, {1:F2}]", X, Y);
            return s;
        }

        public PointD Clone()
        {
            var point = new PointD(X, Y);
            return point;
        }
    }
}
