/*
 * Finds a fixed-size footprint rectangle centred on a frame's centre of gravity. When there is no
 * centre of gravity, or it lies at the origin, it returns an empty location.
 */
using BrisaVo.Core.Formula.Data;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;
using System;
using System.Drawing;

namespace BrisaVo.Core.Tools.FootPrints
{
    internal class CogFootPrintFinder : IFootPrintFinder
    {
        private readonly Size _footPrintSize;

        public CogFootPrintFinder(CogFootPrintFinderConfig config)
        {
            _footPrintSize = config.PrintSize;
        }

        public FootPrintLocation Find(IDataFrame frame, IFormulaFrame formulaFrame)
        {
            PointD cog = formulaFrame.Cog;
            if (cog is null)
            {
                return FootPrintLocation.Empty();
            }
            // A centre of gravity within 1e-9 of the origin on both axes counts as none.
            if (cog.X.IsZero(1e-9) && cog.Y.IsZero(1e-9))
            {
                return FootPrintLocation.Empty();
            }

            // The left edge is cog.X minus half the width, clamped to [0, frame width - print
            // width]. With width 22, cog X 5 gives -6, which becomes 0; in a 100-wide frame, cog X
            // 95 gives 84, which becomes 78.
            int hi = (frame.Width - _footPrintSize.Width);
            int hj = _footPrintSize.Width / 2;
            // Convert.ToInt32 rounds halves to the nearest even number.
            int i = Convert.ToInt32(cog.X - hj);
            i = Math.Max(i, 0);
            i = Math.Min(i, hi);

            int vi = (frame.Height - _footPrintSize.Height);
            int vj = _footPrintSize.Height / 2;
            // The vertical position follows the same centre-and-clamp rule with the frame and
            // print heights.
            int j = Convert.ToInt32(cog.Y - vj);
            j = Math.Max(j, 0);
            j = Math.Min(j, vi);

            var location = FootPrintLocation.Create(new Rectangle(i, j, _footPrintSize.Width, _footPrintSize.Height));
            return location;
        }
    }

    public class CogFootPrintFinderConfig
    {
        public CogFootPrintFinderConfig()
        {
            // The default footprint is 22 by 22 pixels.
            PrintSize = new Size(22, 22);
        }

        public Size PrintSize { get; set; }
    }
}
