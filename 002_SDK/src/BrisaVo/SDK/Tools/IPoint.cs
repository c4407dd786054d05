namespace BrisaVo.SDK.Tools
{
    /// <summary>
    /// A sensel position.
    /// </summary>
    public interface IPoint
    {
        int X { get; }

        int Y { get; }
    }
}
