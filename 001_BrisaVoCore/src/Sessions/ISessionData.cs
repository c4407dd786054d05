using System.Drawing;
using BrisaVo.Core.Masks;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Sessions
{
    /// <summary>
    /// A session's frames with the masks, comments and device they were recorded with; frame
    /// numbers are zero-based.
    /// </summary>
    public interface ISessionData
    {
        string Name { get; set; }

        string Comments { get; set; }

        IEldedexDevice Device { get; }

        IDeviceInfo DeviceInfo { get; }

        Size FrameSize { get; }

        /// <summary>
        /// SDK version the frames were recorded with.
        /// </summary>
        string SdkVersion { get; }

        string FirmwareVersion { get; }

        string DeviceSn { get; }

        BrisaVoDataUnits Units { get; }

        int FramesCount { get; }

        /// <summary>
        /// Masks of the session; the first one is the full-frame mask.
        /// </summary>
        DrawnMaskCollection Selections { get; }

        IDataFrame GetFrame(int frameId);

        IDataFrameInfo GetFrameInfo(int frameId);

        void AddFrame(IDataFrame frame);

        void RemoveFrame(int frameId);

        void RemoveRange(int beg, int count);

        void Clear();
    }
}
