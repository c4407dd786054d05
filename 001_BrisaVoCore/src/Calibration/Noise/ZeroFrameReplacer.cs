using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{

    /// <summary>
    /// Заменяет фоновый кадр на кадр, сохраненный во время отрисовки маски выделения выделенных сенсэлов.
    /// Параметры кадра и его тип сохраняются.
    /// </summary>
    class ZeroFrameReplacer
    {

        public IList<ICalibrationFrame> Replace(IList<ICalibrationFrame> calibrationComponent, ICalibrationFrame newFirstFrame)
        {
            // A clone keeps the caller's frame unchanged while its Type and Psi are overwritten.
            var temp = (ICalibrationFrame) newFirstFrame.Clone();
            temp.Type = calibrationComponent.First().Type;
            temp.Psi = 0;
            var result = new List<ICalibrationFrame>
            {
                temp
            };
            // The list is ordered by Psi and its lowest-Psi frame is dropped; that frame is the
            // one temp replaces.
            result.AddRange(calibrationComponent.OrderBy(x => x.Psi).Skip(1));
            return result;
        }

    }

}
