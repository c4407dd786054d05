using System.Drawing;

namespace BrisaVo.SDK.Calibration.Sensor
{
    /// <summary>
    /// Moves points between a calibration set and the calibrations placed in it.
    /// </summary>
    internal static class PointOffsets
    {
        /// <summary>
        /// The point relative to a calibration at the location.
        /// </summary>
        public static Point Bypass(Point point, Point location)
        {
            return new Point(point.X - location.X, point.Y - location.Y);
        }

        /// <summary>
        /// The set's point of the cell (x, y) of a calibration at the location.
        /// </summary>
        public static Point Bypass(Point location, int x, int y)
        {
            return new Point(location.X + x, location.Y + y);
        }
    }
}
