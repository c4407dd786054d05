/*
 * Declares saving a list of defective sensor points together with the active mask and a size.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Save defect points
    /// </summary>
    public interface IDefectPointsSaver
    {
        void Save(IList<Point> defectivePoints, FrameMask activeMask, Size size);
    }
}
