/*
 * Each constant's prefix names the settings class it belongs to. Being const, the values are
 * compiled into every caller, and renaming a key makes settings stored under the old key no longer
 * found.
 */
namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Resource strings: the storage keys of the drawing and palette settings, the length units
    /// and the player settings' messages.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// Keys shared by every drawing preference, whether the 2D or the 3D view.
        /// </summary>
        public const string DrawPreferences_ZoomCoef = "ZoomCoef";
        public const string DrawPreferences_ZoomMinUnit = "ZoomMinUnit";
        public const string DrawPreferences_UseBlur = "UseBlur";
        public const string DrawPreferences_BlurCoefficient = "BlurCoefficient";
        public const string DrawPreferences_AspectX = "AspectX";
        public const string DrawPreferences_AspectY = "AspectY";

        /// <summary>
        /// Keys used only by the 2D map's preferences, such as rotation, flip, grid, quadrants and
        /// the centre-of-gravity trail.
        /// </summary>
        public const string DrawPreferences2D_RotateDegree = "RotateDegree";
        public const string DrawPreferences2D_Flip = "Flip";
        public const string DrawPreferences2D_DrawGrid = "DrawGrid";
        public const string DrawPreferences2D_DrawCenterOfGravity = "DrawCenterOfGravity";
        public const string DrawPreferences2D_DrawText = "DrawText";
        public const string DrawPreferences2D_BrushSize = "BrushSize";
        public const string DrawPreferences2D_GravityHistoryLength = "GravityHistoryLength";
        public const string DrawPreferences2D_UseInterpolation = "UseInterpolation";
        public const string DrawPreferences2D_DrawQuadrants = "DrawQuadrants";
        public const string DrawPreferences2D_SplitPoint = "SplitPoint";

        /// <summary>
        /// Keys used only by the 3D view's preferences: viewing angles, vertical scale, fill and
        /// cell splitting.
        /// </summary>
        public const string DrawPreferences3D_VerticalDegree = "VerticalDegree";
        public const string DrawPreferences3D_ScaleFactor = "ScaleFactor";
        public const string DrawPreferences3D_Filled = "Filled";
        public const string DrawPreferences3D_CellSplitFactor = "CellSplitFactor";
        public const string DrawPreferences3D_AngleXY = "AngleXY";
        public const string DrawPreferences3D_AngleZ = "AngleZ";

        /// <summary>
        /// Gamma belongs to the palette's settings and Smooth to the palette itself, hence the two
        /// prefixes.
        /// </summary>
        public const string GammaPaletteSettings_Gamma = "Gamma";
        public const string GammaPalette_Smooth = "Smooth";

        /// <summary>
        /// Unit labels shown next to lengths.
        /// </summary>
        public const string SmLabel = "cm";
        public const string InchesLabel = "in";
        public const string LoopSizeExceptionMessage = "The loop size must be at least 1.";
        /// <summary>
        /// Composite format string: the caller passes the maximum in place of {0}.
        /// </summary>
        public const string TimerExceptionMessage = "The timer must not exceed {0} s.";
        public const string TimerLessExceptionMessage = "The timer must be greater than zero.";
    }
}
