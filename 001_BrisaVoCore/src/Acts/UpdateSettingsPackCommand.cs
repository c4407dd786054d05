namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Tells the painters to take up the given settings pack.
    /// </summary>
    internal class UpdateSettingsPackCommand : Command
    {
        public UpdateSettingsPackCommand(SettingsPack settingsPack)
            : base(UPDATE_SETTINGS_PACK)
        {
            SettingsPack = settingsPack;
        }

        public SettingsPack SettingsPack { get; }
    }
}
