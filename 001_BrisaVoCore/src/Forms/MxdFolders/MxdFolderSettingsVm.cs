/*
 * Holds an editable copy of the folder settings. The constructor copies values in, and Map copies
 * them back, so the settings object changes only when Map is called.
 */
using BrisaVo.Core.Configs.MxdFolders;

namespace BrisaVo.Core.Forms.MxdFolders
{
  public class MxdFolderSettingsVm
  {
    public MxdFolderSettingsVm(MxdFolderSettings settings)
    {
      IsSync = settings.IsSync;
      SelectedFolder = settings.SelectedFolder;
      LocalFolder = settings.LocalFolder;
      NetworkFolder = settings.NetworkFolder;
      CustomFolder = settings.CustomFolder;
      SyncFolder = settings.SyncFolder;
    }

    public bool IsSync { get; set; }

    public string SelectedFolder { get; set; }

    public string LocalFolder { get; set; }

    public string NetworkFolder { get; set; }

    public string CustomFolder { get; set; }

    public  string SyncFolder { get; set; }

    /// <summary>
    /// Overwrites all six fields on the given settings object.
    /// </summary>
    public void Map(MxdFolderSettings settings)
    {
      settings.IsSync = IsSync;
      settings.SelectedFolder = SelectedFolder;
      settings.LocalFolder = LocalFolder;
      settings.NetworkFolder = NetworkFolder;
      settings.CustomFolder = CustomFolder;
      settings.SyncFolder = SyncFolder;
    }
  }
}
