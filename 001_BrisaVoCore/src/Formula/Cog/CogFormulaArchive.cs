using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Formula.Cache;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Formula.Cog
{
    /// <summary>
    /// Centre of gravity of each frame.
    /// </summary>
    public class CogFormulaArchive
    {
        private readonly IFormulaPack _pack;
        private readonly FormulaSingleMaskCache<PointD> _cache = new FormulaSingleMaskCache<PointD>();

        public CogFormulaArchive(IFormulaPack pack)
        {
            _pack = pack;
        }

        /// <summary>
        /// Frames calculated since the last call are added to the archive first.
        /// </summary>
        public IList<PointD> Get(Range range)
        {
            lock (_cache)
            {
                var maxFrameNo = _pack.GetMaxFrameNo();
                for (int i = _cache.Count; i <= maxFrameNo; i++)
                {
                    _cache.Add(_pack.Get(i).Cog);
                }
                return _cache.GetValues(new FormulaMaskRange(range.From, range.To)).ToList();
            }
        }
    }
}
