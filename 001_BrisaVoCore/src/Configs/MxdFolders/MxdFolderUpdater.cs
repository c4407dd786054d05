using BrisaVo.SDK.Configs;

namespace BrisaVo.Core.Configs.MxdFolders
{
  /// <summary>
  /// Writes the device folder settings to the application config file, under the keys the
  /// repository reads.
  /// </summary>
  public class MxdFolderUpdater
  {
    public MxdFolderUpdater()
    {
    }

    public void Update(MxdFolderSettings settings)
    {
      var reader = new AppConfigFileReader();
      reader.Set(MxdFolderSettingsRepository.LocalFolderKey, settings.LocalFolder);
      reader.Set(MxdFolderSettingsRepository.NetworkFolderKey, settings.NetworkFolder);
      reader.Set(MxdFolderSettingsRepository.CustomFolderKey, settings.CustomFolder);
      reader.Set(MxdFolderSettingsRepository.SelectedFolderKey, settings.SelectedFolder);
      reader.Set(MxdFolderSettingsRepository.IsSyncKey, settings.IsSync.ToString());
      reader.Set(MxdFolderSettingsRepository.SyncFolderKey, settings.SyncFolder);
    }
  }
}
