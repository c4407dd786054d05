namespace BrisaVo.Core.State
{
    /// <summary>
    /// Marks the values a view is drawn from, as produced by an IMapper from a state.
    /// </summary>
    public interface IProps
    {
    }
}
