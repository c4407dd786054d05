/*
 * Shows a modal dialog for editing sections of a device's settings and writes the edits back to
 * the device when OK is clicked. Start wraps each settings item, taken from the arguments or from
 * a default list, in a property-grid view model built from the device's current section, then adds
 * an application settings entry that has no model. When the form loads, its list is filled with
 * the item names. When the form reports a changed name, that item's view model is shown. On OK,
 * each item with a model copies its view model values into the device section, and the device is
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.Core.Apps;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Forms.SessionPropertyGrid;
using BrisaVo.Core.Models.Preferences;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Forms.DevicePropertyGrid {
    public class DevicePropertyGridPresenter : IPresenterForm<DevicePropertyGridForm> {

        private DevicePropertyGridArgs PropertyArgs {
            get;
            set;
        }

        private List<ItemVm> _items;

        public DevicePropertyGridForm Form {
            get;
            set;
        }

        public void Start(IPresenterArgs presArgs) {
            PropertyArgs = (DevicePropertyGridArgs) presArgs;
            var device = PropertyArgs.Device;
            // Each view model is built once, from the section values the device holds when the
            // dialog opens.
            _items = GetItems(PropertyArgs).Select(x => new ItemVm { Model = x, Vm = BasePropertyGridVm.Create(x.GetModel(device)) }).ToList();
            // This entry has no Model, so OnComplete skips it and it never writes into the device.
            _items.Add(new ItemVm { Vm = GetSettingsVm() });

            Form.ItemChanged += OnItemChanged;
            // OK and Manage handlers are attached only when the form loads. ShowDialog blocks
            // until the dialog closes.
            Form.Load += OnShown;
            Form.ShowDialog();
        }

        private BasePropertyGridVm GetSettingsVm() {
            BasePropertyGridVm vm = new ApplicationSettingsVm();
            return vm;
        }

        private List<DevicePropertyGridArgs.SettingsItem> GetItems(DevicePropertyGridArgs e) {
            // When the caller supplies no items, the device settings and the settings of the
            // player, the chart, the 2D and 3D views and the histogram are shown by default.
            return e.Items.IsNotEmpty()
                ? e.Items
                : new List<DevicePropertyGridArgs.SettingsItem>() {
                    new DevicePropertyGridArgs.SettingsItem() {
                        GetModel = x => x.Settings,
                        SetModel = (d, x) => d.Settings = (DeviceSettings) x
                    }, new DevicePropertyGridArgs.SettingsItem() {
                        GetModel = x => x.SettingsPack.PlayerSettings,
                        SetModel = (d, x) => d.SettingsPack.PlayerSettings = (SessionPlayerSettings) x
                    }, new DevicePropertyGridArgs.SettingsItem() {
                        GetModel = x => x.SettingsPack.ChartPrefs,
                        SetModel = (d, x) => d.SettingsPack.ChartPrefs = (ChartPreferences) x
                    }, new DevicePropertyGridArgs.SettingsItem() {
                        GetModel = x => x.SettingsPack.DrawPrefs2D,
                        SetModel = (d, x) => d.SettingsPack.DrawPrefs2D = (DrawPreferences2D) x
                    }, new DevicePropertyGridArgs.SettingsItem() {
                        GetModel = x => x.SettingsPack.DrawPrefs3D,
                        SetModel = (d, x) => d.SettingsPack.DrawPrefs3D = (DrawPreferences3D) x
                    }, new DevicePropertyGridArgs.SettingsItem() {
                        GetModel = x => x.SettingsPack.HistogramPrefs,
                        SetModel = (d, x) => d.SettingsPack.HistogramPrefs = (HistogramPreferences) x
                    }
                };
        }

        private void OnItemChanged(string name) {
            // First throws if no item has this name. If two view models report the same name, the
            // earlier item wins.
            var vm = _items.First(x => x.Name == name);
            Form.UpdateProperties(vm.Vm);
        }

        private void OnShown(object sender, EventArgs e) {
            Form.OkClicked += OnCompleted;
            Form.ManageClicked += OnManage;
            Form.UpdateList(_items.Select(x => x.Name).ToArray());
        }

        private void OnCompleted() {
            var device = PropertyArgs.Device;
            // With no device, nothing is copied back and nothing is saved.
            if (device == null) {
                return;
            }
            // Every item is copied back before the single Save call, so all sections are persisted
            // together.
            _items.ForEach(OnComplete);

            device.Save();
        }

        private void OnComplete(ItemVm item) {
            var device = PropertyArgs.Device;
            if (item.Model == null) {
                return;
            }

            // The section is read, filled in place from the view model, then passed to SetModel so
            // it is assigned back through the device property.
            var x = item.Model.GetModel(device);
            item.Vm.FillModel(x);
            item.Model.SetModel(device, x);
        }

        private void OnManage() {
            var device = PropertyArgs.Device;
            using (var dlg = new ManageCalibrationForm(device, false)) {
                if (dlg.ShowDialog() == DialogResult.OK) {
                    // Calibration results go straight into the device settings only when the
                    // dialog returns OK. They are not saved here; they are saved only if OK is
                    // later clicked on the main form.
                    device.Settings.BoxCal = dlg.BoxCal;
                    device.Settings.Cal = dlg.SensorCal;
                    device.Settings.TransformMask = dlg.TransformMask;
                }
            }
        }

        public void Dispose() {
            Form?.Dispose();
        }

        public class ItemVm {
            public BasePropertyGridVm Vm {
                get;
                set;
            }

            public DevicePropertyGridArgs.SettingsItem Model {
                get;
                set;
            }

            /// <summary>
            /// The name comes from the view model, so every item needs a non-null Vm.
            /// </summary>
            public string Name { get { return Vm.GetName; } }
        }
    }
}
