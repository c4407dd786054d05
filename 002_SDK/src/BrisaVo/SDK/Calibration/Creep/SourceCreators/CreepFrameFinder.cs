/*
 * Finds the creep frame whose time is nearest a target time by a linear scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    internal class CreepFrameFinder
    {
        public CreepFrameFinder()
        {
        }

        public CreepCalibrationFrame FindClosestByTime(IList<CreepCalibrationFrame> creepFrames, double targetTime)
        {
            // First throws on an empty list; a frame replaces the current pick only on a strictly
            // smaller distance, so ties keep the earlier frame.
            var returnObj = creepFrames.First();
            var previousDiff = double.MaxValue;
            foreach (var frame in creepFrames)
            {
                var diff = Math.Abs(frame.Time - targetTime);
                if (diff<previousDiff)
                {
                    previousDiff = diff;
                    returnObj = frame;
                }
            }

            return  returnObj;
        }
    }
}
