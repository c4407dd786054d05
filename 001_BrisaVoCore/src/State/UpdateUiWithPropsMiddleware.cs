/*
 * Turns store state into props for the UI. After each batch it reads the store's state, maps it to
 * props and passes them to every subscriber on a thread-pool task. A new subscriber gets the
 * current props at once and is then added to the list.
 */
using Microsoft.Practices.ObjectBuilder2;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrisaVo.Core.State
{
    internal class UpdateUiWithPropsMiddleware<TState, TProps> : IStoreMiddleware where TState : IState
        where TProps : IProps
    {
        private readonly IStore<TState> _appStore;
        private readonly IMapper<TState, TProps> _mapToPropsFunction;
        private readonly IList<Action<TProps>> _subscribers;

        public UpdateUiWithPropsMiddleware(IStore<TState> appStore, IMapper<TState, TProps> mapToPropsFunction)
        {
            _appStore = appStore;
            _mapToPropsFunction = mapToPropsFunction;
            _subscribers = new List<Action<TProps>>();
        }

        public Task Execute(IList<IAct> actionsCollection)
        {
            var state = _appStore.GetState();
            var props = _mapToPropsFunction.Map(state);
            var task = Notify(props);
            return task;
        }

        public void Subscribe(Action<TProps> subscriber)
        {
            var state = _appStore.GetState();
            var props = _mapToPropsFunction.Map(state);
            subscriber(props);
            _subscribers.Add(subscriber);
        }

        private Task Notify(TProps props)
        {
            // Subscribers run one after another on the pool thread, so the returned task completes
            // once the last one returns and faults if any of them throws.
            var task = Task.Run(() => { _subscribers.ForEach(s => s.Invoke(props)); });
            return task;
        }
    }
}
