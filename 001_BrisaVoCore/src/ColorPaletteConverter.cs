/*
 * Type converter for ColorPalette properties: the expandable base converter exposes a palette's
 * members, and a palette asked for as text becomes an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core
{
    public class ColorPaletteConverter : ExpandableObjectConverter
    {
        public ColorPaletteConverter() { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(ColorPalette) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ColorPalette)
            {				
                // An empty string replaces the text the base converter would produce; other values
                // and target types go to the base.
                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }        
    }
}
