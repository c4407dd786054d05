/*
 * Assembly-level attribute, allowed several times, carrying a label that the constructor requires
 * to be non-blank. The label is returned both by GetLabel and as the IValueProvider value.
 */
using System;
using System.Diagnostics;
using BrisaVo.SDK.Exceptions;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
internal sealed class AssemblyLabelAttribute : Attribute, IValueProvider<string>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string label;

    public AssemblyLabelAttribute(string a)
    {
        bool flag = string.IsNullOrWhiteSpace(a);
        if (flag)
        {
            throw new EldedexException("Assembly name must not be null/empty");
        }
        this.label = a;
    }

    public string GetLabel()
    {
        return this.label;
    }

    public string GetValue() => GetLabel();
}
