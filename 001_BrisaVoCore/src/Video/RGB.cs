/*
 * Holds a colour as three bytes. It converts to and from System.Drawing.Color, builds a colour
 * from a packed integer, and converts to HSV with byte saturation and value and a hue in whole
 * degrees.
 */
using System.Drawing;

namespace BrisaVo.Core.Video
{
    internal struct RGB
    {
        private byte _red;
        private byte _grn;
        private byte _blu;

        public RGB(byte r, byte g, byte b)
            : this()
        {
            this.Red = r;
            this.Grn = g;
            this.Blu = b;
        }
        /// <summary>
        /// Reads the low three bytes as blue, green and red from the lowest byte up, so 0x123456
        /// gives red 0x12, green 0x34 and blue 0x56; any higher bits are ignored.
        /// </summary>
        public RGB(int rgb)
            : this()
        {
            this.Blu = (byte)(rgb & 0xFF);
            this.Grn = (byte)((rgb >>= 8) & 0xFF);
            this.Red = (byte)((rgb >> 8) & 0xFF);
        }

        public byte Red
        {
            get { return _red; }
            set { _red = value; }
        }
        public byte Grn
        {
            get { return _grn; }
            set { _grn = value; }
        }
        public byte Blu
        {
            get { return _blu; }
            set { _blu = value; }
        }

        public static byte HSV_MAX_RED = 255;
        public static byte HSV_MAX_GRN = 255;
        public static byte HSV_MAX_BLU = 255;

        public static RGB ConvertFromColor(Color c)
        {
            RGB rgb = new RGB(c.R, c.G, c.B);
            return rgb;
        }
        public static Color ConvertToColor(RGB rgb)
        {
            // Color.FromArgb with three components gives alpha 255.
            Color c = Color.FromArgb((int)rgb.Red, (int)rgb.Grn, (int)rgb.Blu);
            return c;
        }

        /// <summary>
        /// Converts an RGB color to HSV
        /// </summary>
        /// <param name="rgb"></param>
        /// <returns></returns>
        public static HSV ConvertToHSV(RGB rgb)
        {
            byte min, max;
            HSV hsv = new HSV();

            // Each branch only has to find the largest and smallest values, so it does not matter
            // which of two equal channels it picks.
            if (rgb.Red <= rgb.Grn)
            {
                if (rgb.Red >= rgb.Blu)
                {
                    max = rgb.Grn;
                    min = rgb.Blu;
                }
                else //red is smallest
                {
                    max = (rgb.Grn >= rgb.Blu) ? rgb.Grn : rgb.Blu; // max(grn,blu)
                    min = rgb.Red;
                }
            }
            else if (rgb.Red <= rgb.Blu)
            {
                min = rgb.Grn;
                max = rgb.Blu;
            }
            else
            {
                max = rgb.Red;
                min = (rgb.Grn <= rgb.Blu) ? rgb.Grn : rgb.Blu; // min(grn,blu)
            }

            hsv.Val = max;
            // Saturation is scaled to 0..255 and is 0 for black.
            hsv.Sat = (byte)((max == 0) ? 0 : 255 * (max - min) / max);
            if (max == min)
            {
                hsv.Hue = 0;
            }
            else // Hue:
            {
                // Hue is in degrees, and integer division truncates toward zero. (255, 128, 0)
                // gives 30, (255, 0, 128) gives 360 - 30 = 330, and (0, 0, 255) gives 240. Grey
                // gives 0. When red ties with another channel for the maximum, the red formula is
                // used.
                if (max == rgb.Red)
                    hsv.Hue = (short)((360 + (60 * (rgb.Grn - rgb.Blu) / (max - min))) % 360);
                else if (max == rgb.Grn)
                    hsv.Hue = (short)(120 + (60 * (rgb.Blu - rgb.Red) / (max - min)));
                else if (max == rgb.Blu)
                    hsv.Hue = (short)(240 + (60 * (rgb.Red - rgb.Grn) / (max - min)));
                
            }
            return hsv;
        }

    }

}
