using System;
using System.IO;

namespace BrisaVo.Core.FileSyncs
{
	/// <summary>
	/// Name and last write time of one file in a synced folder.
	/// </summary>
	public class EldedexFileInfo
	{
		public EldedexFileInfo(string path)
		{
			Name = Path.GetFileName(path);
			ModifyTime = File.GetLastWriteTime(path);
		}

		/// <summary>
		/// File name with extension, without the folder.
		/// </summary>
		public string Name { get; }

		public DateTime ModifyTime { get; }
	}
}
