/*
 * Builds a per-pixel mask marking points whose signal rises smoothly and steeply enough across the
 * first four calibration frames. GetPoints checks the frame count, sizes the mask from the first
 * frame, and asks IsSmoothPoint about every pixel with a fixed tolerance of 0.3.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    public class SteepnessAnalyzer
    {
        public SteepnessAnalyzer()
        {
        }

        public bool[,] GetPoints(IList<ICalibrationFrame> workFrames, double[] fallbackCalibrationCurve)
        {
            // IsSmoothPoint reads frames 0 through 3, so fewer than four would index out of range;
            // frames past the fourth are ignored.
            if (workFrames.Count < 4) throw EldedexException.User(string.Format("Для корректной работы требуется минимум 4 кадра калибровки. Доступно статических кадров: {0} из {1}", workFrames.Count, 4));

            var frameSize = workFrames.First().Size;
            // Indexed [x, y], width first, and every frame is read at coordinates taken from the
            // first frame's size.
            var mask = new bool[frameSize.Width, frameSize.Height];
            for (var y = 0; y < frameSize.Height; y++)
            for (var x = 0; x < frameSize.Width; x++)
                mask[x, y] = IsSmoothPoint(0.3, workFrames, fallbackCalibrationCurve, new Point(x, y));
            return mask;
        }

        private bool IsSmoothPoint(double tolerance, IList<ICalibrationFrame> workFrames, double[] fallbackCalibrationCurve, Point point)
        {
            for (var n = 1; n < 3; n++)
            {
                var curVal = workFrames[n].Get(point);
                var prevVal = workFrames[n - 1].Get(point);
                var nextVal = workFrames[n + 1].Get(point);
                // Rejects a sagging middle value, e.g. 100, 102, 110 gives 204 < 210 and a ratio
                // of 1.02 < 1.05, so the point fails.
                if (2 * curVal < prevVal + nextVal && ((double)curVal / prevVal) < 1.05) // некорректное по 2-м шагам
                {
                    return false;
                }
            }
            for (var n = 1; n < 4; n++)
            {
                // Each rise must reach 0.3 of the matching fallback-curve step, e.g. a curve step
                // of 100 needs a frame rise of at least 30.
                if (workFrames[n].Get(point) - workFrames[n-1].Get(point) < (fallbackCalibrationCurve[n] - fallbackCalibrationCurve[n - 1]) * tolerance) return false;
            }
            return true;
        }
    }
}
