/// <summary>
/// Stands for the second encoded string table (chart menus). The texts are not decoded: each key
/// gives a stable token made from its digits.
/// </summary>
internal static class Csb
{
    public static string fv(uint key)
    {
        return "C" + key;
    }
}
