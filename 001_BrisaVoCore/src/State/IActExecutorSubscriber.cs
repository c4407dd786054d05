/*
 * Contract for objects that accept an act executor through subscription.
 */
namespace BrisaVo.Core.State
{
    internal interface IActExecutorSubscriber
    {
        void Subscribe(IActExecutor executor);
    }
}
