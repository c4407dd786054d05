namespace BrisaVo.Core.Configs.MxdFolders
{
  /// <summary>
  /// Folders of the device files (.mxd): the local, network and custom folder, which of them is
  /// in use, and the folder it is synchronized to.
  /// </summary>
  public class MxdFolderSettings
  {
    public bool IsSync { get; set; }

    /// <summary>
    /// The folder in use: one of LocalFolder, NetworkFolder or CustomFolder.
    /// </summary>
    public string SelectedFolder { get; set; }

    public string LocalFolder { get; set; }

    public string NetworkFolder { get; set; }

    public string CustomFolder { get; set; }

    public string SyncFolder { get; set; }
  }
}
