/*
 * Declares ways to start a presenter, chosen by generic type or Type, optionally with arguments.
 */
#pragma warning disable 1591

using System;

namespace BrisaVo.Core.Apps
{
    public interface INavigator
    {
        void Start<T>() where T : IPresenter;
        void Start<T>(IPresenterArgs args) where T : IPresenter;
        void Start(Type presenterType, IPresenterArgs args);
    }
}
