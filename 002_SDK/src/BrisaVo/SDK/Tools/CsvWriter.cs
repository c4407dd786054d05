/*
 * Joins values into one CSV line with the given delimiter via string.Join. Each value's ToString
 * text is written as it is, with no quoting, and null values become empty fields.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Tools
{
    class CsvWriter
    {
        readonly string Delimiter;

        public CsvWriter(string delimiter)
        {
            Delimiter = delimiter;
        }

        /// <summary>
        /// Write Csv fields separated by the delimiter
        /// </summary>
        /// <param name="fields"></param>
        public string Combine(params object[] fields)
        {
            var returnStr = string.Join(Delimiter, fields);
            return returnStr;
        }

        /// <summary>
        /// A List&lt;int&gt; binds to this overload rather than the object one, because a sequence
        /// of ints is not an IEnumerable&lt;object&gt;.
        /// </summary>
        public string Combine(IEnumerable<int> fields) 
        {
            var returnStr = string.Join(Delimiter, fields);
            return returnStr; ;
        }

        public string Combine(IEnumerable<object> fields)
        {
            var returnStr = string.Join(Delimiter, fields);
            return returnStr;
        }
    }
}
