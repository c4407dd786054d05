/*
 * Converts a raw-to-us measure to and from CSV text. Inside the measure, resistances are integers
 * in hundredths of an ohm; in the file they are ohms. Reading averages every raw sample per gain,
 * delay and resistance. It then builds one table per gain/delay pair, with the average raw in
 * column 0 and a scaled value derived from the resistance in column 1.
 */
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BrisaVo.SDK.Calibration.Serializers
{
    // Serialization and backward compatibility for CSV previous xs format
    class RawToUsCsvSerializer
    {
        public RawToUsCsvSerializer() { }

        /// <summary>
        /// Serialize RawToUs to the text CSV format
        /// </summary>
        internal string Serialize(RawToUsMeasure source)
        {
            var serialized = new StringBuilder();
            serialized.AppendLine(string.Format("{0},{1},{2},{3},{4},{5}" ,"gain", "delay", "point", "ohms", "raw", "us" ));

            foreach (var gain in source.GainInd.Keys)
            foreach (var delay in source.DelayInd.Keys)
            {
                // Combinations absent from the data have no table.
                var items = source.CalPoints[source.GainInd[gain], source.DelayInd[delay]];
                if (items == null)
                    continue;
                var point = 0;
                foreach (var ohms in source.Ohms)
                {
                    var value = ohms / 100.0;
                    point ++;
                    // Rows are read from the end, so point 1 takes the last row. Deserialize
                    // stores Ohms[k] at row Count - k, so each resistance is written with its own
                    // raw.
                    ushort raw= items[items.GetLength(0) - point, 0 ];
                    // InvariantCulture keeps the decimal point a dot, so it cannot clash with the
                    // comma separator; 12345 is written as 123.45.
                    serialized.AppendLine( string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", gain, delay, point, value, raw) );
                }
            }

            return serialized.ToString();
        }

        //
        // Deserialize from text CSV format
        //
        internal RawToUsMeasure Deserialize(ITextFile source) 
        {
            var target = new RawToUsMeasure() { Name = source.FileNameWithoutExtension };

            // sums counts samples and tots adds their raw values, both keyed by gain, delay and
            // resistance in hundredths of an ohm.
            var sums = new SortedDictionary<int, SortedDictionary<int, SortedDictionary<int, int>>>();
            var tots = new SortedDictionary<int, SortedDictionary<int, SortedDictionary<int, long>>>();

            using (var stream = source.GetStream()){
                var header = CsvHeader.Parse(stream.ReadLine());
                header.ReplaceHeader("us", "ohms");

                while (false == stream.EndOfStream) {
                    var parser  = CsvFieldParser.Parse(header, stream.ReadLine() );
                    var ohms    = Convert.ToInt32(parser.GetDouble("ohms") * 100.0);
                    var point   = parser.GetInt("point");

                    // Rows with point 101 or higher, or with a zero resistance, are ignored.
                    if (point >= 101) continue;
                    if (ohms == 0) continue;

                    var gain    = parser.GetInt("gain");
                    var delay   = parser.GetInt("delay");

                    if (!target.GainInd.ContainsKey(gain)) { target.GainInd.Add(gain, 0); }
                    if (!target.DelayInd.ContainsKey(delay)) { target.DelayInd.Add(delay, 0); }
                    if (!target.Ohms.Contains(ohms)) { target.Ohms.Add(ohms); }

                    if (!sums.ContainsKey(gain))
                    {
                        sums.Add(gain, new SortedDictionary<int, SortedDictionary<int, int>>());
                        tots.Add(gain, new SortedDictionary<int, SortedDictionary<int, long>>());
                    }

                    if (!sums[gain].ContainsKey(delay))
                    {
                        sums[gain].Add(delay, new SortedDictionary<int, int>());
                        tots[gain].Add(delay, new SortedDictionary<int, long>());
                    }

                    if (!sums[gain][delay].ContainsKey(ohms))
                    {
                        sums[gain][delay].Add(ohms, 0);
                        tots[gain][delay].Add(ohms, 0);
                    }

                    sums[gain][delay][ohms] ++;
                    tots[gain][delay][ohms] += parser.GetInt("raw");
                }
            }

            var i = 0;
            var gainCount = target.GainInd.Keys.Count;
            // Indices become 0, 1, 2… in ascending key order, giving each key's position in
            // CalPoints.
            for (var index = 0; index < gainCount; index++) target.GainInd[target.GainInd.Keys[index]] = i++;
            i = 0;
            var delayCount = target.DelayInd.Keys.Count;
            for (var index = 0; index < delayCount; index++) target.DelayInd[target.DelayInd.Keys[index]] = i++;

            // The smallest resistance sets the frame scale; Min throws InvalidOperationException
            // if no row was kept.
            var maxOhm = target.Ohms.Min();

            target.CalPoints    = new ushort[target.GainInd.Count , target.DelayInd.Count][,];
            target.FrameScale   = new ScaleCalculator().CalcUsScale(maxOhm);

            foreach (var gain in tots.Keys) {
                var loadGain = target.GainInd[gain];

                foreach (var delay in tots[gain].Keys) {
                    var loadDelay = target.DelayInd[delay];
                    // Row 0 stays (0, 0), anchoring the curve at raw 0; the resistances fill rows
                    // 1 to Count.
                    target.CalPoints[loadGain, loadDelay] = new ushort[target.Ohms.Count + 1, 2];

                    foreach (var v in tots[gain][delay].Keys) {

                        var pointIndex = target.Ohms.FindIndex(point => point == v);

                        // Average raw, rounded by adding 0.5 before truncation: samples 100 and
                        // 103 give 102.
                        target.CalPoints[loadGain, loadDelay][target.Ohms.Count - pointIndex, 0] =  
                            (ushort)((1.0 * tots[gain][delay][v]  / sums[gain][delay][v]) + 0.5);

                        // Equals 60000 × smallest/this resistance. Example: a smallest resistance
                        // of 10 ohms gives FrameScale 0.6, so 10 ohms maps to 60000 and 20 ohms to
                        // 30000.
                        target.CalPoints[loadGain, loadDelay][target.Ohms.Count - pointIndex, 1] = 
                            (ushort)(1.0e6 / (v / 100.0) * target.FrameScale);
                    }

                }
            }

            return target;
        }
    }
}
