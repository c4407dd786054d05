/*
 * Writes a RawToUs measure into serialization info and reads it back. The gain and delay index
 * tables are stored as their sorted keys, and the per-gain/delay calibration grids are packed into
 * one four-dimensional array. Reading restores each index table from key position and falls back
 * to defaults when the tables cannot be read. It accepts CalPoints either as the packed array or
 * in the nested form.
 */
using BrisaVo.SDK.Serialization;
namespace BrisaVo.SDK.Calibration
{
	internal class RawToUsBinarySerializer
	{
		public RawToUsBinarySerializer()
		{
		}

		public void Serialize(MxSerializationInfo info, RawToUsConverters.RawToUsMeasure data)
		{
			info.AddValue("FrameScale", data.FrameScale);
			info.AddValue("Name", data.Name);
			SerializeRawToUs(info, data);
		}
		public RawToUsConverters.RawToUsMeasure Deserialize(MxSerializationInfo info)
		{
			var data = new RawToUsConverters.RawToUsMeasure();
			try
			{
				var gainArray = (int[])info.GetValue("GainInd");
				var delayArray = (int[])info.GetValue("DelayInd");
				var ohms = (int[])info.GetValue("Ohms");
				data.GainInd = new System.Collections.Generic.SortedList<int, int>();
				for (var i = 0; i < gainArray.Length; i++)
				{
					// Each key's index becomes its position in the stored array, so only the keys
					// survive a round trip.
					data.GainInd.Add(gainArray[i], i);
				}
				data.DelayInd = new System.Collections.Generic.SortedList<int, int>();
				for (var i = 0; i < delayArray.Length; i++)
				{
					data.DelayInd.Add(delayArray[i], i);
				}
				data.Ohms = new System.Collections.Generic.List<int>(ohms);
			}
			catch (System.Exception)
			{
				// Any failure in this block, including a missing entry or a duplicate key,
				// replaces the tables with SetDefault's values.
				data.SetDefault();
			}
			try
			{
				var parray = (ushort[,,,])info.GetValue("CalPoints");
				data.CalPoints = new ushort[parray.GetLength(0), parray.GetLength(1)][,];
				for (var gainIndex = 0; gainIndex < parray.GetLength(0); gainIndex++)
				{
					for (var delayIndex = 0; delayIndex < parray.GetLength(1); delayIndex++)
					{
						data.CalPoints[gainIndex, delayIndex] = new ushort[parray.GetLength(2), parray.GetLength(3)];
						for (var targetIndex = 0; targetIndex < parray.GetLength(2); targetIndex++)
						{
							for (var index = 0; index < parray.GetLength(3); index++)
							{
								data.CalPoints[gainIndex, delayIndex][targetIndex, index] = parray[gainIndex, delayIndex, targetIndex, index];
							}
						}
					}
				}
			}
			catch (System.Exception)
			{
				// If CalPoints is not a four-dimensional array, it is read as the nested grid
				// directly; a failure here is not caught.
				data.CalPoints = (ushort[,][,])info.GetValue("CalPoints");
			}
			// FrameScale and Name are read outside any fallback, so a missing entry throws.
			data.FrameScale = info.GetDouble("FrameScale");
			data.Name = info.GetString("Name");
			return data;
		}

		void SerializeRawToUs(MxSerializationInfo info, RawToUsConverters.RawToUsMeasure measure)
		{
			var gainArray = new int[measure.GainInd.Count];
			for (int i = 0; i < gainArray.Length; ++i)
			{
				gainArray[i] = measure.GainInd.Keys[i];
			}
			var delayArray = new int[measure.DelayInd.Count];
			for (int i = 0; i < delayArray.Length; ++i)
			{
				delayArray[i] = measure.DelayInd.Keys[i];
			}
			info.AddValue("GainInd", gainArray);
			info.AddValue("DelayInd", delayArray);
			info.AddValue("Ohms", measure.Ohms.ToArray());
			// The inner dimensions come from CalPoints[0,0], so the grid must be at least 1x1 and
			// no inner array may be larger than that one.
			var cpoints = new ushort[measure.CalPoints.GetLength(0),measure.CalPoints.GetLength(1),measure.CalPoints[0,0].GetLength(0),measure.CalPoints[0,0].GetLength(1)];
			for (var gainIndex = 0; gainIndex < measure.CalPoints.GetLength(0); gainIndex++)
			{
				for (var delay = 0; delay < measure.CalPoints.GetLength(1); delay++)
				{
					for (var targetIndex = 0; targetIndex < measure.CalPoints[gainIndex, delay].GetLength(0); targetIndex++)
					{
						for (int i = 0; i < measure.CalPoints[gainIndex, delay].GetLength(1); ++i)
							cpoints[gainIndex, delay, targetIndex, i] = measure.CalPoints[gainIndex, delay][targetIndex, i];
					}
				}
			}
			info.AddValue("CalPoints", cpoints);
		}
	}
}
