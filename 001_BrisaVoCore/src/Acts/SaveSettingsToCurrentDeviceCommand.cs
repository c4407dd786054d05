using System;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Asks the owner of the current device to run Save on it.
    /// </summary>
    public class SaveSettingsToCurrentDeviceCommand : Command
    {
        public SaveSettingsToCurrentDeviceCommand(Action<IEldedexDevice> save)
            : base(SAVE_SETTINGS_TO_CURRENT_DEVICE)
        {
            Save = save;
        }

        public Action<IEldedexDevice> Save { get; }
    }
}
