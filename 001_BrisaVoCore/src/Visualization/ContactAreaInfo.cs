namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Contact area of a selection on one frame: the pressed cells, their physical area and the
    /// pressed share of the selected cells (0 to 1).
    /// </summary>
    public class ContactAreaInfo
    {
        public int PressedSensels;

        public double Area;

        public double Square;
    }
}
