/*
 * Carries out the action chosen for each reviewed file between two folders and counts copies,
 * deletions and skips. Before a copy, any file of the same name at the destination is deleted. A
 * failed delete, or a missing file for a delete or copy, is shown in a message box, while a failed
 * copy goes to the injected error dialog. Other exception types leave Sync.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.Core.Tools;

namespace BrisaVo.Core.FileSyncs
{
	public class FileSyncProcessor
	{
		private readonly IErrorDialog _errorDialog;

		public FileSyncProcessor(IErrorDialog errorDialog)
		{
			_errorDialog = errorDialog;
		}

		public FileSyncResult Sync(System.Collections.Generic.IEnumerable<FileSyncReviewItemVm> items, string leftFolder, string rightFolder)
		{
			var result = new FileSyncResult();

			// Counts rise before each operation runs, so they include failed ones. An action value
			// with no case is neither done nor counted.
			foreach (var item in items)
				switch (item.Action)
				{
					case FileSyncAction.Skip:
						result.SkippedCount++;
						break;

					case FileSyncAction.CopyLeftToRight:
						result.CopiedCount++;
						CopyFileLeftToRight(item.Left.Name, leftFolder, rightFolder);
						break;

					case FileSyncAction.CopyRightToLeft:
						result.CopiedCount++;
						CopyFileRightToLeft(item.Right.Name, leftFolder, rightFolder);
						break;

					case FileSyncAction.DeleteLeft:
						result.DeletedCount++;
						DeleteFileLeft(item.Left.Name, leftFolder);
						break;

					case FileSyncAction.DeleteRight:
						result.DeletedCount++;
						DeleteFileRight(item.Right.Name, rightFolder);
						break;

					case FileSyncAction.DeleteAll:
						result.DeletedCount++;
						// Only the left item's name is used for both folders.
						DeleteAll(item.Left.Name, leftFolder, rightFolder);
						break;
				}
			return result;
		}

		private void CopyFileLeftToRight(string fileName, string leftFolder, string rightFolder)
		{
			var rightPath = Path.Combine(rightFolder, fileName);

			// File.Copy here does not overwrite, so an existing target is deleted first; if that
			// delete fails, the copy then fails too.
			if (File.Exists(rightPath))
			{
				DeleteAll(fileName, rightFolder);
			}
			CopySingleFile(fileName, leftFolder, rightFolder);
		}

		private void CopyFileRightToLeft(string fileName, string leftFolder, string rightFolder)
		{
			var leftPath = Path.Combine(leftFolder, fileName);

			if (File.Exists(leftPath))
			{
				DeleteAll(fileName, leftFolder);
			}
			CopySingleFile(fileName, rightFolder, leftFolder);
		}

		private void DeleteFileLeft(string fileName, string leftFolder)
		{
			DeleteAll(fileName, leftFolder);
		}

		private void DeleteFileRight(string fileName, string rightFolder)
		{
			DeleteAll(fileName, rightFolder);
		}

		private void DeleteAll(string fileName, string folder1, string folder2)
		{
			DeleteAll(fileName, folder1);
			DeleteAll(fileName, folder2);
		}

		/// <param name="fileName"> File name with extension </param>
		/// <param name="folder1"> Folder to delete the file from </param>
		private void DeleteAll(string fileName, string folder1)
		{
			var path1 = Path.Combine(folder1, fileName);

			// A missing file is reported rather than ignored.
			if (File.Exists(path1))
			{
				try
				{
					File.Delete(path1);
				}
				catch (IOException e)
				{
					MessageBox.Show(e.Message, @"Error!", MessageBoxButtons.OK);
				}
			}
			else
			{
				MessageBox.Show(fileName + @" doesn't exist.", @"Error!", MessageBoxButtons.OK);
			}
		}

		/// <param name="fileName"> File name with extension </param>
		/// <param name="folder1"> First folder, wich sent file </param>
		/// <param name="folder2"> Second folder, wich recieve file </param>
		private void CopySingleFile(string fileName, string folder1, string folder2)
		{
			var path1 = Path.Combine(folder1, fileName);

			// The copy goes to the same name in folder2.
			if (File.Exists(path1))
			{
				try
				{
					File.Copy(path1, Path.Combine(folder2, fileName));
				}
				catch (IOException e)
				{
					_errorDialog.Error(e);
				}
			}
			else
			{
				MessageBox.Show(fileName + @" doesn't exist.", @"Error!", MessageBoxButtons.OK);
			}
		}
	}
}
