using System;
using System.Drawing;

namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// What is known of a frame besides its values.
    /// </summary>
    public interface IDataFrameInfo
    {
        DateTime TimeStamp { get; set; }

        int Gain { get; }

        int Delay { get; }

        GainDelay GainDelay { get; }

        Size Size { get; }
    }
}
