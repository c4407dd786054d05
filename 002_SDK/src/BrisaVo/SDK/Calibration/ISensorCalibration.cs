using System.Drawing;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// Turns a sensor's µS frames into pressure, from frames recorded at known pressures.
    /// </summary>
    public interface ISensorCalibration
    {
        string Name { get; set; }

        Size Size { get; }

        Point Location { get; set; }

        FrameMask ActiveMask { get; set; }

        FrameMask HealMask { get; set; }

        CalibrationFrame AreaFrame { get; set; }

        void Initialize();

        void calibrate(IDataFrame frame);

        void calibrate(IDataFrame frame, Point location);

        void CalculateForce(IDataFrame frame, Point location);

        void CalculateForce(IDataFrame frame, Point location, float singleCellArea);

        ICalibrationFrame[] GetCalFrames();

        /// <summary>
        /// The µS value that the sensel at (x, y) reads at the given pressure.
        /// </summary>
        ushort PsiToUs(int x, int y, double psi, bool isUp);

        void removeFrame(int index);

        void FixZero(IDataFrame frame);

        ISensorCalibration CloneCalibration();
    }
}
