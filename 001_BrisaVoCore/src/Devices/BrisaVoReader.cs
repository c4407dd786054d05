using System.Diagnostics;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Devices
{
	[SerializationVersion(1)]
	[SerializationGuid("34C612B6-D5FF-41b8-8CE6-33B2AE8913D7")]
	class BrisaVoReader: EldedexDevice
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] 
		private SettingsPack _settingsPack;	

		/// <summary>
		/// Reads back the settings written by GetObjectData under the same key.
		/// </summary>
		protected BrisaVoReader(MxSerializationInfo info) : base(info)
		{
			SettingsPack = (SettingsPack) info.GetValue("DeviceSettings");
		}

		/// <summary>
		/// Copy constructor: the SettingsPack is cloned so the copy and the source never share one
		/// settings object.
		/// </summary>
		protected BrisaVoReader(BrisaVoReader device) : base(device)
		{
			FileName = device.FileName;

			SettingsPack = device.SettingsPack.Clone();	 
		}

		public SettingsPack SettingsPack
		{
			get { return _settingsPack; }
			set { _settingsPack = value; }
		}

		/// <summary>
		/// The reader's settings are always EldedexSettings; this gives them that type.
		/// </summary>
		public new EldedexSettings Settings
		{
			get { return GetSettings(); }
			set { base.Settings = value; }
		}

		/// <summary>
		/// Hides the base Clone; only calls through a BrisaVoReader reference reach this version.
		/// </summary>
		public new IEldedexDevice Clone()
		{
			IEldedexDevice newDevice = new BrisaVoReader(this); 
			return newDevice ;
		}
		 
		public override void GetObjectData(MxSerializationInfo info)
		{
			base.GetObjectData(info);

		    // The key must stay in step with the deserialization constructor.
		    info.AddValue("DeviceSettings", SettingsPack);
		}	
	}
}
