/*
 * Contract for components that asynchronously take in a sequence of acts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrisaVo.Core.State
{
    public interface IActConsumer
    {
        Task ConsumeAsync(IEnumerable<IAct> acts);
    }
}
