/*
 * Reads a file holding several sensor calibrations, each placed at a point, together with an
 * optional image size, into one calibration set. The first line is discarded; each following line
 * is split with the SDK's CSV parser and dispatched on its first field. A key-index row gives the
 * location and hands the shared enumerator to the single-calibration serializer, which consumes
 * that calibration's lines before the loop resumes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Tools;
using static BrisaVo.SDK.Calibration.Serializers.SensorCalibrations.Tags;

namespace BrisaVo.SDK.Calibration.Serializers.SensorCalibrations
{
    public class SensorCalibrationSetCsvSerializer
    {
        private readonly SensorCalibrationCsvSerializer calibrationCsvSerializer;
        private readonly ICsvParser csvParser;

        public SensorCalibrationSetCsvSerializer()
        {
            var csvParser = SdkServiceLocator.CsvParser();
            calibrationCsvSerializer = new SensorCalibrationCsvSerializer(csvParser);
            this.csvParser = csvParser;
        }

        public ISensorCalibrationSet Deserialize(string filepath)
        {
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var streamReader = new StreamReader(stream))
            using (var enumerator = new FileEnumerable(streamReader, false).GetEnumerator())
            {
                return Deserialize(enumerator);
            }
        }

        private ISensorCalibrationSet Deserialize(IEnumerator<string> enumerator)
        {
            enumerator.MoveNext();
            // A default Size of zero is kept when the file has no image-size row.
            var result = new SensorCalibrationSet(default(Size));

            while (true)
            {
                enumerator.MoveNext();
                bool endOfFile = enumerator.Current == null;
                if (endOfFile)
                {
                    break;
                }

                string[] words = csvParser.Parse(enumerator.Current);
                // An image-size row replaces the whole set, so calibrations added before it are
                // dropped; rows with other tags are ignored.
                if (words[0] == catImageSize)
                {
                    var imageSize = new Size(int.Parse(words[1]), int.Parse(words[2])); 
                    result = new SensorCalibrationSet(imageSize);
                }
                else if (words[0] == catKeyIndex)
                {
                    // int.Parse throws FormatException if either coordinate field is not an
                    // integer.
                    var location = new Point(int.Parse(words[1]), int.Parse(words[2]));
                    var calibr = calibrationCsvSerializer.Deserialize(enumerator);
                    result.AddCalibration(calibr, location);
                }
            }

            return result;
        }
    }
}
