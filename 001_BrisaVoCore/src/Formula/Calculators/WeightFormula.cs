using BrisaVo.Core.Formula.Data;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Formula.Calculators
{
    /// <summary>
    /// Weight inside each mask: its total pressure times the physical area of one sensel, so it
    /// must run after TotalPressureFormula.
    /// </summary>
    public class WeightFormula : IFormula
    {
        private readonly double _senselArea;

        public WeightFormula(IEldedexDevice device)
        {
            var settings = device.Settings;
            var physSize = settings.FramePhysSize;
            _senselArea = physSize.Width * physSize.Height / (settings.FrameSize.Width * settings.FrameSize.Height);
        }

        public void Calc(FormulaCalcTarget target)
        {
            foreach (var slice in target.Result.Slices)
            {
                slice.Weight = slice.TotalPressures * _senselArea;
            }
        }
    }
}
