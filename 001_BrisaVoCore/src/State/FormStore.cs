/*
 * Store for a form. It takes a command middleware and a UI-update middleware from the DI container
 * and attaches both to the base store. UI updaters and command handlers are then registered on
 * those middlewares through this class.
 */
using System;

namespace BrisaVo.Core.State
{
    public class FormStore<TState> : Store<TState>, IFormStore<TState>
        where TState : IState
    {
        private readonly CommandMiddleware<TState> _commandMiddleware;
        private readonly UpdateUiMiddleware<TState> _updateUiMiddleware;

        public FormStore(IReducer<TState> reducer) : base(reducer)
        {
            _commandMiddleware = Di.Get<CommandMiddleware<TState>>();
            _updateUiMiddleware = Di.Get<UpdateUiMiddleware<TState>>();
            // The arguments are middleware objects, not Action<TState>, so these calls bind to a
            // Subscribe overload of the base Store rather than the method below.
            Subscribe(_commandMiddleware);
            Subscribe(_updateUiMiddleware);
        }

        public void Subscribe(Action<TState> uiUpdater)
        {
            _updateUiMiddleware.Subscribe(uiUpdater);
        }

        public void SubscribeCommand(string act, Action<IAct> action)
        {
            _commandMiddleware.SubscribeCommand(act, action);
        }

        public void UnSubscribeCommand(string act, Action<IAct> action)
        {
            _commandMiddleware.UnSubscribeCommand(act, action);
        }
    }
}
