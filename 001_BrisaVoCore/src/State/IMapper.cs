/*
 * Converts a state value into a value of the given props type.
 */
namespace BrisaVo.Core.State
{
    public interface IMapper<TState, TProps> where TProps : IProps
    {
        TProps Map(TState state);
    }
}
