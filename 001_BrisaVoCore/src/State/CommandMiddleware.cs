/*
 * Fans each act out to every subscribed async function. Execute walks the acts in order, starts
 * all functions for one act together and waits for them all before moving to the next act.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrisaVo.Core.State
{
    internal class CommandMiddleware:IStoreMiddleware,IActExecutorSubscriber
    {
        private readonly ConcurrentQueue<System.Func<IAct,Task>> _function;

        public CommandMiddleware()
        {
            _function = new ConcurrentQueue<System.Func<IAct, Task>>();
        }
        public void Subscribe(System.Func<IAct, Task> function)
        {
            _function.Enqueue(function);
        }

        public async Task Execute(IList<IAct> actionsCollection)
        {
            foreach (var action in actionsCollection)
            {
                await ExecuteFunctions(action);
            }
        }

        private Task ExecuteFunctions(IAct action)
        {
            var tasks = _function.Select(x => x(action)).ToList();
            return Task.WhenAll(tasks);
        }

        public void Subscribe(IActExecutor executor)
        {
            // A null executor is ignored rather than queued, so ExecuteFunctions never invokes a
            // missing executor.
            if (executor == null)
            {
                return;
            }
            Subscribe(executor.Execute);
        }
    }
}
