using System;

namespace BrisaVo.Core.ProgressControls
{
    /// <summary>
    /// Shows Task progress notifications
    /// from 0 to 100 :-)
    /// </summary>
    public interface IProgressNotifier<T>
    {
        /// <summary>
        /// Raised with values between StartValue and EndValue.
        /// </summary>
        event Action<T> ProgressChangeNotification;

        T StartValue { get; }
        T EndValue { get; }
    }
}
