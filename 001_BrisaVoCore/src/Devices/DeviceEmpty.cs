/*
 * Acquisition device for use when no hardware is present. It carries a caller-given frame size and
 * an empty SettingsPack, reports fixed identity strings, and cannot acquire data. Its methods
 * either do nothing, return constants or null, or throw.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices.DataPcb;

namespace BrisaVo.Core.Devices
{
    [SerializationGuid("DADD63C7-1DF5-4e21-95CA-26E3DF647478")]
    [SerializationVersion(1)]
    class DeviceEmpty : AAcquisitionDevice, IEldedexDevice
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)] 
        private SettingsPack _settingsPack;

        public DeviceEmpty(Size frameSize)
            : base(new DeviceSettings())
        { 			
			SettingsPack = new SettingsPack(); 
			
			Settings.DeviceSize = frameSize;
			// Both sizes end up equal to frameSize, because FrameSize is copied from DeviceSize
			// after DeviceSize is set.
			Settings.FrameSize = Settings.DeviceSize; 

			FileName = "Unknown device";
		}
        
        protected DeviceEmpty(MxSerializationInfo info) : base(info)
        {
			// Reads back the pack stored under the same "DeviceSettings" key used for the settings
			// pack.
			SettingsPack = (SettingsPack) info.GetValue("DeviceSettings");
		}

		public SettingsPack SettingsPack
		{
			get { return _settingsPack; }
			set { _settingsPack = value; }
		}

		public IEldedexDevice Clone()
		{
			// The copy is built from the frame size alone, so it gets a new empty SettingsPack and
			// has both sizes set to the current frame size.
			IEldedexDevice newDevice = new DeviceEmpty(Settings.FrameSize);
			return newDevice;
		}

		protected override void acquireData()
		{
			// Any acquisition attempt throws NotSupportedException.
			throw new NotSupportedException();
		}

		public void Disconnect()
		{			
		}

        public string GetSerialNumber()
        {
            return "Demo";
        }

        public string GetFirmwareVersion()
        {
            return string.Empty;
        }

        /// <summary>
        /// A placeholder has no hardware to ask, so its info is the SDK's empty one.
        /// </summary>
        public IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Empty();
        }

		public IDataFrame ReadOne()
		{
			// No frame is available, so callers get null and must check for it.
			return null;
		}

		public void Dispose()
		{
		}
	}
}
