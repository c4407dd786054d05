/*
 * Fixed rectangle in double coordinates; Polygon.getEnclosedRectangle fills X and Y with the
 * minimum corner and Width and Height with the extents.
 */
namespace BrisaVo.Core.Visualization
{
    public class RealRectangle
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Width;
        public readonly double Height;

        public RealRectangle(double x, double y, double width, double height)
        {
            this.Y = y;
            this.X = x;
            this.Width = width;
            this.Height = height;
        }
    }
}
