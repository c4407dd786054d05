/*
 * Contract for a session of frames: access by index, range or time, along with masks, formula
 * results, device, units and calibration, plus copying and removing frame ranges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.Core.Formula;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Devices;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.Core.Calibration;

namespace BrisaVo.Core.Sessions
{
    public interface ISession : ISessionStore
    {
        string PathToVideo { get; set; }

        int Id { get; }

        int CurrentFrameNo { get; set; }
        /// <summary>
        /// FormulaPack treats this as the count of frames at indexes 0 to FramesCount-1 and grows
        /// its cache up to it.
        /// </summary>
        int FramesCount { get; }

        double GetDurationInSec();
        int FindFrameNoByTime(double timeInSession);
        bool IsSaved { get; set; }
        string Name { get; set; }
        double Scale { get; }
        IFormulaPack FormulaPack { get; }
        IEldedexDevice Device { get; }
        DrawnMaskCollection Masks { get; }
        BrisaVoDataUnits DataUnits { get; }
        Size FrameSize { get; }

        IDataFrame GetFrame(int index);
        IDataFrame GetFrame();
        IList<IDataFrame> GetFrames(Range range);

        IDataFrameInfo GetFrameInfo(int frameNumber);

        DateTime GetStartTime();

        ISession Copy(Range range);

        void Remove(Range range);

        /// <summary>
        /// The frames of the device's sensor calibration.
        /// </summary>
        ICalibrationComponent GetCalibrationComponent();
    }
}
