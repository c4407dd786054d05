/*
 * Takes an action to be executed; callers get no result back.
 */
using System;

namespace BrisaVo.Core.Tools
{
    public interface IUiThread
    {
        void Execute(Action action);
    }
}
