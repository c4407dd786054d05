/*
 * Checks the custom attributes on the assembly that holds this class: whether a label or tag
 * attribute carries a given string, and whether the number attribute matches a build flag. Each
 * call reads the attributes again by reflection, and nothing is cached.
 */
using System;
using System.Linq;

internal static class AssemblyAttributes
{
	public static bool HasPrimaryAttributeValue(string value)
	{
		bool flag = HasAttributeValue<AssemblyLabelAttribute>(value);
		return flag;
	}

	public static bool HasSecondaryAttributeValue(string value)
	{
		bool flag = HasAttributeValue<AssemblyTagAttribute>(value);
		return flag;
	}

	public static bool MatchesBuildFlag(int buildFlag)
	{
		AssemblyNumberAttribute numberAttribute = typeof(AssemblyAttributes).Assembly.GetCustomAttributes(typeof(AssemblyNumberAttribute), inherit: false).OfType<AssemblyNumberAttribute>().FirstOrDefault();
		// With no number attribute the value becomes 255, which matches every flag. For example,
		// 255 against flag 3 gives true, and 7 against 3 gives false.
		int anyBuild = 255;
		int number = numberAttribute?.GetNumber() ?? anyBuild;
		bool matches = number == buildFlag || number == anyBuild;
		return matches;
	}

	/// <summary>
	/// A device whose serial number is named by an assembly label is served by this build.
	/// </summary>
	public static bool MatchesBuildFlag(string serial)
	{
		return serial != null && HasPrimaryAttributeValue(serial);
	}

	private static bool HasAttributeValue<T>(string value) where T : Attribute, IValueProvider<string>
	{
		// The match ignores case under the invariant culture, and the result is false when no
		// attribute of type T is applied.
		return typeof(AssemblyAttributes).Assembly.GetCustomAttributes(typeof(T), inherit: false).OfType<T>()
			.Any((T attribute) => attribute.GetValue().Equals(value, StringComparison.InvariantCultureIgnoreCase));
	}
}
