namespace BrisaVo.Core.Calibration.Zero
{
    using System.Collections.Generic;
    using System.Drawing;
    using SDK.Calibration;
    using SDK.Extensions;

    /// <summary>
    /// Поднимает подобранный ноль на 30% разницы между первыми двумя кадрами калибровки.
    /// </summary>
    internal class NewZeroValueInsureLifter
    {
        public ushort Lift(IList<ICalibrationFrame> cal4, Point noise, double newZero)
        {
            // The gap between frames 1 and 0 at this point. Example: 200 and 100 give 100, so
            // newZero rises by 30.
            int halfway = cal4[1].Get(noise) - cal4[0].Get(noise);
            const double Factor = 0.3;
            ushort result = (newZero + (halfway * Factor)).ToUShort();
            return result;
        }
    }
}
