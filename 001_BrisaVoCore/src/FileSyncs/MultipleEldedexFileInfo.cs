namespace BrisaVo.Core.FileSyncs
{
	/// <summary>
	/// The same file name found in both folders.
	/// </summary>
	public class MultipleEldedexFileInfo
	{
		public MultipleEldedexFileInfo(EldedexFileInfo left, EldedexFileInfo right)
		{
			Left = left;
			Right = right;
		}

		public EldedexFileInfo Left { get; }

		public EldedexFileInfo Right { get; }
	}
}
