namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
    using System.ComponentModel;

    using BrisaVo.SDK.Configs;

    /// <summary>
    /// Page of the application itself in the device settings grid. It has no model, so nothing of
    /// it is written back.
    /// </summary>
    class ApplicationSettingsVm : BasePropertyGridVm
    {
        public override string GetName => "Application Settings";

        [Category("Application")]
        [DisplayName("Version")]
        [ReadOnly(true)]
        public string Version => Config.App.BuildVersion;

        [Category("Application")]
        [DisplayName("Devices Folder")]
        [ReadOnly(true)]
        public string DevicesFolder => Config.Folder.Devices;

        public override void FillModel(object model)
        {
        }
    }
}
