/*
 * Converts doubles for property display and editing. Values are shown with three decimals, except
 * that double.MaxValue and double.MinValue appear as the words "макс" and "миним". ConvertFrom
 * turns those two words back into the same limits.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace BrisaVo.SDK.Models
{
    internal class PropertyClassConverterDouble : DoubleConverter
    {
        public static string DoubleToString(double value)
        {
            // Uses the current culture, so the decimal separator follows the thread's settings.
            return value.ToString("F3");
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            object value, Type destinationType)
        {
            // The destination type and culture arguments are not consulted, and any input that is
            // not a double throws.
            if (!(value is double)) 
                throw new ArgumentException("Значение для конвертации должно быть типом double");

            var v = (double)value;
            if (v == double.MaxValue) return "макс";
            else if (v == double.MinValue) return "миним";
            else return DoubleToString((double) value);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
            object value)
        {
            if (value is string)
            {
                switch ((string)value)
                {
                    case "макс":
                        return double.MaxValue;
                    case "миним":
                        return double.MinValue;
                }
            }
            // Any other string or value falls back to the standard DoubleConverter parsing.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
