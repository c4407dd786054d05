/*
 * Lets the user view, load, save and clear three calibration items held in a device's settings (a
 * box calibration, a sensor calibration and a transformation mask) and toggle three boolean
 * settings with checkboxes. Every load, clear or toggle writes straight into _device.Settings, and
 * the three Update methods then rebuild the text boxes, button states and sensor grid from those
 * settings. A sensor calibration file whose size differs from the device frame size can be placed
 * at an offset inside a calibration set. StoreSettingsClick persists everything through
 * _device.Save, asking for confirmation first when the form edits session settings.
 */
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Files;
using BrisaVo.Core.ProgressControls;
using BrisaVo.Core.Tools;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration.Serializers;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Forms
{
    /// <summary>
    /// All calibration info
    /// </summary>
    public partial class ManageCalibrationForm : Form
    {
        /// <summary>
        /// The device whose Settings object this form reads and edits; all calibration state lives
        /// there, not in the form.
        /// </summary>
        private readonly IEldedexDevice _device;
        /// <summary>
        /// When true, StoreSettingsClick asks for a Yes/No confirmation before saving.
        /// </summary>
        private readonly bool _isSessionSettings;

        /// <summary>
        /// Services are resolved once in the constructor from the Di container and
        /// SdkServiceLocator, and reused by the click handlers.
        /// </summary>
        private readonly IFileManager _fileManager;
        private readonly ISensorCalibrationSetFactory _sensorCalibrationSetFactory;
        private readonly IErrorDialog _errorDialog;
        private readonly IBinarySerializer _serializer;

        /// <summary>
        /// Constructor
        /// </summary>
        public ManageCalibrationForm(IEldedexDevice device, bool isSessionSettings)
        {
            // Must run before the Update calls below, because they write to controls that
            // InitializeComponent creates.
            InitializeComponent();

            _device = device;
            _isSessionSettings = isSessionSettings;

            _fileManager = Di.Get<IFileManager>();
            _sensorCalibrationSetFactory = SdkServiceLocator.SensorCalibrationSetFactory();
            _errorDialog = Di.Get<IErrorDialog>();
            _serializer = SdkServiceLocator.Serializer();

            UpdateSensorDataView();
            UpdateBoxCalFields();
            UpdateCalFramesTextBox();

            // Each checkbox shows the inverse of its setting: checked means the setting is off,
            // and the ValueChanged handlers invert back the same way. The handlers are wired to
            // Click, which setting Checked in code does not raise, so these lines do not write
            // back to the settings.
            _useLineAdjustmentCheckBox.Checked = !device.Settings.UseLineAdjustment;
            _useCreepCompensationCheckBox.Checked = !device.Settings.UseCreepCompensation;
            _useSensorCalibrationCheckBox.Checked = !device.Settings.UseSensorCalibration;
        }

        /// <summary>
        /// These accessors read and write the device settings directly, so every load or clear
        /// takes effect on _device.Settings at once. _device.Save in StoreSettingsClick is what
        /// persists them.
        /// </summary>
        public IBoxCalibration BoxCal => _device.Settings.BoxCal;
        private void SetBoxCal(IBoxCalibration value) => _device.Settings.BoxCal = value;

        public ISensorCalibration SensorCal => _device.Settings.Cal;
        private void SetSensorCal(ISensorCalibration value) => _device.Settings.Cal = value;

        public TransformationMask TransformMask => _device.Settings.TransformMask;
        private void SetTransformMask(TransformationMask value) => _device.Settings.TransformMask = value;

        /// <summary>
        /// Refreshes the frame count text and then rebuilds the sensor grid.
        /// </summary>
        private void UpdateCalFramesTextBox()
        {
            SetCalFrames();
            UpdateSensorDataView();
        }

        private void SetCalFrames()
        {
            // With no sensor calibration the frames text box is left as it is.
            if (SensorCal == null)
                return;

            // Counts only non-null frames, so a list of [f1, null, f2] reports 2.
            var frames = SensorCal.GetCalFrames().Where(cf => cf != null).ToList();
            calFramesTextBox.Text = string.Format("device.calibration.cal frames.info", frames.Count);
        }

        private void LoadBoxCalFromFileClick(object sender, EventArgs e)
        {
            // Nothing changes unless the user confirms the open dialog.
            if (boxCalOpenFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // The deserialize, the store into the settings and the field refresh all run inside
            // the progress action, so the text box shows the new name once loading is done.
            ProgressControl.ShowProgress(() =>
            {
                var serializer = new BoxCalibrationSerializer();
                SetBoxCal(serializer.DeserializeFromFile(boxCalOpenFileDialog.FileName));
                UpdateBoxCalFields();
            }, "progress.loading boxcal file");
        }

        private void LoadSensorCalFromFileClick(object sender, EventArgs e)
        {
            if (sensorCalOpenFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // A null result ends the handler with the current calibration and views untouched.
            var cal = _fileManager.OpenSensorCalibration(sensorCalOpenFileDialog.FileName);
            if (cal == null)
                return;

            var frameSize = _device.Settings.FrameSize;
            var targetWidth = frameSize.Width;
            var targetHeight = frameSize.Height;

            // Only a calibration whose size differs from the frame size goes through the placement
            // dialog; a matching one replaces the current calibration directly.
            if (cal.Size != frameSize)
            {
                var answer =
                    MessageBox.Show(
                        string.Format("calibration.cal file dimension unequal to frame dimension.question",
                            cal.Size.Height, cal.Size.Width, targetHeight, targetWidth),
                        "calibration.cal file dimension unequal to frame dimension.title", MessageBoxButtons.YesNo);
                // Answering No leaves the current calibration unchanged, though the views below
                // are still refreshed.
                if (answer == DialogResult.Yes)
                {
                    // The offset passed is frame size minus calibration size; for a 64x48 frame
                    // and a 32x48 file it is Point(32, 0).
                    var addCalForm = new AddCalibrationForm(new Point(frameSize.Width - cal.Size.Width, frameSize.Height - cal.Size.Height));
                    if (addCalForm.ShowDialog() == DialogResult.OK)
                    {
                        if (SensorCal != null)
                        {
                            // An existing calibration is handed to the factory to get a set, the
                            // loaded file is added at the chosen position, and the set becomes the
                            // device calibration.
                            var calSet = _sensorCalibrationSetFactory.Create(SensorCal);
                            calSet.AddCalibration(cal, addCalForm.Position);
                            SetSensorCal(calSet);
                        }
                        else
                        {
                            SetSensorCal(new SensorCalibrationSet(frameSize));
                            _sensorCalibrationSetFactory.Create(SensorCal).AddCalibration(cal, addCalForm.Position);
                        }
                    }
                    // The dialog form is disposed whether it returned OK or not.
                    addCalForm.Dispose();
                }
            }
            else
                SetSensorCal(cal);

            // All three views are refreshed because a load can change the grid, the sensor name
            // box and the frame count.
            UpdateSensorDataView();
            UpdateBoxCalFields();
            UpdateCalFramesTextBox();
        }

        private void UpdateSensorDataView()
        {
            _sensorsDataView.Rows.Clear();

            IList<ISensorCalibration> calibrations = null;
            // A calibration set contributes one grid row per contained calibration; any other
            // calibration contributes one row for itself.
            var set = SensorCal as ISensorCalibrationSet;

            if (set != null)
                calibrations = set.Calibrations;

            // Falls back to a list holding SensorCal alone, or an empty list when SensorCal is
            // null.
            if (calibrations == null)
                calibrations = new List<ISensorCalibration>() {SensorCal}.Where(c => c != null).ToList();

            foreach (var cal in calibrations)
            {
                _sensorsDataView.Rows.Add(
                    cal.Name,
                    string.Format("device.calibration.cal file.location", cal.Size),
                    string.Format("device.calibration.cal file.location", cal.Location));
            }

            // The grid is hidden when there are no rows to show.
            _sensorsDataView.Visible = calibrations.Any();
        }

        private void SaveBoxCalToFileClick(object sender, EventArgs e)
        {
            if (boxCalSaveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // FilterIndex is 1-based: 1 writes the binary serialized form, 2 writes CSV, and any
            // other index writes nothing.
            switch (boxCalSaveFileDialog.FilterIndex)
            {
                case 1:
                    // File.Create creates or truncates the target file before the serializer
                    // writes into it.
                    using (System.IO.Stream fileStream = System.IO.File.Create(boxCalSaveFileDialog.FileName))
                        _serializer.Serialize(fileStream, BoxCal);
                    break;
                case 2:
                    BoxCal.SaveToCsv(boxCalSaveFileDialog.FileName);
                    break;
            }
        }

        private void SaveSensorCalToFileClick(object sender, EventArgs e)
        {
            var saveFileDialog = new SaveFileDialog()
            {
                Filter = "save.sensorcal filefilter"
            };
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            // Index 1 saves in the Mxc format and 2 as CSV through the file manager; other indexes
            // save nothing.
            switch (saveFileDialog.FilterIndex)
            {
                case 1:
                    _fileManager.SaveSensorCalibrationToMxc(saveFileDialog.FileName, SensorCal);
                    break;
                case 2:
                    _fileManager.SaveSensorCalibrationToCsv(saveFileDialog.FileName, SensorCal);
                    break;
            }
        }

        private void ClearBoxCalFilesClick(object sender, EventArgs e)
        {
            // Clearing writes null into the settings at once; UpdateBoxCalFields then disables the
            // clear and save buttons.
            SetBoxCal(null);
            UpdateBoxCalFields();
        }

        private void BoxCalTextBoxTextChanged(object sender, EventArgs e)
        {
            // The tooltip repeats the text so a name longer than the read-only box is still
            // readable.
            boxCalToolTip.SetToolTip(boxCalTextBox, boxCalTextBox.Text);
        }

        private void SensorCalTextBoxTextChanged(object sender, EventArgs e)
        {
            sensorCalToolTip.SetToolTip(sensorCalTextBox, sensorCalTextBox.Text);
        }

        private void ClearSensorCalFilesClick(object sender, EventArgs e)
        {
            // Also rebuilds the grid, which becomes empty and hidden.
            SetSensorCal(null);
            UpdateSensorDataView();
            UpdateBoxCalFields();
        }

        /// <summary>
        /// Rebuilds the state of all three sections (box calibration, sensor calibration,
        /// transformation mask), not only the box calibration. Clear and save buttons are enabled
        /// only when their item is non-null; load buttons are always enabled.
        /// </summary>
        private void UpdateBoxCalFields()
        {
            if (BoxCal == null)
            {
                clearBoxCalButton.Enabled = false;
                saveBoxCalButton.Enabled = false;
                boxCalTextBox.Text = "boxcal.textbox.info";
            }
            else
            {
                clearBoxCalButton.Enabled = true;
                saveBoxCalButton.Enabled = true;
                boxCalTextBox.Text = BoxCal.Name;
            }

            loadBoxCalButton.Enabled = true;

            if (SensorCal == null)
            {
                clearSensorCalButton.Enabled = false;
                saveSensorCalButton.Enabled = false;
                sensorCalTextBox.Text = "boxcal.textbox.info";
            }
            else
            {
                clearSensorCalButton.Enabled = true;
                saveSensorCalButton.Enabled = true;
                sensorCalTextBox.Text = SensorCal.Name;
            }

            loadSensorCalButton.Enabled = true;

            if (TransformMask == null)
            {
                clearTransformButton.Enabled = false;
                maskTransformationTextBox.Text = "transform.textbox.info.none";
            }
            else
            {
                clearTransformButton.Enabled = true;
                maskTransformationTextBox.Text = TransformMask.Name;
            }

            loadTransformButton.Enabled = true;
        }

        private void LoadMaskOnClick(object sender, EventArgs e)
        {
            // Nothing changes unless the user confirms the open dialog.
            if (loadTransformationMaskDialog.ShowDialog() != DialogResult.OK)
                return;
            try
            {
                // If loading throws, SetTransformMask is never reached, so the current mask stays
                // in the settings and the error is shown as a warning.
                var mask = TransformationMask.loadFromCSV(loadTransformationMaskDialog.FileName);
                SetTransformMask(mask);
                UpdateBoxCalFields();
            }
            catch (Exception exc)
            {
                _errorDialog.Warning(exc, "load mask failed");
            }
        }

        private void SaveMaskOnClick(object sender, EventArgs e)
        {
            // With no mask there is nothing to save and no dialog is shown.
            if (TransformMask == null)
                return;

            if (saveTransformationMaskDialog.ShowDialog() != DialogResult.OK)
                return;

            TransformMask.saveToCSV(saveTransformationMaskDialog.FileName);
        }

        private void ClearMaskOnClick(object sender, EventArgs e)
        {
            SetTransformMask(null);
            UpdateBoxCalFields();
        }


        private void StoreSettingsClick(object sender, EventArgs e)
        {
            if (_isSessionSettings)
            {
                // The message names the device file so the user knows which settings would be
                // overwritten.
                var settingsChangedMessage = "Initial settings for " + _device.FileName + " have changed.\r\n";
                settingsChangedMessage += "Do you want to override the old initial settings with the new initial settings?";
                var dialogResult = MessageBox.Show(settingsChangedMessage, "Settings have changed !", MessageBoxButtons.YesNo);
                // Any answer other than Yes leaves the settings unsaved.
                if (dialogResult != DialogResult.Yes)
                    return;
            }

            _device.Settings.BoxCal = BoxCal;
            _device.Settings.Cal = SensorCal;
            _device.Settings.TransformMask = TransformMask;
            // Save writes out whatever is currently in _device.Settings, including the checkbox
            // toggles made on this form.
            _device.Save();
        }

        private void UseLineAdjustmentValueChanged(object sender, EventArgs e)
        {
            // Stores the inverse of the checkbox, matching the inversion used in the constructor.
            _device.Settings.UseLineAdjustment = !_useLineAdjustmentCheckBox.Checked;
        }

        private void UseCreepCompensationValueChanged(object sender, EventArgs e)
        {
            _device.Settings.UseCreepCompensation = !_useCreepCompensationCheckBox.Checked;
        }

        private void UseSensorCalibrationValueChanged(object sender, EventArgs e)
        {
            _device.Settings.UseSensorCalibration = !_useSensorCalibrationCheckBox.Checked;
        }

        private void ResetSpecialPoints(object sender, EventArgs e)
        {
            const string message = "Are you sure you want to reset the Special points?";
            // Nothing is removed unless the user confirms.
            if (MessageBox.Show(message, "Reset Special points", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            if (SensorCal == null)
                return;

            var needReset = true;
            // Each pass removes the first special-point frame and rescans from the start, so index
            // shifts after a removal cannot skip a frame. For frames [A, S1, B, S2], pass one
            // removes index 1, pass two removes index 2, and pass three finds none and stops.
            while (needReset)
            {
                needReset = false;
                var indexOf = SensorCal.GetCalFrames().FindIndex(x => x.IsSpecialPoint);
                if (indexOf >= 0)
                {
                    SensorCal.removeFrame(indexOf);
                    needReset = true;
                }
            }
        }

        /// <summary>
        /// The components container owns the two tooltips, so disposing it releases them along with
        /// the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out every control and wires each button and checkbox Click event to the
        /// handlers above; the Update methods in the constructor depend on these controls already
        /// existing.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.loadBoxCalButton = new Button();
            this.boxCalTextBox = new TextBox();
            this.sensorCalTextBox = new TextBox();
            this.loadSensorCalButton = new Button();
            this.saveBoxCalButton = new Button();
            this.saveSensorCalButton = new Button();
            this.boxCalOpenFileDialog = new OpenFileDialog();
            this.boxCalSaveFileDialog = new SaveFileDialog();
            this.sensorCalOpenFileDialog = new OpenFileDialog();
            this.okButton = new Button();
            this.clearBoxCalButton = new Button();
            this.boxCalToolTip = new ToolTip(this.components);
            this.sensorCalToolTip = new ToolTip(this.components);
            this.clearSensorCalButton = new Button();
            this._sensorsDataView = new DataGridView();
            this.sensorNameColumn = new DataGridViewTextBoxColumn();
            this.sensorSizeColumn = new DataGridViewTextBoxColumn();
            this.sensorLocationColumn = new DataGridViewTextBoxColumn();
            this.clearTransformButton = new Button();
            this.maskTransformationTextBox = new TextBox();
            this.loadTransformButton = new Button();
            this.loadTransformationMaskDialog = new OpenFileDialog();
            this.cancelButton = new Button();
            this.saveTransformButton = new Button();
            this.saveTransformationMaskDialog = new SaveFileDialog();
            this.storeSettingsButton = new Button();
            this.boxCalGroupBox = new GroupBox();
            this.transformGroupBox = new GroupBox();
            this.sensorCalGroupBox = new GroupBox();
            this._useSensorCalibrationCheckBox = new CheckBox();
            this.lineAdjustmentGroupBox = new GroupBox();
            this._useLineAdjustmentCheckBox = new CheckBox();
            this.lineAdjustmentLabel = new Label();
            this.lineAdjustmentDataView = new DataGridView();
            this.adjustmentColumn1 = new DataGridViewTextBoxColumn();
            this.adjustmentColumn2 = new DataGridViewTextBoxColumn();
            this.adjustmentColumn3 = new DataGridViewTextBoxColumn();
            this.adjustmentColumn4 = new DataGridViewTextBoxColumn();
            this.adjustmentColumn5 = new DataGridViewTextBoxColumn();
            this.calFramesGroupBox = new GroupBox();
            this.resetSpecialPointsButton = new Button();
            this.calFramesTextBox = new TextBox();
            this.calFramesComboBox = new ComboBox();
            this._useCreepCompensationCheckBox = new CheckBox();
            this.calFramesLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)(this._sensorsDataView)).BeginInit();
            this.boxCalGroupBox.SuspendLayout();
            this.transformGroupBox.SuspendLayout();
            this.sensorCalGroupBox.SuspendLayout();
            this.lineAdjustmentGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineAdjustmentDataView)).BeginInit();
            this.calFramesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // loadBoxCalButton
            // 
            this.loadBoxCalButton.Location = new Point(372, 15);
            this.loadBoxCalButton.Name = "";
            this.loadBoxCalButton.Size = new Size(26, 23);
            this.loadBoxCalButton.TabIndex = 0;
            this.loadBoxCalButton.Text = "";
            this.loadBoxCalButton.UseVisualStyleBackColor = true;
            this.loadBoxCalButton.Click += new EventHandler(this.LoadBoxCalFromFileClick);
            // 
            // boxCalTextBox
            // 
            this.boxCalTextBox.Location = new Point(6, 17);
            this.boxCalTextBox.Name = "";
            this.boxCalTextBox.ReadOnly = true;
            this.boxCalTextBox.Size = new Size(360, 20);
            this.boxCalTextBox.TabIndex = 2;
            this.boxCalTextBox.TextChanged += new EventHandler(this.BoxCalTextBoxTextChanged);
            // 
            // sensorCalTextBox
            // 
            this.sensorCalTextBox.Location = new Point(6, 19);
            this.sensorCalTextBox.Name = "";
            this.sensorCalTextBox.ReadOnly = true;
            this.sensorCalTextBox.Size = new Size(360, 20);
            this.sensorCalTextBox.TabIndex = 5;
            this.sensorCalTextBox.TextChanged += new EventHandler(this.SensorCalTextBoxTextChanged);
            // 
            // loadSensorCalButton
            // 
            this.loadSensorCalButton.Location = new Point(372, 16);
            this.loadSensorCalButton.Name = "";
            this.loadSensorCalButton.Size = new Size(26, 23);
            this.loadSensorCalButton.TabIndex = 3;
            this.loadSensorCalButton.Text = "";
            this.loadSensorCalButton.UseVisualStyleBackColor = true;
            this.loadSensorCalButton.Click += new EventHandler(this.LoadSensorCalFromFileClick);
            // 
            // saveBoxCalButton
            // 
            this.saveBoxCalButton.Location = new Point(414, 14);
            this.saveBoxCalButton.Name = "";
            this.saveBoxCalButton.Size = new Size(75, 23);
            this.saveBoxCalButton.TabIndex = 6;
            this.saveBoxCalButton.Text = "";
            this.saveBoxCalButton.UseVisualStyleBackColor = true;
            this.saveBoxCalButton.Click += new EventHandler(this.SaveBoxCalToFileClick);
            // 
            // saveSensorCalButton
            // 
            this.saveSensorCalButton.Location = new Point(414, 16);
            this.saveSensorCalButton.Name = "";
            this.saveSensorCalButton.Size = new Size(75, 23);
            this.saveSensorCalButton.TabIndex = 7;
            this.saveSensorCalButton.Text = "";
            this.saveSensorCalButton.UseVisualStyleBackColor = true;
            this.saveSensorCalButton.Click += new EventHandler(this.SaveSensorCalToFileClick);
            // 
            // boxCalOpenFileDialog
            // 
            this.boxCalOpenFileDialog.Filter = "";
            // 
            // boxCalSaveFileDialog
            // 
            this.boxCalSaveFileDialog.Filter = "";
            // 
            // sensorCalOpenFileDialog
            // 
            this.sensorCalOpenFileDialog.Filter = "";
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(484, 527);
            this.okButton.Name = "";
            this.okButton.Size = new Size(73, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // clearBoxCalButton
            // 
            this.clearBoxCalButton.Location = new Point(495, 14);
            this.clearBoxCalButton.Name = "";
            this.clearBoxCalButton.Size = new Size(75, 23);
            this.clearBoxCalButton.TabIndex = 9;
            this.clearBoxCalButton.Text = "";
            this.clearBoxCalButton.UseVisualStyleBackColor = true;
            this.clearBoxCalButton.Click += new EventHandler(this.ClearBoxCalFilesClick);
            // 
            // boxCalToolTip
            // 
            this.boxCalToolTip.ShowAlways = true;
            // 
            // sensorCalToolTip
            // 
            this.sensorCalToolTip.ShowAlways = true;
            // 
            // clearSensorCalButton
            // 
            this.clearSensorCalButton.Location = new Point(495, 16);
            this.clearSensorCalButton.Name = "";
            this.clearSensorCalButton.Size = new Size(75, 23);
            this.clearSensorCalButton.TabIndex = 10;
            this.clearSensorCalButton.Text = "";
            this.clearSensorCalButton.UseVisualStyleBackColor = true;
            this.clearSensorCalButton.Click += new EventHandler(this.ClearSensorCalFilesClick);
            // 
            // _sensorsDataView
            // 
            this._sensorsDataView.AllowUserToAddRows = false;
            this._sensorsDataView.AllowUserToDeleteRows = false;
            this._sensorsDataView.AllowUserToResizeColumns = false;
            this._sensorsDataView.AllowUserToResizeRows = false;
            this._sensorsDataView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._sensorsDataView.Columns.AddRange(new DataGridViewColumn[] {
                this.sensorNameColumn,
                this.sensorSizeColumn,
                this.sensorLocationColumn});
            this._sensorsDataView.Location = new Point(372, 45);
            this._sensorsDataView.Name = "";
            this._sensorsDataView.ReadOnly = true;
            this._sensorsDataView.RowHeadersVisible = false;
            this._sensorsDataView.ScrollBars = ScrollBars.Vertical;
            this._sensorsDataView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this._sensorsDataView.Size = new Size(246, 74);
            this._sensorsDataView.TabIndex = 12;
            // 
            // sensorNameColumn
            // 
            this.sensorNameColumn.HeaderText = "";
            this.sensorNameColumn.Name = "";
            this.sensorNameColumn.ReadOnly = true;
            this.sensorNameColumn.Width = 125;
            // 
            // sensorSizeColumn
            // 
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.sensorSizeColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.sensorSizeColumn.HeaderText = "";
            this.sensorSizeColumn.Name = "";
            this.sensorSizeColumn.ReadOnly = true;
            this.sensorSizeColumn.Width = 45;
            // 
            // sensorLocationColumn
            // 
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.sensorLocationColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.sensorLocationColumn.HeaderText = "";
            this.sensorLocationColumn.Name = "";
            this.sensorLocationColumn.ReadOnly = true;
            this.sensorLocationColumn.Width = 45;
            // 
            // clearTransformButton
            // 
            this.clearTransformButton.Location = new Point(495, 16);
            this.clearTransformButton.Name = "";
            this.clearTransformButton.Size = new Size(75, 23);
            this.clearTransformButton.TabIndex = 16;
            this.clearTransformButton.Text = "";
            this.clearTransformButton.UseVisualStyleBackColor = true;
            this.clearTransformButton.Click += new EventHandler(this.ClearMaskOnClick);
            // 
            // maskTransformationTextBox
            // 
            this.maskTransformationTextBox.Location = new Point(6, 19);
            this.maskTransformationTextBox.Name = "";
            this.maskTransformationTextBox.ReadOnly = true;
            this.maskTransformationTextBox.Size = new Size(360, 20);
            this.maskTransformationTextBox.TabIndex = 15;
            // 
            // loadTransformButton
            // 
            this.loadTransformButton.Location = new Point(372, 17);
            this.loadTransformButton.Name = "";
            this.loadTransformButton.Size = new Size(26, 23);
            this.loadTransformButton.TabIndex = 13;
            this.loadTransformButton.Text = "";
            this.loadTransformButton.UseVisualStyleBackColor = true;
            this.loadTransformButton.Click += new EventHandler(this.LoadMaskOnClick);
            // 
            // loadTransformationMaskDialog
            // 
            this.loadTransformationMaskDialog.FileName = "";
            this.loadTransformationMaskDialog.Filter = "";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(561, 527);
            this.cancelButton.Name = "";
            this.cancelButton.Size = new Size(73, 23);
            this.cancelButton.TabIndex = 17;
            this.cancelButton.Text = "";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // saveTransformButton
            // 
            this.saveTransformButton.Location = new Point(414, 17);
            this.saveTransformButton.Name = "";
            this.saveTransformButton.Size = new Size(75, 23);
            this.saveTransformButton.TabIndex = 20;
            this.saveTransformButton.Text = "";
            this.saveTransformButton.UseVisualStyleBackColor = true;
            this.saveTransformButton.Click += new EventHandler(this.SaveMaskOnClick);
            // 
            // saveTransformationMaskDialog
            // 
            this.saveTransformationMaskDialog.Filter = "";
            // 
            // storeSettingsButton
            // 
            this.storeSettingsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.storeSettingsButton.Location = new Point(12, 527);
            this.storeSettingsButton.Name = "";
            this.storeSettingsButton.Size = new Size(99, 23);
            this.storeSettingsButton.TabIndex = 22;
            this.storeSettingsButton.Text = "";
            this.storeSettingsButton.UseVisualStyleBackColor = true;
            this.storeSettingsButton.Click += new EventHandler(this.StoreSettingsClick);
            // 
            // boxCalGroupBox
            // 
            this.boxCalGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.boxCalGroupBox.Controls.Add(this.boxCalTextBox);
            this.boxCalGroupBox.Controls.Add(this.loadBoxCalButton);
            this.boxCalGroupBox.Controls.Add(this.saveBoxCalButton);
            this.boxCalGroupBox.Controls.Add(this.clearBoxCalButton);
            this.boxCalGroupBox.Location = new Point(6, 6);
            this.boxCalGroupBox.Name = "";
            this.boxCalGroupBox.Size = new Size(628, 47);
            this.boxCalGroupBox.TabIndex = 23;
            this.boxCalGroupBox.TabStop = false;
            this.boxCalGroupBox.Text = "";
            // 
            // transformGroupBox
            // 
            this.transformGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.transformGroupBox.Controls.Add(this.maskTransformationTextBox);
            this.transformGroupBox.Controls.Add(this.loadTransformButton);
            this.transformGroupBox.Controls.Add(this.clearTransformButton);
            this.transformGroupBox.Controls.Add(this.saveTransformButton);
            this.transformGroupBox.Location = new Point(6, 461);
            this.transformGroupBox.Name = "";
            this.transformGroupBox.Size = new Size(628, 53);
            this.transformGroupBox.TabIndex = 24;
            this.transformGroupBox.TabStop = false;
            this.transformGroupBox.Text = "";
            // 
            // sensorCalGroupBox
            // 
            this.sensorCalGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.sensorCalGroupBox.Controls.Add(this._useSensorCalibrationCheckBox);
            this.sensorCalGroupBox.Controls.Add(this.sensorCalTextBox);
            this.sensorCalGroupBox.Controls.Add(this.loadSensorCalButton);
            this.sensorCalGroupBox.Controls.Add(this.saveSensorCalButton);
            this.sensorCalGroupBox.Controls.Add(this.clearSensorCalButton);
            this.sensorCalGroupBox.Controls.Add(this._sensorsDataView);
            this.sensorCalGroupBox.Location = new Point(6, 328);
            this.sensorCalGroupBox.Name = "";
            this.sensorCalGroupBox.Size = new Size(628, 127);
            this.sensorCalGroupBox.TabIndex = 25;
            this.sensorCalGroupBox.TabStop = false;
            this.sensorCalGroupBox.Text = "";
            // 
            // _useSensorCalibrationCheckBox
            // 
            this._useSensorCalibrationCheckBox.AutoSize = true;
            this._useSensorCalibrationCheckBox.Location = new Point(557, 0);
            this._useSensorCalibrationCheckBox.Name = "";
            this._useSensorCalibrationCheckBox.Size = new Size(67, 17);
            this._useSensorCalibrationCheckBox.TabIndex = 13;
            this._useSensorCalibrationCheckBox.Text = "";
            this._useSensorCalibrationCheckBox.UseVisualStyleBackColor = true;
            this._useSensorCalibrationCheckBox.Click += new EventHandler(this.UseSensorCalibrationValueChanged);
            // 
            // lineAdjustmentGroupBox
            // 
            this.lineAdjustmentGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lineAdjustmentGroupBox.Controls.Add(this._useLineAdjustmentCheckBox);
            this.lineAdjustmentGroupBox.Controls.Add(this.lineAdjustmentLabel);
            this.lineAdjustmentGroupBox.Controls.Add(this.lineAdjustmentDataView);
            this.lineAdjustmentGroupBox.Location = new Point(6, 59);
            this.lineAdjustmentGroupBox.Name = "";
            this.lineAdjustmentGroupBox.Size = new Size(628, 151);
            this.lineAdjustmentGroupBox.TabIndex = 26;
            this.lineAdjustmentGroupBox.TabStop = false;
            this.lineAdjustmentGroupBox.Text = "";
            // 
            // _useLineAdjustmentCheckBox
            // 
            this._useLineAdjustmentCheckBox.AutoSize = true;
            this._useLineAdjustmentCheckBox.Location = new Point(557, 0);
            this._useLineAdjustmentCheckBox.Name = "";
            this._useLineAdjustmentCheckBox.Size = new Size(67, 17);
            this._useLineAdjustmentCheckBox.TabIndex = 4;
            this._useLineAdjustmentCheckBox.Text = "";
            this._useLineAdjustmentCheckBox.UseVisualStyleBackColor = true;
            this._useLineAdjustmentCheckBox.Click += new EventHandler(this.UseLineAdjustmentValueChanged);
            // 
            // lineAdjustmentLabel
            // 
            this.lineAdjustmentLabel.AutoSize = true;
            this.lineAdjustmentLabel.Font = new Font("", 14F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lineAdjustmentLabel.Location = new Point(52, 65);
            this.lineAdjustmentLabel.Name = "";
            this.lineAdjustmentLabel.Size = new Size(60, 24);
            this.lineAdjustmentLabel.TabIndex = 3;
            this.lineAdjustmentLabel.Text = "";
            this.lineAdjustmentLabel.Visible = false;
            // 
            // lineAdjustmentDataView
            // 
            this.lineAdjustmentDataView.AllowUserToAddRows = false;
            this.lineAdjustmentDataView.AllowUserToDeleteRows = false;
            this.lineAdjustmentDataView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.lineAdjustmentDataView.Columns.AddRange(new DataGridViewColumn[] {
                this.adjustmentColumn1,
                this.adjustmentColumn2,
                this.adjustmentColumn3,
                this.adjustmentColumn4,
                this.adjustmentColumn5});
            this.lineAdjustmentDataView.Location = new Point(9, 19);
            this.lineAdjustmentDataView.Name = "";
            this.lineAdjustmentDataView.ReadOnly = true;
            this.lineAdjustmentDataView.RowHeadersWidth = 5;
            this.lineAdjustmentDataView.Size = new Size(609, 125);
            this.lineAdjustmentDataView.TabIndex = 2;
            this.lineAdjustmentDataView.Visible = false;
            // 
            // adjustmentColumn1
            // 
            this.adjustmentColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.adjustmentColumn1.HeaderText = "";
            this.adjustmentColumn1.Name = "";
            this.adjustmentColumn1.ReadOnly = true;
            // 
            // adjustmentColumn2
            // 
            this.adjustmentColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.adjustmentColumn2.HeaderText = "";
            this.adjustmentColumn2.Name = "";
            this.adjustmentColumn2.ReadOnly = true;
            // 
            // adjustmentColumn3
            // 
            this.adjustmentColumn3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.adjustmentColumn3.HeaderText = "";
            this.adjustmentColumn3.Name = "";
            this.adjustmentColumn3.ReadOnly = true;
            // 
            // adjustmentColumn4
            // 
            this.adjustmentColumn4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.adjustmentColumn4.HeaderText = "";
            this.adjustmentColumn4.Name = "";
            this.adjustmentColumn4.ReadOnly = true;
            // 
            // adjustmentColumn5
            // 
            this.adjustmentColumn5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.adjustmentColumn5.HeaderText = "";
            this.adjustmentColumn5.Name = "";
            this.adjustmentColumn5.ReadOnly = true;
            // 
            // calFramesGroupBox
            // 
            this.calFramesGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.calFramesGroupBox.Controls.Add(this.resetSpecialPointsButton);
            this.calFramesGroupBox.Controls.Add(this.calFramesTextBox);
            this.calFramesGroupBox.Controls.Add(this.calFramesComboBox);
            this.calFramesGroupBox.Controls.Add(this._useCreepCompensationCheckBox);
            this.calFramesGroupBox.Controls.Add(this.calFramesLabel);
            this.calFramesGroupBox.Location = new Point(6, 216);
            this.calFramesGroupBox.Name = "";
            this.calFramesGroupBox.Size = new Size(628, 106);
            this.calFramesGroupBox.TabIndex = 27;
            this.calFramesGroupBox.TabStop = false;
            this.calFramesGroupBox.Text = "";
            // 
            // resetSpecialPointsButton
            // 
            this.resetSpecialPointsButton.Location = new Point(43, 76);
            this.resetSpecialPointsButton.Name = "";
            this.resetSpecialPointsButton.Size = new Size(75, 23);
            this.resetSpecialPointsButton.TabIndex = 8;
            this.resetSpecialPointsButton.Text = "";
            this.resetSpecialPointsButton.UseVisualStyleBackColor = true;
            this.resetSpecialPointsButton.Click += new EventHandler(this.ResetSpecialPoints);
            // 
            // calFramesTextBox
            // 
            this.calFramesTextBox.Location = new Point(170, 16);
            this.calFramesTextBox.Multiline = true;
            this.calFramesTextBox.Name = "";
            this.calFramesTextBox.ScrollBars = ScrollBars.Vertical;
            this.calFramesTextBox.Size = new Size(448, 83);
            this.calFramesTextBox.TabIndex = 7;
            // 
            // calFramesComboBox
            // 
            this.calFramesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.calFramesComboBox.FormattingEnabled = true;
            this.calFramesComboBox.Items.AddRange(new object[] {
                "",
                ""});
            this.calFramesComboBox.Location = new Point(43, 16);
            this.calFramesComboBox.Name = "";
            this.calFramesComboBox.Size = new Size(121, 21);
            this.calFramesComboBox.TabIndex = 6;
            // 
            // _useCreepCompensationCheckBox
            // 
            this._useCreepCompensationCheckBox.AutoSize = true;
            this._useCreepCompensationCheckBox.Location = new Point(557, 0);
            this._useCreepCompensationCheckBox.Name = "";
            this._useCreepCompensationCheckBox.Size = new Size(67, 17);
            this._useCreepCompensationCheckBox.TabIndex = 5;
            this._useCreepCompensationCheckBox.Text = "";
            this._useCreepCompensationCheckBox.UseVisualStyleBackColor = true;
            this._useCreepCompensationCheckBox.Click += new EventHandler(this.UseCreepCompensationValueChanged);
            // 
            // calFramesLabel
            // 
            this.calFramesLabel.AutoSize = true;
            this.calFramesLabel.Location = new Point(6, 20);
            this.calFramesLabel.Name = "";
            this.calFramesLabel.Size = new Size(34, 13);
            this.calFramesLabel.TabIndex = 0;
            this.calFramesLabel.Text = "";
            // 
            // ManageCalibrationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(641, 562);
            this.Controls.Add(this.calFramesGroupBox);
            this.Controls.Add(this.lineAdjustmentGroupBox);
            this.Controls.Add(this.sensorCalGroupBox);
            this.Controls.Add(this.transformGroupBox);
            this.Controls.Add(this.boxCalGroupBox);
            this.Controls.Add(this.storeSettingsButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "";
            ((System.ComponentModel.ISupportInitialize)(this._sensorsDataView)).EndInit();
            this.boxCalGroupBox.ResumeLayout(false);
            this.boxCalGroupBox.PerformLayout();
            this.transformGroupBox.ResumeLayout(false);
            this.transformGroupBox.PerformLayout();
            this.sensorCalGroupBox.ResumeLayout(false);
            this.sensorCalGroupBox.PerformLayout();
            this.lineAdjustmentGroupBox.ResumeLayout(false);
            this.lineAdjustmentGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineAdjustmentDataView)).EndInit();
            this.calFramesGroupBox.ResumeLayout(false);
            this.calFramesGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        private Button loadBoxCalButton;
        private TextBox boxCalTextBox;
        private TextBox sensorCalTextBox;
        private Button loadSensorCalButton;
        private Button saveBoxCalButton;
        private Button saveSensorCalButton;
        private OpenFileDialog boxCalOpenFileDialog;
        private SaveFileDialog boxCalSaveFileDialog;
        private OpenFileDialog sensorCalOpenFileDialog;
        private Button okButton;
        private Button clearBoxCalButton;
        private ToolTip boxCalToolTip;
        private ToolTip sensorCalToolTip;
        private Button clearSensorCalButton;
        /// <summary>
        /// Filled only by UpdateSensorDataView, one row per calibration with name, size and
        /// location columns.
        /// </summary>
        private DataGridView _sensorsDataView;
        private DataGridViewTextBoxColumn sensorNameColumn;
        private DataGridViewTextBoxColumn sensorSizeColumn;
        private DataGridViewTextBoxColumn sensorLocationColumn;
        private Button clearTransformButton;
        private TextBox maskTransformationTextBox;
        private Button loadTransformButton;
        private OpenFileDialog loadTransformationMaskDialog;
        private Button cancelButton;
        private Button saveTransformButton;
        private SaveFileDialog saveTransformationMaskDialog;
        private Button storeSettingsButton;
        private GroupBox boxCalGroupBox;
        private GroupBox transformGroupBox;
        private GroupBox sensorCalGroupBox;
        private GroupBox lineAdjustmentGroupBox;
        private GroupBox calFramesGroupBox;
        private Label calFramesLabel;
        private DataGridView lineAdjustmentDataView;
        private DataGridViewTextBoxColumn adjustmentColumn1;
        private DataGridViewTextBoxColumn adjustmentColumn2;
        private DataGridViewTextBoxColumn adjustmentColumn3;
        private DataGridViewTextBoxColumn adjustmentColumn4;
        private DataGridViewTextBoxColumn adjustmentColumn5;
        private Label lineAdjustmentLabel;
        private CheckBox _useLineAdjustmentCheckBox;
        private CheckBox _useCreepCompensationCheckBox;
        private CheckBox _useSensorCalibrationCheckBox;
        private ComboBox calFramesComboBox;
        private TextBox calFramesTextBox;
        private Button resetSpecialPointsButton;
        /// <summary>
        /// Container for the components created with it, such as the tooltips; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
