using BrisaVo.SDK.Configs;

namespace BrisaVo.Core.Configs.MxdFolders
{
  /// <summary>
  /// Reads the device folder settings from the application config file. The local and network
  /// folders are the SDK's LocalDataFolder and RemoteDataFolder. The settings are read once and
  /// the same instance is returned afterwards.
  /// </summary>
  public class MxdFolderSettingsRepository
  {
    internal const string LocalFolderKey = "LocalDataFolder";
    internal const string NetworkFolderKey = "RemoteDataFolder";
    internal const string CustomFolderKey = "CustomDataFolder";
    internal const string SelectedFolderKey = "SelectedDataFolder";
    internal const string IsSyncKey = "SyncDataFolder";
    internal const string SyncFolderKey = "SyncToDataFolder";

    private MxdFolderSettings _settings;

    public MxdFolderSettingsRepository()
    {
    }

    public MxdFolderSettings Get()
    {
      if (_settings == null)
      {
        var reader = new AppConfigFileReader();
        var localFolder = Config.Folder.Devices;
        _settings = new MxdFolderSettings
        {
          LocalFolder = localFolder,
          NetworkFolder = Config.Folder.RemoteDevices ?? string.Empty,
          CustomFolder = reader.Get(CustomFolderKey, string.Empty),
          // With nothing stored the local folder is the one in use.
          SelectedFolder = reader.Get(SelectedFolderKey, localFolder),
          IsSync = reader.GetBool(IsSyncKey),
          SyncFolder = reader.Get(SyncFolderKey, string.Empty)
        };
      }

      return _settings;
    }
  }
}
