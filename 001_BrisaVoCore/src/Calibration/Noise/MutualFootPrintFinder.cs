/*
 * Combines the footprints found in a range of session frames into one mask of every sensel covered
 * by any of them.
 */
using BrisaVo.Core.Formula;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Tools.FootPrints;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Models;
using System.Drawing;

namespace BrisaVo.Core.Calibration.Noise
{
  public class MutualFootPrintFinder
  {
    private readonly IFootPrintFinder footPrintFinder;

    public MutualFootPrintFinder(IFootPrintFinder footPrintFinder)
    {
      this.footPrintFinder = footPrintFinder;
    }

    public FrameMask FindMutualPrint(ISession session, Range range)
    {
      var pack = session.FormulaPack;
      var result = new FrameMask(session.FrameSize);
      // Range.To is inclusive. Each frame is paired with its own formula from the session's
      // formula pack, and its footprint mask is ORed into the running result.
      for (var i = range.From; i <= range.To; i++)
      {
        var frame = session.GetFrame(i);
        var frameFormula = pack.Get(i);
        var footPrint = footPrintFinder.Find(frame, frameFormula);
        var footMask = footPrint.ToMask(result.Size);
        result = FrameMask.Or(result, footMask);
      }
      return result;
    }

  }
}
