/*
 * Gives each QuadrantsSplitPoint value a readable label for the property grid and parses the label
 * back into the value. The two methods must use the same three strings, or a chosen label will not
 * convert back. Any other value or string throws ArgumentOutOfRangeException.
 */
namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    using BrisaVo.Core.Visualization;


    class QuadrantsSplitPointConverter : EnumConverter
    {
        public QuadrantsSplitPointConverter()
            : base(typeof (QuadrantsSplitPoint))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
        {
            // The requested destination type and culture are ignored, and a string is always
            // returned. A null value fails when it is unboxed to the enum, before the switch is
            // reached.
            switch ((QuadrantsSplitPoint) value)
            {
                case QuadrantsSplitPoint.Center:
                    return "Screen center";
                case QuadrantsSplitPoint.Sensor:
                    return "Sensor center";
                case QuadrantsSplitPoint.SensorHalfCell:
                    return "Sensor center - cell/2";
            }
            throw new ArgumentOutOfRangeException(nameof(value));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Matching is exact and case-sensitive, so "screen center" is rejected; a non-string
            // value fails the cast.
            switch ((string) value)
            {
                case "Screen center":
                    return QuadrantsSplitPoint.Center;
                case "Sensor center":
                    return QuadrantsSplitPoint.Sensor;
                case "Sensor center - cell/2":
                    return QuadrantsSplitPoint.SensorHalfCell;
            }
            throw new ArgumentOutOfRangeException(nameof(value));
        }
    }
}
