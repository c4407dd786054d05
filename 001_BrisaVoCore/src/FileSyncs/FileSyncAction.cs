/*
 * Lists per-file actions: skip, copy in either direction, or delete one or both sides.
 */
namespace BrisaVo.Core.FileSyncs
{
    public enum FileSyncAction
    {
        Skip,
        CopyLeftToRight,
        CopyRightToLeft,
        DeleteLeft,
        DeleteRight,
        DeleteAll
    }
}
