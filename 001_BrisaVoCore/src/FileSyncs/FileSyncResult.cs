/*
 * Counts of operations done by one sync run.
 */
namespace BrisaVo.Core.FileSyncs
{
	public class FileSyncResult
	{
		public int DeletedCount { get; set; }

		public int CopiedCount { get; set; }

		public int SkippedCount { get; set; }
	}
}
