/// <summary>
/// Reads labelled values out of a board's text replies.
/// </summary>
internal static class DeviceParameterParser
{
    /// <summary>
    /// The text between the start label and the next end label (or the end of the reply); null
    /// when the start label is missing.
    /// </summary>
    public static string GetParamValue(string text, string startLabel, string endLabel)
    {
        if (text == null)
            return null;

        int start = text.IndexOf(startLabel, System.StringComparison.Ordinal);
        if (start < 0)
            return null;

        start += startLabel.Length;
        int end = text.IndexOf(endLabel, start, System.StringComparison.Ordinal);
        return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
    }

    public static bool DoesParameterExist(string text, string label)
    {
        return text != null && text.Contains(label);
    }
}
