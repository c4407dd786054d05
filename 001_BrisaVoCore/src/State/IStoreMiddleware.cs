/*
 * Contract for middleware that asynchronously processes a list of acts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrisaVo.Core.State
{
    public interface IStoreMiddleware
    {
        Task Execute(IList<IAct> acts);
    }
}
