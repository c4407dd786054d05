/*
 * Holds the outcome of comparing two folders.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.FileSyncs
{
	public class FileSyncCompareResult
	{
		/// <summary>
		/// Lists start empty, so IsEmpty works on a new instance.
		/// </summary>
		public List<EldedexFileInfo> LeftOnly { get; set; } = new List<EldedexFileInfo>();

		public List<EldedexFileInfo> RightOnly { get; set; } = new List<EldedexFileInfo>();

		public List<MultipleEldedexFileInfo> Different { get; set; } = new List<MultipleEldedexFileInfo>();

		public string LeftFolder { get; set; }

		public string RightFolder { get; set; }

		/// <summary>
		/// The folder paths are not checked.
		/// </summary>
		public bool IsEmpty()
		{
			return LeftOnly.IsEmpty() && RightOnly.IsEmpty() && Different.IsEmpty();
		}
	}
}
