using System.IO;
using System.Runtime.CompilerServices;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Tools;

namespace BrisaVo.Core.Extensions
{
	public static class DeviceExtension
	{
		/// <summary>
		/// Packs of devices that carry none of their own, such as plain SDK devices; each device
		/// keeps its pack for as long as it lives.
		/// </summary>
		private static readonly ConditionalWeakTable<IEldedexDevice, SettingsPack> DefaultPacks =
			new ConditionalWeakTable<IEldedexDevice, SettingsPack>();

		extension(IEldedexDevice device)
		{
			/// <summary>
			/// The Core's preferences stored with the device.
			/// </summary>
			internal SettingsPack SettingsPack
			{
				get
				{
					if (device is BrisaVoReader reader)
					{
						return reader.SettingsPack;
					}
					if (device is DeviceEmpty empty)
					{
						return empty.SettingsPack;
					}
					return DefaultPacks.GetValue(device, d => new SettingsPack());
				}
			}
		}

		internal static SessionPlayerSettings GetPlayerSettings(this IEldedexDevice device)
		{
			return device.SettingsPack.PlayerSettings;
		}

		/// <summary>
		/// The threshold range of the data the device delivers: calibrated with box calibration on,
		/// raw otherwise.
		/// </summary>
		internal static ThresholdRange GetActiveRange(this IEldedexDevice device)
		{
			var playerSettings = device.GetPlayerSettings();
			return device.Settings.UseBoxCalibration ? playerSettings.RangeCal : playerSettings.RangeRaw;
		}

		/// <summary>
		/// The palette for the data the device delivers, chosen like the active range.
		/// </summary>
		internal static ColorPalette GetActivePalette(this IEldedexDevice device)
		{
			var playerSettings = device.GetPlayerSettings();
			return device.Settings.UseBoxCalibration ? playerSettings.PaletteCal : playerSettings.PaletteRaw;
		}

		/// <summary>
		/// Does nothing for a null device; relative file names resolve into the devices folder.
		/// </summary>
		public static void Save(this IDevice device)
		{
			if (device == null)
			{
				return;
			}
			var filePath = GetFilePath(device);
			Save(device, filePath);
		}

		/// <summary>
		/// Uses the same serializer as Save, so the bytes match the saved file contents.
		/// </summary>
		public static byte[] ToArray(this IDevice device)
		{
			var serialier = SdkServiceLocator.Serializer();

			using (var file = new MemoryStream())
			{
				serialier.Serialize(file, device);
				return file.ToArray();
			}
		}

		public static void Save(this IDevice device, string filePath)
		{
			if (device == null)
			{
				return;
			}
			var serialier = SdkServiceLocator.Serializer();
			// File.Create overwrites an existing file at filePath.
			using (var file = File.Create(filePath))
			{
				serialier.Serialize(file, device);
			}
		}

		private static string GetFilePath(IDevice device)
		{
			string filePath;
			// A rooted FileName is used unchanged; otherwise the Mxd extension is appended.
			if (Path.IsPathRooted(device.FileName))
			{
				filePath = device.FileName;
			}
			else
			{
				var name = device.FileName + "." + FileFormat.Mxd;
				filePath = Path.Combine(EldedexConfig.Folder.Devices, name);
			}
			return filePath;
		}

		public static bool IsNetworkDevice(this IDevice device)
		{
			var eldedexDevice = device as IEldedexDevice;
			// Only IEldedexDevice instances whose settings are EldedexSettings can count as network
			// devices.
			if (eldedexDevice?.Settings is EldedexSettings settings)
			{
				return settings.IsNetworkDevice();
			}
			return false;
		}
	}
}
