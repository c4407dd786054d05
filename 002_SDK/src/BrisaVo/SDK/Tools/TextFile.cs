/*
 * Wraps a stored path and touches the file only when asked: GetStream opens a new StreamReader
 * that the caller must dispose, and ReadAllLines loads all lines at once.
 */
using System.IO;

namespace BrisaVo.SDK.Tools
{
    internal class TextFile : ITextFile
    {
        private readonly string _fileName;

        public TextFile(string fileName)
        {
            _fileName = fileName;
        }

        #region ITextFile Members

        public string FileNameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(_fileName); }
        }

        public string FilePath
        {
            get { return _fileName; }
        }

        public StreamReader GetStream()
        {
            var result = File.OpenText(_fileName);
            return result;
        }

        public string[] ReadAllLines()
        {
            var result = File.ReadAllLines(_fileName);
            return result;
        }

        public override string ToString()
        {
            // Path.GetFileName returns null only for a null path, and the coalesce turns that into
            // an empty name.
            var name = Path.GetFileName(_fileName) ?? "";
            return name;
        }

        #endregion
    }
}
