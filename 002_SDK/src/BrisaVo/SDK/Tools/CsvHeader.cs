using System.Collections.Generic;

namespace BrisaVo.SDK.Tools
{
    /// <summary>
    /// CSV header contains information about fields.
    /// </summary>
    class CsvHeader
    {
        readonly Dictionary<string, int> _fieldsNumberByName;

        public CsvHeader(Dictionary<string, int> fieldsNumberByName)
        {
            _fieldsNumberByName = fieldsNumberByName;
        }

        /// <summary>
        /// An empty first line makes the parser return null, which then fails in Parse(string[]).
        /// </summary>
        public static CsvHeader Parse(string firstLine)
        {
            var parser = new CsvParser();
            var fields = parser.Parse(firstLine);
            var header = Parse(fields);
            return header;
        }

        public static CsvHeader Parse(string[] fieldNames)
        {
            var fieldsNumberByName = new Dictionary<string, int>();

            for (var i = 0; i < fieldNames.Length; i++)
            {
                var fieldName = fieldNames[i];
                // Blank names are skipped but their positions are kept, so later columns keep
                // their original indices.
                if (!string.IsNullOrWhiteSpace(fieldName))
                {
                    //to exclude case sensitive issues, add each column name in UPPER case
                    fieldsNumberByName.Add(fieldName.ToUpper(), i);
                }
            }

            var csvHeaderRecord = new CsvHeader(fieldsNumberByName);
            return csvHeaderRecord;
        }

        /// <summary>
        /// Returns index of the field name (or -1 in case of error)
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public int GetIndex(string fieldName)
        {
            //to exclude case sensitive issuse, convert every attempt to UPPER case
            if (_fieldsNumberByName.TryGetValue(fieldName.ToUpper(), out int fieldIndex))
            {
                return fieldIndex;
            }
            return -1;
        }

        public void ReplaceHeader(string oldHeader, string newHeader)
        {
            //convert to uppercase because of possible case-sensitive issue
            oldHeader = oldHeader.ToUpper();

            if (!_fieldsNumberByName.ContainsKey(oldHeader))
                return;

            newHeader = newHeader.ToUpper();

            // Throws if newHeader already exists in any case; the old key is only removed after a
            // successful Add.
            _fieldsNumberByName.Add(newHeader, _fieldsNumberByName[oldHeader]);
            _fieldsNumberByName.Remove(oldHeader);
        }
    }
}
