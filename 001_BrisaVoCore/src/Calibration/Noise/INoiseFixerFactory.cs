namespace BrisaVo.Core.Calibration.Noise
{
    /// <summary>
    /// Creates the noise correction strategies. The first three work on a calibration, the last two
    /// on a whole session.
    /// </summary>
    public interface INoiseFixerFactory
    {
        /// <summary>
        /// AVG of two right and left
        /// </summary>
        /// <param name="halfZero">Gets zero value from two left and right opposite
        /// @20220413 Eliminates left and right :-))</param>
        INoiseFixer Interpolated(bool halfZero);

        /// <summary>
        /// Replace defects to zero @since v3.49
        /// </summary>
        INoiseFixer ZeroFrameReplacer();

        /// <summary>
        /// Apply max from group of 8 around defective or critical sensor
        /// </summary>
        INoiseFixer TakeMax();


        ISessionNoiseFixer SelectedSensels();
        ISessionNoiseFixer AutoFeetDetection();
    }
}
