/*
 * Do-nothing dispatcher: acts are dropped, the async methods return already completed tasks, and
 * executors passed to Subscribe are discarded, so no act reaches a consumer.
 */
using System.Threading.Tasks;
using BrisaVo.Core.Acts;

namespace BrisaVo.Core.State
{
    internal class DummyDispatcher:IDispatcher
    {
        public void Dispatch(string code)
        {
        }

        public void Dispatch(IAct action)
        {
        }

        public Task DispatchAsync(string action)
        {
            return Task.FromResult(0);
        }

        public Task DispatchAsync(IAct action)
        {
            return Task.FromResult(0);
        }

        public void Subscribe(IActExecutor executor)
        {
        }
    }
}
