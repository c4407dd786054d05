/*
 * Holds what PrepareBitmap returns: the finished bitmap and the scale used to draw it.
 */
using System.Drawing;
using System.Diagnostics;

namespace BrisaVo.Core.Painters.Painter2Ds
{
	/// <summary>
	/// Общий класс данных битмапа
	/// </summary>
	internal class Image2DData
	{
        /// <summary>
        /// Битмап
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Bitmap bitmap;
        /// <summary>
        /// Размножение битмапа
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SizeF unitDrawSize;

        public Bitmap Bitmap
        {
            get => this.bitmap;
            set => this.bitmap = value;
        }

        /// <summary>
        /// Pixels per frame cell on each screen axis, taken from the computed window's scale.
        /// </summary>
        public SizeF UnitDrawSize
        {
            get => this.unitDrawSize;
            set => this.unitDrawSize = value;
        }
    }
}
