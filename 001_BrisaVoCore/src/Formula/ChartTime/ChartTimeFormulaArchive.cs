using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Formula.Cache;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Formula.ChartTime
{
    /// <summary>
    /// Session time of each frame in milliseconds.
    /// </summary>
    public class ChartTimeFormulaArchive
    {
        private readonly IFormulaPack _pack;
        private readonly FormulaSingleMaskCache<double> _cache = new FormulaSingleMaskCache<double>();

        public ChartTimeFormulaArchive(IFormulaPack pack)
        {
            _pack = pack;
        }

        /// <summary>
        /// Frames calculated since the last call are added to the archive first.
        /// </summary>
        public IList<double> Get(Range range)
        {
            lock (_cache)
            {
                var maxFrameNo = _pack.GetMaxFrameNo();
                for (int i = _cache.Count; i <= maxFrameNo; i++)
                {
                    _cache.Add(_pack.Get(i).SessionTime * 1000);
                }
                return _cache.GetValues(new FormulaMaskRange(range.From, range.To)).ToList();
            }
        }

        /// <summary>
        /// The largest time of the session's frames; 0 without frames.
        /// </summary>
        public double GetMax()
        {
            var times = Get(new Range(0, _pack.GetMaxFrameNo()));
            return times.Count == 0 ? 0 : times.Max();
        }
    }
}
