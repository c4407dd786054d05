namespace BrisaVo.Core.Video
{
    /// <summary>
    /// Colour as hue (degrees, 0 to 359), saturation and value (0 to 255 each).
    /// </summary>
    internal struct HSV
    {
        public short Hue { get; set; }

        public byte Sat { get; set; }

        public byte Val { get; set; }
    }
}
