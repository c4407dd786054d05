// Stand-in for the AviFile wrapper's AviManager (not the real library, which drives avifil32). It
// writes one video stream to a file of its own simple format under whatever name it is given:
//   "SAVI", int32 version 1, uint32 fccType, uint32 fccHandler, double frame rate,
//   int32 width, int32 height (of the first frame), then per frame an int32 length and a PNG.
// Opened for reading, it indexes the frames of such a file.
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace AviFile
{
    public class AviManager
    {
        internal const string Magic = "SAVI";
        internal const int Version = 1;

        private readonly string _fileName;
        private readonly bool _read;
        private readonly object _sync = new object();
        private BinaryWriter _writer;
        private VideoStream _stream;

        /// <summary>open true reads an existing file; false creates (or empties) it for writing.</summary>
        public AviManager(string fileName, bool open)
        {
            _fileName = fileName;
            _read = open;
            if (!open)
            {
                _writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.ASCII);
            }
            else if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("No video file.", fileName);
            }
        }

        /// <summary>Starts the file's one video stream; firstFrame gives its size and is written as frame 0.</summary>
        public VideoStream AddVideoStream(Avi.AVICOMPRESSOPTIONS compressOptions, double frameRate, Bitmap firstFrame)
        {
            lock (_sync)
            {
                if (_read || _writer == null)
                {
                    throw new InvalidOperationException("The video file is not open for writing.");
                }

                if (_stream != null)
                {
                    throw new InvalidOperationException("The video file already has its video stream.");
                }

                _writer.Write(Encoding.ASCII.GetBytes(Magic));
                _writer.Write(Version);
                _writer.Write(compressOptions.fccType);
                _writer.Write(compressOptions.fccHandler);
                _writer.Write(frameRate);
                _writer.Write(firstFrame.Width);
                _writer.Write(firstFrame.Height);
                _stream = new VideoStream(this, null, 0);
                _stream.AddFrame(firstFrame);
                return _stream;
            }
        }

        /// <summary>The file's video stream, with its frames indexed.</summary>
        public VideoStream GetVideoStream()
        {
            if (!_read)
            {
                throw new InvalidOperationException("The video file is open for writing.");
            }

            using (var file = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new BinaryReader(file, Encoding.ASCII))
            {
                if (file.Length < 32 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != Magic || reader.ReadInt32() != Version)
                {
                    throw new InvalidDataException("Not a video file of this format: " + _fileName);
                }

                file.Position = 32;
                var offsets = new System.Collections.Generic.List<long>();
                // A frame cut short (a file still being written) is left out.
                while (file.Length - file.Position >= 4)
                {
                    var length = reader.ReadInt32();
                    if (length < 0 || file.Length - file.Position < length)
                    {
                        break;
                    }

                    offsets.Add(file.Position - 4);
                    file.Position += length;
                }

                return new VideoStream(this, offsets.ToArray(), offsets.Count);
            }
        }

        /// <summary>Finishes the file. Safe to call twice.</summary>
        public void Close()
        {
            lock (_sync)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }

        internal string FileName => _fileName;

        internal void WriteFrame(byte[] png)
        {
            lock (_sync)
            {
                if (_writer == null)
                {
                    throw new InvalidOperationException("The video file is closed.");
                }

                _writer.Write(png.Length);
                _writer.Write(png);
                _writer.Flush();
            }
        }
    }
}
