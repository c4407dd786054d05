namespace BrisaVo.Core.FileSyncs
{
	/// <summary>
	/// One reviewed file with the action chosen for it; Left or Right is null for a file present
	/// on one side only.
	/// </summary>
	public class FileSyncReviewItemVm
	{
		public FileSyncAction Action { get; set; }

		public EldedexFileInfo Left { get; set; }

		public EldedexFileInfo Right { get; set; }
	}
}
