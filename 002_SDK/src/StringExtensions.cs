using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

internal static class StringExtensions
{
    /// <summary>
    /// Fills a display text's placeholders; the text itself is used as it is.
    /// </summary>
    public static string Loc(this string format, params object[] args)
    {
        return string.Format(format, args);
    }

    public static bool IsNullOrEmptyString(this string s)
    {
        var result = string.IsNullOrEmpty(s);
        return result;
    }

    public static bool IsNotNullOrEmptyString(this string s)
    {
        var result = !string.IsNullOrEmpty(s);
        return result;
    }
}
