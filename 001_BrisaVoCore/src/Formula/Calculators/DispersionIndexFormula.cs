/*
 * Per-frame calculator that writes one dispersion index per mask into the result slice with the
 * same index. Result.Slices must therefore have at least as many entries as Masks.
 */
using System;
using BrisaVo.Core.Formula.Data;

namespace BrisaVo.Core.Formula.Calculators
{
    /// <summary>
    /// Dispersion index inside each mask: variance over mean of the pressed sensels' pressures,
    /// rounded; 0 with no pressed sensel.
    /// </summary>
    public class DispersionIndexFormula : IFormula
    {
        public void Calc(FormulaCalcTarget target)
        {
            var frame = target.Frame;
            for (int i = 0; i < target.Masks.Count; i++)
            {
                var mask = target.Masks[i];
                double sum = 0;
                double sumOfSquares = 0;
                int count = 0;
                for (int y = 0; y < frame.Height; y++)
                {
                    for (int x = 0; x < frame.Width; x++)
                    {
                        var value = frame.Get(x, y);
                        if (value == 0 || !mask.Get(x, y))
                        {
                            continue;
                        }
                        var pressure = value / frame.Scale;
                        sum += pressure;
                        sumOfSquares += pressure * pressure;
                        count++;
                    }
                }
                if (count == 0)
                {
                    target.Result.Slices[i].DispersionIndex = 0;
                    continue;
                }
                var mean = sum / count;
                // This is the population variance taken from running sums, mean of squares minus
                // square of mean. For example, pressures 2 and 4 give mean 3 and sumOfSquares 20,
                // so variance is 20/2 − 9 = 1 and the index is round(1/3) = 0.
                var variance = sumOfSquares / count - mean * mean;
                // Math.Round by default rounds halves to the even number, so a ratio of 2.5 gives
                // 2 and 3.5 gives 4.
                target.Result.Slices[i].DispersionIndex = (int)Math.Round(variance / mean);
            }
        }
    }
}
