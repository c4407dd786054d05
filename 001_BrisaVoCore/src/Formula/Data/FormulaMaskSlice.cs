namespace BrisaVo.Core.Formula.Data
{
    /// <summary>
    /// Formula results of one frame inside one mask.
    /// </summary>
    public class FormulaMaskSlice
    {
        /// <summary>
        /// Sum of the pressures of the mask's sensels.
        /// </summary>
        public double TotalPressures { get; set; }

        /// <summary>
        /// Sensels of the mask that carry pressure.
        /// </summary>
        public int PressedSensels { get; set; }

        /// <summary>
        /// Total pressure times the area of one sensel.
        /// </summary>
        public double Weight { get; set; }

        /// <summary>
        /// Variance over mean of the pressed sensels' pressures, rounded.
        /// </summary>
        public int DispersionIndex { get; set; }

        /// <summary>
        /// Mean pressure of the pressed sensels; 0 when none is pressed.
        /// </summary>
        public double GetAveragePressure()
        {
            return PressedSensels == 0 ? 0 : TotalPressures / PressedSensels;
        }
    }
}
