using System.Collections.Generic;

namespace BrisaVo.Core.State
{
    /// <summary>
    /// Middleware that receives each batch of acts together with the state they reduced to.
    /// </summary>
    public interface IStoreMiddleware<TState> where TState : IState
    {
        void Execute(IList<IAct> acts, TState state);
    }
}
