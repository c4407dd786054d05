/*
 * Builds, for one formula pack, one archive of each of five kinds and hands them out by type. All
 * five share the same pack, and each fills its own cache from it when asked. The set of archives
 * is fixed at construction.
 */
using System;
using System.Collections.Generic;
using BrisaVo.Core.Formula.AveragePressure;
using BrisaVo.Core.Formula.ChartTime;
using BrisaVo.Core.Formula.Cog;
using BrisaVo.Core.Formula.DispersionIndex;
using BrisaVo.Core.Formula.Weight;

namespace BrisaVo.Core.Formula
{
    /// <summary>
    /// The archives of one session, each reading its values from the session's formula pack.
    /// </summary>
    public class FormulaArchivePack : IFormulaArchivePack
    {
        /// <summary>
        /// Keyed by the concrete archive class, so a lookup must name that exact class.
        /// </summary>
        private readonly Dictionary<Type, object> _archives;

        public FormulaArchivePack(IFormulaPack pack)
        {
            _archives = new Dictionary<Type, object>
            {
                { typeof(ChartTimeFormulaArchive), new ChartTimeFormulaArchive(pack) },
                { typeof(CogFormulaArchive), new CogFormulaArchive(pack) },
                { typeof(WeightFormulaArchive), new WeightFormulaArchive(pack) },
                { typeof(AveragePressureFormulaArchive), new AveragePressureFormulaArchive(pack) },
                { typeof(DispersionIndexFormulaArchive), new DispersionIndexFormulaArchive(pack) }
            };
        }

        public T GetFormulaArchive<T>() where T : class
        {
            // T must be one of the five registered classes; any other type, including an
            // interface, is not a key, and the dictionary indexer throws KeyNotFoundException.
            return (T)_archives[typeof(T)];
        }
    }
}
