/// <summary>
/// Stands for the string table the painters' and property pages' encoded texts come from. The
/// texts are not decoded: each key gives a stable token made from its digits.
/// </summary>
internal static class f
{
    public static string fv(int key)
    {
        return "F" + key;
    }
}
