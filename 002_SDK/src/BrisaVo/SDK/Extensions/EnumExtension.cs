using System;

namespace BrisaVo.SDK.Extensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// The enum value's number as text, e.g. "1".
        /// </summary>
        public static string ToIntString(this Enum value)
        {
            return Convert.ToInt32(value).ToString();
        }
    }
}
