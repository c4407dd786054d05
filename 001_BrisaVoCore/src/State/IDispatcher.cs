/*
 * Dispatch contract taking acts either as objects or as strings, in void and task-returning forms.
 */
using System.Threading.Tasks;

namespace BrisaVo.Core.State
{
    public interface IDispatcher
    {
        void Dispatch(string actionString);
        void Dispatch(IAct act);

        Task DispatchAsync(string actionString);
        Task DispatchAsync(IAct act);
    }
}
