/*
 * Writes sensor calibrations as CSV text and reads one back. Reading skips header lines, keeping
 * only the SensorName value, until the frame header row. It maps that row's column names to
 * indices and parses each following line into a CalibrationFrame until the input ends or a line
 * starts with //. The line enumerator can be shared by a caller that reads several sensors in a
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Calibration.Sensor;

namespace BrisaVo.SDK.Calibration
{
    internal partial class SensorCalibrationCsvSerializer
    {
        readonly FrameCsvSerializer serializer;
        readonly CsvWriter          writer;
        readonly CsvParser          parser;

        public SensorCalibrationCsvSerializer(string separator=",")
        {
            this.serializer = new FrameCsvSerializer(separator);
            this.writer     = new CsvWriter(separator);
            this.parser     = new CsvParser(separator);
        }

        public void SerializeAndSave(string filepath, ISensorCalibration calibration)
        {
            var resultStrings = this.Serialize(calibration);

            // File.CreateText overwrites an existing file.
            using (var csvFile = File.CreateText(filepath)){
                foreach (var line in resultStrings)
                {
                    csvFile.WriteLine(line);
                }
            }
        }

        public IEnumerable<string> Serialize(ISensorCalibration calibration)
        {
            // The cast sends the call to the overload taking object; without it this overload
            // would call itself forever.
            return Serialize((object)calibration);
        }

        //----------------------------------------------------------
        // Deserialization
        //----------------------------------------------------------

        public SensorCalibration OpenAndDeserialize(string fileName)
        {
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var iStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)){
                using (var reader = new StreamReader(iStream)) {
                    using (var strReader  = (new FileEnumerable(reader, false)).GetEnumerator()) {
                        var sensorCalibration = this.Deserialize(strReader);
                        // The file name replaces any SensorName found in the header.
                        sensorCalibration.Name = Path.GetFileNameWithoutExtension(fileName);
                        return sensorCalibration;
                    }
                }
            }
        }

        public SensorCalibration Deserialize(IEnumerator<string> istream) { 
            string sensorName = string.Empty;

            while (true) { 
                // Пока не начнем читать данные, то нам интересна только заголовок файла
                if (false == istream.MoveNext()) throw EldedexException.User("Не найдены данные датчика");

                if (this.serializer.IsFrameHeader(istream.Current)) break;

                var headerStrings = this.parser.Parse(istream.Current);
                // A later SensorName row overwrites an earlier one.
                if (headerStrings.Length < 2) continue;       // пустая строка
                if (headerStrings[0] == "SensorName") sensorName = headerStrings[1];
            }

            var headersDictionary = new Dictionary<string,int>();

            var names = istream.Current.Split(',');
            
            for (int i = 0; i < names.Length; ++i) {
                // Names are stored upper-cased and trimmed; blank names are skipped, and a
                // repeated name makes Dictionary.Add throw ArgumentException.
                if (names[i].Length > 0) headersDictionary.Add(names[i].ToUpper().Trim(), i);
            }

            var list = new List<CalibrationFrame>();
            while (istream.MoveNext()) {
                var line = istream.Current;

                if (this.parser.IsEmpty(line)) continue;

                // The // line ends this sensor and stays the enumerator's current line, which is
                // how a set file separates sensors.
                if (line.StartsWith("//")) break;

                var frame = CalibrationFrame.FromString(line, headersDictionary);

                list.Add(frame);
            }

            var sensor = new SensorCalibration(list.ToArray());
            sensor.Name = sensorName;

            return sensor;
        }

        IEnumerable<string> serialize (SensorCalibrationSet set)
        {

            yield break;
        }

        IEnumerable<string> serialize(SensorCalibration calibration) {
            yield break;
        }

    }
}
