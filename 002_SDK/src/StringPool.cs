/// <summary>
/// The pooled strings of this assembly are not shipped with the source. Each key gives a stable
/// two-letter token of its own, the same on every call, so that code which writes a pooled
/// string and code which compares with it agree.
/// </summary>
internal static class StringPool
{
    private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

    public static string GetString(int key)
    {
        uint value = unchecked((uint)key);
        return new string(new[] { Letters[(int)(value / 52 % 52)], Letters[(int)(value % 52)] });
    }
}
