/*
 * Type-descriptor converter for RealSize that turns text of the form width,height into a RealSize
 * and a RealSize back into text. Both directions use the invariant culture, whatever culture is
 * passed in. Every other source or target type goes to the expandable-object base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using BrisaVo.SDK.Models;


namespace BrisaVo.SDK
{

internal sealed class RealSizeConverter : ExpandableObjectConverter
{
	public RealSizeConverter()
	{
    }

	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		if (sourceType == typeof(string))
		{
			return true;
		}

		bool result = base.CanConvertFrom(context, sourceType);

		return result;
	}

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		string[] parts;
		object result;

		if (value is string)
		{
			try
			{
				var text = value as string;

				// Splits on a plain comma and parses with the invariant culture, whose decimal
				// separator is a point, so the comma only separates the two numbers.
				parts = text.Split(',');

				// Only the first two parts are read: 1.5,2 gives width 1.5 and height 2, and 1,2,3
				// ignores the 3.
				double width = double.Parse(parts[0], CultureInfo.InvariantCulture);
				double height = double.Parse(parts[1], CultureInfo.InvariantCulture);

				result = new RealSize(width, height);
			}
			catch
			{
				// A missing second part, an unparsable number or any other failure while parsing
				// is reported as an ArgumentException carrying the original text, without the
				// inner exception.
				throw new ArgumentException(StringPool.GetString(-854578479) + (string)value + StringPool.GetString(-854578503));
			}
		}
		else
		{
			result = base.ConvertFrom(context, culture, value);
		}

		return result;
	}

	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		if (destinationType == typeof(RealSize))
		{
			return true;
		}

		bool result = base.CanConvertTo(context, destinationType);

		return result;
	}

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		// Only a RealSize going to string is handled here; every other pair is passed to the base
		// converter.
		bool toText = destinationType == typeof(string) && value is RealSize;
		object result;

		if (toText)
		{
			var rs = (RealSize)value;

			result = rs.Width.ToString(CultureInfo.InvariantCulture) + StringPool.GetString(-854583784) + rs.Height.ToString(CultureInfo.InvariantCulture);
		}
		else
		{
			result = base.ConvertTo(context, culture, value, destinationType);
		}

		return result;
	}
}

}
