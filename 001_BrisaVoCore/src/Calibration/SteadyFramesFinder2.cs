/*
 * Gives the steady-frames finder, an ISteadyFramesFinder implementation, a parameterless
 * constructor with no work.
 */
using BrisaVo.Core.Formula;
using BrisaVo.Core.Formula.Data;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    internal partial class SteadyFramesFinder2 : ISteadyFramesFinder
    {
        public SteadyFramesFinder2()
        {
        }
    }
}
