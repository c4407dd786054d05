/*
 * A state store that takes commands and acts and accepts UI updater callbacks for its state.
 */
using System;

namespace BrisaVo.Core.State
{
    public interface IFormStore<TState> : ICommandSubscriber, IStore<TState>, IActConsumer
        where TState : IState
    {
        void Subscribe(Action<TState> uiUpdater);
    }
}
