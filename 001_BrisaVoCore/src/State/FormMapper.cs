
/*
 * Maps a state to props by returning the same instance, for state types that also serve as props.
 */
namespace BrisaVo.Core.State
{
    internal class FormMapper<TState> : IMapper<TState, TState>
        where TState : IState, IProps
    {
        public FormMapper()
        {
        }

        public TState Map(TState state)
        {
            TState props = state;
            return props;
        }
    }
}
