namespace BrisaVo.SDK.Calibration
{
    internal partial class ActiveMaskEraser
    {
        /// <summary>
        /// What a cell outside the active area reads after erasing.
        /// </summary>
        private const ushort OutsideActiveAreaValue = 0;
    }
}
