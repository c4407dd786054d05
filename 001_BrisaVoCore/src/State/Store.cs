/*
 * Keeps the current state and applies batches of acts to it. The constructor takes the reducer's
 * initial state and creates a Dispatcher with the store as its consumer, so batches flow from
 * Dispatcher to ConsumeAsync, then the reducer, then the middlewares. Each batch is reduced act by
 * act. The plain middlewares are then awaited one after another, and the state middlewares follow.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Tools;

namespace BrisaVo.Core.State
{
    public class Store<TState> : IStore<TState>, IActConsumer where TState : IState
    {
        public IDispatcher Dispatcher { get; }

        private TState _state;
        private readonly IReducer<TState> _reducer;
        private readonly ConcurrentQueue<IStoreMiddleware> _queue;
        private readonly ConcurrentQueue<IStoreMiddleware<TState>> _stateQueue;

        public Store(IReducer<TState> reducer)
        {
            _queue = new ConcurrentQueue<IStoreMiddleware>();
            _stateQueue = new ConcurrentQueue<IStoreMiddleware<TState>>();
            _reducer = reducer;
            _state = _reducer.GetInitial();
            Dispatcher = new Dispatcher(this);
        }

        public TState GetState()
        {
            // Returns the last assigned state without locking, so a reader sees the state from
            // before or after a batch, never a partial one.
            var state = _state;
            return state;
        }

        public void Subscribe(IStoreMiddleware middleware)
        {
            _queue.Enqueue(middleware);
        }

        /// <summary>
        /// Middlewares that take the state run after the others, with the state after the batch.
        /// </summary>
        public void Subscribe(IStoreMiddleware<TState> middleware)
        {
            _stateQueue.Enqueue(middleware);
        }

        public Task ConsumeAsync(IEnumerable<IAct> actionsCollection)
        {
            var list = actionsCollection.ToList();
            return ExecuteMiddlewaresAsync(list);
        }

        private async Task ExecuteMiddlewaresAsync(IList<IAct> actions)
        {
            try
            {
                // The field is assigned only when the whole batch reduces without error, so a
                // failure in any act keeps the state from before the batch and skips every
                // middleware. The exception is logged, not rethrown, so the returned task still
                // completes normally.
                _state = Reduce(_state, actions);
                await ExecuteMiddlewaresAsync2(actions);
            }
            catch (Exception e)
            {
                Logger.Error(e, Res.MdStoreMiddlewareException);
            }
        }

        private async Task ExecuteMiddlewaresAsync2(IList<IAct> actions)
        {
            foreach (var storeMiddleware in _queue)
            {
                await storeMiddleware.Execute(actions);
            }

            foreach (var storeMiddleware in _stateQueue)
            {
                storeMiddleware.Execute(actions, _state);
            }
        }

        private TState Reduce(TState state, IEnumerable<IAct> actions1)
        {
            foreach (var action in actions1)
            {
                try
                {
                    state = _reducer.Reduce(state, action);
                }
                catch (Exception e)
                {
                    // The message names the act's type and code, for example "Act Refresh" for an
                    // Act with code Refresh, so the log shows which act broke the reducer.
                    var sender = action.GetType().Name + " " + action.Code;
                    var message = string.Format(Res.MdErroInReducerForSender, sender);
                    throw new EldedexException(message, e);
                }
            }

            return state;
        }
    }
}
