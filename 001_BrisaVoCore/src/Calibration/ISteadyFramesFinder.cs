using System.Collections.Generic;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Find steady sequence in session for pressure calculations
    /// </summary>
    public interface ISteadyFramesFinder
    {
        /// <summary>
        /// Find steady frame sequence by formula mask info
        /// </summary>
        IList<Range> Find(IFormulaPack pack, IStructuredLogger logger);

        /// <summary>
        /// Check if frame is presented in any resulted Range
        /// </summary>
        bool Find(IFormulaPack pack, int frameNo, IStructuredLogger logger);
    }
}
