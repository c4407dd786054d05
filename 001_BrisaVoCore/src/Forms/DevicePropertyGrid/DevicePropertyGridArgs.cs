using System;
using System.Collections.Generic;
using BrisaVo.Core.Apps;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Forms.DevicePropertyGrid {
    /// <summary>
    /// Arguments of DevicePropertyGridPresenter.Start: the device whose settings are edited and the
    /// settings groups shown, each with how it is read from and written back to the device.
    /// </summary>
    public class DevicePropertyGridArgs : IPresenterArgs {

        public IEldedexDevice Device {
            get;
            set;
        }

        public List<SettingsItem> Items {
            get;
            set;
        }

        public class SettingsItem {
            public Func<IEldedexDevice, AbstractSettings> GetModel {
                get;
                set;
            }

            public Action<IEldedexDevice, AbstractSettings> SetModel {
                get;
                set;
            }
        }
    }
}
