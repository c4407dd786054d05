/*
 * Holds one parsed CSV row and reads its fields by column name, using a header map that turns
 * names into indexes. FromCsv splits the raw line with CsvParser, and the getters then parse the
 * fields as numbers.
 */
using System;
using BrisaVo.SDK.Tools.Csv;

internal sealed class CsvTable
{
	private readonly CsvHeaderMap headerMap;

	private readonly string[] values;

	public CsvTable(CsvHeaderMap headerMap, string[] values)
	{
		this.headerMap = headerMap;
		this.values = values;
	}

	public static CsvTable FromCsv(CsvHeaderMap headerMap, string line)
	{
		string[] array = new CsvParser().Parse(line);
		CsvTable result = new CsvTable(headerMap, array);
		return result;
	}

	public double? GetNullableDouble(string column)
	{
		string text = GetValue(column);
		bool parsed = double.TryParse(text, out var value);
		double? result;
		if (parsed)
		{
			result = value;
		}
		else
		{
			result = null;
		}
		return result;
	}

	public int GetInt(string column)
	{
		double value = GetDouble(column);
		// Convert.ToInt32 rounds to the nearest value and sends halves to the even one, so 2.5
		// gives 2 and 3.5 gives 4.
		int result = Convert.ToInt32(value);
		return result;
	}

	public double GetDouble(string column)
	{
		string text = GetValue(column);
		// A field that is missing or does not parse gives 0 here, while GetNullableDouble gives
		// null.
		double.TryParse(text, out var value);
		double result = value;
		return result;
	}

	private string GetValue(string column)
	{
		int index = headerMap.GetColumnIndex(column);
		// An unknown column (index -1) or a row shorter than the header gives null instead of
		// throwing.
		string result = ((index > -1 && index < values.Length) ? values[index] : null);
		return result;
	}
}
