using System.Collections.Generic;
using BrisaVo.Core.Masks;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Formula.Data
{
    /// <summary>
    /// One frame of a session to calculate, and the formula frame the results go into.
    /// </summary>
    public class FormulaCalcTarget
    {
        public FormulaCalcTarget(int frameNo, IDataFrame frame, IDataFrameInfo firstFrame,
                                 IList<DrawnMask> masks, FormulaFrame result)
        {
            FrameNo = frameNo;
            Frame = frame;
            FirstFrame = firstFrame;
            Masks = masks;
            Result = result;
        }

        public int FrameNo { get; }

        public IDataFrame Frame { get; }

        /// <summary>
        /// First frame of the session, which times are measured from.
        /// </summary>
        public IDataFrameInfo FirstFrame { get; }

        public IList<DrawnMask> Masks { get; }

        public FormulaFrame Result { get; }
    }
}
