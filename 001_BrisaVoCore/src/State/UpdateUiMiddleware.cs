/*
 * Middleware that passes each new store state to subscribed UI updaters on a thread-pool task.
 * Errors thrown there are logged together with the last act of the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrisaVo.SDK.Tools.Logs;
using Microsoft.Practices.ObjectBuilder2;

namespace BrisaVo.Core.State
{
    internal class UpdateUiMiddleware<TState> : IStoreMiddleware<TState> where TState : IState
    {
        private readonly ILogger _logger;
        private readonly IList<Action<TState>> _uiUpdates;

        public UpdateUiMiddleware(ILogger logger)
        {
            _logger = logger;
            _uiUpdates = new List<Action<TState>>();
        }

        public void Execute(IList<IAct> acts, TState state)
        {
            // The last act is used only in the log message; Last throws on an empty list, so acts
            // must hold at least one act.
            NotifyUiUpdaters(state, acts.Last());
        }

        public void Subscribe(Action<TState> uiUpdater)
        {
            _uiUpdates.Add(uiUpdater);
        }

        private void NotifyUiUpdaters(TState state, IAct act)
        {
            // Execute returns before any updater runs; updaters run off the calling thread, so UI
            // controls must be reached through their own thread.
            Task.Run(() =>
            {
                try
                {
                    // The first updater that throws stops the remaining ones, and its exception is
                    // logged.
                    _uiUpdates
                        .ForEach(x => x.Invoke(state));
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"Error in ui updater with act {act}");
                }
            });
        }
    }
}
