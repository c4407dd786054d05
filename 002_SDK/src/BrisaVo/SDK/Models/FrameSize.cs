/*
 * Maps each Mmode to the frame size it streams before any transformation. keySizes holds one mode
 * per distinct size, and ParseMmode in MmodeRule searches it. On its first call, GetAllSizes
 * builds a wider table that starts as a copy of keySizes and adds further modes sharing those
 * sizes; it returns that same cached dictionary on every later call.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Devices;

namespace BrisaVo.SDK.Models
{
    internal static class FrameSize
    {
        /// <summary>
        /// Null until the first GetAllSizes call builds it.
        /// </summary>
        private static Dictionary<Mmode, Size> fullList;
        private static readonly Size size32x32 = new Size(32, 32);
        private static readonly Size size16x16 = new Size(16, 16);
        private static readonly Size size16x32 = new Size(16, 32);
        private static readonly Size size64x64 = new Size(64, 64);
        private static readonly Size size32x64 = new Size(32, 64);
        private static readonly Size size64x32 = new Size(64, 32);

        //размеры кадра до трансформации. как есть в листе камеры
        private static readonly Dictionary<Mmode, Size> keySizes = new Dictionary<Mmode, Size>
        {
            {Mmode.M0, size32x32},
            {Mmode.M1, size16x16},
            {Mmode.M2, size16x32},
            {Mmode.M18, size64x64},
            {Mmode.M19, size32x64},
            {Mmode.M21, size64x32}
        };

        public static Dictionary<Mmode, Size> GetKeySizes()
        {
            // Returns the shared dictionary itself rather than a copy, so a caller's change
            // affects every later lookup and the table GetAllSizes copies from.
            return keySizes;
        }


        public static Dictionary<Mmode, Size> GetAllSizes()
        {
            if (fullList == null)
            {
                fullList = new Dictionary<Mmode, Size>(GetKeySizes())
                {
                    {Mmode.M9, size32x32},
                    {Mmode.M3, size16x16},
                    {Mmode.M10, size16x16},
                    {Mmode.M12, size16x16},
                    {Mmode.M11, size16x32},
                    {Mmode.M23, size32x64},
                    {Mmode.M24, size32x64},
                    {Mmode.M22, size64x32}
                };
            }

            return fullList;
        }
    }
}
