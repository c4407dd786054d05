namespace BrisaVo.Core.State
{
    /// <summary>
    /// State held by a store; every reduced state carries a growing id so middlewares can skip
    /// states they have already handled.
    /// </summary>
    public interface IState
    {
        int StateId { get; }
    }
}
