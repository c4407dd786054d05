#pragma warning disable 1591

namespace BrisaVo.Core.Apps
{
    /// <summary>
    /// Arguments handed to IPresenter.Start; each presenter casts them to its own type.
    /// </summary>
    public interface IPresenterArgs
    {
    }
}
