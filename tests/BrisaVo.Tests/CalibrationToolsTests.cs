/*
 * Tests drive configuration dialogs, their presenters and the calibration tools of the Core
 * against Eldedex devices built in memory and saved to files in the temp folder. Form tests go
 * through Drive, which shows a form modally (or lets a presenter show it) and runs the test's
 * clicks from a timer tick once the form is up; Field, SetProperty and Click reach private
 * controls by reflection. Calibration tests build flat curves with Curve, run SlopeAnalyzer, the
 * noise fixers, CalibrationWeightCorrector or QuickFix, and compare the resulting zero frames with
 * values traced from those curves. StandInPlate recordings go through RecordFromStandIn and a real
 * SessionPlayer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrisaVo.Core;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Calibration;
using BrisaVo.Core.Calibration.Noise;
using BrisaVo.Core.Calibration.WeightCorrection;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Configs.MxdFolders;
using BrisaVo.Core.Forms;
using BrisaVo.Core.Forms.DevicePropertyGrid;
using BrisaVo.Core.Forms.MxdFolders;
using BrisaVo.Core.Localization;
using BrisaVo.Core.Models;
using BrisaVo.Core.Painters.Charts.QaProfiles;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.State;
using BrisaVo.Core.Tools;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Box;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace BrisaVo.Tests
{
    public class CalibrationToolsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and lets
        /// Di.Get resolve IErrorDialog and INoiseFixerFactory.
        /// </summary>
        public CalibrationToolsTests()
        {
            IocCoreModule.Register();
        }

        // ---- forms ----

        [Fact]
        public void PortSettingsFormWritesSerialOrNetworkPortAndRateToDevice()
        {
            // NewDevice stores "COM3", so the numeric box is expected to open at 3.
            var serial = NewDevice("port");
            var form = new PortSettingsForm(serial);
            decimal shown = 0;
            // Clicking OK inside the user action closes the dialog, and Drive hands back its
            // DialogResult.
            var result = Drive(form, () =>
            {
                var number = Field<NumericUpDown>(form, "numCom");
                // Read before the value is overwritten, to check what the form loaded from the
                // device's port.
                shown = number.Value;
                number.Value = 7;
                Field<TextBox>(form, "txtBoxBatchModeFps").Text = "25";
                Field<Button>(form, "buttonOK").PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(3, shown);
            Assert.Equal("COM7", ((EldedexSettings)serial.Settings).Port);
            Assert.Equal(25, serial.Settings.BatchModeFps);

            // Same name as the serial device, so both use one temp file; NewDevice deletes it
            // again.
            var network = NewDevice("port");
            ((EldedexSettings)network.Settings).Port = ConnectionNames.CONST_NET_IP + IPAddress.Any;
            form = new PortSettingsForm(network);
            string address = null;
            Drive(form, () =>
            {
                var box = Field<MaskedTextBox>(form, "textBoxDeviceNetworkIp");
                address = box.Text;
                box.Text = IPAddress.Loopback.ToString();
                Field<Button>(form, "buttonOK").PerformClick();
            });

            // The masked box shows only the address part after the prefix.
            Assert.Equal(IPAddress.Any.ToString(), address);
            Assert.Equal(ConnectionNames.CONST_NET_IP + IPAddress.Loopback, ((EldedexSettings)network.Settings).Port);
            // Writing the prefixed loopback address is what makes the device count as a network
            // device.
            Assert.True(network.IsNetworkDevice());

            // Cancel keeps the stored port, although the dialog switched its radio buttons.
            form = new PortSettingsForm(serial);
            Assert.Equal(DialogResult.Cancel, Drive(form, () => Field<Button>(form, "buttonCancel").PerformClick()));
            Assert.Equal("COM7", ((EldedexSettings)serial.Settings).Port);
        }

        [Fact]
        public void ManageCalibrationFormWritesSwitchesAndClearedCalibrationToDevice()
        {
            // Both switches start on, so one click on each check box must leave them off.
            var device = NewDevice("manage");
            device.Settings.UseSensorCalibration = true;
            device.Settings.UseCreepCompensation = true;
            var form = new ManageCalibrationForm(device, false);

            var result = Drive(form, () =>
            {
                // Click goes through OnClick rather than setting Checked, so handlers bound to
                // Click run as for a user.
                Click(Field<CheckBox>(form, "_useSensorCalibrationCheckBox"));
                Click(Field<CheckBox>(form, "_useCreepCompensationCheckBox"));
                Field<Button>(form, "clearSensorCalButton").PerformClick();
                Field<Button>(form, "okButton").PerformClick();
            });

            // As PortSettingsForm takes the result of the dialog.
            Assert.Equal(DialogResult.OK, result);
            // The cleared calibration is only on form.SensorCal; copying it to the device lets the
            // next asserts check what a caller would store.
            device.Settings.Cal = form.SensorCal;
            Assert.False(device.Settings.UseSensorCalibration);
            Assert.False(device.Settings.UseCreepCompensation);
            Assert.Null(device.Settings.Cal);
        }

        [Fact]
        public void PickerFormsStartAtTheDevicesPortAndReturnTheChoice()
        {
            // As PortSettingsForm opens them when a scan finds several devices.
            var network = NewDevice("picker");
            ((EldedexSettings)network.Settings).Port = ConnectionNames.CONST_NET_IP + IPAddress.Loopback;
            // The device's port points at loopback, so the scanner is expected to preselect the
            // second entry, and OK returns it in selectedIP.
            var found = new List<DeviceLocation> { new DeviceLocation(IPAddress.Any.ToString()), new DeviceLocation(IPAddress.Loopback.ToString()) };
            var scanner = new NetworkScannerForm(network, found);
            Assert.Equal(DialogResult.OK, Drive(scanner, () => Field<Button>(scanner, "buttonOK").PerformClick()));
            Assert.Equal(IPAddress.Loopback.ToString(), scanner.selectedIP);

            var serial = new EldedexSettings { Port = "COM5" };
            // Settings hold COM5, the second of the two found ports; OK without a change must hand
            // it back.
            var checker = new SerialPortChecker(serial, new List<DeviceLocation> { new DeviceLocation("COM3"), new DeviceLocation("COM5") });
            Assert.Equal(DialogResult.OK, Drive(checker, () => Field<Button>(checker, "buttonOK").PerformClick()));
            Assert.Equal("COM5", checker.SelectedPort.Port);

            // A calibration 2 columns narrower and 1 row taller than the frame.
            var position = new AddCalibrationForm(new Point(2, -1));
            Drive(position, () =>
            {
                // The boxes are set to the same numbers the form opened with, so the assert checks
                // that OK returns what they hold, negative y included.
                Field<NumericUpDown>(position, "xNumericUpDown").Value = 2;
                Field<NumericUpDown>(position, "yNumericUpDown").Value = -1;
                Field<Button>(position, "okButton").PerformClick();
            });
            Assert.Equal(new Point(2, -1), position.Position);
        }

        [Fact]
        public void MxdFolderSettingsPresenterWritesChosenFolderToSettings()
        {
            // CreateDirectory returns the existing folder when it is already there, so repeated
            // runs reuse it.
            string custom = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mxd_custom")).FullName;
            var repository = new MxdFolderSettingsRepository();
            // No device: this dispatcher only collects the acts the presenter sends.
            var dispatcher = new HostDispatcher(null);
            var presenter = new MxdFolderSettingsPresenter(dispatcher, repository) { Form = new MxdFolderSettingsForm() };
            var form = presenter.Form;

            // The presenter's Start shows the form itself, so Drive does not call ShowDialog here
            // and its result is not used.
            Drive(form, () =>
            {
                Field<TextBox>(form, "tbCustomFolder").Text = custom;
                Field<RadioButton>(form, "rbCustomFolder").Checked = true;
                form.bOK.PerformClick();
            }, () => presenter.Start(null));

            // Read back from the repository the presenter wrote to, not from the form.
            var settings = repository.Get();
            Assert.Equal(custom, settings.CustomFolder);
            Assert.Equal(custom, settings.SelectedFolder);
            // Choosing a folder must also tell the host that the list of files changed.
            Assert.Contains(dispatcher.Acts, act => act.Code == Command.MXD_LIST_CHANGED);
        }

        [Fact]
        public void ChartQaProfilePresenterSavesProfileToDevice()
        {
            var device = NewDevice("qa");
            // This dispatcher carries the device, so a SaveSettingsToCurrentDeviceCommand from the
            // presenter saves it to device.FileName.
            var dispatcher = new HostDispatcher(device);
            var presenter = new ChartQaProfilePresenter(dispatcher) { Form = new ChartQaProfileForm() };
            var form = presenter.Form;

            Drive(form, () =>
            {
                Field<TextBox>(form, "textBoxName").Text = "Daily";
                Field<TextBox>(form, "textBoxScale").Text = "150";
                Field<TextBox>(form, "textBoxDeviation").Text = "5";
                Field<CheckBox>(form, "checkBoxIsEnable").Checked = true;
                Field<Button>(form, "buttonApply").PerformClick();
            }, () => presenter.Start(new ChartQaProfileArgs { Device = device }));

            var profile = device.SettingsPack.ChartPrefs.QaProfile;
            // NewDevice deleted the file, so its existence proves the apply saved the device.
            Assert.True(File.Exists(device.FileName));
            Assert.Equal("Daily", profile.Name);
            Assert.Equal(150, profile.WeightInLb);
            // The deviation typed as "5" is stored as 0.05, compared to six decimal places.
            Assert.Equal(0.05, profile.Deviation, 6);
            Assert.True(profile.IsEnable);
        }

        [Fact]
        public void DevicePropertyGridWritesEditedGroupsToDeviceAndSavesIt()
        {
            var device = NewDevice("grid");
            // A frame away from the origin opens in the grid, is copied and is saved as it is.
            device.Settings.FrameSize = new Size(2, 2);
            device.Settings.FrameLocation = new Point(1, 1);
            // The presenter takes no dispatcher; the device comes with the start arguments.
            var presenter = new DevicePropertyGridPresenter { Form = new DevicePropertyGridForm() };
            var form = presenter.Form;

            Drive(form, () =>
            {
                var grid = Field<PropertyGrid>(form, "propertyGrid");
                // The device settings are the first group, picked when the form opens.
                SetProperty(grid.SelectedObject, "Gain", 7);
                // Choosing this list entry switches grid.SelectedObject, so the next SetProperty
                // reaches the histogram preferences.
                Field<ListBox>(form, "itemsListBox").SelectedItem = "Histogram Settings";
                SetProperty(grid.SelectedObject, "BarsQt", 33);
                Field<Button>(form, "okButton").PerformClick();
            }, () => presenter.Start(new DevicePropertyGridArgs { Device = device }));

            Assert.Equal(7, ((EldedexSettings)device.Settings).Gain);
            Assert.Equal(33, device.SettingsPack.HistogramPrefs.BarsQt);
            // Loaded from the file, to show OK saved the edit and did not only change the object
            // in memory.
            var saved = (IEldedexDevice)Load(device);
            Assert.Equal(7, ((EldedexSettings)saved.Settings).Gain);
            // A clone of the loaded settings must keep the frame's location and size.
            var copy = (DeviceSettings)saved.Settings.CloneSettings();
            Assert.Equal(new Point(1, 1), copy.FrameLocation);
            Assert.Equal(new Size(2, 2), copy.FrameSize);
        }

        [Fact]
        public void ErrorDialogShowsTranslatedMessageOfException()
        {
            var dialog = Di.Get<IErrorDialog>();
            string shown = null, caption = null;

            // Error blocks while the message box is modal; the WinForms timer still ticks in that
            // modal loop, every 300 ms, until a form whose type name contains "MessageBox" is
            // open.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
                if (box == null)
                    return;
                timer.Stop();
                caption = box.Text;
                // The text is taken from the first private string field of the box that differs
                // from its caption.
                shown = box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)).FirstOrDefault(t => t != null && t != caption);
                box.Close();
            };
            timer.Start();
            // The text passed in is not expected in the box: a SocketException inside an
            // AggregateException is expected to show the device connection message.
            dialog.Error(new AggregateException(new SocketException()), "ignored");

            Assert.Equal(Lang.Error.Error, caption);
            Assert.Equal(BrisaVo.Core.Localization.Message.IssueWithDeviceConnection, shown);
        }

        // ---- calibration ----

        [Fact]
        public void SlopeAnalyzerAdjustsZeroToEmptyPlateRecordingAsQuickFixCallsIt()
        {
            // A 2x1 plate keeps each sensel's numbers easy to trace.
            var size = new Size(2, 1);
            var mask = new CalibrationFrame(size, new ushort[] { 1, 1 }, 1, CalibrationFrameType.Mask, 0, new GainDelay { Gain = 1, Delay = 1 });
            // Curve drops its first value, so the curve holds 100, 200, 300, 400, 500 at 0 to 40
            // psi; the mask frame supplies set.ActiveMask.
            var set = new SensorCalibrationSet(new SensorCalibration(Curve(size, 0, 100, 200, 300, 400, 500).Concat(new[] { mask })) { Name = "cal" });
            // Empty plate: the left sensel reads 150 (above the curve's zero), the right one 50.
            var recording = Enumerable.Range(0, 4).Select(i => (IDataFrame)new Frame(size, new ushort[] { 150, 50 }, DateTime.Now, new GainDelay { Gain = 1, Delay = 1 })).ToArray();
            // Four equal frames make an Empty calibration frame at 0 psi whose values are 150 and
            // 50.
            var calFrame = new CalibrationFrame(recording, CalibrationFrameType.Empty, 0.0, new GainDelay { Gain = 1, Delay = 1 }) { TimeStamp = DateTime.Now };

            // AdjustZero returns adjusted pairs; only their frames form the new calibration.
            var adjusted = new SensorCalibration(
                new SlopeAnalyzer(set.Calibrations[0].GetCalFrames(), calFrame).AdjustZero(set.ActiveMask)
                    .AdjustedFrames.Select(x => x.Frame).ToArray());

            // Filtering on Up leaves the mask out; ordering by psi gives 0, 10 and 20 psi as
            // frames 0, 1 and 2.
            var frames = adjusted.GetCalFrames().Where(f => f.Type == CalibrationFrameType.Up).OrderBy(f => f.Psi).ToList();
            // Left: the zero becomes 150 + 30 % of the first rise, 180, and the 10 psi point lies
            // on the line from there to 20 psi. Right: the zero extrapolated from 10..30 psi, 100.
            Assert.Equal(new ushort[] { 180, 100 }, frames[0].GetArray());
            Assert.Equal(new ushort[] { 240, 200 }, frames[1].GetArray());
            Assert.Equal(new ushort[] { 300, 300 }, frames[2].GetArray());
            Assert.NotNull(adjusted.ActiveMask);
            // The set handed in keeps its zero of 100: the adjustment works on its own frames.
            Assert.Equal(new ushort[] { 100, 100 }, set.Calibrations[0].GetCalFrames().First(f => f.Psi == 0).GetArray());
        }

        [Fact]
        public void SlopeAnalyzerHealsDefectPointsAndCurveAdjusterTakesProcessedPairs()
        {
            // Inside a 3x3 plate the middle sensel falls from 250 to 200: it is replaced by the
            // mean of its neighbours in each frame.
            var size = new Size(3, 3);
            // All frames share one gain and delay, as the calibration frames must match.
            var gd = new GainDelay { Gain = 1, Delay = 1 };
            var start = DateTime.Now;
            // Every sensel holds 100 * (n + 1) except sensel 4, the middle of the 3x3 plate, which
            // reads 100, 250, 200, 400 and so falls between frames 1 and 2.
            ushort[] Values(int n) => Enumerable.Range(0, 9).Select(i => (ushort)(i == 4 ? new[] { 100, 250, 200, 400 }[n] : 100 * (n + 1))).ToArray();
            // Frames a second apart at 0, 10, 20 and 30 psi.
            var frames = Enumerable.Range(0, 4).Select(n => (ICalibrationFrame)new CalibrationFrame(size, Values(n), 1, CalibrationFrameType.Common, 10 * n, gd) { TimeStamp = start.AddSeconds(n) }).ToList();

            // Fix runs with the three analyzers and no mask.
            var healed = new SlopeAnalyzer(new SteepnessAnalyzer(), new MonotonocityAnalyzer(), new PerimeterAnalyzer()).Fix(frames, null);

            // The mean of the middle sensel's neighbours is 100 * (n + 1), so frames 1 and 2
            // change from 250 and 200 to 200 and 300; ordering by TimeStamp does not rely on Fix
            // keeping the order.
            Assert.Equal(new ushort[] { 100, 200, 300, 400 }, healed.OrderBy(f => f.TimeStamp).Select(f => f.Get(1, 1)));
            // The input frames stay unchanged: Fix returns new frames.
            Assert.Equal(250, frames[1].Get(1, 1));

            // A pair that holds only a processed frame: the creep frame becomes the lowest port
            // frame and is taken out.
            var processed = new CalibrationPair(new CalibrationFrame(new Size(2, 1), new ushort[] { 100, 100 }, 1, CalibrationFrameType.PORT, 10, gd) { Units = BrisaVoDataUnits.LogUs });
            var creep = new CalibrationPair(new CalibrationFrame(new Size(2, 1), new ushort[] { 50, 50 }, 1, CalibrationFrameType.CREEP, 5, gd));
            // Adjust edits the collection it is given, so the assert checks the same collection
            // afterwards.
            var pairs = new System.Collections.ObjectModel.ObservableCollection<CalibrationPair> { processed, creep };
            new CurveAdjuster().Adjust(pairs, null);
            Assert.Equal(new[] { processed }, pairs);
        }

        [Fact]
        public void NoiseFixersReplaceZeroFrameOfCalibration()
        {
            var size = new Size(2, 1);
            var factory = Di.Get<INoiseFixerFactory>();
            // Each call builds a fresh calibration: curve zero 100 at 0 psi plus a noise frame of
            // 150 and 60, six frames in all.
            ICalibrationComponent Component()
            {
                var component = CalibrationComponentFactory.Create(Curve(size, 0, 100, 200, 300, 400, 500));
                component.AddZero(new Frame(size, new ushort[] { 150, 60 }, DateTime.Now, new GainDelay { Gain = 1, Delay = 1 }));
                return component;
            }
            // Single expects exactly one 0 psi frame after a fixer has run.
            ushort[] Zero(ICalibrationComponent c) => c.GetFrames().Single(f => f.Psi == 0).GetArray();

            // Replace: the measured noise is the new zero. Take max: the larger of old zero and
            // noise. Interpolated: the larger of the extrapolated zero (100) and the noise lifted
            // by 30 % of the first rise; with the equalizer the zero moves halfway to that.
            Assert.Equal(new ushort[] { 150, 60 }, Zero(factory.ZeroFrameReplacer().Fix(Component())));
            Assert.Equal(new ushort[] { 150, 100 }, Zero(factory.TakeMax().Fix(Component(), null)));
            Assert.Equal(new ushort[] { 180, 100 }, Zero(factory.Interpolated(false).Fix(Component())));
            Assert.Equal(new ushort[] { 140, 100 }, Zero(factory.Interpolated(true).Fix(Component())));

            // The fixers work on copies: the calibration handed in keeps its zero and noise frame.
            var given = Component();
            var fixedComponent = factory.ZeroFrameReplacer().Fix(given);
            // The given calibration still holds two 0 psi frames, so the Up one is picked with
            // First rather than Single.
            Assert.Equal(new ushort[] { 100, 100 }, given.GetFrames().First(f => f.Psi == 0 && f.Type == CalibrationFrameType.Up).GetArray());
            Assert.Equal(6, given.GetFrames().Count);
            // Five frames: the noise frame is folded into the zero.
            Assert.Equal(5, fixedComponent.GetFrames().Count);
        }

        [Fact]
        public void WeightCorrectionLiftsCalibrationUntilSteadySessionReadsWeight()
        {
            const double weight = 80;
            // With WeighingDevice, raw 70 reads 140 µS through the box, which is 1 psi above the
            // sensor zero of 100 at 40 per psi.
            var device = WeighingDevice(WeighingSize);
            var processors = new BrisaVo.Core.Sessions.FrameProcessorFactory();
            var sessions = new SessionFactory(new SessionStoreFactory(processors), new SessionMaskCopier());
            var session = sessions.Create(device, device.GetDeviceInfo(), "Weight", null);
            var start = DateTime.Now;
            // 120 equal frames, 50 ms apart, give a steady stretch of six seconds.
            session.AcceptFrames(Enumerable.Range(0, 120).Select(i =>
                (IDataFrame)new Frame(WeighingSize, Enumerable.Repeat((ushort)70, 16).ToArray(), start.AddMilliseconds(50 * i), new GainDelay { Gain = 1, Delay = 1 })));
            double before = MeanWeight(session);
            // Counted before the correction to show afterwards that no frame was added.
            int calibrationFrames = device.Settings.Cal.GetCalFrames().Length;

            // The corrector changes the device's calibration; the session keeps its old values
            // until this rebuilder reads it again.
            var rebuilder = new SessionStoreRebuilder(processors);
            new CalibrationWeightCorrector(new SteadyFramesFinder(), sessions, rebuilder, new CalibrationSignalLifterThroughPsiNominal())
                .Correct(session, weight, StructuredLoggerStub.Create());

            // The session read again with the device's corrected calibration.
            rebuilder.Rebuild(device, session);
            double after = MeanWeight(session);
            // The corrector counts 80 % of the reading and stops within 5 of the weight.
            Assert.True(before * 0.8 < weight - 5, $"reads {before} before");
            // After correction, 80 % of the mean reading lies between 75 and 80.
            Assert.InRange(after * 0.8, weight - 5, weight);
            // Each frame is lifted in place; the zero frame is not added again.
            Assert.Equal(calibrationFrames, device.Settings.Cal.GetCalFrames().Length);
        }

        [Fact]
        public void AutoFeetFixerLiftsTheZeroWhereStandInFramesShowNoiseBesideTheFeet()
        {
            // Columns 1 and 2 carry the feet (raw 300, 12.5 psi); columns 5 to 7 only noise (raw
            // 60: 120 µS, above the calibration's zero of 100 µS).
            var size = new Size(8, 2);
            // Per row of 8: columns 1 and 2 hold 300, columns 5 to 7 hold 60, columns 0, 3 and 4
            // hold 0.
            var values = Enumerable.Range(0, 16).Select(i => (ushort)(i % 8 == 1 || i % 8 == 2 ? 300 : i % 8 >= 5 ? 60 : 0)).ToArray();
            using (StandInPlate.Start(size, 1, 1, values, out string port))
            {
                // 110 frames recorded from the plate through WeighingDevice's calibrations.
                var session = RecordFromStandIn(WeighingDevice(size, port), 110);

                // The fixer takes the whole session and returns a calibration; its 0 psi Up frame
                // is the one checked.
                var fixedZero = Di.Get<INoiseFixerFactory>().AutoFeetDetection().Fix(session, "", StructuredLoggerStub.Create())
                    .GetFrames().Single(f => f.Psi == 0 && f.Type == CalibrationFrameType.Up).GetArray();

                // The feet, widened by a column each side, stay out; the noise lifts the zero.
                Assert.Equal(new ushort[] { 100, 100, 100, 100, 100, 120, 120, 120 }, fixedZero.Take(8));
            }
        }

        [Fact]
        public void QuickFixWritesTheZeroOfAStandInRecordingIntoADriverThatLoads()
        {
            var size = new Size(4, 2);
            object quickFix;
            ISession session;
            using (StandInPlate.Start(size, 1, 1, Enumerable.Repeat((ushort)75, 8).ToArray(), out string port))
            {
                var original = WeighingDevice(size, port);
                // QuickFix needs a set holding exactly one calibration, as the empty set below
                // shows.
                original.Settings.Cal = new SensorCalibrationSet(original.Settings.Cal);
                original.FileName = Path.Combine(Path.GetTempPath(), "quickfix.mxd");
                // Deleted first, so the later File.Exists proves that fix wrote the backup.
                File.Delete(Path.Combine(Path.GetTempPath(), "quickfix_original.mxd"));
                original.Save();
                // The session's device is the loaded copy, with the same file name as the saved
                // one.
                var device = new MxdFileLoader().Load<IEldedexDevice>(original.FileName);
                // As QuickFix records: box calibration only.
                device.Settings.UseBoxCalibration = true;
                device.Settings.UseSensorCalibration = false;
                session = RecordFromStandIn(device, 20);

                // QuickFix is created from its assembly-qualified name; its private fields and its
                // private fix method are reached by reflection.
                quickFix = Activator.CreateInstance(Type.GetType("EvnoVan.QuickFix, EvnoVan"));
                string output = Path.Combine(Path.GetTempPath(), "quickfix_fixed.mxd");
                foreach (var field in new[] { ("_fileName", (object)original.FileName), ("_outputFileName", output), ("_originalFps", 50) })
                    quickFix.GetType().GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(quickFix, field.Item2);
                Assert.True((bool)quickFix.GetType().GetMethod("fix", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(quickFix, new object[] { session }));

                var loaded = new MxdFileLoader().Load<IEldedexDevice>(output);
                var cal = Assert.IsType<SensorCalibrationSet>(loaded.Settings.Cal);
                // The output file holds the same frames as the session device's calibration, so
                // fix changed that calibration and then saved it.
                Assert.Equal(session.Device.Settings.Cal.GetCalFrames().Select(f => f.GetArray()), cal.GetCalFrames().Select(f => f.GetArray()));
                // Raw 75 reads 150 µS: the zero becomes 150 + 30 % of the first rise of 400, a
                // little less as the first frame, built across the stream's start, lowers the mean.
                Assert.All(cal.GetCalFrames().First(f => f.Psi == 0).GetArray(), v => Assert.InRange(v, 260, 270));
                // The written driver has sensor calibration on, although the recording ran with it
                // off.
                Assert.True(loaded.Settings.UseSensorCalibration);
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "quickfix_original.mxd")));

                // A driver that cannot be written, or a set without exactly one calibration, fails.
                // The backup of a driver with an upper-case extension is a file of its own.
                string upper = Path.Combine(Path.GetTempPath(), "QUICKFIX.MXD"), backup = Path.Combine(Path.GetTempPath(), "QUICKFIX_original.MXD");
                File.Copy(original.FileName, upper, true);
                File.Delete(backup);
                var fix = quickFix.GetType().GetMethod("fix", BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (var field in new[] { ("_fileName", upper), ("_outputFileName", Path.Combine(Path.GetTempPath(), "missing", "quickfix.mxd")) })
                    quickFix.GetType().GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(quickFix, field.Item2);
                Assert.False((bool)fix.Invoke(quickFix, new object[] { session }));
                Assert.True(File.Exists(backup));
                // A set made from a size only holds no calibration, so fix fails again.
                session.Device.Settings.Cal = new SensorCalibrationSet(size);
                Assert.False((bool)fix.Invoke(quickFix, new object[] { session }));
            }

            // The plate is gone: the recording faults and QuickFix ends with false.
            var player = new SessionPlayer(action => action(), new DummyDispatcher());
            player.Replay(session).Wait();
            // ApplyQuickFix takes the player, the driver's file name, an empty string and a frame
            // rate of 50, and returns a Task of bool.
            var applied = (Task<bool>)quickFix.GetType().GetMethod("ApplyQuickFix").Invoke(quickFix, new object[] { player, session.Device.FileName, "", 50 });
            // Waits at most 30 s so a hang fails the test instead of blocking it.
            Assert.True(applied.Wait(TimeSpan.FromSeconds(30)), "QuickFix did not end");
            Assert.False(applied.Result);
        }

        // ---- helpers ----

        private static readonly Size WeighingSize = new Size(4, 4);

        /// <summary>
        /// Default port COM3; tests pass the port that StandInPlate opened.
        /// </summary>
        private static IEldedexDevice WeighingDevice(Size size, string port = "COM3")
        {
            // Box: raw r reads 2r; sensor: 100 is zero, 40 per psi.
            var measure = new RawToUsMeasure
            {
                GainInd = new SortedList<int, int> { { 1, 0 } },
                DelayInd = new SortedList<int, int> { { 1, 0 } },
                CalPoints = new ushort[1, 1][,] { { new ushort[,] { { 0, 0 }, { 1000, 2000 } } } },
                FrameScale = 10,
                Ohms = new List<int>()
            };
            // Batch reading without creep compensation or compression; the sensor curve runs 100,
            // 500, 900, 1300, 1700 at 0 to 40 psi, as Curve drops the first value.
            var settings = new EldedexSettings
            {
                Port = port, DeviceSize = size, UseCreepCompensation = false, UseCompression = false, ReadingMode = EldedexReadingMode.Batch,
                BoxCal = new BoxCalibration(measure, new LineAdjustmentMeasureSetInOhm()),
                Cal = new SensorCalibration(Curve(size, 0, 100, 500, 900, 1300, 1700))
            };
            return new EldedexDevice(settings);
        }

        /// <summary>
        /// Records from the plate stand-in through the Core's session player until the session
        /// holds the given number of frames.
        /// </summary>
        private static ISession RecordFromStandIn(IEldedexDevice device, int frames)
        {
            // The first argument runs each action at once on the calling thread.
            var player = new SessionPlayer(action => action(), new DummyDispatcher());
            var recording = player.PrepareToRecord(device, "StandIn");
            var recorded = recording.StartRecording();
            var until = DateTime.Now.AddSeconds(30);
            // Polls every 50 ms; after 30 s it stops anyway, and the session may then hold fewer
            // frames than asked.
            while (recording.Session.FramesCount < frames && DateTime.Now < until)
            {
                System.Threading.Thread.Sleep(50);
            }
            // Stopping the player ends the recording task, which must finish within 20 s.
            player.Stop();
            Assert.True(recorded.Wait(TimeSpan.FromSeconds(20)), "recording did not end");
            return recording.Session;
        }

        private static double MeanWeight(ISession session)
        {
            // Recalculated first so the values follow the session's current processing, for
            // example after a rebuild.
            session.FormulaPack.ReCalc();
            // Averages the formula values from frame 0 to the last frame number.
            return session.FormulaPack.Get(new Range(0, session.FormulaPack.GetMaxFrameNo())).Average(f => f.Value);
        }

        /// <summary>
        /// Up frames at 0, 10, 20... psi, every sensel holding the given value.
        /// </summary>
        private static IEnumerable<ICalibrationFrame> Curve(Size size, params ushort[] values)
        {
            // Skip(1) drops the first value and the index restarts at 0: Curve(size, 0, 100, 200)
            // gives 100 at 0 psi and 200 at 10 psi.
            return values.Skip(1).Select((v, i) => (ICalibrationFrame)new CalibrationFrame(size, Enumerable.Repeat(v, size.Width * size.Height).ToArray(), 10,
                CalibrationFrameType.Up, 10 * i, new GainDelay { Gain = 1, Delay = 1 })).ToList();
        }

        private static EldedexDevice NewDevice(string name)
        {
            // 4x4 plate on COM3 at 50 fps, with a curve of 100 to 500 at 0 to 40 psi.
            var settings = new EldedexSettings { Port = "COM3", DeviceSize = new Size(4, 4), BatchModeFps = 50 };
            settings.Cal = new SensorCalibration(Curve(new Size(4, 4), 0, 100, 200, 300, 400, 500)) { Name = "cal" };
            var device = new EldedexDevice(settings) { FileName = Path.Combine(Path.GetTempPath(), "forms_" + name + ".mxd") };
            // File.Delete does not throw for a missing file; clearing it lets tests see whether a
            // save wrote one.
            File.Delete(device.FileName);
            return device;
        }

        private static IDevice Load(IDevice device)
        {
            // Reads the device back from its saved file.
            return new MxdFileLoader().Load<IEldedexDevice>(device.FileName);
        }

        /// <summary>
        /// Shows the form modally (or through start, as its presenter does), runs what the user
        /// does once it is up, and gives the dialog result.
        /// </summary>
        private static DialogResult Drive(Form form, Action user, Action start = null)
        {
            // Failures in the user action are kept here and thrown after the form is closed, so
            // the modal loop always ends.
            Exception error = null;
            var timer = new Timer { Interval = 300 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                // The first tick runs the user action once; later ticks only watch for a form that
                // stays open.
                if (ticks++ == 0)
                {
                    try { user(); }
                    catch (Exception ex) { error = ex; form.Close(); }
                }
                else if (ticks > 30 && !form.IsDisposed)
                {
                    error = error ?? new TimeoutException("form stayed open");
                    form.Close();
                }
            };
            // The timer starts only when the form is shown, so the user action never runs before
            // the controls are up.
            form.Shown += (s, e) => timer.Start();
            DialogResult result;
            try
            {
                // With a start action the presenter is expected to show the form; its DialogResult
                // is read once start returns.
                if (start != null)
                    start();
                else
                    form.ShowDialog();
                result = form.DialogResult;
            }
            finally
            {
                timer.Stop();
            }
            if (error != null)
                throw new Exception("form failed", error);
            return result;
        }

        private static T Field<T>(object owner, string name)
        {
            // Public or private instance fields of the runtime type; an unknown name gives a null
            // FieldInfo and fails on GetValue.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        private static void SetProperty(object owner, string name, object value)
        {
            // Public properties only; the value must already have the property's type.
            owner.GetType().GetProperty(name).SetValue(owner, value);
        }

        /// <summary>
        /// A user's click on a check box: it toggles and raises Click.
        /// </summary>
        private static void Click(CheckBox box)
        {
            // OnClick is protected on Control, so it is called through reflection.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// The host's dispatcher: it runs the save the painters ask of the current device and
        /// keeps the acts it was given.
        /// </summary>
        private class HostDispatcher : IDispatcher
        {
            /// <summary>
            /// May be null when no act is expected to save a device.
            /// </summary>
            private readonly IEldedexDevice _currentDevice;

            public HostDispatcher(IEldedexDevice currentDevice)
            {
                _currentDevice = currentDevice;
            }

            /// <summary>
            /// Every act in the order it was dispatched, for asserts on what a presenter sent.
            /// </summary>
            public List<IAct> Acts { get; } = new List<IAct>();

            public void Dispatch(string code) => Dispatch(new Act(code));

            public void Dispatch(IAct action)
            {
                Acts.Add(action);
                (action as SaveSettingsToCurrentDeviceCommand)?.Save(_currentDevice);
            }

            /// <summary>
            /// The async forms run at once and return a completed task.
            /// </summary>
            public Task DispatchAsync(string code) { Dispatch(code); return Task.FromResult(0); }

            public Task DispatchAsync(IAct action) { Dispatch(action); return Task.FromResult(0); }

            /// <summary>
            /// Executors are ignored, so no act runs beyond the save above.
            /// </summary>
            public void Subscribe(IActExecutor executor) { }
        }
    }
}
