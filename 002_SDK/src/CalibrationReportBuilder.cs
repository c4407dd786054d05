/*
 * Turns calibration CSV rows into a RawToUsMeasure and writes a measure back out as CSV.
 * ParseSource renames the header's Ohm column to Ohms and passes each non-empty data row to
 * AddTrial. AddTrial sums Time and counts trials per gain, delay and scaled ohm in two parallel
 * nested dictionaries. BuildCalPoints then numbers the gains and delays and averages those sums
 * into one table per pair. FormatReport reads those tables with the same row arithmetic used to
 * fill them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrisaVo.SDK.Calibration.RawToUsConverters;

internal sealed class CalibrationReportBuilder
{
    #region Constructors
    public CalibrationReportBuilder()
    {
    }
    #endregion

    #region Functions

    public string FormatReport(RawToUsMeasure measure)
    {
        int ohmind;
        var result = new StringBuilder("Gain,Delay,Ohm,Depth,Rel. Time");
        result.AppendLine();
        foreach (var gind in measure.GainInd.Keys)
        {
            foreach (var dind in measure.DelayInd.Keys)
            {
                var line = measure.CalPoints[measure.GainInd[gind], measure.DelayInd[dind]];
                // Gain/delay pairs never seen in the source have no table and are skipped.
                if (line == null)
                    continue;
                ohmind = 0;
                foreach (var ohm in measure.Ohms)
                {
                    var depth = ohm / 100.0;
                    ohmind++;
                    // ohmind starts at 1, so row GetLength(0) - ohmind equals Ohms.Count - (ohmind
                    // - 1), the row filled for Ohms[ohmind - 1]. The Ohm column gets this 1-based
                    // position, and depth is the value unscaled, e.g. 150 gives 1.5.
                    var time = line[line.GetLength(0) - ohmind, 0];
                    result.AppendLine(FormattableString.Invariant($"{gind},{dind},{ohmind},{depth},{time}"));
                }
            }
        }
        return result.ToString();
    }
    public RawToUsMeasure ParseSource(CalibrationSource source)
    {
        var result = new RawToUsMeasure { Name = source.LoadedFilePath };
        var valueTimesDict = new SortedDictionary<int, SortedDictionary<int, SortedDictionary<int, long>>>();
        var alltrials = new SortedDictionary<int, SortedDictionary<int, SortedDictionary<int, int>>>();
        var lines = source.LoadedFile;
        var header = CsvHeaderMap.FromCsvLine(lines.First());
        header.RenameColumn("Ohm", "Ohms");
        foreach (var line in lines.Skip(1))
        {
            if (string.IsNullOrEmpty(line))
                continue;
            AddTrial(line, header, result, valueTimesDict, alltrials);
        }
        BuildCalPoints(result, valueTimesDict, alltrials);
        return result;
    }

    private void AddTrial(string line, CsvHeaderMap header, RawToUsMeasure rtu, SortedDictionary<int, SortedDictionary<int, SortedDictionary<int, long>>> valueTimesDict, SortedDictionary<int, SortedDictionary<int,SortedDictionary<int,int>>> trials)
    {
        //getting each trial one by one
        var row = CsvTable.FromCsv(header, line);
        // Ohms is stored scaled by 100 and rounded by Convert.ToInt32, e.g. 1.5 becomes 150.
        int ohm = Convert.ToInt32(row.GetDouble("Ohms") * 100);

        // Rows with Rec of 101 or more, or with a scaled ohm of 0, add nothing.
        if (row.GetInt("Rec") >= 101 || ohm == 0)
            return;

        var gainV = row.GetInt("Gain");
        var delayV =  row.GetInt("Delay");

        // Index values are placeholders until BuildCalPoints assigns them.
        if (!rtu.GainInd.ContainsKey(gainV))
            rtu.GainInd.Add(gainV, 0);
        if (!rtu.DelayInd.ContainsKey(delayV))
            rtu.DelayInd.Add(delayV, 0);
        // Ohms keeps first-seen order, and that order decides each value's table row.
        if (!rtu.Ohms.Contains(ohm))
            rtu.Ohms.Add(ohm);

        if (!trials.ContainsKey(gainV))
        {
            trials.Add(gainV, new SortedDictionary<int,SortedDictionary<int,int>>());
            valueTimesDict.Add(gainV, new SortedDictionary<int, SortedDictionary<int, long>>());
        }
        if (!trials[gainV].ContainsKey(delayV))
        {
            trials[gainV].Add(delayV, new SortedDictionary<int, int>());
            valueTimesDict[gainV].Add(delayV, new SortedDictionary<int, long>());
        }
        if (!trials[gainV][delayV].ContainsKey(ohm))
        {
            trials[gainV][delayV].Add(ohm, 0);
            valueTimesDict[gainV][delayV].Add(ohm, 0);
        }

        trials[gainV][delayV][ohm]++;
        valueTimesDict[gainV][delayV][ohm] += row.GetInt("Time");
    }

    private void BuildCalPoints(RawToUsMeasure measure, SortedDictionary<int,SortedDictionary<int,SortedDictionary<int,long>>> valueTimesDict, SortedDictionary<int,SortedDictionary<int,SortedDictionary<int,int>>> trials)
    {
        var ind = 0;
        var num = measure.GainInd.Keys.Count;

        for (var i = 0; i < num; i++)
        {
            // SortedList keys ascend, so gains 1, 4 and 16 get indices 0, 1 and 2, whatever order
            // they appeared in.
            measure.GainInd[measure.GainInd.Keys[i]] = ind++;
        }

        ind = 0;
        num = measure.DelayInd.Keys.Count;
        for (var i = 0; i < num; i++)
        {
            measure.DelayInd[measure.DelayInd.Keys[i]] = ind++;
        }

        // Min throws when no row was accepted, because Ohms is then empty.
        var minohm = measure.Ohms.Min(x => x);
        measure.CalPoints = new ushort[measure.GainInd.Count, measure.DelayInd.Count][,];
        measure.FrameScale = new RateConverter().ConvertToPerMinute(minohm);

        foreach (var i in valueTimesDict.Keys)
        {
            var gainI = measure.GainInd[i];
            foreach (var j in valueTimesDict[i].Keys)
            {
                var delayI = measure.DelayInd[j];
                // Row 0 stays zero. The ohm at list position p fills row Ohms.Count - p, with the
                // averaged time in column 0 and, in column 1, 1e6 divided by the unscaled ohm and
                // multiplied by FrameScale.
                measure.CalPoints[gainI, delayI] = new ushort[measure.Ohms.Count + 1, 2];
                foreach (var k in valueTimesDict[i][j].Keys)
                {
                    var ohmI = measure.Ohms.FindIndex(x => x == k);
                    // Averages round half up: 302 over 4 trials gives 75.5 + 0.5, stored as 76.
                    measure.CalPoints[gainI, delayI][measure.Ohms.Count - ohmI, 0] = (ushort)((double)valueTimesDict[i][j][k] / trials[i][j][k] + 0.5);
                    measure.CalPoints[gainI, delayI][measure.Ohms.Count - ohmI, 1] = (ushort)(1e6 / (k / 100.0) * measure.FrameScale);
                }
            }
        }
    }
    #endregion
}
