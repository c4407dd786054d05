#pragma warning disable 1591

using System;

namespace BrisaVo.Core.Apps
{
    /// <summary>
    /// Drives a window: Start opens it with the arguments its caller hands over.
    /// </summary>
    public interface IPresenter : IDisposable
    {
        void Start(IPresenterArgs args);
    }
}
