namespace BrisaVo.Core
{
    /// <summary>
    /// Message passed through the dispatcher to the store; receivers tell acts apart by Code.
    /// </summary>
    public interface IAct
    {
        string Code { get; }
    }
}
