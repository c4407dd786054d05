/*
 * Store contract combining act consumption with a dispatcher, state reads and middleware
 * subscription.
 */
namespace BrisaVo.Core.State
{
    public interface IStore<TState> : IActConsumer
        where TState : IState
    {
        IDispatcher Dispatcher { get; }

        TState GetState();

        void Subscribe(IStoreMiddleware stateExecutor);
    }
}
