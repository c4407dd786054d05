/*
 * Writes data frames to a single separator-delimited text line and reads such lines back into
 * frames. A line holds the metadata fields, with three calibration fields in front for calibration
 * frames, followed by one field per cell in row-major order, each ending with the separator. The
 * optional header names the same columns in the same order, and a mask drops the same cells from
 * both. Values are divided by the scale when written, except for raw and mask frames, and
 * Deserialize multiplies every cell by the scale read from the line.
 */
using System;
using System.Text;
using System.Drawing;

using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools.Csv;


namespace BrisaVo.SDK
{
internal sealed class FrameCsvSerializer : IFrameCsvSerializer
{
	/// <summary>
	/// Kept so that Deserialize and the header cells use the same character the CsvWriter was built
	/// with.
	/// </summary>
	private readonly char separator;
	private readonly CsvWriter csvWriter;

	public FrameCsvSerializer(char separator)
	{
		this.separator = separator;
		csvWriter = new CsvWriter(separator);
	}

	public string GetHeader(IDataFrame frame, FrameMask mask = null)
	{
		string header = csvWriter.Combine(GetMetadataHeader(frame), GetMatrixHeader<ushort>(frame, mask));

		return header;
	}

	public string Serialize(IDataFrame frame, FrameMask mask = null, bool includeHeader = false)
	{
		string text = string.Empty;
		bool withHeader = includeHeader;

		if (withHeader)
		{
			// The header goes on its own line; the metadata and values follow together on one line
			// with no newline at the end.
			text = GetHeader(frame, mask) + Environment.NewLine;
		}

		string result = text + SerializeMetadata(frame) + SerializeValues(frame, mask);

		return result;
	}

	/// <summary>
	/// Expects a line without the calibration prefix and with every cell present, height times
	/// width values and no mask, because fields are read by fixed position. The height and width
	/// fields in the line are skipped in favour of the arguments, and a null or blank line gives
	/// null.
	/// </summary>
	public Frame Deserialize(string line, int height, int width)
	{
		Frame result;

		if (line == null || line.Trim().Length == 0)
		{
			result = null;
		}
		else
		{
			// Splits on the separator the serializer was built with.
			string[] fields = line.Split(separator);

			var timeStamp = new DateTime(long.Parse(fields[0]));
			var scale = double.Parse(fields[3]);
			var gd = new GainDelay
			{
				Gain = int.Parse(fields[4]),
				Delay = int.Parse(fields[5])
			};
			var frame = new Frame(new Size(width, height), timeStamp, gd)
			{
				Scale = scale
			};

			// Cell values are read starting at field 6, after the ticks, height, width, scale, gain
			// and delay fields, matching the column order that Serialize writes.
			int fieldIndex = 6;

			for (int row = 0; row < height; row++)
			{
				for (int column = 0; column < width; column++)
				{
					// Adding 0.5 before the cast rounds instead of truncating: a product such as
					// 126.9999 from floating error becomes 127.4999 and casts to 127, not 126.
					frame.Set
					(
						column, 
						row, 
						(ushort)(double.Parse(fields[fieldIndex++]) * scale + 0.5)
					);
				}
			}

			result = frame;
		}

		return result;
	}

	/// <summary>
	/// Walks rows then columns exactly as SerializeValues does and applies the mask the same way,
	/// so each header cell sits over its value; coordinates are written 1-based, so the first cell
	/// is column 1, row 1.
	/// </summary>
	public string GetMatrixHeader<T>(IFrame<T> frame, FrameMask mask = null)
	{
		var builder = new StringBuilder();

		for (int row = 0; row < frame.Height; row++)
		{
			for (int column = 0; column < frame.Width; column++)
			{
				bool included = mask == null || mask.Get(column, row);

				if (included)
				{
					builder.Append(string.Format(StringPool.GetString(-854579079), column + 1, row + 1, separator));
				}
			}
		}

		string result = builder.ToString();

		return result;
	}

	private string SerializeMetadata(IDataFrame frame)
	{
		var builder = new StringBuilder();
		var calibrationFrame = frame as CalibrationFrame;
		bool isCalibration = calibrationFrame != null;

		if (isCalibration)
		{
			// These three calibration fields come first, matching the three names
			// GetMetadataHeader prepends; a null target leaves an empty field.
			builder.Append(calibrationFrame.Type).Append(separator)
				.Append(calibrationFrame.Psi.ToString(StringPool.GetString(-854579126))).Append(separator)
				.Append(calibrationFrame.CreepTargetPsi?.ToString() ?? string.Empty).Append(separator);
		}

		builder.Append(frame.TimeStamp.Ticks).Append(separator)
			.Append(frame.Height).Append(separator)
			.Append(frame.Width).Append(separator)
			.Append(frame.Scale).Append(separator)
			.Append(frame.Gain).Append(separator)
			.Append(frame.Delay).Append(separator);

		return builder.ToString();
	}

	private string SerializeValues(IDataFrame frame, FrameMask mask)
	{
		double divisor = GetValueDivisor(frame);
		string format = GetValueFormat(frame);
		var builder = new StringBuilder();

		for (int row = 0; row < frame.Height; row++)
		{
			for (int column = 0; column < frame.Width; column++)
			{
				if (mask != null && !mask.Get(column, row))
				{
					continue;
				}

				// The cast requires every frame passed here to hold ushort cells; any other kind
				// throws InvalidCastException.
				var value = ((IFrame<ushort>)frame).Get(column, row);

				builder.Append((value / divisor).ToString(format)).Append(separator);
			}
		}

		string result = builder.ToString();

		return result;
	}

	private string GetValueFormat(IDataFrame frame)
	{
		bool isRaw = frame.Units == BrisaVoDataUnits.RAW;
		string format;

		if (isRaw)
		{
			format = StringPool.GetString(-854579129);
		}
		else
		{
			format = StringPool.GetString(-854579126);
		}

		return format;
	}

	/// <summary>
	/// Raw frames and calibration mask frames are written as stored; any other frame is divided by
	/// its scale, so a stored 250 with scale 100 is written as 2.5.
	/// </summary>
	private double GetValueDivisor(IDataFrame frame)
	{
		bool isRaw = frame.Units == BrisaVoDataUnits.RAW;
		double divisor;

		if (isRaw)
		{
			divisor = 1;
		}
		else
		{
			var calibrationFrame = frame as CalibrationFrame;
			bool isMask = calibrationFrame != null && calibrationFrame.Type == CalibrationFrameType.Mask;

			if (isMask)
			{
				divisor = 1;
			}
			else
			{
				divisor = frame.Scale;
			}
		}

		return divisor;
	}

	private string GetMetadataHeader(IDataFrame frame)
	{
		// Six base names, matching the six fields SerializeMetadata writes for every frame, in the
		// same order.
		string header = csvWriter.Combine(StringPool.GetString(-854579105), StringPool.GetString(-854579153), StringPool.GetString(-854579142), StringPool.GetString(-854579146), StringPool.GetString(-854586357), StringPool.GetString(-854586364));
		bool isCalibration = frame is CalibrationFrame;

		if (isCalibration)
		{
			header = csvWriter.Combine(StringPool.GetString(-854579198), StringPool.GetString(-854586424), StringPool.GetString(-854579169), header);
		}

		string result = header;

		return result;
	}

	public bool IsFrameHeader(string line)
	{
		// Recognises a header line by a fixed marker substring; a null line is never a header.
		bool result = line != null && line.Contains(StringPool.GetString(-854586466));

		return result;
	}
}

}
