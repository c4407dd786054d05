// Stand-in for the AviFile wrapper's Avi class (avifil32 declarations; not the real library): the
// compression options and FOURCC helpers the callers use. The stand-in records the stream type and
// codec FOURCC in its file; it compresses nothing.
using System;

namespace AviFile
{
    public static class Avi
    {
        /// <summary>FOURCC "vids".</summary>
        public static readonly int streamtypeVIDEO = mmioStringToFOURCC("vids", 0);

        /// <summary>Packs the first four characters (padded with spaces) into an int, first character in the low byte. No flags are supported.</summary>
        public static int mmioStringToFOURCC(string sz, int uFlags)
        {
            var text = (sz ?? string.Empty).PadRight(4).Substring(0, 4);
            return text[0] | text[1] << 8 | text[2] << 16 | text[3] << 24;
        }

        public struct AVICOMPRESSOPTIONS
        {
            public uint fccType;
            public uint fccHandler;
            public uint dwKeyFrameEvery;
            public uint dwQuality;
            public uint dwBytesPerSecond;
            public uint dwFlags;
            public IntPtr lpFormat;
            public uint cbFormat;
            public IntPtr lpParms;
            public uint cbParms;
            public uint dwInterleaveEvery;
        }

        public class AVICOMPRESSOPTIONS_CLASS
        {
            public uint fccType;
            public uint fccHandler;
            public uint dwKeyFrameEvery;
            public uint dwQuality;
            public uint dwBytesPerSecond;
            public uint dwFlags;
            public IntPtr lpFormat;
            public uint cbFormat;
            public IntPtr lpParms;
            public uint cbParms;
            public uint dwInterleaveEvery;

            public AVICOMPRESSOPTIONS ToStruct() => new AVICOMPRESSOPTIONS
            {
                fccType = fccType,
                fccHandler = fccHandler,
                dwKeyFrameEvery = dwKeyFrameEvery,
                dwQuality = dwQuality,
                dwBytesPerSecond = dwBytesPerSecond,
                dwFlags = dwFlags,
                lpFormat = lpFormat,
                cbFormat = cbFormat,
                lpParms = lpParms,
                cbParms = cbParms,
                dwInterleaveEvery = dwInterleaveEvery
            };
        }
    }
}
