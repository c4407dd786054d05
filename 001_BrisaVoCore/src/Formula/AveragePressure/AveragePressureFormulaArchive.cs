using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Formula.Cache;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Formula.AveragePressure
{
    /// <summary>
    /// Mean pressure of the pressed sensels inside each mask, per frame.
    /// </summary>
    public class AveragePressureFormulaArchive
    {
        private readonly IFormulaPack _pack;
        private readonly FormulaMultiMaskCache<double> _cache = new FormulaMultiMaskCache<double>();

        public AveragePressureFormulaArchive(IFormulaPack pack)
        {
            _pack = pack;
        }

        /// <summary>
        /// Values of the mask with the given number; frames calculated since the last call are
        /// added to the archive first.
        /// </summary>
        public IList<double> Get(Range range, int maskNo)
        {
            lock (_cache)
            {
                var maxFrameNo = _pack.GetMaxFrameNo();
                for (int i = _cache.Count; i <= maxFrameNo; i++)
                {
                    _cache.Add(_pack.Get(i).Slices.Select(s => s.GetAveragePressure()).ToList());
                }
                return _cache.GetValues(new FormulaMaskRange(range.From, range.To), maskNo).ToList();
            }
        }
    }
}
