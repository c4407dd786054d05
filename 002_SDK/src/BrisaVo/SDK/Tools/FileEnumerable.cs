/*
 * Wraps a StreamReader as a string sequence. Each GetEnumerator call hands the same reader and
 * reset flag to a new FileEnumerator, so every enumeration reads from the one shared reader.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace BrisaVo.SDK.Tools
{
    /// <summary>
    /// The lines of a reader, as a sequence.
    /// </summary>
    class FileEnumerable : IEnumerable<string>
    {
        readonly StreamReader _reader;
        readonly bool _resetPosition;

        public FileEnumerable(StreamReader reader, bool resetPosition)
        {
            _reader = reader;
            _resetPosition = resetPosition;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return new FileEnumerator(_reader, _resetPosition);
        }

        /// <summary>
        /// The non-generic form returns the generic enumerator, so both interfaces enumerate alike.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
