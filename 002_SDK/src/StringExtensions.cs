using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

internal static class StringExtensions
{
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
