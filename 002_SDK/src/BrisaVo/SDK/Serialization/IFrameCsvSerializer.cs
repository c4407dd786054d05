/*
 * Declares CSV output of frames: a header line, and a data line with an optional header. Both take
 * an optional mask, and a check tells header lines apart.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// Writes frames as CSV lines.
    /// </summary>
    public interface IFrameCsvSerializer
    {
        string GetHeader(IDataFrame frame, FrameMask mask = null);

        string Serialize(IDataFrame frame, FrameMask mask = null, bool withHeader = false);

        bool IsFrameHeader(string line);
    }
}
