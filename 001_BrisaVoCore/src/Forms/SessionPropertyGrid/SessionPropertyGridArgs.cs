namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
    using System;

    using BrisaVo.Core.Apps;
    using BrisaVo.Core.SessionPlayers;
    using BrisaVo.SDK.Devices;
    using BrisaVo.SDK.Models;

    /// <summary>
    /// Arguments for showing the settings of the current session's device in a property grid:
    /// which settings group to edit and the player whose session holds the device.
    /// </summary>
    public class SessionPropertyGridArgs : IPresenterArgs
    {
        public Func<IEldedexDevice, AbstractSettings> GetModel { get; set; }

        public ISessionPlayer Player { get; set; }
    }
}
