using BrisaVo.Core.Formula.Cache;
using BrisaVo.Core.Formula.Data;

namespace BrisaVo.Core.Formula.Calculators
{
    /// <summary>
    /// Sum of the pressures inside each mask and the number of pressed sensels; a pressure is the
    /// frame value divided by the frame scale.
    /// </summary>
    public class TotalPressureFormula : IFormula
    {
        private readonly FormulaFrameCache _cache;

        public TotalPressureFormula(FormulaFrameCache cache)
        {
            _cache = cache;
        }

        public void Calc(FormulaCalcTarget target)
        {
            var frame = target.Frame;
            for (int i = 0; i < target.Masks.Count; i++)
            {
                var mask = target.Masks[i];
                double total = 0;
                int pressed = 0;
                for (int y = 0; y < frame.Height; y++)
                {
                    for (int x = 0; x < frame.Width; x++)
                    {
                        var value = frame.Get(x, y);
                        if (value == 0 || !mask.Get(x, y))
                        {
                            continue;
                        }
                        total += value / frame.Scale;
                        pressed++;
                    }
                }
                target.Result.Slices[i].TotalPressures = total;
                target.Result.Slices[i].PressedSensels = pressed;
            }
        }
    }
}
