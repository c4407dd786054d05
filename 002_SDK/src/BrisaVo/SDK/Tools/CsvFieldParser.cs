/*
 * Reads one CSV record by column name. Parse splits the raw line with CsvParser and pairs the
 * fields with a CsvHeader, whose GetIndex resolves names case-insensitively. Missing columns and
 * unparsable text give null from GetNullableDouble and 0 from GetDouble and GetInt.
 */
namespace BrisaVo.SDK.Tools
{
    class CsvFieldParser
    {
        readonly CsvHeader _header;
        readonly string[] _fields;

        public CsvFieldParser(CsvHeader header, string[] fields)
        {
            _header = header;
            _fields = fields;
        }

        public static CsvFieldParser Parse(CsvHeader header, string rawString)
        {
            var parser = new CsvParser();
            var fields = parser.Parse(rawString);

            var record = new CsvFieldParser(header, fields);
            return record;
        }

        public double? GetNullableDouble(string fieldKey)
        {
            string fieldStr = GetField(fieldKey);
            // double.TryParse uses the current culture, so the decimal separator follows the
            // machine's locale; a null field simply fails to parse.
            if (double.TryParse(fieldStr, out double val))
            {
                return val;
            }
            return new double?();
        }

        public int GetInt(string fieldKey)
        {
            var fieldDouble = GetDouble(fieldKey);
            // Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; values beyond
            // the int range throw OverflowException.
            var val = System.Convert.ToInt32(fieldDouble);
            return val;
        }

        public double GetDouble(string fieldKey)
        {
            string fieldStr = GetField(fieldKey);
            // A failed parse leaves val at 0, so a missing field, an empty one and a literal 0 all
            // read as 0.
            double.TryParse(fieldStr, out double val);
            return val;
        }

        /// <summary>
        /// Returns Field (or null in case of error)
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        string GetField(string fieldKey)
        {
            var index = _header.GetIndex(fieldKey);
            // The record must hold a field at every header position that is asked for; an index
            // past the end of _fields throws.
            var value = (index > -1) ? _fields[index] : null;
            return value;
        }
    }
}
