/*
 * Middleware that maps each new store state to props and passes them to registered UI updaters. A
 * state whose id is not above the last one handled is ignored, so updaters run at most once for
 * each state id.
 */
using System;
using System.Collections.Generic;

namespace BrisaVo.Core.State
{
    public class PropsUiMiddleware<TState, TProps> : IStoreMiddleware<TState>
        where TState : IState
        where TProps : IProps
    {
        private readonly IMapper<TState, TProps> _mapper;
        private readonly IList<Action<TProps>> _uiUpdates;
        private int _stateId;

        public PropsUiMiddleware(IMapper<TState, TProps> mapper)
        {
            _mapper = mapper;
            _uiUpdates = new List<Action<TProps>>();
        }

        public void Execute(IList<IAct> acts, TState state)
        {
            // Example: after state 5, a second state 5 or an older state 4 is skipped and state 6
            // goes through. The counter starts at 0, so states with id 0 or lower never reach
            // updaters.
            if (_stateId >= state.StateId)
            {
                return;
            }
            _stateId = state.StateId;

            var props = _mapper.Map(state);
            NotifyUiUpdaters(props);
        }

        public void Subscribe(Action<TProps> uiUpdater)
        {
            _uiUpdates.Add(uiUpdater);
        }

        private void NotifyUiUpdaters(TProps props)
        {
            // Updaters run synchronously, in subscription order, on the caller's thread; an
            // exception in one stops the rest.
            foreach (var uiUpdater in _uiUpdates)
            {
                uiUpdater.Invoke(props);
            }
        }
    }
}
