/*
 * Converts RealSize to and from text of the form "Width,Height" using the invariant culture, so a
 * value turned into text here parses back regardless of the user's locale.
 */
namespace BrisaVo.SDK
{
    using System;
    using System.ComponentModel;

    class RealSizeConverter : ExpandableObjectConverter
    {
        public RealSizeConverter()
        { }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    var stringValue = value as string;
                    // Only the first two comma-separated parts are used; double.Parse accepts
                    // leading spaces, so the "1.5, 2" form written by ConvertTo parses back.
                    var parts = stringValue.Split(',');
                    var width = double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                    var height = double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                    return new RealSize(width, height);
                }
                catch
                {
                    // Any failure, such as a missing second part or a non-numeric part, is
                    // reported as an ArgumentException that shows the expected "Width,Height"
                    // format.
                    throw new ArgumentException("Can not convert '" + (string)value + "' to type RealSize. 'Width,Height'");
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(RealSize))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only a RealSize going to string is handled here; other pairs go to
            // ExpandableObjectConverter.
            if (destinationType == typeof(string) && value is RealSize)
            {
                var size = (RealSize)value;
                // Invariant formatting matches the parsing in ConvertFrom, e.g. width 1.5 and
                // height 2 give "1.5, 2".
                return size.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + size.Height.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
