/*
 * Saves a session in the SDK binary format and loads session data from Mxs, CSV, Mxc or Spd files,
 * wrapping each loaded data in a Session. The reader is picked by the file's extension. Mxc
 * calibrations become CalibrationSessionData, and Spd files can yield several sessions. Each
 * loaded session has sensor calibration turned on, is named after the file, and gets a video path
 * when a matching video file sits next to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BrisaVo.Core.Serialization;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.Core.Localization;

namespace BrisaVo.Core.Files
{
    public class SessionFile
    {
        private readonly IBinarySerializer serializer;
        private readonly SessionCsvSerializer sessionCsvSerializer;

        public SessionFile() : this(new SessionCsvSerializer())
        {
        }

        public SessionFile(SessionCsvSerializer sessionCsvSerializer)
        {
            serializer = SdkServiceLocator.Serializer();
            this.sessionCsvSerializer = sessionCsvSerializer;
        }

        /// <summary>
        /// Writes the raw data when present, falling back to the displayed data when there is no
        /// raw data or the raw data has no frames.
        /// </summary>
        public void Save(string filename, ISession session)
        {
            var sessionData = session.DataRaw ?? session.Data;

            if (sessionData.FramesCount == 0)
            {
                sessionData = session.Data;
            }

            using (var stream = File.Create(filename))
            {
                serializer.Serialize(stream, sessionData);
            }
        }

        /// <summary>
        /// Each path is loaded on its own, so a failing file is reported through onError and the
        /// remaining files are still loaded.
        /// </summary>
        public void Load(IEnumerable<string> filepaths, Action<ISession> whenSessionLoaded, Action<Exception> onError)
        {
            foreach (var filepath in filepaths)
            {
                Load(filepath, whenSessionLoaded, onError);
            }
        }

        /// <summary>
        /// Everything, including exceptions thrown by whenSessionLoaded, is caught and passed to
        /// onError. ToList reads all data from the file before the first callback runs, and
        /// sessions are delivered in file order.
        /// </summary>
        public void Load(string filepath, Action<ISession> whenSessionLoaded, Action<Exception> onError)
        {
            try
            {
                var CreateSession = 
                    new Func<ISessionData, ISession>(delegate (ISessionData data)
                {
                    var session = new Session(data);
                    Fill(session, filepath);

                    return session;
                });

                var sessions = LoadSessionDatasFromOneFile(filepath);
                sessions.ToList().ForEach(data => whenSessionLoaded(CreateSession(data)));
            }
            catch (Exception e)
            {
                onError(e);
            }
        }

        /// <summary>
        /// Takes only the first data in the file, and exceptions propagate to the caller.
        /// </summary>
        public ISession Load(string filepath)
        {
            var sessionData = LoadSessionDatasFromOneFile(filepath).FirstOrDefault();

            var session = new Session(sessionData);
            Fill(session, filepath);

            return session;
        }

        private void Fill(Session session, string sessionPath)
        {
            session.Device.Settings.UseSensorCalibration = true;
            SetInitialData(session, sessionPath);
        }

        private void SetInitialData(Session session, string sessionPath)
        {
            session.PathToVideo = VideoFile.FindVideoFileByPath(sessionPath);
            session.Name = Path.GetFileNameWithoutExtension(sessionPath);
        }

        /// <summary>
        /// Checks run in the order Mxs, CSV, Mxc, Spd; the Mxs, Mxc and Spd tests use a
        /// case-sensitive EndsWith on the extension. A missing file throws FileNotFoundException,
        /// and any other extension throws a WarningException.
        /// </summary>
        private IEnumerable<ISessionData> LoadSessionDatasFromOneFile(string filepath)
        {
            if (!File.Exists(filepath))
            {
                throw new FileNotFoundException();
            }

            if (filepath.EndsWith($".{FileFormat.Mxs}"))
            {
                return new[] {LoadMexdeviceSessionData(filepath)};
            }

            if (FileFormat.IsCsv(filepath))
            {
                return new[] { sessionCsvSerializer.LoadAndDeserialize(filepath) };
            }

            if (filepath.EndsWith($".{FileFormat.Mxc}"))
            {
                return new[] {LoadMexdeviceCalibration(filepath)};
            }

            if (filepath.EndsWith($".{FileFormat.Spd}"))
            {
                return LoadSpdSessionData(filepath);
            }

            throw new WarningException(Lang.Message.FileCannotBeOpen(filepath));
        }

        /// <summary>
        /// Scans the stream byte by byte. Each byte equal to 1 is followed by one serialized
        /// session, read from the current position, and scanning resumes wherever the serializer
        /// stopped. Other bytes are skipped, and an empty file gives an empty list.
        /// </summary>
        private IEnumerable<ISessionData> LoadSpdSessionData(string filepath)
        {
            var sessions = new List<ISessionData>();

            using (var stream = File.OpenRead(filepath))
            {
                for (var read = stream.ReadByte(); read >= 0; read = stream.ReadByte())
                {
                    if (read == 1)
                    {
                        sessions.Add(OpenMexdeviceSessionData(stream));
                    }
                }
            }

            return sessions;
        }

        private ISessionData LoadMexdeviceCalibration(string filepath)
        {
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                var cal = (ISensorCalibration)serializer.Deserialize(stream);
                var data = new CalibrationSessionData(cal)
                {
                    Name = Path.GetFileNameWithoutExtension(filepath)
                };

                return data;
            }
        }

        private ISessionData LoadMexdeviceSessionData(string filepath)
        {
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                return OpenMexdeviceSessionData(stream);
            }
        }

        private ISessionData OpenMexdeviceSessionData(Stream stream)
        {
            var data = (ISessionData)serializer.Deserialize(stream);

            return data;
        }
    }
}
