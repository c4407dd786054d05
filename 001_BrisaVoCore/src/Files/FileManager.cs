/*
 * Routes save and load requests for sessions and sensor calibrations to the matching serializer.
 * The serializer is chosen by the method called or, in SaveSession with an EldedexFile, by the
 * file's extension and content type. Binary saves use the SDK serializer from SdkServiceLocator,
 * CSV saves use the injected CSV serializers, and loads go through SessionFile and
 * SensorCalibrationFileLoader. Saving a selection to an Mxs file builds a new, cropped session:
 * the active drawn masks are merged, their bounding box is found, and every frame is cut to that
 * box before the result is written.
 */
using System;
using System.Drawing;
using System.IO;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Serialization;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Models;
using BrisaVo.Dialogs;
using BrisaVo.Core.Localization;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Files
{
    internal class FileManager : IFileManager
    {
        private readonly IBinarySerializer serializer;
        private readonly SessionFile sessionFile;
        private readonly IFrameOffsetter frameOffsetter;
        private readonly SessionCsvSerializer sessionCsvSerializer;
        private readonly SensorCalibrationFileLoader sensorCalibFileLoader;
        private readonly SDK.Calibration.SensorCalibrationCsvSerializer sensorCalibCsvSerializer;

        public FileManager(SessionFile sessionFile,
            SessionCsvSerializer sessionCsvSerializer,
            SensorCalibrationFileLoader sensorCalibFileLoader,
            SDK.Calibration.SensorCalibrationCsvSerializer sensorCalibCsvSerializer)
        {
            serializer = SdkServiceLocator.Serializer();
            this.sessionFile = sessionFile;
            frameOffsetter = SdkServiceLocator.FrameOffsetter();
            this.sessionCsvSerializer = sessionCsvSerializer;
            this.sensorCalibFileLoader = sensorCalibFileLoader;
            this.sensorCalibCsvSerializer = sensorCalibCsvSerializer;
        }

        public void SaveSensorCalibrationToCsv(string filename, ISensorCalibration calibration)
        {
            sensorCalibCsvSerializer.SerializeAndSave(filename, calibration);
        }

        public void SaveSessionToCsv(string filename, ISession session)
        {
            sessionCsvSerializer.SerializeAndSave(filename, session);
        }

        /// <summary>
        /// Writes the calibration in the SDK binary format; File.Create truncates an existing file,
        /// and the using declaration closes the stream when the method returns.
        /// </summary>
        public void SaveSensorCalibrationToMxc(string filename, ISensorCalibration calibration)
        {
            using var stream = File.Create(filename);
            serializer.Serialize(stream, calibration);
        }

        public ISensorCalibrationSet OpenSensorCalibration(string filepath)
        {
            var calibration = sensorCalibFileLoader.Load(filepath);
            return calibration;
        }

        public void SaveSession(string filepath, ISession session)
        {
            sessionFile.Save(filepath, session);
        }

        public void LoadSession(string filepath, Action<ISession> whenSessionLoaded, Action<Exception> onError)
        {
            sessionFile.Load(filepath, whenSessionLoaded, onError);
        }

        public ISession LoadSession(string filepath)
        {
            var session = sessionFile.Load(filepath);
            return session;
        }

        /// <summary>
        /// Dispatches on the extension of file.Path. Only Mxs and CSV are handled, and any other
        /// extension returns without writing anything. For Mxs output the sessionFile parameter is
        /// used, not the field.
        /// </summary>
        public void SaveSession(ISession session, EldedexFile file, SessionFile sessionFile)
        {
            // Copies the current selections onto the raw data first, so whichever of DataRaw or
            // Data gets serialized carries the latest selections; this is skipped when there is no
            // raw data.
            session.DataRaw?.Selections.ReplaceBy(session.Data.Selections);

            if (FileFormat.IsMxs(file.Path))
            {
                if (file.ContentType == FileContentType.SessionSelection)
                {
                    SaveCutSessionToMxs(file.Path, session, sessionFile);
                    return;
                }

                if (file.ContentType == FileContentType.Calibration)
                {
                    // For calibrations, the heal and active masks are looked up by name among the
                    // selections and stored on the calibration, so they are written with it.
                    var data = (session.DataRaw ?? session.Data);
                    var calData = (CalibrationSessionData)data;
                    calData.Cal.HealMask = (FrameMask)data.Selections.GetByName(DrawnMask.HEAL_MASK);
                    calData.Cal.ActiveMask = (FrameMask)data.Selections.GetByName(DrawnMask.ACTIVE_MASK);
                }

                sessionFile.Save(file.Path, session);
                return;
            }

            if (FileFormat.IsCsv(file.Path))
            {
                // A selection save writes only the active selection to CSV; otherwise the whole
                // session is written.
                if (file.ContentType == FileContentType.SessionSelection)
                {
                    var activeSelection = session.Masks.GetActiveSelection();
                    sessionCsvSerializer.SerializeAndSave(file.Path, session, activeSelection);
                }
                else
                {
                    sessionCsvSerializer.SerializeAndSave(file.Path, session);
                }

                return;
            }
        }

        /// <summary>
        /// Merges every active drawn mask into one frame-sized mask by OR. It starts empty, so with
        /// no active masks no pixel is set. Each selection is cast to DrawnMask while iterating.
        /// </summary>
        private FrameMask GetMaskToSaveByDrawnMasks(ISessionData sessionData)
        {
            var mask = new FrameMask(sessionData.FrameSize);

            foreach (DrawnMask prop in sessionData.Selections)
            {
                if (prop.Active)
                {
                    mask = FrameMask.Or(mask, prop);
                }
            }

            return mask;
        }

        private void SaveCutSessionToMxs(string path, ISession sessionShown, SessionFile sessionFile)
        {
            var data = sessionShown.DataRaw ?? sessionShown.Data;

            var mask = GetMaskToSaveByDrawnMasks(data);

            // The box starts inverted so the first set pixel overwrites both corners. For example,
            // set pixels at (2,3) and (5,7) give top-left (2,3) and bottom-right (5,7).
            var topLeft = new Point(int.MaxValue, int.MaxValue);
            var botmRight = new Point(-1, -1);

            var sizeSource = data.FrameSize;

            for (var y = 0; y < sizeSource.Height; y++)
            {
                for (var x = 0; x < sizeSource.Width; x++)
                {
                    if (!mask.Get(x, y))
                    {
                        continue;
                    }

                    if (x < topLeft.X)
                    {
                        topLeft.X = x;
                    }

                    if (x > botmRight.X)
                    {
                        botmRight.X = x;
                    }

                    if (y < topLeft.Y)
                    {
                        topLeft.Y = y;
                    }

                    if (y > botmRight.Y)
                    {
                        botmRight.Y = y;
                    }
                }
            }

            // The bottom-right X stays -1 only when no pixel was set, that is, when nothing is
            // selected.
            if (botmRight.X < 0)
            {
                throw new SDK.Exceptions.UserException(Lang.Message.SelectionsAreNotDefined);
            }

            // The device is cloned before its settings are edited. The new size includes both
            // corners and the location is shifted by the top-left corner, so the example box gives
            // size 4x5 and a shift of (2,3).
            var device = sessionShown.Device.Clone();
            device.Settings.FrameSize = new Size(botmRight.X - topLeft.X + 1, botmRight.Y - topLeft.Y + 1);
            device.Settings.FrameLocation = new Point(device.Settings.FrameLocation.X + topLeft.X, device.Settings.FrameLocation.Y + topLeft.Y);

            var sessionData = new SessionData(device,
                EldedexConfig.App.BuildVersion,
                sessionShown.Data.Selections)
            {
                Name = sessionShown.Name + "_cut"
            };

            var offset = topLeft;

            // Each frame of the shown session is cut using the top-left corner as offset and the
            // new frame size.
            for (var i = 0; i < sessionShown.FramesCount; i++)
            {
                var frame = sessionShown.GetFrame(i);
                var framePart = frameOffsetter.ApplyOffsetAndCut(frame, offset, sessionData.FrameSize);

                sessionData.AddFrame(framePart);
            }

            var sessionNew = new Session(sessionData);
            sessionFile.Save(path, sessionNew);
        }
    }
}
