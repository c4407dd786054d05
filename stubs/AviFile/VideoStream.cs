// Stand-in for the AviFile wrapper's VideoStream (not the real library): appends PNG frames to its
// AviManager's file, or reads frames back from it by index.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace AviFile
{
    public class VideoStream
    {
        private readonly AviManager _manager;
        private readonly long[] _offsets;
        private FileStream _reader;
        private int _written;

        internal VideoStream(AviManager manager, long[] offsets, int count)
        {
            _manager = manager;
            _offsets = offsets;
            _written = count;
        }

        /// <summary>Frames written so far, or frames in the file when reading.</summary>
        public int CountFrames => _written;

        public void AddFrame(Bitmap bmp)
        {
            if (_offsets != null)
            {
                throw new InvalidOperationException("The stream was opened for reading.");
            }

            using (var png = new MemoryStream())
            {
                bmp.Save(png, ImageFormat.Png);
                _manager.WriteFrame(png.ToArray());
            }

            _written++;
        }

        /// <summary>Opens the file for GetBitmap.</summary>
        public void GetFrameOpen()
        {
            if (_offsets == null)
            {
                throw new InvalidOperationException("The stream was opened for writing.");
            }

            if (_reader == null)
            {
                _reader = new FileStream(_manager.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }
        }

        /// <summary>The frame at position (0-based), decoded into a new bitmap.</summary>
        public Bitmap GetBitmap(int position)
        {
            if (_reader == null)
            {
                throw new InvalidOperationException("GetFrameOpen was not called.");
            }

            if (position < 0 || position >= _offsets.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(position), position, $"The stream has {_offsets.Length} frames.");
            }

            byte[] png;
            lock (_reader)
            {
                _reader.Position = _offsets[position];
                var reader = new BinaryReader(_reader);
                png = reader.ReadBytes(reader.ReadInt32());
            }

            using (var memory = new MemoryStream(png))
            using (var image = Image.FromStream(memory))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>Releases the file opened by GetFrameOpen; does nothing otherwise.</summary>
        public void GetFrameClose()
        {
            _reader?.Dispose();
            _reader = null;
        }
    }
}
