/*
 * Adds Capacity to Size, the product Width × Height; a 4 × 3 size gives 12.
 */
using System.Drawing;

namespace BrisaVo.SDK
{
    static class SizeExtension
    {
        public static int Capacity(this Size size)
        {
            int cap = size.Width * size.Height;
            return cap;
        }
    }
}
