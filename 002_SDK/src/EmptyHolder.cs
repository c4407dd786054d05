/// <summary>
/// Class with only a public parameterless constructor and no state or other members.
/// </summary>
internal sealed class EmptyHolder
{
    public EmptyHolder()
    {
    }
}
