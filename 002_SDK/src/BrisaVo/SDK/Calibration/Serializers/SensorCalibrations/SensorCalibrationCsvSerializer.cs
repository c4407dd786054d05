/*
 * Converts a single sensor calibration to and from CSV text lines, using one delimiter, taken from
 * the injected parser, for both writing and reading. Writing produces an end-index row, a name
 * row, a blank line, the full frame header and one row per frame. Frames without a save index come
 * first, ordered by date, and save-index frames follow, ordered by save index. Reading scans
 * forward to the frame header, picking up the name row on the way, maps header column names to
 * positions and turns each later non-empty row into a frame until a row starting with the
 * end-index tag. The enumerator-based Deserialize lets a caller pass a shared line enumerator, as
 * the set serializer does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools.Csv;
using static BrisaVo.SDK.Calibration.Serializers.SensorCalibrations.Tags;

namespace BrisaVo.SDK.Calibration.Serializers.SensorCalibrations
{
    public partial class SensorCalibrationCsvSerializer
    {
        /// <summary>
        /// Recognises the frame header row while reading; it is built for the same delimiter as the
        /// parser.
        /// </summary>
        private readonly IFrameCsvSerializer frameCsvSerializer;
        private readonly CsvWriter csvWriter;
        private readonly ICsvParser csvParser;

        /// <summary>
        /// The frame serializer, the writer and the parser all use the parser's delimiter, so lines
        /// written here split back into the same columns when read with the same parser.
        /// </summary>
        public SensorCalibrationCsvSerializer(ICsvParser csvParser)
        {
            frameCsvSerializer = new FrameCsvSerializerFactory().Create(csvParser.Delimiter);
            csvWriter = new CsvWriter(csvParser.Delimiter);
            this.csvParser = csvParser;
        }

        public void SerializeAndSave(string filepath, ISensorCalibration calibration)
        {
            // File.CreateText overwrites an existing file; the serialized lines are produced
            // lazily and written one by one as the iterator advances.
            using (var writer = File.CreateText(filepath))
            {
                foreach (var line in Serialize(calibration))
                {
                    writer.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Iterator method: no line is built until the caller enumerates, and each enumeration
        /// rebuilds the lines from the calibration's current state.
        /// </summary>
        public IEnumerable<string> Serialize(ISensorCalibration calibration)
        {
            yield return string.Join(csvWriter.Delimiter, catEndIndex, calibration.EndIndex.ToString());
            yield return string.Join(csvWriter.Delimiter, catName, calibration.Name);
            // The blank line separates the two metadata rows from the frame table.
            yield return string.Empty;

            foreach (var current in SerializeCalibrationLines(calibration))
            {
                yield return current;
            }

            yield return string.Empty;
        }

        public ISensorCalibration OpenAndDeserialize(string filepath)
        {
            // FileShare.ReadWrite lets the file be opened even while another handle has it open
            // for writing.
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var streamReader = new StreamReader(stream))
            using (var enumerator = new FileEnumerable(streamReader, false).GetEnumerator())
            {
                var sensorCalibration = ReadCalibration(enumerator);
                // The stored name row is replaced by the file name without extension, e.g.
                // "left.csv" gives "left".
                sensorCalibration.Name = Path.GetFileNameWithoutExtension(filepath);
                return sensorCalibration;
            }
        }

        /// <summary>
        /// Unlike OpenAndDeserialize, this keeps the name read from the name row, and the
        /// enumerator is left on the last line consumed, so the caller can continue reading from
        /// there.
        /// </summary>
        public ISensorCalibration Deserialize(IEnumerator<string> enumerator)
        {
            var sensorCalibration = ReadCalibration(enumerator);
            return sensorCalibration;
        }

        /// <summary>
        /// Reads in three phases: metadata rows up to the frame header, the header itself, then
        /// frame rows. It throws a user-facing exception if the input ends before any frame header
        /// is found.
        /// </summary>
        private SensorCalibration ReadCalibration(IEnumerator<string> enumerator)
        {
            var calibrationName = string.Empty;
            while (true)
            {
                if (!enumerator.MoveNext())
                {
                    throw EldedexException.User("ERROR_SENSOR_CALIBR_NOT_FOUND");
                }

                // The header line ends the metadata phase and stays as enumerator.Current for the
                // column mapping below.
                if (frameCsvSerializer.IsFrameHeader(enumerator.Current))
                {
                    break;
                }

                var words = csvParser.Parse(enumerator.Current);
                // Rows with fewer than two fields cannot carry a tag and a value, so blank or
                // single-field lines are skipped.
                if (words.Length < 2)
                {
                    continue;
                }

                // Other tags, including the end-index row, are ignored here; if several name rows
                // appear, the last one wins.
                if (words[0] == catName)
                {
                    calibrationName = words[1];
                }
            }

            // Maps each upper-cased, trimmed header name to its column index, so frame rows are
            // read by name rather than position; e.g. a header of DATE, empty, Amplitude gives
            // DATE to 0 and AMPLITUDE to 2. Empty header cells are left out, and a repeated name
            // makes Dictionary.Add throw.
            var indexMapping = new Dictionary<string, int>();
            var headerWords = csvParser.Parse(enumerator.Current);

            int i = 0;
            while (i < headerWords.Length)
            {
                if (headerWords[i].Length > 0)
                {
                    indexMapping.Add(headerWords[i].ToUpper().Trim(), i);
                }
                ++i;
            }

            var frames = new List<CalibrationFrame>();
            while (enumerator.MoveNext())
            {
                var line = enumerator.Current;
                // Empty rows between frames are skipped rather than ending the table.
                if (csvParser.IsEmpty(line))
                {
                    continue;
                }
                // A row beginning with the end-index tag ends the frame table; that row is
                // consumed and not parsed as a frame. End of input also ends the table.
                if (line.StartsWith(catEndIndex))
                {
                    break;
                }
                var frame = CalibrationFrame.FromCsvRow(line, indexMapping);
                frames.Add(frame);
            }
            // Frames keep file order here; only writing reorders them.
            var sensorCalibration = new SensorCalibration(frames.ToArray())
                {
                    Name = calibrationName
                };
            return sensorCalibration;
        }

        private IEnumerable<string> SerializeCalibrationSet(ISensorCalibrationSet sensorCalibrationSet)
        {
            foreach (var sensorCalibration in sensorCalibrationSet.Calibrations)
            {
                var location = sensorCalibrationSet.Locations[sensorCalibration];
                yield return string.Join(csvWriter.Delimiter, catKeyIndex, location.X, location.Y);
                foreach (var line in Serialize(sensorCalibration))
                {
                    yield return line;
                }
            }
        }

        /// <summary>
        /// Returns a new list: frames without a save index ordered by Date, then save-index frames
        /// ordered by SaveIndex. E.g. A (date 2), B (save index 5), C (date 1), D (save index 3)
        /// come out as C, A, D, B. OrderBy is stable, so equal keys keep their input order.
        /// </summary>
        private IList<ICalibrationFrame> SortFrames(IList<ICalibrationFrame> frames)
        {
            var result = new List<ICalibrationFrame>();
            result.AddRange(frames.Where(f => !f.IsSaveIndex)
                .OrderBy(f => f.Date));
            result.AddRange(frames.Where(f => f.IsSaveIndex)
                .OrderBy(f => f.SaveIndex));
            return result;
        }

        private IEnumerable<string> SerializeCalibrationLines(ISensorCalibration calibration)
        {
            // The same header string is written as the table's first row and given to each row
            // builder, so each row is built against the columns of the header written above it.
            var headerLine = CalibrationFrame.GetFullHeader(csvWriter.Delimiter);
            yield return headerLine;

            var frames = SortFrames(calibration.SensorCalibrations);
            foreach (var frame in frames)
            {
                var lineBuilder = new CsvLineBuilder(headerLine);
                // Each name given to DefineVaue or Append selects a header column, and the
                // following SetValue supplies this frame's value for it.
                var line = lineBuilder.DefineVaue("SENSORY").SetValue(frame.SensorIndex)
                              .Append("DATE").SetValue(frame.Date)
                              .Append("SOURCE A").SetValue(frame.SourceAMeasurementValue)
                              .Append("SOURCE PHASE").SetValue(frame.SourcePhase)
                              .Append("SAVE INDEX").SetValue(frame.SaveIndex)
                              .Append("SAVE ORDER INDEX").SetValue(frame.SaveOrderIndex)
                              .Append("HIC").SetValue(frame.HostInformationCode)
                              .Append("I CODE").SetValue(frame.InformationCode)
                              .Append("IS SAVE INDEX").SetValue(frame.IsSaveIndex)
                              .Append("LOCAL INDEX").SetValue(frame.IsLocalIndex)
                              .Append("LOCAL").SetValue(frame.LocalIndex)
                              .Append("GLOBAL").SetValue(frame.GlobalIndex)
                              .Append("AMPLITUDE").SetValue(frame.Amplitude)
                              .Append("COMPENSATION FROM Z AMPL").SetValue(frame.CompensationSensorValue)
                              .Append("MAX AMPL").SetValue(frame.MaxAmplitude)
                              .Append("DOWELL CONFIGURATION NUMBER").SetValue(frame.DowellConfigurationNumber)
                              .Append("SOURCE A CST").SetValue(frame.SourceACstPower)
                              .Append("CURRENT OF DOWELL").SetValue(frame.CurrentOfDowell)
                              .ToString();
                yield return line;
            }
        }
    }
}
