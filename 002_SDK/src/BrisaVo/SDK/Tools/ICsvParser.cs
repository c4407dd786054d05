namespace BrisaVo.SDK.Tools
{
    /// <summary>
    /// Splits one CSV line into fields.
    /// </summary>
    internal interface ICsvParser
    {
        string[] Parse(string line);
    }
}
