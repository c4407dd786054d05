/*
 * Saves a data frame into a folder, either with one mask and an auto-gamma option or with a whole
 * mask collection.
 */
using BrisaVo.SDK.Models;
using BrisaVo.Core.Masks;

namespace BrisaVo.Core.Tools
{
    public interface IImageManager
    {
        void Save(IDataFrame frame, DrawnMask mask, string folder, bool autoGamma);
        void Save(IDataFrame frame, DrawnMaskCollection masks, string folder);
    }
}
