/*
 * Copies user-drawn masks from one session or mask collection into another session's data. Each
 * copied mask is intersected with the device's active calibration mask when there is one; reserved
 * names and names already present are skipped.
 */
using BrisaVo.SDK.Devices;
using System.Linq;
using BrisaVo.Core.Masks;

namespace BrisaVo.Core.Sessions
{
    public class SessionMaskCopier
    {
        public SessionMaskCopier()
        {
        }

        public void Copy(ISession fromSession, ISession toSession)
        {
            var fromMasks = fromSession?.Data?.Selections;
            Copy(fromMasks, toSession.Data);
        }

        public void Copy(DrawnMaskCollection fromMasks, ISessionData data)
        {
            var toMasks = data.Selections;
            // Nothing is copied without a source, with fewer than two source masks, or when the
            // first masks differ in size; the target must hold at least one mask, since its first
            // element is read.
            if (fromMasks is null || fromMasks.Count < 2 || fromMasks[0].Size != toMasks[0].Size)
            {
                return;
            }

            var calibrationMask = data.Device.Settings.Cal?.ActiveMask;
            foreach (var fromMask in fromMasks)
            {
                // Skipping names already in the target keeps repeated copies from adding
                // duplicates.
                if (DrawnMask.IsNameReserved(fromMask.Name) || toMasks.Masks.Any(m => m.Name == fromMask.Name))
                {
                    continue;
                }
                var newMask = new DrawnMask(fromMask);
                if (calibrationMask != null)
                {
                    // Intersecting with the calibration mask limits each copied mask to the
                    // calibrated area.
                    newMask.And(calibrationMask);
                }
                toMasks.Add(newMask);
            }
        }
    }
}
