/*
 * Keeps a component's frames in one list that Add and AddZero append to; GetFrames hands out that
 * same list, and GetActiveMask wraps the first Mask frame found.
 */
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Holds the frames of a calibration component in the order they were given.
    /// </summary>
    internal class CalibrationComponent : ICalibrationComponent
    {
        private readonly List<ICalibrationFrame> frames;

        public CalibrationComponent(IEnumerable<ICalibrationFrame> frames)
        {
            // ToList takes a snapshot of the sequence, so later changes to the caller's source do
            // not reach the component.
            this.frames = frames.ToList();
        }

        public IList<ICalibrationFrame> GetFrames()
        {
            // The internal list itself is returned, so a caller that edits it edits the component.
            return frames;
        }

        public FrameMask GetActiveMask()
        {
            // With several Mask frames the earliest one wins.
            var maskFrame = frames.FirstOrDefault(f => f.Type == CalibrationFrameType.Mask);
            return maskFrame == null ? null : new FrameMask(maskFrame);
        }

        public void Add(ICalibrationFrame frame)
        {
            frames.Add(frame);
        }

        public void AddZero(IDataFrame frame)
        {
            Add(new CalibrationFrame(frame, CalibrationFrameType.SESSION_NOISE_MARK));
        }
    }
}
