/*
 * Assembly-level attribute that stores the integer given to its constructor and returns it
 * unchanged from GetNumber.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly)]
sealed class AssemblyNumberAttribute : Attribute
{
    private readonly int value;

    /// <summary>
    /// Возвращает номер сборки.
    /// </summary>
    public int GetNumber()
    {
        return value;
    }

    public AssemblyNumberAttribute(int version)

    {
        this.value = version;
    }
}
