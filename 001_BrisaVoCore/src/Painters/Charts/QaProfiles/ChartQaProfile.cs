using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Painters.Charts.QaProfiles
{
	/// <summary>
	/// Quality assurance profile of the weight chart: the reference weight and the allowed
	/// deviation from it, stored with the chart preferences of a device.
	/// </summary>
	[SerializationGuid("3F6B2E71-8C0D-4A5B-9E14-7D2C61A9B0F3")]
	[SerializationVersion(1)]
	public class ChartQaProfile : IMxSerializable
	{
		public ChartQaProfile()
		{
		}

		protected ChartQaProfile(MxSerializationInfo info)
		{
			Name = info.GetString("Name");
			WeightInLb = info.GetDouble("WeightInLb");
			Deviation = info.GetDouble("Deviation");
			IsEnable = info.GetBoolean("IsEnable");
		}

		public string Name { get; set; }

		/// <summary>
		/// Reference weight.
		/// </summary>
		public double WeightInLb { get; set; }

		/// <summary>
		/// Allowed deviation from the reference weight, as a fraction (0.05 is 5 %).
		/// </summary>
		public double Deviation { get; set; }

		public bool IsEnable { get; set; }

		public void GetObjectData(MxSerializationInfo info)
		{
			info.AddValue("Name", Name);
			info.AddValue("WeightInLb", WeightInLb);
			info.AddValue("Deviation", Deviation);
			info.AddValue("IsEnable", IsEnable);
		}
	}
}
