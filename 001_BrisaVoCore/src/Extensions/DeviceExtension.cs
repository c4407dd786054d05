using System.IO;
using BrisaVo.Core.Configs;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Tools;

namespace BrisaVo.Core.Extensions
{
	public static class DeviceExtension
	{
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
