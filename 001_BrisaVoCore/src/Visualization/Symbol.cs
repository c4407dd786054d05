using System;
using System.Drawing;
using System.Drawing.Text;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// One glyph of a bitmap font, printed straight into a 32-bit pixel buffer (4 bytes per pixel,
    /// rows of the given screen width). The alphabet holds the digits and the decimal separator.
    /// </summary>
    internal class Symbol
    {
        /// <summary>
        /// Digits first, so a digit's glyph index is its value; index 10 is the separator.
        /// </summary>
        public static readonly string alphabet = "0123456789.";

        /// <summary>
        /// Fixed 3 x 5 glyphs for the small sizes, one string per row, '#' for a set pixel.
        /// </summary>
        public static readonly string[][] SmallFont6 =
        {
            new[] { "###", "#.#", "#.#", "#.#", "###" },
            new[] { ".#.", "##.", ".#.", ".#.", "###" },
            new[] { "###", "..#", "###", "#..", "###" },
            new[] { "###", "..#", "###", "..#", "###" },
            new[] { "#.#", "#.#", "###", "..#", "..#" },
            new[] { "###", "#..", "###", "..#", "###" },
            new[] { "###", "#..", "###", "#.#", "###" },
            new[] { "###", "..#", "..#", "..#", "..#" },
            new[] { "###", "#.#", "###", "#.#", "###" },
            new[] { "###", "#.#", "###", "..#", "###" },
            new[] { ".", ".", ".", ".", "#" }
        };

        private readonly bool[,] pixels;
        private readonly int width;

        public Symbol(bool[,] pixels, int width)
        {
            this.pixels = pixels;
            this.width = width;
        }

        /// <summary>
        /// Advance of the glyph in pixels, one blank column included.
        /// </summary>
        public int getWidth()
        {
            return width;
        }

        /// <summary>
        /// Digits map to their own glyph; any other character to the separator glyph.
        /// </summary>
        public static int getAlphabetInd(char ch)
        {
            int index = alphabet.IndexOf(ch);
            return index < 0 ? alphabet.Length - 1 : index;
        }

        public static Symbol[] getSymbols(string[][] font)
        {
            var result = new Symbol[font.Length];
            for (int i = 0; i < font.Length; i++)
            {
                var rows = font[i];
                var glyph = new bool[rows[0].Length, rows.Length];
                for (int y = 0; y < rows.Length; y++)
                {
                    for (int x = 0; x < rows[y].Length; x++)
                    {
                        glyph[x, y] = rows[y][x] == '#';
                    }
                }
                result[i] = new Symbol(glyph, rows[0].Length + 1);
            }
            return result;
        }

        /// <summary>
        /// Renders each character of the alphabet with the font and keeps its dark pixels.
        /// </summary>
        public static Symbol[] getSymbols(Font font, string alphabet)
        {
            var result = new Symbol[alphabet.Length];
            using (var probe = new Bitmap(1, 1))
            using (var measure = Graphics.FromImage(probe))
            {
                for (int i = 0; i < alphabet.Length; i++)
                {
                    var text = alphabet[i].ToString();
                    var size = measure.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                    int w = Math.Max(1, (int)Math.Ceiling(size.Width));
                    int h = Math.Max(1, (int)Math.Ceiling(size.Height));
                    var glyph = new bool[w, h];
                    using (var bitmap = new Bitmap(w, h))
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.White);
                        g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        g.DrawString(text, font, Brushes.Black, 0, 0, StringFormat.GenericTypographic);
                        for (int y = 0; y < h; y++)
                        {
                            for (int x = 0; x < w; x++)
                            {
                                glyph[x, y] = bitmap.GetPixel(x, y).GetBrightness() < 0.5f;
                            }
                        }
                    }
                    result[i] = new Symbol(glyph, w + 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Prints the glyph in black with its top left corner at (x, y); pixels outside the
        /// screen are skipped.
        /// </summary>
        public void PrintSymbol(byte[] buffer, int screenWidth, int screenHeight, int x, int y)
        {
            for (int gy = 0; gy < pixels.GetLength(1); gy++)
            {
                int py = y + gy;
                if (py < 0 || py >= screenHeight)
                {
                    continue;
                }
                for (int gx = 0; gx < pixels.GetLength(0); gx++)
                {
                    int px = x + gx;
                    if (px < 0 || px >= screenWidth || !pixels[gx, gy])
                    {
                        continue;
                    }
                    int pos = (py * screenWidth + px) * 4;
                    buffer[pos] = 0;
                    buffer[pos + 1] = 0;
                    buffer[pos + 2] = 0;
                    buffer[pos + 3] = 255;
                }
            }
        }
    }
}
