/*
 * Writes line adjustment records as CSV lines and reads them back by column name. The format
 * strings are fetched from CsvsFormatNonLocalizable by number.
 */
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Tools;
using System.Collections.Generic;
using System.Text;

namespace BrisaVo.SDK.Calibration
{
    class LineAdjustmentCsvSerializer
    {
        public string Serialize(List<LineAdjustmentDto> dtos, bool includeHeader)
        {
            StringBuilder sb = new StringBuilder();
            if (includeHeader)
            {
                // Deserialize looks columns up by these names, so renaming one here needs the same
                // change there.
                sb.AppendLine(string.Format(CsvsFormatNonLocalizable.GetString(145), "g", "d", "ru", "raw", "nt", "rt"));
            }

            foreach (LineAdjustmentDto dto in dtos)
                sb.AppendLine(string.Format(CsvsFormatNonLocalizable.GetString(142), dto.Gain, dto.Delay, dto.SenCell, dto.Ohm, dto.Raw));

            return sb.ToString();
        }

        public List<LineAdjustmentDto> Deserialize(ITextFile textFile)
        {
            List<LineAdjustmentDto> res = new List<LineAdjustmentDto>();

            using (var reader = textFile.GetStream())
            {
                // The first line must be the header; each later line's fields are then fetched by
                // header name.
                CsvHeader ch = CsvHeader.Parse(reader.ReadLine());
                while (!reader.EndOfStream)
                {
                    CsvFieldParser line = CsvFieldParser.Parse(ch, reader.ReadLine());
                    int cell = line.GetInt("ru");
                    // Rows whose cell number is below 101 are dropped, so 100 is skipped and 101
                    // is kept.
                    if (cell < 101)
                        continue;

                    // The columns cross over here: Ohm is read from the raw column and Raw from
                    // the rt column.
                    res.Add(new LineAdjustmentDto
                    {
                        Gain = line.GetInt("g"),
                        Delay = line.GetInt("d"),
                        Ohm = line.GetDouble("raw"),
                        Raw = line.GetDouble("rt"),
                        SenCell = cell
                    });
                }
            }

            return res;
        }
    }
}
