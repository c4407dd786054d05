namespace BrisaVo.Core
{
    /// <summary>
    /// Change Palette of Heat Map
    /// </summary>
    public enum PaletteType
    {
        /// <summary>
        /// Default
        /// </summary>
        Linear,
        /// <summary>
        /// Palette options for the heat map; Linear is the default.
        /// </summary>
        SmoothLinear,
        Exponential
    }
}
