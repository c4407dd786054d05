/*
 * Collects dispatched acts into batches. Every Dispatch call appends to a shared list under a lock
 * and starts a one-shot timer if none is pending. When the timer fires, the list is taken and
 * cleared and handed to the consumer. Once the consumer's task ends, the same batch goes to the
 * subscribed executors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.Core.Acts;
using BrisaVo.SDK.Configs;

namespace BrisaVo.Core.State
{
    internal class Dispatcher : IDispatcher, IActExecutorSubscriber
    {
        private readonly IActConsumer _actConsumer;
        private readonly object _lockObject = new object();
        private readonly IList<IAct> _stackActions = new List<IAct>();
        private Timer _timer;
        private readonly CommandMiddleware _executors = new CommandMiddleware();

        public Dispatcher(IActConsumer actConsumer)
        {
            _actConsumer = actConsumer;
        }

        public void Dispatch(string code)
        {
            Dispatch(new Act(code));
        }

        public void Dispatch(IAct action)
        {
            Dispatch1(action);
        }

        public Task DispatchAsync(string code)
        {
            return DispatchAsync(new Act(code));
        }

        /// <summary>
        /// The act joins the current batch; the returned task is complete once it is queued.
        /// </summary>
        public Task DispatchAsync(IAct action)
        {
            Dispatch1(action);
            return Task.FromResult(0);
        }

        private void Dispatch1(IAct action)
        {
            lock (_lockObject)
            {
                _stackActions.Add(action);
                CreateTimerIfNotExist();
            }
        }

        /// <summary>
        /// The executor gets every act after the consumer has taken it.
        /// </summary>
        public void Subscribe(IActExecutor executor)
        {
            _executors.Subscribe(executor);
        }

        private void CreateTimerIfNotExist()
        {
            if (_timer != null)
            {
                return;
            }
            // A period of -1 makes the timer fire once; the due time is the collection window, so
            // the window starts at the first act of a batch, not the last.
            _timer = new Timer(TimerTick, null, Config.App.TimeForCollectingActionsInMs, -1);
        }

        private void ProccessActionsFromTimer()
        {
            var list = GetActions();
            // ContinueWith runs the executors after the consumer task ends, whether it succeeded
            // or faulted, so executors see the acts only after the consumer has handled them.
            _actConsumer.ConsumeAsync(list).ContinueWith(t => _executors.Execute(list));
        }

        private IList<IAct> GetActions()
        {
            lock (_lockObject)
            {
                // Copying and clearing under the same lock that Dispatch1 uses puts each act in
                // exactly one batch.
                var list = _stackActions.ToList();
                _stackActions.Clear();
                return list;
            }
        }

        private void TimerTick(object state)
        {
            // Clearing _timer lets the next Dispatch create a fresh timer for the next batch.
            _timer.Dispose();
            _timer = null;
            ProccessActionsFromTimer();
        }
    }
}
