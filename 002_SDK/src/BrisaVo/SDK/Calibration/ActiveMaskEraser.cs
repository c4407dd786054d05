/*
 * Replaces every cell of a frame outside the active mask with OutsideActiveAreaValue and keeps
 * cells inside it; a null mask leaves the frame untouched.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    internal partial class ActiveMaskEraser
    {
        public void Erase(IDataFrame frame, FrameMask activeMask)
        {
            if (activeMask == null)
                return;

            frame.SetAll((value, point) =>
            {
                if (!activeMask.IsActive(point)) return OutsideActiveAreaValue;
                return value;
            });
        }
    }

}
