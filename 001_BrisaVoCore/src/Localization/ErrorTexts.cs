namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of errors of the calibration fixes.
    /// </summary>
    public static class ErrorTexts
    {
        public const string NO_CALIBRATION_MASK_X_DRAWN_ON_THE_PICTURE = "No calibration mask is drawn on the picture.";

        public const string NO_FRAME_BROWSER_DATA_LOADED = "No raw frame data is loaded.";
    }
}
