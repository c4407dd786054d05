/*
 * Assembly-level attribute, allowed several times per assembly, that holds one string tag and
 * returns it both through the Value property and through IValueProvider<string>.GetValue.
 */
using System;
using System.Diagnostics;
using BrisaVo.SDK.Exceptions;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyTagAttribute : Attribute, IValueProvider<string>
{
    #region Fields
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string tagValue;
    #endregion

    #region Constructors
    public AssemblyTagAttribute(string tag)
    {
        // Null, empty and whitespace-only tags are rejected, so Value is never blank.
        if (string.IsNullOrWhiteSpace(tag))
            throw new EldedexException("Invalid data directory suffix");

        tagValue = tag;
    }
    #endregion

    #region Functions

    public string Value
    {
        get { return tagValue; }
    }

    public string GetValue() => Value;
    #endregion
}
