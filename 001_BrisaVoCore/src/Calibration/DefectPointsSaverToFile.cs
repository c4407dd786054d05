/*
 * Writes defective sensel positions to disk as a one-frame session, in both session and CSV form,
 * through a file manager resolved from the DI container. Each defective position is set to 1000 in
 * a frame of the given size. That frame is attached to session data built around an empty device
 * of the same size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Files;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;
using SessionData = BrisaVo.Core.Models.SessionData;

namespace BrisaVo.Core.Calibration
{
    public class DefectPointsSaverToFile : IDefectPointsSaver
    {
        private readonly string filePath;

        private readonly IFileManager fileManager;

        public DefectPointsSaverToFile(string filePath)
        {
            this.filePath = filePath;
            fileManager = Di.Get<IFileManager>();
        }

        public void Save(IList<Point> defectivePoints, FrameMask activeMask, Size size)
        {
            // An empty list returns at once and writes no file.
            if (defectivePoints.IsEmpty())
            {
                return;
            }
            var frame = new Frame(size, DateTime.Now, new GainDelay
            {
                Delay = 1,
                Gain = 1
            });
            foreach (Point defectivePoint in defectivePoints)
            {
                frame.Set(defectivePoint.X, defectivePoint.Y, 1000);
            }
            var deviceEmpty = new DeviceEmpty(frame.Size);
            var sessionData = new SessionData(deviceEmpty, EldedexConfig.App.BuildVersion, null);
            sessionData.AddFrame(frame);
            sessionData.Name = "core_defects_from_cal";
            // Both writes use the same path, each through its own Session wrapper around the same
            // session data.
            fileManager.SaveSession(filePath, new Session(sessionData));
            fileManager.SaveSessionToCsv(filePath, new Session(sessionData));
        }
    }
}
