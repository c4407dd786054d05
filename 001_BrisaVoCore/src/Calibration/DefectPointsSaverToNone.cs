/*
 * Implements the defect-point saver as a no-op: Save accepts its arguments and writes nothing.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    public class DefectPointsSaverToNone : IDefectPointsSaver
    {
        public void Save(IList<Point> defectivePoints, FrameMask activeMask, Size size)
        {
        }
    }
}
