/*
 * Reads a file that holds several sensor calibrations, each placed at a position in a frame of
 * given size. A Frame line sets the size, and a Pos line hands the shared line enumerator to the
 * single-sensor deserializer, which consumes that sensor's lines. Other lines are ignored.
 */
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Tools;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace BrisaVo.SDK.Calibration
{
    internal class SensorCalibrationSetCsvSerializer
    {
        readonly SensorCalibrationCsvSerializer  sensorSerializer;
        readonly CsvParser                       parser;

        public SensorCalibrationSetCsvSerializer(string separator = ",")
        {
            this.sensorSerializer       = new SensorCalibrationCsvSerializer(separator);
            this.parser                 = new CsvParser(separator);
        }

        //----------------------------------------------------------
        // Deserialization
        //----------------------------------------------------------
        public SensorCalibrationSet Deserialize(string fileName)
        {
            using (var iStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)){
                using (var reader = new StreamReader(iStream)) {
                    using (var strReader  = (new FileEnumerable(reader, false)).GetEnumerator()) {
                        return deserialize(strReader);
                    }
                }
            }
        }

        private SensorCalibrationSet deserialize(IEnumerator<string> iStream)
        {
            // The first line is skipped whatever it holds.
            iStream.MoveNext();

            // A zero-size set exists from the start, so Pos lines before any Frame line still have
            // a target.
            var set = new SensorCalibrationSet(new Size(0,0));
            while (true){
                // end of file
                iStream.MoveNext();
                // A null current line is taken as the end of input.
                if (iStream.Current == null) return set;

                var line    = this.parser.Parse(iStream.Current);

                if (line[0] == "Frame"){
                    var sensorSize  = new Size(int.Parse(line[1]), int.Parse(line[2]));
                    // Each Frame line starts a new set, dropping sensors added to the previous
                    // one.
                    set             = new SensorCalibrationSet(sensorSize);
                }
                else if (line[0] == "Pos") {
                    var sensorPos = new Point(int.Parse(line[1]), int.Parse(line[2]));
                    var sensor    =  this.sensorSerializer.Deserialize(iStream);

                    set.AddCalibration(sensor, sensorPos);
                }
            }
        }

    }
}
