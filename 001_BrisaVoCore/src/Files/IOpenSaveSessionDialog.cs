using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Files
{
    /// <summary>
    /// The caller must treat a null result as the user cancelling.
    /// </summary>
    public interface IOpenSaveSessionDialog
    {
        /// <summary>
        /// Get file path or null if canceled
        /// </summary>
        EldedexFile GetSavePath(ISession session);
    }
}
