/*
 * Enumerates a StreamReader line by line: each MoveNext reads one line into Current and returns
 * false at end of stream, leaving Current null. By default the constructor rewinds to the start,
 * which needs a seekable stream. Dispose disposes the reader it was given.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace BrisaVo.SDK.Tools
{
    class FileEnumerator : IEnumerator<string>
    {
        readonly StreamReader _sr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _current;

        public FileEnumerator(StreamReader sr, bool resetPosition = true)
        {
            _sr = sr;
            if (resetPosition)
                Reset();
        }

        public void Dispose()
        {
            _sr.Dispose();
        }

        public bool MoveNext()
        {
            Current = _sr.ReadLine();
            return Current != null;
        }

        public void Reset()
        {
            _sr.BaseStream.Position = 0;
            // Without discarding, lines already buffered from the old position would still be
            // returned after the rewind.
            _sr.DiscardBufferedData();
        }

        public string Current
        {
            get { return _current; }
            private set { _current = value; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }
    }
}
