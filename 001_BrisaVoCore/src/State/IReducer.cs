/*
 * Supplies an initial state and derives new states from acts.
 */
namespace BrisaVo.Core.State
{
    public interface IReducer<T> where T : IState
    {
        T GetInitial();

        T Reduce(T state, IAct act);
    }
}
