using System;
using System.Collections.Generic;
using BrisaVo.Core.Formula.Data;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Formula
{
    /// <summary>
    /// Session Formula data container
    /// </summary>
    public interface IFormulaPack
    {
        /// <summary>
        /// Init binds a session and must come before Calc; ReCalc repeats the calculation.
        /// </summary>
        void Init(ISession session);

        void Calc();
        void ReCalc();

        IList<DrawnMask> Masks { get; }

        BrisaVoDataUnits DataUnits { get; }

        IFormulaFrame Get(int frameNo);

        /// <summary>
        /// Get Requested or Previous part @since v3.4.4.x
        /// </summary>
        IFormulaFrame GetByFrameNoOrLast(int frameNo);

        /// <summary>
        /// Returns all formula frames that fall in the given range.
        /// </summary>
        IEnumerable<IFormulaFrame> Get(Range range);

        int GetMaxFrameNo();
    }
}
