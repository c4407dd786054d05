/// <summary>
/// Names of the error codes a network plate's core reports.
/// </summary>
internal static class CoreErrors
{
    public static string GetName(byte code)
    {
        return code == 0 ? "None" : "Error " + code;
    }
}
