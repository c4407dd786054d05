using System;
using System.Drawing;

namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// One frame of sensor readings with its units, scale and acquisition data.
    /// </summary>
    public interface IDataFrame : IFrame<ushort>, IDataFrameInfo
    {
        new Size Size { get; }

        double Scale { get; set; }

        BrisaVoDataUnits Units { get; set; }

        ushort[] ToArray();

        IDataFrame Clone();

        IDataFrame Clone(Size size);

        /// <summary>
        /// Replaces each value by what the function returns for it and its position.
        /// </summary>
        void SetAll(Func<ushort, Point, ushort> func);
    }
}
