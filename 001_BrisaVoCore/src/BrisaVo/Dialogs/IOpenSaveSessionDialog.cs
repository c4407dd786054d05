/*
 * Declares numbered file content kinds and a dialog contract that turns a session into a save
 * target.
 */
using BrisaVo.Core.Models;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Files;

namespace BrisaVo.Dialogs
{
    public enum FileContentType
    {
        Calibration = 1,
        Session = 2,
        SessionSelection = 3,
    }

    internal interface IOpenSaveSessionDialog
    {
        EldedexFile GetSavePath(ISession session);
    }
}
