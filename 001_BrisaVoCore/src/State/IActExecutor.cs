/*
 * Contract for running a single act asynchronously, returning an awaitable task.
 */
using System.Threading.Tasks;

namespace BrisaVo.Core.State
{
    internal interface IActExecutor
    {
        Task Execute(IAct act);
    }
}
