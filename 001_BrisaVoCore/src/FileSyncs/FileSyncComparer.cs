/*
 * Compares the files in two folders by name and modify time. It splits them into files found only
 * on the left, only on the right, or on both sides with different times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BrisaVo.Core.FileSyncs
{
	public class FileSyncComparer
	{
		public FileSyncComparer()
		{ }

		public FileSyncCompareResult Compare(string leftFolder, string rightFolder, string mask)
		{
			var listLeft = GetEldedexFileInfos(leftFolder, mask);
			var listRight = GetEldedexFileInfos(rightFolder, mask);
			var result = Compare(listLeft, listRight);
			result.LeftFolder = leftFolder;
			result.RightFolder = rightFolder;
			return result;
		}

		/// <summary>
		/// Both input lists are changed and reused, and each matched file is taken out of them.
		/// </summary>
		public FileSyncCompareResult Compare(List<EldedexFileInfo> leftlist, List<EldedexFileInfo> rightlist)
		{
			var different = new List<MultipleEldedexFileInfo>();

			//Find the same elements
			for (var i = 0; i < leftlist.Count; i++)
			{
				var left = leftlist[i];
				// Names match without regard to case, and only the first match on the right is
				// used.
				var right = rightlist.FirstOrDefault(r => string.Equals(r.Name, left.Name, StringComparison.OrdinalIgnoreCase));

				if (right == null)
				{
					continue;
				}
				// A pair with equal times is removed but not added to Different, so it appears in
				// no result list.
				if (left.ModifyTime != right.ModifyTime)
				{
					different.Add(new MultipleEldedexFileInfo(left, right));
				}

				rightlist.Remove(right);
				leftlist.RemoveAt(i);
				// Stepping back keeps i on the element that moved into the removed slot.
				i--;
			}

			var result = new FileSyncCompareResult
			{
				LeftOnly = leftlist,
				RightOnly = rightlist,
				Different = different
			};
			return result;
		}

		private List<EldedexFileInfo> GetEldedexFileInfos(string path, string mask)
		{
			// The mask is a Directory.GetFiles search pattern, and the result is sorted by name.
			var list = Directory.GetFiles(path, mask).Select(f => new EldedexFileInfo(f)).OrderBy(f => f.Name).ToList();
			return list;
		}
	}
}
