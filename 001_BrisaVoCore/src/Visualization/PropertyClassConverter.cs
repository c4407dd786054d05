using System;
using System.ComponentModel;
using System.Globalization;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Shows a boolean setting in the property grid as "Yes" or "No".
    /// </summary>
    internal class PropertyClassConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            object value, Type destinationType)
        {
            if (value is bool && destinationType == typeof(string))
                return (bool)value ? "Yes" : "No";
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Reverses the two words used by ConvertTo. Any other input goes to BooleanConverter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
            object value)
        {
            if (value is string)
            {
                switch ((string)value)
                {
                    case "Yes":
                        return true;
                    case "No":
                        return false;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
