/// <summary>
/// An attribute that carries one value.
/// </summary>
internal interface IValueProvider<T>
{
    T GetValue();
}
