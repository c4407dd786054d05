namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Tells the units of a device's frames; no member is called yet.
    /// </summary>
    public interface IDataUnitsDetector
    {
    }
}
