using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using BrisaVo.Core.Models;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.Core.Tools.FootPrints;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Serialization
{
    public partial class SessionCsvSerializer
    {
        private const char Separator = '\t';

        /// <summary>
        /// Fields of a frame row before the frame values: frame number, time, then time stamp
        /// ticks, height, width, scale, gain and delay as the frame formatter writes them.
        /// </summary>
        private const int ValuesStart = 8;

        private readonly IFrameCsvSerializer _frameFormatter;
        private readonly CsvWriter _lineBuilder;

        public SessionCsvSerializer()
        {
            _frameFormatter = SdkServiceLocator.FrameCsvSerializerFactory().Create(Separator);
            _lineBuilder = new CsvWriter(Separator.ToString());
        }

        /// <summary>
        /// With a mask only its sensels are written, and such a file cannot be loaded back.
        /// </summary>
        public void SerializeAndSave(string path, ISession session, FrameMask mask = null)
        {
            File.WriteAllLines(path, Iterate(session, mask));
        }

        /// <summary>
        /// Reads a file written without a mask; frames come back with their time stamps, scale,
        /// gain and delay.
        /// </summary>
        public ISessionData LoadAndDeserialize(string path)
        {
            SessionData data = null;
            foreach (var line in File.ReadLines(path).Skip(3))
            {
                var fields = line.Split(Separator);
                var ticks = long.Parse(fields[2], CultureInfo.CurrentCulture);
                var height = int.Parse(fields[3], CultureInfo.CurrentCulture);
                var width = int.Parse(fields[4], CultureInfo.CurrentCulture);
                var scale = double.Parse(fields[5], CultureInfo.CurrentCulture);
                var gain = int.Parse(fields[6], CultureInfo.CurrentCulture);
                var delay = int.Parse(fields[7], CultureInfo.CurrentCulture);
                var values = new ushort[width * height];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = (ushort)Math.Round(double.Parse(fields[ValuesStart + i], CultureInfo.CurrentCulture) * scale);
                }
                if (data == null)
                {
                    data = new SessionData(new Size(width, height), null);
                }
                data.AddFrame(new Frame(width, height, values, new DateTime(ticks), gain, delay) { Scale = scale });
            }
            return data;
        }

        /// <summary>
        /// Yields the export lines lazily: date line, header, an empty line, then one line per
        /// frame.
        /// </summary>
        private IEnumerable<string> Iterate(ISession session, FrameMask settings)
        {
            // An empty session produces no lines at all, not even a header.
            if(session.FramesCount == 0)
            {
                yield break;
            }
            // All times are measured from the first frame's time stamp.
            var firstDataFrame = session.GetFrame(0);
            var date = firstDataFrame.TimeStamp.ToString("dd.MM.yyyy");
            var time = firstDataFrame.TimeStamp.ToString("HH:mm:ss");
            yield return "Дата:\t" + date + "\t\tВремя:\t" + time;
            yield return _lineBuilder.Combine(new object[] { "Кадр", "Время аквизиции (мсек)", _frameFormatter.GetHeader(firstDataFrame, settings) });
            yield return string.Empty;
            for (int index = 0; index < session.FramesCount; index++)
            {
                var dataFrame = session.GetFrame(index);
                // Ticks are 100 ns, so dividing by 10^7 gives seconds; times 1000 gives
                // milliseconds, e.g. 15,000,000 ticks gives 1500.
                var timeLag = ((dataFrame.TimeStamp - firstDataFrame.TimeStamp).Ticks / 10000000d)*1000d;
                var timeLagText = string.Format("{0:F2}", timeLag);
                // The formatter output follows the time after a tab of its own.
                yield return string.Format("{0}\t{1}\t{2}", index, timeLagText, _frameFormatter.Serialize(dataFrame, settings, false));
            }
        }
    }
}
