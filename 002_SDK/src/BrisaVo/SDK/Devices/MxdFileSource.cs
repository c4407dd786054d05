/*
 * Wraps a data source that is either a file path or an already open stream. Each source carries a
 * name, taken from the file name without its extension or given by the caller. The name drives
 * display, equality and hashing. It also yields a five-character serial number that follows an _MX
 * or _MYX prefix.
 */
namespace BrisaVo.SDK.Devices
{
    using Api;
    using System;
    using System.Diagnostics;
    using System.IO;

    public class MxdFileSource
    {
        private readonly string _filePath;
        private readonly Stream _sourceStream;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _name;

        public MxdFileSource(string filePath)
        {
            _filePath = filePath;
            _name = Path.GetFileNameWithoutExtension(filePath);
        }

        public MxdFileSource(Stream stream, string name)
        {
            _sourceStream = stream;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// A path-based source opens a new read stream on each call, and the caller owns that
        /// stream. A stream-based source returns the same stream instance every time.
        /// </summary>
        public Stream GetStream()
        {
            var stream = _sourceStream == null ? File.OpenRead(_filePath) : _sourceStream;
            return stream;
        }

        /// <summary>
        /// Parses serial number from the name of the current file 
        /// </summary>
        public SerialNumber ParseSerialNumber()
        {
            // Tries the _MX prefix first and falls back to _MYX when the first attempt yields
            // SerialNumber.Empty.
            SerialNumber num = Parse("_MX");

            if (num != SerialNumber.Empty)
            {
                return num;
            }
            else
            {
                return Parse("_MYX");
            }
        }

        /// <summary>
        /// The name must start with the prefix and hold one further character plus five more. That
        /// extra character is skipped, not checked. Example: "_MX_01234rest" gives "01234", while
        /// "_MX_12" is shorter than 9 characters and gives Empty.
        /// </summary>
        private SerialNumber Parse(string toParse)
        {
            var start = toParse + "_";

            if (!Name.StartsWith(toParse) || Name.Length < start.Length + 5)
            {
                return SerialNumber.Empty;
            }

            var len = 5;
            var numAsString = Name.Substring(start.Length, len);
            var num = SerialNumber.Parse(numAsString);
            return num;
        }

        public override string ToString()
        {
            var str = Name;
            return str;
        }

        protected bool Equals(MxdFileSource other)
        {
            bool isEqual = string.Equals(Name, other.Name);
            return isEqual;
        }

        /// <summary>
        /// Two sources are equal when they have the same runtime type and the same name, whatever
        /// their path or stream. GetHashCode also uses only the name, which keeps the two
        /// consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            var isEqual = Equals((MxdFileSource)obj);
            return isEqual;
        }

        public override int GetHashCode()
        {
            var hashCode = (Name != null ? Name.GetHashCode() : 0);
            return hashCode;
        }
    }
}
