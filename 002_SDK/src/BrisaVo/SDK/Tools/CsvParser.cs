using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BrisaVo.SDK.Tools
{
    class CsvParser : ICsvParser
    {
        private readonly Regex _regex;
        private readonly char _separator;
        private readonly char _escape;
        /// <summary>
        /// Scratch buffer shared by every Parse call on this instance: a single field longer than
        /// 100000 characters overflows it, and concurrent calls corrupt each other's fields.
        /// </summary>
        private readonly char[] _buffer = new char[100000];

        public CsvParser() : this(Csv.DELIMITER, @"""")
        {
        }

        public CsvParser(string separator) : this(separator, @"""")
        {
        }

        public CsvParser(string separator, string escape)
        {
            separator = separator ?? Csv.DELIMITER;
            // Only the first character of separator and escape is used by Parse; the regex is
            // built from the full strings.
            _separator = separator[0];

            if (string.IsNullOrEmpty(escape))
                escape = @"""";

            _escape = escape[0];

            // Replaced after _separator is taken, so only the regex sees "\n".
            if (separator == System.Environment.NewLine)
            {
                separator = "\n";
            }

            //pattern string
            var pattern =
                // Must have something in the field (accommodates "" check in Split)
                 @"((?<=^)" + escape + @"[^" + escape + @"]*" + escape +
                // Quote any other quotes in field (accommodates "" check in Split)
                @"|(?<=" + separator + @")" + escape + @"[^" + escape + @"]*" + escape +
                // Quote previous character if it is a quote
                @"|(?<!" + escape + @"[^" + escape + @"]*)" + escape + @"(?=[^" + escape + @"]*" + escape + @")" +
                // Quote last character if it is a quote
                @"|(?<!" + escape + @"[^" + escape + @"]*" + escape + @")" + escape + @"(?=" + separator + @"|$))" +

                // Matches no escape (can't have empty escape "") or is empty field ($ qualifies whole field, not line), 
                //except when clearly an empty field: "" works
               @"(?=[^" + escape + @"]" + separator + @"|" + separator + @"[^" + escape + @"]|^" + separator + @"$" + @"|^$)" +
                // Any character is sent in match group, including escapes
                @"(.*?)" +
                //separator is end of group or line end or file end
                @"(" + escape + @"?" + separator + @"|" + separator + @"?" + escape + @"|"
                + separator + @"|$)";

            // IgnorePatternWhitespace drops literal spaces from the pattern, so a space separator
            // or escape does not match as written.
            _regex = new Regex(pattern, RegexOptions.IgnorePatternWhitespace);
        }

        /// <summary>
        /// Parse line with the regex
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public string[] ParseRegex(string line)
        {
            MatchCollection matches = _regex.Matches(line);

            int count = matches.Count;

            // Drops the trailing empty match the regex yields at end of line; an empty line throws
            // here.
            count -= (line[line.Length - 1] == _separator) ? 0 : 1;//если последний символ не seprator, то на 1 меньше полей

            string[] fields = new string[count];
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = matches[i].Groups[2].Value;
            }
            return fields;
        }

        /// <summary>
        /// If this line has no items, or all of them are empty.
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public bool IsEmpty(string line)
        {
            bool returnVal;
            if (string.IsNullOrWhiteSpace(line))
            {
                returnVal = true;
            }
            else
            {
                var items = Parse(line);
                returnVal = items.All(string.IsNullOrEmpty);
            }
            return returnVal;
        }

        /// <summary>
        /// Parse line and return the results.
        /// </summary>
        /// <param name="line">String to parse.</param>
        /// <returns>One string per value</returns>
        public string[] Parse(string line)
        {
            string[] returnValue;
            // Null or empty input returns null rather than an empty array, so callers must check
            // for null.
            if (string.IsNullOrEmpty(line))
            {
                returnValue = null;
            }
            else
            {
                var list = new List<string>();
                var count = 0;
                var inQuotes = false;
                var prevEscape = false;
                foreach (var c in line)
                {
                    var afterEscape = prevEscape;
                    prevEscape = c == _escape;
                    if (c == _separator && !inQuotes)
                    {
                        list.Add(new string(_buffer, 0, count));
                        count = 0;
                    }
                    else if (c == _escape)
                    {
                        // Escape characters are toggles; a doubled quote "" inside a quoted field
                        // produces one quote.
                        if (!inQuotes && afterEscape)
                        {
                            _buffer[count] = c;
                            count++;
                        }
                        inQuotes = !inQuotes;
                    }
                    else
                    {
                        _buffer[count] = c;
                        count++;
                    }
                }
                // The last field is always added, so "a," yields two fields, the second empty.
                list.Add(new string(_buffer, 0, count));
                returnValue = list.ToArray();
            }
            return returnValue;
        }
    }
}
